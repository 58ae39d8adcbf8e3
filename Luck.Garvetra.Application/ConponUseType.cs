using Luck.Garvetra.Enums;

namespace Luck.Garvetra.Application
{
    /// <summary>UseType of a coupon: 1 usable with no minimum amount (offered on any online order), 2 from an amount on.</summary>
    public enum ConponUseType
    {
        线上 = (int)EConponUseType.无门槛
    }
}
