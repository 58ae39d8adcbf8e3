namespace Luck.Garvetra.Application
{
    /// <summary>Module keys of a company's SoftModuleJson (the permission keys the master roles hold).</summary>
    public static class SoftModulesConst
    {
        public const string MARKETING_CENTER_MEMREMIND = "marketing.center.memremind";
        public const string RESERVATION_MANAGER_PROJECT = "reservation.manager.project";
    }
}
