namespace Luck.Garvetra.Application
{
    /// <summary>The batch templates DownBatchTemplateExcel writes, under the task numbers of the same batch (8 points, 10 counts, 14 purchase, 15 transfer).</summary>
    public enum BatchOperationFileType
    {
        PointChange = 8,
        BalanceChange = 9,
        FrequencyChange = 10,
        Stocktaking = 12,
        PurchaseInformationImport = 14,
        StockAdjust = 15
    }
}
