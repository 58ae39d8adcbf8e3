namespace Luck.Garvetra.Application
{
    /// <summary>CompSysType of a company: 1 a single company, 2 a brand whose shops share goods by code.</summary>
    public enum CompSysTypeEnum
    {
        ASP = 1
    }
}
