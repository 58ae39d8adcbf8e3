namespace Luck.Server.Domain.Entities.BraneTia
{
    /// <summary>
    /// 门店
	/// 
	/// 创建指南:数据库引擎必须为MyISAM,种子必须为1,1
	/// 如何查询最大主键：SELECT MAX(要查的主键字段) FROM (TableName) WITH (TABLOCKX)
	/// 如果存在int在实体对应建的属性修改为nullable：int是对应实体类中的int属性修改为int?
    /// 如果存在bit在实体对应建的属性修改为nullable：bit是对应实体类中的bool属性修改为bool?
    /// 如果存在numeric在实体对应建的属性修改为nullable：numeric是对应实体类中的decimal属性修改为decimal?
	/// </summary>
    
    public class BraneTia_Shop : BraneTiaEntityBase
    {
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }  
        
        /// <summary>
        /// Province, city and district of the shop.
        /// </summary>
        public string ShopProvince { get; set; }  
        
        public string ShopCity { get; set; }  
        
        public string ShopArea { get; set; }  
        
        /// <summary>
        /// 地址
        /// </summary>
        public string Address { get; set; }  
        
        /// <summary>
        /// 联系人
        /// </summary>
        public string LinkMan { get; set; }  
        
        /// <summary>
        /// 手机
        /// </summary>
        public string LinkMobile { get; set; }  
        
        /// <summary>
        /// 短信余额
        /// </summary>
        public decimal MessageNumber { get; set; }  
        
        /// <summary>
        /// 彩信余额
        /// </summary>
        public decimal MMSNumber { get; set; }  
        
        /// <summary>
        /// The mail allowance balance.
        /// </summary>
        public decimal MailVolumes { get; set; }  
        
        /// <summary>
        /// 是否启用打印
        /// </summary>
        public byte isPrint { get; set; }  
        
        /// <summary>
        /// 打印标题
        /// </summary>
        public string PrintTitle { get; set; }  
        
        /// <summary>
        /// 打印电话
        /// </summary>
        public string PrintMobile { get; set; }  
        
        /// <summary>
        /// 打印底部
        /// </summary>
        public string PrintFootnote { get; set; }  
        
        /// <summary>
        /// 门店图片
        /// </summary>
        public string Images { get; set; }  
        
        /// <summary>
        /// 进销存预警
        /// </summary>
        public decimal JxcInventoryAlarm { get; set; }  
        
        /// <summary>
        /// The time the shop was created.
        /// </summary>
        public long CreateTime { get; set; }  
        
        /// <summary>
        /// A free-text note about the shop.
        /// </summary>
        public string Remark { get; set; }  
        
        /// <summary>
        /// Scopes the shop to one company. IsMasterShop marks the company's head shop.
        /// </summary>
        public int CompID { get; set; }  
        
        /// <summary>
        /// Marks the company's head shop.
        /// </summary>
        public byte IsMasterShop { get; set; }  
        
        /// <summary>
        /// Industry of the shop.
        /// </summary>
        public string IndustryId { get; set; }

        /// <summary>
        /// PrintNumber is clamped to at least 1, so a row with 0 or a negative value still prints
        /// one copy.
        /// </summary>
        private int _PrintNumber;
        /// <summary>
        /// 打印份数
        /// </summary>
        public int PrintNumber
        {
            // The clamp is applied on read as well as on write, because materialization may write
            // the raw column value straight into the field.
            get { return _PrintNumber < 1 ? 1 : _PrintNumber; }
            // Setting 0 or -3 stores 1.
            set { _PrintNumber = value < 1 ? 1 : value; }
        }
    }
}
