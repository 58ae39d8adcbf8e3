namespace Luck.Garvetra.Core
{
    /// <summary>
    /// TaskType of the batch and background task rows. The batch checker names 8 points, 10
    /// counts, 14 purchase and 15 transfer; the others follow in the order the batch service
    /// lists them.
    /// </summary>
    public enum TaskType
    {
        BatchPoint = 8,
        BatchMoney = 9,
        BatchFrequency = 10,
        BatchUpgradeMember = 11,
        BatchInventory = 12,
        BatchStorage = 14,
        BatchAllocation = 15,
        BatchGoods = 16,
        BatchGift = 17,
        BatchGiftCard = 18,
        BatchMember = 19,
        BatchSyncCommissionPlan = 20,
        Initialization = 21
    }
}
