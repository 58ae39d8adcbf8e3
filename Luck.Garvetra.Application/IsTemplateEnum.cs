namespace Luck.Garvetra.Application
{
    /// <summary>IsTemplate of a goods flavour: 1 a template row, 0 the goods' own.</summary>
    public enum IsTemplateEnum
    {
        No = 0,
        Yes = 1
    }
}
