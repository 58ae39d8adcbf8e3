/*
 * Links a goods item to a shop with a shelf status and a freight template ID, and adds modify
 * audit fields through IModifyAudited and IHasModifyTime.
 */
using Luck.Common.Core;
using SqlSugar;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 微信商城上架商品关联表
    /// </summary>
    public class WxMallShelvesGoods : GarvetraCreateEntityBase, IModifyAudited, IHasModifyTime
    {
        /// <summary>
        /// 商品状态 0下架 1上架
        /// </summary>
        public int ShelvesStatus { get; set; }
        public string FreightTemplateID { get; set; }
        public string GoodsID { get; set; }
        /// <summary>
        /// Nullable long, so it can stay null until a modify time is set.
        /// </summary>
        public long? ModifyTime { get; set; }
        public string ModifyUid { get; set; }
        /// <summary>
        /// 关联门店
        /// </summary>
        public string ShopID { get; set; }
    }
}
