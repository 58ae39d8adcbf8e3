/*
 * Shopping-cart models for the mini-program mall: a cart line with member, goods, quantity and
 * total, a richer cart row that adds goods name, code, price, stock and discount fields and is
 * laid out for paging and Excel export through attributes, an input for a cart line, and a lighter
 * output that names the owner by OpenID instead of MemID. Number is an int on every cart model,
 * while money values are decimal.
 */
using System.Runtime.Serialization;
using Luck.Server.DTO;
using Luck.Garvetra.Core.ExcelExport.Config;
using Luck.Garvetra.Core.PageExcelOutput.DataSourceParame;
using Luck.Garvetra.Domain;

namespace Luck.Garvetra.DTO.WeChat
{
    /// <summary>
    ///  小程序-购物车 输出 数据传输对象
    /// </summary>
    [DataContract]
    public class WxMallShoppingCartOutputDto
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string MemID { get; set; }

        [DataMember]
        public string GoodsID { get; set; }

        /// <summary>
        /// Whole-unit quantity, unlike the decimal Number on the order detail DTOs.
        /// </summary>
        [DataMember]
        public int Number { get; set; }

        [DataMember]
        public decimal TotalMoney { get; set; }
    }

    /// <summary>
    /// 小程序 -购物车 数据传输对象
    /// </summary>
    [PageDataSourceExcel, DataContract]
    public class WxMallShoppingCartInfoDto
    {
        /// <summary>
        /// PageIndex runs 0 to 5 over Id, Number, TotalMoney, GoodsName, MinDiscount and StockNum;
        /// Price and GoodsCode carry only a PageExcelColSort.
        /// </summary>
        [DataMember]
        [PageIndex(0)]
        [PageExcelColSort(0)]
        [ExcelExport(ColumnName = "编码", Sort = 1, Width = 16, CellType = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft)]
        public string Id { get; set; }

        [DataMember]
        [PageIndex(1)]
        [PageExcelColSort(1)]
        [ExcelExport(ColumnName = "数量", Sort = 2, Width = 16, CellType = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft)]
        public int Number { get; set; }

        [DataMember]
        [PageExcelColSort(2)]
        [PageIndex(2)]
        [ExcelExport(ColumnName = "金额", Sort = 3, Width = 16, CellType = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft)]
        public decimal TotalMoney { get; set; }

        /// <summary>
        /// Serialized only, with no page or export attributes, like Specials, Images, IsShelf and
        /// NameCode.
        /// </summary>
        [DataMember]
        public string GoodsID { get; set; }

        [DataMember]
        [PageIndex(3)]
        [PageExcelColSort(3)]
        [ExcelExport(ColumnName = "产品名", Sort = 4, Width = 30, CellType = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft)]
        public string GoodsName { get; set; }

        /// <summary>
        /// Exported with ExcelExport Sort 5, between the goods name and the goods code.
        /// </summary>
        [DataMember]
        [PageExcelColSort(4)]
        [ExcelExport(ColumnName = "单价", Sort = 5, Width = 16, CellType = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft)]
        public decimal Price { get; set; }

        [DataMember]
        public decimal Specials { get; set; }

        [DataMember]
        [PageExcelColSort(5)]
        [ExcelExport(ColumnName = "编码", Sort = 6, Width = 16, CellType = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft)]
        public string GoodsCode { get; set; }

        [DataMember]
        public string Images { get; set; }

        /// <summary>
        /// A byte here, while the shelf list row keeps IsShelf as an int.
        /// </summary>
        [DataMember]
        public byte IsShelf { get; set; }

        [DataMember]
        public string NameCode { get; set; }
        /// <summary>
        /// 0时表示无积分折扣功能  1时表示有积分折扣
        /// </summary>
        [DataMember]
        public byte IsDiscount { get; set; }
        /// <summary>
        /// The only centered export column; all the others here are left-aligned.
        /// </summary>
        [DataMember]
        [PageIndex(4)]
        [PageExcelColSort(6)]
        [ExcelExport(ColumnName = "折扣", Sort = 7, Width = 15, CellType = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter)]
        public decimal MinDiscount { get; set; }
        /// <summary>
        /// 可用库存   
        /// </summary>
        [DataMember]
        [PageIndex(5)]
        [PageExcelColSort(7)]
        [ExcelExport(ColumnName = "库存", Sort = 8, Width = 15, CellType = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft)]
        public decimal StockNum { get; set; }
        /// <summary>
        /// 1积分兑换 2+现金 3+积分
        /// </summary>
        [DataMember]
        public decimal PointType { get; set; }
    }


    /// <summary>
    /// 小程序配送设定
    /// </summary>
    public class WxMallShoppingCartInputDto
    {
        /// <summary>
        /// Id, MemID and GoodsID each carry PageExcelColSort 0 and PageExcelColHidden; only Number
        /// and TotalMoney have visible sort positions, 1 and 2.
        /// </summary>
        [DataMember]
        [PageExcelColSort(0)]
        [PageExcelColHidden]
        public string Id { get; set; }

        [DataMember]
        [PageExcelColSort(0)]
        [PageExcelColHidden]
        public string MemID { get; set; }

        [DataMember]
        [PageExcelColSort(0)]
        [PageExcelColHidden]
        public string GoodsID { get; set; }

        [DataMember]
        [PageExcelColSort(1)]
        public int Number { get; set; }

        [DataMember]
        [PageExcelColSort(2)]
        public decimal TotalMoney { get; set; }
    }

    /// <summary>
    /// 小程序商城购物车输出 数据传输对象
    /// </summary>
    public class MpShoppingCartOutputDto
    {
        public string Id { get; set; }

        /// <summary>
        /// Owner identified by OpenID instead of MemID; this model has no TotalMoney.
        /// </summary>
        public string OpenID { get; set; }

        public string GoodsID { get; set; }

        public int Number { get; set; }
    }
}
