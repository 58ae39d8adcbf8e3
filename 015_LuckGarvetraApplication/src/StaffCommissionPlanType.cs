namespace Luck.Garvetra.Application
{
    /// <summary>The plan type the card pieces load commission plans by: 1 commission plans.</summary>
    public enum StaffCommissionPlanType
    {
        CommissionPlan = 1
    }
}
