/*
 * Models for the mini-program mall shelf: inputs that change the shelving status or the freight
 * template and price for a list of goods in one shop, a name and class filter, and the shelf list
 * row used for paging and Excel export. On the list row each shown column carries PageIndex,
 * PageExcelColSort and ExcelExport, the last giving the header, sort, width and an XlHAlign
 * alignment from the Excel interop library. The remaining properties are still DataMembers but are
 * marked PageExcelColHidden.
 */
using System.Collections.Generic;
using Luck.Server.DTO;
using Luck.Server.Filter;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Core.ExcelExport.Config;
using Luck.Garvetra.Core.PageExcelOutput.DataSourceParame;
using System.Runtime.Serialization;

namespace Luck.Garvetra.DTO.WeChat
{
    /// <summary>
    /// 小程序商城产品
    /// </summary>
    public class WxMallShelvesGoodsInputDto
    {
        /// <summary>
        /// 上架状态
        /// </summary>
        public int ShelvesStatus { get; set; }

        /// <summary>
        /// 产品IDs
        /// </summary>
        public List<string> GoodsIDs { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
    }

    /// <summary>
    /// 小程序配送设定
    /// </summary>
    public class WxMallShelvesGoodsFreightTemplateDto
    {
        /// <summary>
        /// 产品IDs
        /// </summary>
        public List<string> GoodsIDs { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 模板ID
        /// </summary>
        public string FreightTemplateID { get; set; }

        /// <summary>
        /// 统一配送金额
        /// </summary>
        public decimal Price { get; set; }
    }

    /// <summary>
    ///  Wx 商城 筛选 数据传输对象
    /// </summary>
    public class WxMallShelvesGoodsFilterDto
    {
        /// <summary>
        /// The filter gives name PageIndex 0 and class PageIndex 1, while its ExcelExport Sort
        /// values 6 and 7 differ from the list row's 3 and 5.
        /// </summary>
        [DataMember]
        [PageIndex(0)]
        [ExcelExport(ColumnName = "名称", Sort = 6, Width = 15, CellType = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter)]
        public string GoodsName { get; set; }  //产品名称

        [DataMember]
        [PageIndex(1)]
        [ExcelExport(ColumnName = "类别", Sort = 7, Width = 15, CellType = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter)]
        public string GoodsClass { get; set; }  //分类名称
    }

    /// <summary>
    /// 小程序商城输出信息
    /// </summary>
    [PageDataSourceExcel, DataContract]
    public class WxMallShelversGoodsOutputDto
    {
        /// <summary>
        /// Serialized but hidden, with no ExcelExport attribute.
        /// </summary>
        [DataMember, PageExcelColHidden]
        public string Id { get; set; }

        /// <summary>
        /// PageExcelColSort and ExcelExport Sort keep separate orders: code 1 and 2, name 2 and 3,
        /// class 3 and 5, price 4 and 4, so the Excel order is code, name, price, class.
        /// </summary>
        [DataMember]
        [PageIndex(0)]
        [PageExcelColSort(1)]
        [ExcelExport(ColumnName = "编码", Sort = 2, Width = 16, CellType = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter)]
        public string GoodsCode { get; set; }

        [DataMember]
        [PageIndex(1)]
        [PageExcelColSort(2)]
        [ExcelExport(ColumnName = "名称", Sort = 3, Width = 30, CellType = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter)]
        public string GoodsName { get; set; }

        [DataMember, PageExcelColHidden]
        public string NameCode { get; set; }

        [DataMember]
        [PageIndex(2)]
        [PageExcelColSort(3)]
        [ExcelExport(ColumnName = "类别", Sort = 5, Width = 15, CellType = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter)]
        public string GoodsClass { get; set; }

        /// <summary>
        /// Hidden int type code with no export column.
        /// </summary>
        [DataMember, PageExcelColHidden]
        public int GoodsType { get; set; }

        /// <summary>
        /// Decimal, so the price keeps exact base-10 values in both serialization and export.
        /// </summary>
        [DataMember]
        [PageIndex(3)]
        [PageExcelColSort(4)]
        [ExcelExport(ColumnName = "售价", Sort = 4, Width = 16, CellType = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter)]
        public decimal Price { get; set; }

        [DataMember, PageExcelColHidden]
        public string Images { get; set; }

        /// <summary>
        /// The gift flag, exchange points, specials, minimum discount, shelf and discount flags are
        /// all hidden columns.
        /// </summary>
        [DataMember, PageExcelColHidden]
        public int IsGift { get; set; }

        [DataMember, PageExcelColHidden]
        public decimal ExchangePoint { get; set; }

        [DataMember, PageExcelColHidden]
        public decimal Specials { get; set; }

        [DataMember, PageExcelColHidden]
        public decimal MinDiscount { get; set; }

        [DataMember, PageExcelColHidden]
        public int IsShelf { get; set; }

        [DataMember, PageExcelColHidden]
        public int IsDiscount { get; set; }

        /// <summary>
        /// Template name and service area are left-aligned with xlHAlignLeft, while every other
        /// exported column is centered.
        /// </summary>
        [DataMember]
        [PageIndex(4)]
        [PageExcelColSort(5)]
        [ExcelExport(ColumnName = "模板", Sort = 6, Width = 15, CellType = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft)]
        public string TemplateName { get; set; }

        /// <summary>
        /// Nullable int, so a row can have no freight template id; the readable TemplateName is the
        /// exported column.
        /// </summary>
        [DataMember, PageExcelColHidden]
        public int? FreightTemplate { get; set; }

        /// <summary>
        /// Has a PageExcelColSort but no PageIndex; PageIndex runs 0 to 5 over code, name, class,
        /// price, template and freight fee only.
        /// </summary>
        [DataMember]
        [PageExcelColSort(6)]
        [ExcelExport(ColumnName = "服务", Sort = 7, Width = 15, CellType = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft)]
        public string ServiceArea { get; set; }

        /// <summary>
        /// Nullable decimal, so a missing uniform fee stays null instead of becoming 0.
        /// </summary>
        [DataMember]
        [PageIndex(5)]
        [PageExcelColSort(7)]
        [ExcelExport(ColumnName = "运费", Sort = 8, Width = 16, CellType = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter)]
        public decimal? UniformTemplateFee { get; set; }

        /// <summary>
        /// Shelving status, exported under the shelving column header; null when not set.
        /// </summary>
        [DataMember]
        [PageExcelColSort(8)]
        [ExcelExport(ColumnName = "上架", Sort = 9, Width = 10, CellType = Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter)]
        public int? ShelvesStatus { get; set; }

        /// <summary>
        /// Sort value; hidden.
        /// </summary>
        [DataMember, PageExcelColHidden]
        public int Sort { get; set; }

        /// <summary>
        /// Unit of measure, serialized but hidden.
        /// </summary>
        [DataMember, PageExcelColHidden]
        public string MeasureUnit { get; set; }
    }

    /// <summary>
    /// 创建订单产品运费模板
    /// </summary>
    public class WxMallShelvesGoodsFreightTemplatePayDto
    {
        /// <summary>
        /// Every member here is a hidden DataMember; the class links a goods Id and name to a
        /// freight template id held as a string.
        /// </summary>
        [DataMember, PageExcelColHidden]
        public string Id { get; set; }

        [DataMember, PageExcelColHidden]
        public string FreightTemplateID { get; set; }

        [DataMember, PageExcelColHidden]
        public string GoodsName { get; set; }  //产品名称
    }
}
