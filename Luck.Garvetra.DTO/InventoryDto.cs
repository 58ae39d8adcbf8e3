/*
 * Carries stock data for orders, price updates and reports: stock-in and return orders, goods
 * lines, batch price updates, and search filters with report rows for stock movements, allotments
 * and stocktakes. Report rows label columns with Description attributes and mark other members
 * [Ignore]; several keep a figure twice, as a labelled string and an X-suffixed decimal (Number
 * and NumberX). Every search type takes long STime and ETime bounds, and
 * InventoryOrderDetailInputDto and InventoryOrderInputDto have no members.
 */
using Luck.Common.Core;
using System.Collections.Generic;
using System.ComponentModel;

namespace Luck.Garvetra.DTO
{
    public class StockInOrderDto
    {
        public string BillCode { get; set; }

        public decimal Number { get; set; }

        public decimal TotalMoney { get; set; }

        public long CreateTime { get; set; }

        public string Remark { get; set; }

        public string SupplierID { get; set; }

        public string SupplierName { get; set; }
    }

    /// <summary>
    /// One goods line shared by stock-in, inventory and transfer requests; the class does not
    /// compute Money, so a caller wanting Money = Qty × Price (3 × 2.50 = 7.50) must set it.
    /// </summary>
    public class StockInGoodListDto
    {
        public string Id { get; set; }
        public string GoodsCode { get; set; }

        public string GoodsName { get; set; }

        public string SpecsId { get; set; }

        public decimal Qty { get; set; }

        public decimal Price { get; set; } 
        public decimal Money { get; set; }
    }
    /// <summary>
    /// Each line carries its own ShopID and ShopSettingID beside the batch-level ShopId of
    /// BatchPricesUpdateDto.
    /// </summary>
    public class UpdatePricesGoodListDto {

        public string GoodsID { get; set; }

        public string GoodsCode { get; set; }

        public string GoodsName { get; set; }

        public string SpecsId { get; set; }

        public decimal Price { get; set; }

        public string ShopSettingID { get; set; }

        public string ShopID { get; set; }
    }

    public class BatchPricesUpdateDto
    {
        public string ShopId { get; set; }

        public List<UpdatePricesGoodListDto> GoodsList { get; set; }

    }

    public class InventoryOrderDetailInputDto { 
        
    }
    /// <summary>
    /// All four quantities (Number, ReservedNumber, StockNum, QuantityReturned) are decimal, so
    /// fractional amounts survive; the class does not relate one to another.
    /// </summary>
    public class InventoryOrderDetailDto
    {
        public string Id { get; set; }
        public string BatchCode { get; set; }

        public string GoodsID { get; set; }
        public string GoodsCode { get; set; }

        public string GoodsName { get; set; }

        public decimal Number { get; set; }

        public decimal GoodsPrice { get; set; }

        public decimal ReservedNumber { get; set; }

        public decimal StockNum { get; set; }

        public decimal QuantityReturned { get; set; }

    }

    /// <summary>
    /// Description labels name the captioned members (goods code, item number, goods name, spec
    /// type, spec, quantity, purchase price), while SpecsDetail and ProDelStatus are [Ignore];
    /// GoodsPrice is a string here, unlike the decimal in InventoryOrderDetailDto.
    /// </summary>
    public class InventoryReturnOrderDetailDto
    {
        public string GoodsID { get; set; }

        [Description("商品编码")]
        public string GoodsCode { get; set; }

        [Description("货号")]
        public string SpecsNo { get; set; }

        [Description("商品名称")]
        public string GoodsName { get; set; }

        [Description("规格类型")]
        public string SpecsType { get; set; }

        [Description("规格")]
        public string SpecsName { get; set; }

        [Ignore]
        public string SpecsDetail { get; set; }

        [Description("数量")]
        public decimal Number { get; set; }

        [Description("进货价格")]
        public string GoodsPrice { get; set; }

        [Ignore]
        public int ProDelStatus { get; set; }
    }

    /// <summary>
    /// dataLimitShopIdList is one string, though its name speaks of a list of shop ids, held apart
    /// from the single ShopId filter.
    /// </summary>
    public class InventoryReportSearchDto
    {
        public long STime { get; set; }

        public long ETime { get; set; }

        public string BillCode { get; set; }

        public string GoodsCode { get; set; }

        public int ManType { get; set; }

        public string SupplierID { get; set; }

        public string ShopId { get; set; }

        public string SpecsNo { get; set; }

        public string GoodsName { get; set; }

		public string dataLimitShopIdList { get; set; }

	}

    /// <summary>
    /// All four totals are typed as string, so any arithmetic on them needs parsing first.
    /// </summary>
    public class SumInventOrderDto 
    {
        public string totalInNumber { get; set; }

        public string totalOutNumber { get; set; }

        public string totalInPrice { get; set; }

        public string totalOutPrice { get; set; }

    }

    /// <summary>
    /// Each row keeps Number and GoodsPrice as labelled strings with decimal NumberX and
    /// GoodsPriceX beside them under [Ignore]; ManType and ProDelStatus are [Ignore] too, so only
    /// Description members carry captions.
    /// </summary>
    public class InventoryReportDto
    {
        public string Id { get; set; }

        [Description("单据编码")]
        public string BillCode { get; set; }

        [Description("批次号")]
        public string BatchCode { get; set; }

        [Description("供应商姓名")]
        public string SupplierName { get; set; }

        [Description("商品编号")]
        public string GoodsCode { get; set; }

        [Description("货号")]
        public string SpecsNo { get; set; }


        [Description("商品名称")]
        public string GoodsName { get; set; }

        [Description("规格类型")]
        public string SpecsType { get; set; }

        [Description("规格")]
        public string SpecsName { get; set; }

        [Ignore]
        public string SpecsDetail { get; set; }

        [Description("进退货数量")]
        public string Number { get; set; }

        [Ignore]
        public decimal NumberX { get; set; }

        [Description("进价")]
        public string GoodsPrice { get; set; }

        [Ignore]
        public decimal GoodsPriceX { get; set; }

        [Description("操作员")]
        public string UserName { get; set; }

        [Description("门店")]
        public string ShopName { get; set; }

        [Description("备注")]
        public string Remark { get; set; }

        [Description("操作时间")]
        public string CreateTime { get; set; }

        [Ignore]
        public int ManType { get; set; }

        [Ignore]
        public int ProDelStatus { get; set; }

    }

    /// <summary>
    /// SNumber and ENumber are strings, so a numeric range check needs parsing; three separate
    /// shop-limit strings follow, one general and one each named for the receiving and sending
    /// shop.
    /// </summary>
    public class AllotReportSearchDto
    {
        public long STime { get; set; }

        public long ETime { get; set; }

        public string BillCode { get; set; }

        public string GoodsCode { get; set; }

        public string SpecsNo { get; set; }
        public string SNumber { get; set; }

        public string ENumber { get; set; }

        public string InShopId { get; set; }

        public string OutShopId { get; set; }

        public string GoodsName { get; set; }

        public string dataLimitShopIdList { get; set; }

        public string dataLimitInShopIdList { get; set; }

        public string dataLimitOutShopIdList { get; set; }
    }
    /// <summary>
    /// Unlike the flat report rows, each allotment row carries its lines in DetailList, and Number
    /// is a decimal here rather than a string.
    /// </summary>
    public class AllotReportDto
    {
        public string Id { get; set; }

        [Description("单据编码")]
        public string BillCode { get; set; }

        [Description("调入门店")]
        public string InShop { get; set; }

        [Description("调出门店")]
        public string OutShop { get; set; }

        [Description("调拨数量")]
        public decimal Number { get; set; }

        [Description("备注")]
        public string Remark { get; set; }

        [Description("操作时间")]
        public string CreateTime { get; set; }


        public List<InventoryReturnOrderDetailDto> DetailList { get;set; }
    }

    public class StockInventSearchDto
    {
        public long STime { get; set; }

        public long ETime { get; set; }

        public string BillCode { get; set; }

        public string SpecsNo { get; set; }

        public string GoodsCode { get; set; }

        public string ShopId { get; set; }

        public string GoodsName { get; set; }

        public string InventoryType { get; set; }
    }
    /// <summary>
    /// Stocktake row whose before and after quantities (OldQty, NewQty) and result text
    /// InventoryType are strings; loss, surplus and per-item profit-or-loss amounts each appear as
    /// a labelled string and an [Ignore] X-suffixed decimal. ManType and ProDelStatus are strings
    /// here, but int in InventoryReportDto.
    /// </summary>
    public class StockInventReportDto
    {
        public string Id { get; set; }

        [Description("单据编码")]
        public string BillCode { get; set; }


        [Description("商品编号")]
        public string GoodsCode { get; set; }

        [Description("货号")]
        public string SpecsNo { get; set; }

        [Description("商品名称")]
        public string GoodsName { get; set; }

        [Description("规格类型")]
        public string SpecsType { get; set; }

        [Description("规格")]
        public string SpecsName { get; set; }

        [Ignore]
        public string SpecsDetail { get; set; }

        [Description("商品进价")]
        public string GoodsPrice { get; set; }

        [Description("零售价")]
        public string Price { get; set; }

        [Description("盘点前库存")]
        public string OldQty { get; set; }

        [Description("盘点数量")]
        public string NewQty { get; set; }

        [Description("盘点结果")]
        public string InventoryType { get; set; }

        [Ignore]
        public string ManType { get; set; }

        /// <summary>
        /// By its label Number is the reported loss quantity, and OutNumber below is the reported
        /// surplus quantity.
        /// </summary>
        [Description("报损数量")]
        public string Number { get; set; }

        [Ignore]
        public decimal NumberX { get; set; }

        [Description("报溢数量")]
        public string OutNumber { get; set; }

        [Ignore]
        public decimal OutNumberX { get; set; }

        [Description("单品盈亏金额")]
        public string ProfitLossAmount { get; set; }

        [Ignore]
        public decimal ProfitLossAmountX { get; set; }

        [Description("操作员")]
        public string UserName { get; set; }

        [Description("门店")]
        public string ShopName { get; set; }

        [Description("操作时间")]
        public string CreateTime { get; set; }

        [Ignore]
        public string ProDelStatus { get; set; }

        [Description("备注")]
        public string Remark { get; set; }

    }
    public class InventoryOrderInputDto
    {

    }
    /// <summary>
    /// The return's lines arrive as one string, InventoryOrderDetail, rather than a typed list,
    /// beside header totals TotalMoney and Number.
    /// </summary>
    public class InventoryOrderReturnDto
    {
        public string BillCode { get; set; }

        public string SupplierID { get; set; }

        public decimal TotalMoney { get; set; }

        public decimal Number { get; set; }

        public string Remark { get; set; }

        public string InventoryOrderDetail { get; set; }
    }
}
