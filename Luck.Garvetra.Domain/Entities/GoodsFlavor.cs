using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 商品口味
    /// </summary>
    public class GoodsFlavor
    {
       /// <summary>
       /// The database does not generate this id; the caller must assign a unique value before
       /// inserting.
       /// </summary>
       [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public Int64 Id { get; set; }

        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 口味名称
        /// </summary>
        public string FlavorName { get; set; }

        /// <summary>
        /// 选择类型（1单选，2多选）
        /// </summary>
        public int SelectType { get; set; }

        /// <summary>
        /// 是否必选（1是，2否）
        /// </summary>
        public int IsMustBeSelected { get; set; }

        /// <summary>
        /// 最少选择个数
        /// </summary>
        public int MinSelectedItems { get; set; }

        /// <summary>
        /// 最大选择个数
        /// </summary>
        public int MaxSelectedItems { get; set; }

        /// <summary>
        /// 是否口味模板(1是，2否)
        /// </summary>
        public int IsTemplate { get; set; }

        /// <summary>
        /// 是否删除(1是，2否)
        /// </summary>
        public int IsDelete { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        public string CreateUid { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public Int64 CreateTime { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public Int64? ModifyTime { get; set; }

        /// <summary>
        /// 修改人
        /// </summary>
        public string ModifyUid { get; set; }

        /// <summary>
        /// 删除时间
        /// </summary>
        public Int64? DeleteTime { get; set; }

        /// <summary>
        /// 删除人
        /// </summary>
        public string DeleteUid { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 所属企业
        /// </summary>
        public Int32 CompID { get; set; }


    }
}
