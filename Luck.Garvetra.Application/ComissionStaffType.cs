namespace Luck.Garvetra.Application
{
    /// <summary>
    /// StaffType of a quick-consumption commission log (ComissionModel.QuickConsume).
    /// </summary>
    public enum ComissionStaffType
    {
        QuickConsume = 4
    }
}
