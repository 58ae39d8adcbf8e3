namespace Luck.Garvetra.Application
{
    /// <summary>The batch templates DownBatchTemplateExcel writes, by the type its callers send (1 purchase, 2 transfer, 3 points, 4 balance, 5 counts, 6 stocktaking).</summary>
    public enum BatchOperationFileType
    {
        PurchaseInformationImport = 1,
        StockAdjust = 2,
        PointChange = 3,
        BalanceChange = 4,
        FrequencyChange = 5,
        Stocktaking = 6
    }
}
