namespace Luck.Garvetra.Application
{
    /// <summary>
    /// IsCustom of a member field: 0 the system's, 1 the company's own.
    /// </summary>
    public enum CustomFieldSourceEnum
    {
        System = 0,
        Custom = 1
    }
}
