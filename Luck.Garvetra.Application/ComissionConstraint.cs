namespace Luck.Garvetra.Application
{
    /// <summary>
    /// ComissionType of a commission plan: 0 by payment method, 1 by item (ComissionType's PaymentType and ConsumeItem).
    /// </summary>
    public enum ComissionConstraint
    {
        Individual = 0,
        Project = 1
    }
}
