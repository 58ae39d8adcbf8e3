using Luck.Common.Core;
using System;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 组合商品明细
    /// </summary>
    public class ComboGoodsDetail : EntityBase<string>
    {
        /// <summary>
        /// 组合规格ID
        /// </summary>
        public string ComboID { get; set; }

        /// <summary>
        /// 明细商品类型（1普通商品，2服务商品，3会员卡项目商品，4服务卡项目商品）
        /// </summary>
        public int GoodsType { get; set; }   
     

        /// <summary>
        /// 商品ID
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        public string GoodsCode { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string GoodsName { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

        /// <summary>
        /// 所属企业
        /// </summary>
        public Int32 CompID { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }

      
    }
}
