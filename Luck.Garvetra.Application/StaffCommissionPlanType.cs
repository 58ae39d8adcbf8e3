namespace Luck.Garvetra.Application
{
    /// <summary>The plan type MemCardService.SaveMemberManagement loads commission plans by: 1 commission plans.</summary>
    public enum StaffCommissionPlanType
    {
        CommissionPlan = 1
    }
}
