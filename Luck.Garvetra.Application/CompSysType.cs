namespace Luck.Garvetra.Application
{
    /// <summary>CompSysType of a company: 2 a brand whose shops share goods.</summary>
    public enum CompSysType
    {
        SaaSBrand = 2
    }
}
