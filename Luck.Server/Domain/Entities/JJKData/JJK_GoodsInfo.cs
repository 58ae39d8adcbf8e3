namespace Luck.Server.Domain.Entities.JJKData
{
    /// <summary>
    /// 基本档案-商品
    /// JJK_GoodsInfo 实体类
    /// </summary>	
    
    public class JJK_GoodsInfo   
    {   
        /// <summary>
        /// Only IsBuyShow is initialised; every other member keeps its CLR default.
        /// </summary>
        public JJK_GoodsInfo()
        {
            // IsBuyShow 0 is the documented "default" value, distinct from 1 (hide) and 2 (show).
            IsBuyShow = 0;
                      
        }

                         
        /// <summary>
		/// ID
		/// </summary>
        public string Id { get; set; } 
                		
               
        /// <summary>
		/// 商品编码
		/// </summary>
        public string GoodsCode { get; set; } 
                		
               
        /// <summary>
		/// 商品名称
		/// </summary>
        public string GoodsName { get; set; } 
                		
               
        /// <summary>
		/// 名称代码
		/// </summary>
        public string NameCode { get; set; } 
                		
               
        /// <summary>
		/// 辅助编码
		/// </summary>
        public string HelpCode { get; set; } 
                		
               
        /// <summary>
		/// 所属分类
		/// </summary>
        public string GoodsClass { get; set; } 
                		
               
        /// <summary>
		/// 商品类型 1实物商品 2电子卡券 3项目
		/// </summary>
        public byte GoodsType { get; set; } 
                		
               
        /// <summary>
		/// 销售价
		/// </summary>
        public decimal Price { get; set; } 
                		
               
        /// <summary>
		/// 单位换算 0正常显示 1X除以N 2X乘以N
		/// </summary>
        public byte PriceUnit { get; set; } 
                		
               
        /// <summary>
		/// 单位数量换算
		/// </summary>
        public int PriceNum { get; set; } 
                		
               
        /// <summary>
		/// 会员价
		/// </summary>
        public decimal XPrice { get; set; } 
                		
               
        /// <summary>
		/// 商品图片
		/// </summary>
        public string Images { get; set; } 
                		
               
        /// <summary>
		/// 是否积分 0不积分 1积分
		/// </summary>
        public byte IsPoint { get; set; } 
                		
               
        /// <summary>
		/// 积分比例
		/// </summary>
        public decimal PointType { get; set; } 
                		
               
        /// <summary>
		/// 最低折扣
		/// </summary>
        public decimal MinDiscount { get; set; } 
                		
               
        /// <summary>
		/// 是否会员折扣 0禁止 1允许
		/// </summary>
        public byte IsDiscount { get; set; } 
                		
               
        /// <summary>
		/// 备注
		/// </summary>
        public string Remark { get; set; } 
                		
               
        /// <summary>
		/// 是否删除 0正常 1删除
		/// </summary>
        public byte IsDelete { get; set; } 
                		
               
        /// <summary>
		/// 是否礼品 1是礼品
		/// </summary>
        public byte IsGift { get; set; } 
                		
               
        /// <summary>
		/// 兑换积分
		/// </summary>
        public decimal ExchangePoint { get; set; } 
                		
               
        /// <summary>
		/// 会员购买显示0默认 1不显示 2显示
		/// </summary>
        public byte IsBuyShow { get; set; } 
                		
               
        /// <summary>
		/// 创建时间
		/// </summary>
        public string CreateTime { get; set; } 
                		
               
        /// <summary>
		/// 商家ID
		/// </summary>
        public int CompID { get; set; } 
                		
               
        /// <summary>
		/// 门店ID
		/// </summary>
        public string ShopID { get; set; } 
                		
               
        /// <summary>
		/// 操作员ID
		/// </summary>
        public string MasterID { get; set; } 
                		
               
        /// <summary>
		/// 计量单位
		/// </summary>
        public string MeasureUnit { get; set; } 
                		
               
        /// <summary>
		/// 规格
		/// </summary>
        public string Specification { get; set; } 
                		
               
        /// <summary>
		/// 特殊场景商品价格
		/// </summary>
        public decimal Specials { get; set; } 
                		
               
        /// <summary>
        /// Null when unset.
        /// </summary>
        public string OnlineUserKey { get; set; } 
                		
               
        /// <summary>
		/// 门店名称
		/// </summary>
        public string ShopName { get; set; } 
                		
               
        /// <summary>
		/// 商家名称
		/// </summary>
        public string CompName { get; set; } 
                		
               
        /// <summary>
		/// 类别名称
		/// </summary>
        public string ClassName { get; set; } 
                		
               
        /// <summary>
		/// 操作员
		/// </summary>
        public string MasterName { get; set; } 
                		
               
        /// <summary>
		/// 库存
		/// </summary>
        public decimal StockNum { get; set; } 
                		
               
        /// <summary>
		/// 销量
		/// </summary>
        public int Qty { get; set; } 
                		
               
        /// <summary>
		/// 详细图文
		/// </summary>
        public string ContextImg { get; set; } 
                		
               
        /// <summary>
		/// 运费设置编号
		/// </summary>
        public string FreightTemplateID { get; set; } 
                		
               
        /// <summary>
		/// 库存
		/// </summary>
        public decimal GiftStockNum { get; set; } 
                		
               
        /// <summary>
		/// 自定义字段值
		/// </summary>
        public string CFieldVal { get; set; } 
                		
               
        /// <summary>
		/// 寄存状态 0不支持 1支持
		/// </summary>
        public byte IsCanBooking { get; set; } 
                		
               
        /// <summary>
		/// 商品次要编码
		/// </summary>
        public string SecondCode1 { get; set; } 
                		
               
        /// <summary>
		/// 商品次要编码2
		/// </summary>
        public string SecondCode2 { get; set; } 
                		
               
        /// <summary>
		/// 商品次要编码3
		/// </summary>
        public string SecondCode3 { get; set; } 
                		
               
        /// <summary>
		/// 是否称重商品 0不是 1是
		/// </summary>
        public int IsWeigh { get; set; } 
                		
               
        /// <summary>
		/// 是否沽清 0正常 1沽清
		/// </summary>
        public int IsStop { get; set; }

        /// <summary>
        /// A backing field used only by Supplier; the property adds no logic, so it behaves like an
        /// auto-property.
        /// </summary>
        private string supplier;
        /// <summary>
        /// Plain pass-through property with no validation.
        /// </summary>
        public string Supplier {
            // Returns null until set.
            get { return supplier; }
            // Stores the value as given, including null.
            set { supplier = value; }
        }
    }
}
