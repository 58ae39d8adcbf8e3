namespace Luck.Server.Domain.Entities.JJKData
{
    /// <summary>
    /// 会员档案
    /// JJK_MemCard 实体类
    /// </summary>	
    
    public class JJK_MemCard   
    {   
        /// <summary>
        /// No defaults: State and IsDelete start at 0, meaning normal; Sex starts at 0, meaning
        /// unknown; BirthdayType starts at 0, which is outside its documented codes.
        /// </summary>
        public JJK_MemCard()
        {
           
                      
        }

                         
        /// <summary>
		/// Id
		/// </summary>
        public string Id { get; set; } 
                		
               
        /// <summary>
		/// 卡号
		/// </summary>
        public string CardID { get; set; } 
                		
               
        /// <summary>
		/// 姓名
		/// </summary>
        public string CardName { get; set; } 
                		
               
        /// <summary>
		/// 手机
		/// </summary>
        public string Mobile { get; set; } 
                		
               
        /// <summary>
		/// 级别
		/// </summary>
        public string Level { get; set; } 
                		
               
        /// <summary>
		/// 门店ID
		/// </summary>
        public string ShopID { get; set; } 
                		
               
        /// <summary>
		/// 密码
		/// </summary>
        public string PassWord { get; set; } 
                		
               
        /// <summary>
		/// 性别 0未知 1先生 2女士
		/// </summary>
        public byte Sex { get; set; } 
                		
               
        /// <summary>
		/// 身份证
		/// </summary>
        public string IdentityCode { get; set; } 
                		
               
        /// <summary>
		/// 电话
		/// </summary>
        public string Phone { get; set; } 
                		
               
        /// <summary>
		/// 生日类型 1农历 2公历
		/// </summary>
        public byte BirthdayType { get; set; } 
                		
               
        /// <summary>
		/// 生日年份
		/// </summary>
        public int BirthdayYear { get; set; } 
                		
               
        /// <summary>
		/// 生日月份
		/// </summary>
        public int BirthdayMonth { get; set; } 
                		
               
        /// <summary>
		/// 生日日期
		/// </summary>
        public int BirthdayDay { get; set; } 
                		
               
        /// <summary>
		/// 完整生日
		/// </summary>
        public string Birthday { get; set; } 
                		
               
        /// <summary>
		/// 邮箱
		/// </summary>
        public string Email { get; set; } 
                		
               
        /// <summary>
		/// 状态 0正常 1过期 2挂失 3冻结
		/// </summary>
        public byte State { get; set; } 
                		
               
        /// <summary>
		/// 有效期
		/// </summary>
        public string PassDate { get; set; } 
                		
               
        /// <summary>
		/// 推荐人ID
		/// </summary>
        public string Referer { get; set; } 
                		
               
        /// <summary>
		/// 推荐人卡号
		/// </summary>
        public string RefererCardID { get; set; } 
                		
               
        /// <summary>
		/// 推荐人姓名
		/// </summary>
        public string RefererName { get; set; } 
                		
               
        /// <summary>
        /// String with no default, null until set.
        /// </summary>
        public string ExtTree { get; set; } 
                		
               
        /// <summary>
		/// 绑定的美容师
		/// </summary>
        public string Staff { get; set; } 
                		
               
        /// <summary>
		/// 美容师
		/// </summary>
        public string StaffName { get; set; } 
                		
               
        /// <summary>
		/// 会员余额
		/// </summary>
        public decimal Money { get; set; } 
                		
               
        /// <summary>
		/// 消费比率
		/// </summary>
        public decimal TotalBuy { get; set; } 
                		
               
        /// <summary>
		/// 会员积分
		/// </summary>
        public decimal Point { get; set; } 
                		
               
        /// <summary>
		/// 消费金额
		/// </summary>
        public decimal TotalPay { get; set; } 
                		
               
        /// <summary>
		/// 总积分
		/// </summary>
        public decimal TotalPoint { get; set; } 
                		
               
        /// <summary>
		/// 消费总次数
		/// </summary>
        public decimal TotalCount { get; set; } 
                		
               
        /// <summary>
		/// 省份
		/// </summary>
        public string Province { get; set; } 
                		
               
        /// <summary>
		/// 城市
		/// </summary>
        public string City { get; set; } 
                		
               
        /// <summary>
		/// 地区
		/// </summary>
        public string Area { get; set; } 
                		
               
        /// <summary>
		/// 详细地址
		/// </summary>
        public string Address { get; set; } 
                		
               
        /// <summary>
		/// 头像
		/// </summary>
        public string Avatar { get; set; } 
                		
               
        /// <summary>
		/// 会员备注
		/// </summary>
        public string Remark { get; set; } 
                		
               
        /// <summary>
		/// 上次消费时间
		/// </summary>
        public string LastBuy { get; set; } 
                		
               
        /// <summary>
		/// 创建时间
		/// </summary>
        public string CreateTime { get; set; } 
                		
               
        /// <summary>
		/// 是否删除 0正常 1删除
		/// </summary>
        public byte IsDelete { get; set; } 
                		
               
        /// <summary>
		/// 商家ID
		/// </summary>
        public int CompID { get; set; } 
                		
               
        /// <summary>
		/// 操作员ID
		/// </summary>
        public string MasterID { get; set; } 
                		
               
        /// <summary>
		/// OpenID
		/// </summary>
        public string MicroLetterID { get; set; } 
                		
               
        /// <summary>
		/// 会员充值金额
		/// </summary>
        public decimal CardMoney { get; set; } 
                		
               
        /// <summary>
		/// 车牌号码
		/// </summary>
        public string PlateNumber { get; set; } 
                		
               
        /// <summary>
		/// 标志注册来源
		/// </summary>
        public string RegSource { get; set; } 
                		
               
        /// <summary>
		/// 源会员卡号
		/// </summary>
        public string OutCardID { get; set; } 
                		
               
        /// <summary>
        /// CompName through LevelName are extra string fields, null when unset.
        /// </summary>
        public string CompName { get; set; } 
                		
               
        /// <summary>
        /// Can be null.
        /// </summary>
        public string ShopName { get; set; } 
                		
               
        /// <summary>
        /// Can be null.
        /// </summary>
        public string WeChatCode { get; set; } 
                		
               
        /// <summary>
        /// Name of the level; Level holds the id.
        /// </summary>
        public string LevelName { get; set; } 
                		
               
        /// <summary>
		/// 操作员
		/// </summary>
        public string MasterName { get; set; } 
                		
               
        /// <summary>
		/// 标签ID
		/// </summary>
        public string TagId { get; set; } 
                		
               
        /// <summary>
        /// Name for TagId, null when unset.
        /// </summary>
        public string TagName { get; set; } 
                		
               
        /// <summary>
        /// Int that starts at 0.
        /// </summary>
        public int RefererCount { get; set; } 
                		
               
        /// <summary>
		/// 小程序OpenID
		/// </summary>
        public string MicroLetterSmallID { get; set; } 
                		
               
        /// <summary>
		/// 行业类型
		/// </summary>
        public string Industry { get; set; } 
                		
               
        /// <summary>
		/// 收入水平
		/// </summary>
        public string Income { get; set; } 
                		
               
        /// <summary>
		/// 兴趣爱好
		/// </summary>
        public string Hobby { get; set; } 
           
         
    }
}
