using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.Data.CompanyEnum
{
    /// <summary>WriteOffStatus of an order (WriteOffStatusEnum's numbers): 0 nothing written off, 2 part of it.</summary>
    public enum WriteOffStatus
    {
        WaitWriteOff = (int)WriteOffStatusEnum.No,
        InPartWriteOff = (int)WriteOffStatusEnum.Partial
    }
}
