using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 标签打印详情表
    /// </summary>
    [Table("tbl_tagprint_detail")]
    public class TagPrintDetail
    {
        /// <summary>
        /// Id
        /// </summary>
        [Key]
        [StringLength(50)]
        public string Id { get; set; }

        /// <summary>
        /// 标签id
        /// </summary>
        [StringLength(50)]
        public string TagId { get; set; }

        /// <summary>
        /// 是否打印条码，0:不打印，1:打印
        /// </summary>
        public int IsBarcode { get; set; }

        /// <summary>
        /// 字段编码
        /// </summary>
        [StringLength(255)]
        public string FieldCode { get; set; }

        /// <summary>
        /// 字段名称
        /// </summary>
        [StringLength(50)]
        public string FieldName { get; set; }

        /// <summary>
        /// 字段值
        /// </summary>
        [StringLength(200)]
        public string FieldValue { get; set; }

        /// <summary>
        /// 字段排序
        /// </summary>
        public int FieldSort { get; set; }

        /// <summary>
        /// X轴
        /// </summary>
        public decimal XAxis { get; set; } = 0.0000m;

        /// <summary>
        /// Y轴
        /// </summary>
        public decimal YAxis { get; set; } = 0.0000m;

        /// <summary>
        /// 是否自动换行，0:否，1:是
        /// </summary>
        public int IsRow { get; set; } = 1;

        /// <summary>
        /// 是否自动换页，0:否，1:是
        /// </summary>
        public int IsRepalce { get; set; } = 1;

        /// <summary>
        /// 是否显示标识名称，0:不显示，1显示
        /// </summary>
        public int IsShowName { get; set; } = 1;

        /// <summary>
        /// 对齐方式，0:左对齐，1:居中，2右对齐
        /// </summary>
        public int AlignType { get; set; }

        /// <summary>
        /// 字体大小
        /// </summary>
        [StringLength(50)]
        public string FontSize { get; set; }

        /// <summary>
        /// 字体颜色
        /// </summary>
        [StringLength(50)]
        public string FontColor { get; set; }

        /// <summary>
        /// 是否加粗，0:否，1:是
        /// </summary>
        public int IsBold { get; set; }

        /// <summary>
        /// 商户id
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 标签类型 1商品 2商品调价 3会员 4订单
        /// </summary>
        public int TicketType { get; set; }
    }
}
