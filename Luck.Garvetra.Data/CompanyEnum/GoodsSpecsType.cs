namespace Luck.Garvetra.Data.CompanyEnum
{
    /// <summary>SpecsType of goods (tbl_goods): 1 goods sold in several specs, 0 one spec.</summary>
    public enum GoodsSpecsType
    {
        ManySpecs = 1
    }
}
