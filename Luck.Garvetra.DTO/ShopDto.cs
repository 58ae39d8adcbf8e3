using Luck.Common.Extensions;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 门店编辑
    /// </summary>
    public class ShopShortDto
    {
        //  一    令牌ID  LuckEvent表对象引用   令牌ID是否可选择修改 
        public string Id { get; set; }

        //  二    门店名称
        public string ShopName { get; set; }

        //  三    省份
        public string ShopProvince { get; set; }

        //  四    城市
        public string ShopCity { get; set; }

        //  五    区域
        public string ShopArea { get; set; }

        //  门店PC编辑页面修改  LuckShopInfo表对应字段Address
        public string Address { get; set; }

        //  十    联系人手机号 LuckShopInfo表对应字段LinkMobile    门店端小程序编辑页面添加
        public string LinkMobile { get; set; }

        //  十一    门面照 LuckShopInfo表对应字段DoorPhoto  存储云图片ID  门店端小程序编辑页面添加 
        //  门店PC编辑页面修改  图片显示   门面照无图片ID时，显示默认门店图片
        public string DoorPhoto { get; set; }
    }

    /// <summary>
    /// 门店编辑 实体
    /// </summary>
    public class ShopUpdateDto
    {
        //  一    令牌ID  LuckEvent表对象引用   令牌ID是否可选择修改 
        public string Id { get; set; }

        //  二    门店名称
        public string ShopName { get; set; }

        //  三    省份
        public string ShopProvince { get; set; }

        //  四    城市
        public string ShopCity { get; set; }

        //  五    区域
        public string ShopArea { get; set; }

        //  门店PC编辑页面修改  LuckShopInfo表对应字段Address
        public string Address { get; set; }

        //  七    联系人
        public string LinkMan { get; set; }

        //  十    联系人手机号 LuckShopInfo表对应字段LinkMobile    门店端小程序编辑页面添加
        public string LinkMobile { get; set; }

        //  十一    门面照 LuckShopInfo表对应字段DoorPhoto  存储云图片ID  门店端小程序编辑页面添加 
        //  门店PC编辑页面修改  图片显示   门面照无图片ID时，显示默认门店图片
        public string DoorPhoto { get; set; }

        //  十二    备注 LuckShopInfo表对应字段 Remark     门店端小程序编辑页面添加 
        public string Remark { get; set; }
        //  门店经纬度
        public decimal Lng { get; set; }
        /// <summary>
        /// Lat and Lng are decimal here and in ShopAddressDto. Keep both types in step when mapping
        /// between the two.
        /// </summary>
        public decimal Lat { get; set; }

        //  支付终端号 LuckShopInfo表对应字段PayTerminalID 
        public string PayTerminalID { get; set; }

        //  支付签约密钥 LuckShopInfo表对应字段PaySignKey
        public string PaySignKey { get; set; }

        // 商户号
        public string PayMerchantCode { get; set; }

        //  操作员数量    LuckEvent表对应字段OperatorNum
        public int OperatorNum { get; set; }

        //  过期时间  LuckEvent表对应字段ExpirationTime
        public long ExpirationTime { get; set; }
        /// <summary>
        /// 状态 0-正常，1-停用   LuckEvent表对应字段State
        /// </summary>
        public int State { get; set; }

        //  锁定  逻辑删除   LuckEvent表对应字段IsDelete
        public int IsDelete { get; set; }
        //设备id
        public string EquipmentID { get; set; }

        public string BusinessLicenseName { get; set; }

        public int IsVoiceReminder { get; set; }
    }

    /// <summary>
    /// This type inherits every ShopUpdateDto field and adds the account, password and role used
    /// when a shop is created. Fields added to ShopUpdateDto therefore also appear on shop creation
    /// input.
    /// </summary>
    public class ShopAddInputDto : ShopUpdateDto
    {
        /// <summary>
        /// 掌门账号
        /// </summary>
        public string UserAccount { get; set; }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// 用户角色ID
        /// </summary>
        public string RoleId { get; set; }
    }

    /// <summary>
    /// 优化门店列表 实体
    /// </summary>
    public class ShopSortByMap : ShopInfoDto
    {

        /// <summary>
        /// idx is double here but decimal in WxShopDistanceDto. Mapping between them needs an
        /// explicit conversion.
        /// </summary>
        public double idx { get; set; }
        /// <summary>
        /// Distance is a string, so any sorting by distance has to use idx rather than this text.
        /// </summary>
        public string Distance { get; set; }
    }

    /// <summary>
    /// 掌柜总监门店实体
    /// </summary>
    public class ShopInfo_BraneTia
    {
        /// <summary>
        /// Shop Ids are strings, while CompID below is an int.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 门店所在省份
        /// </summary>
        public string ShopProvince { get; set; }
        /// <summary>
        /// 门店所在城市
        /// </summary>
        public string ShopCity { get; set; }
        /// <summary>
        /// 门店所在镇区
        /// </summary>
        public string ShopArea { get; set; }
        /// <summary>
        /// 门店具体地址
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// 门店负责联系人姓名
        /// </summary>
        public string LinkMan { get; set; }
        /// <summary>
        /// 门店联系人的手机号
        /// </summary>
        public string LinkMobile { get; set; }
        /// <summary>
        /// 门店负责联系人的短信号(每日发送最少12条，每次扣两条)
        /// </summary>
        public decimal MessageNumber { get; set; }
        /// <summary>
        /// 门店负责联系人的彩信数
        /// </summary>
        public decimal MMSNumber { get; set; }
        /// <summary>
        /// 门店负责联系人的邮箱群发数
        /// </summary>
        public decimal MailVolumes { get; set; }
        /// <summary>
        /// 小票打印机
        /// </summary>
        public byte isPrint { get; set; }
        /// <summary>
        /// 小票打印纸头标题
        /// </summary>
        public string PrintTitle { get; set; }
        /// <summary>
        /// 小票打印纸上的手机号
        /// </summary>
        public string PrintMobile { get; set; }
        /// <summary>
        /// 小票打印纸上的脚注
        /// </summary>
        public string PrintFootnote { get; set; }
        /// <summary>
        /// jxc库存预警数量
        /// </summary>
        public decimal JxcInventoryAlarm { get; set; }
        /// <summary>
        ///创建时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// CompID is an int, unlike the string Ids of the shop itself.
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 是否为总店
        /// </summary>
        public byte IsMasterShop { get; set; }
        /// <summary>
        /// 行业ID
        /// </summary>
        public string IndustryId { get; set; }
        /// <summary>
        /// 打印联数
        /// </summary>
        private int _PrintNumber { get; set; }
        /// <summary>
        /// Both the getter and the setter raise any value below 1 to 1, so PrintNumber never reads
        /// less than 1. An unassigned backing field (int default 0) reads as 1, and setting 0 or -3
        /// stores 1. Setting 2 stores and returns 2. The getter also writes the corrected value
        /// back into _PrintNumber, so reading it changes the private state.
        /// </summary>
        public int PrintNumber { get { if (_PrintNumber < 1) { _PrintNumber = 1; } return _PrintNumber; } set { if (value < 1) { value = 1; } _PrintNumber = value; } }
    }

    /// <summary>
    /// IsMasterShop is an int here but a byte in ShopInfo_BraneTia. Copying between them needs a
    /// conversion.
    /// </summary>
    public class ShopInfoQyDto
    {
        public string Id { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 门店所在省份
        /// </summary>
        public string ShopProvince { get; set; }
        /// <summary>
        /// 门店所在城市
        /// </summary>
        public string ShopCity { get; set; }
        /// <summary>
        /// 门店所在镇区
        /// </summary>
        public string ShopArea { get; set; }
        /// <summary>
        /// 门店具体地址
        /// </summary>
        public string Address { get; set; }
        /// <summary>
        /// 门店负责联系人姓名
        /// </summary>
        public string LinkMan { get; set; }
        /// <summary>
        /// 门店联系人的手机号
        /// </summary>
        public string LinkMobile { get; set; }
        /// <summary>
        /// 是否总店
        /// </summary>
        public int IsMasterShop { get; set; }
        public long CreateTime { get; set; }

        /// <summary>
        /// staffCount is not on the other shop DTOs and has to be filled separately from the shop
        /// fields.
        /// </summary>
        public int staffCount { get; set; }
    }

    //开店有礼

    public class ShopDelayTime
    {
        public string ShopID { get; set; }
        public string ShopName { get; set; }
        public int DelayTime { get; set; }
    }


    /// <summary>
    /// State is an int flag per shop, so a batch result can report a different state for each shop.
    /// </summary>
    public class BatchOpenStorShopInfoDto
    {
        public string ShopID { get; set; }
        public string ShopName { get; set; }
        public int State { get; set; }
    }

    /// <summary>
    /// 门店展示 实体
    /// </summary>
    public class ShopAddressDto
    {
        //  一    门店标识   LuckEvent表对象引用   
        public string Id { get; set; }

        //  二    门店名称
        public string ShopName { get; set; }

        //  三    省份
        public string ShopProvince { get; set; }

        //  四    城市
        public string ShopCity { get; set; }

        //  五    区域
        public string ShopArea { get; set; }

        //  六    详细地址     LuckShopInfo表对应字段Address    
        public string Address { get; set; }


        /// <summary>
        /// These are the same decimal coordinate pair as on ShopUpdateDto.
        /// </summary>
        public decimal Lng { get; set; }
        public decimal Lat { get; set; }

        //  联系人
        public string LinkMan { get; set; }
        //  联系人手机号 LuckShopInfo表对应字段LinkMobile    门店端小程序编辑页面添加
        public string LinkMobile { get; set; }
    }

    /// <summary>
    /// 微商城搜索门店展示 实体
    /// </summary>
    public class WxShopDistanceDto : ShopAddressDto
    {
        /// <summary>
        /// idx is decimal here, while ShopSortByMap uses double.
        /// </summary>
        public decimal idx { get; set; }

        public string DoorPhoto { get; set; }

        /// <summary>
        /// This flag defaults to 1 on construction, so a result never explicitly assigned still
        /// reports 1, not 0.
        /// </summary>
        public int isInventory { get; set; } = 1;
    }



    /// <summary>
    /// 门店管理
    /// </summary>
    public class ShopManagerDto
    {
        /// <summary>
        /// 门店ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 操作员数量
        /// </summary>
        public int OperatorNum { get; set; }

        /// <summary>
        /// 到期时间
        /// </summary>
        public long ExpirationTime { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public int State { get; set; }

        /// <summary>
        /// 所属连锁ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        ///  支付终端号
        /// </summary>
        public string PayTerminalID { get; set; }

        /// <summary>
        /// 支付秘钥
        /// </summary>
        public string PaySignKey { get; set; }

        /// <summary>
        /// 第三方商户号
        /// </summary>
        public string PayMerchantCode { get; set; }

        /// <summary>
        /// 是否总店
        /// </summary>
        public int IsMasterShop { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 删除状态
        /// </summary>
        public int IsDelete { get; set; }

        /// <summary>
        /// 门面照
        /// </summary>
        public string DoorPhoto { get; set; }

        /// <summary>
        /// 短信签名
        /// </summary>
        public string SmsSign { get; set; }
    }


    /// <summary>
    /// 门店管理DTO
    /// </summary>
    public class ShopManagerInputDto
    {
        /// <summary>
        /// 集团编号
        /// </summary>
        public string CompCode { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }

        /// <summary>
        /// 门店地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 操作员数量
        /// </summary>
        public int OperatorNum { get; set; }
        /// <summary>
        /// 到期时间
        /// </summary>
        public long ExpirationTime { get; set; }
        /// <summary>
        /// 状态（0：正常 1：停用）
        /// </summary>
        public int State { get; set; }

        /// <summary>
        /// 商户门店号
        /// </summary>
        public string MerchantShopNum { get; set; }
    }

    /// <summary>
    /// 批量门店管理DTO
    /// </summary>
    public class BatchShopManagerInputDto
    {
        /// <summary>
        /// 集团编号
        /// </summary>
        public string CompCode { get; set; }

        /// <summary>
        /// 新增门店数量
        /// </summary>
        public int AddShopNum { get; set; }

        /// <summary>
        /// 到期时间
        /// </summary>
        public long ExpirationTime { get; set; }

        /// <summary>
        /// 状态（0：正常 1：停用）
        /// </summary>
        public int State { get; set; }
       
    }


    /// <summary>
    /// 门店更新记录DTO
    /// </summary>
    public class ShopManagerUpdateDto
    {
        /// <summary>
        /// 操作类型
        /// </summary>
        public int? OptType { get; set; }
        /// <summary>
        /// 集团编号
        /// </summary>
        public string CompCode { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 操作员数量
        /// </summary>
        public int? OperatorNum { get; set; }
        /// <summary>
        ///  到期时间
        /// </summary>
        public long? ExpirationTime { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public int? State { get; set; }

        /// <summary>
        /// 支付终端号
        /// </summary>
        public string PayTerminalID { get; set; }
        /// <summary>
        /// 支付签约密钥
        /// </summary>
        public string PaySignKey { get; set; }
        /// <summary>
        /// 支付商户号
        /// </summary>
        public string PayMerchantCode { get; set; }
    }


    /// <summary>
    /// 门店打印模板输出DTO
    /// </summary>
    public class ShopPrintTemplateOutputDto
    {
        /// <summary>
        /// 小票模板
        /// </summary>
        public TicketTemplateConfig TicketTemplate { get; set; }

        /// <summary>
        /// 云小票模板
        /// </summary>
        public TicketCloudTemplateConfig TicketCloudTemplate { get; set; }

        /// <summary>
        /// 三联单模板
        /// </summary>
        public TriplicateTemplateConfig TriplicateTemplate { get; set; }

        /// <summary>
        /// 后厨小票模板
        /// </summary>
        public TicketBackKitchenTemplateConfig TicketBackKitchenTemplate { get; set; }

        /// <summary>
        ///  打印数据设置
        /// </summary>
        public PrintSettingDto PrintSetting { get; set; }

        /// <summary>
        /// 是否私有模板
        /// </summary>
        public int IsPrivite { get; set; }
    }

    /// <summary>
    /// 打印数据设置DTO
    /// </summary>
    public class PrintSettingDto
    {
        /// <summary>
        /// Every print switch starts at 1. A new instance, or one built by a serializer that calls
        /// this constructor, keeps 1 for any field the input leaves out instead of int's default 0.
        /// If this constructor is removed, omitted fields fall back to 0.
        /// </summary>
        public PrintSettingDto()
        {
            GoodsConsume = 1;
            FastConsume = 1;
            RoomConsume = 1;
            MemRecharge = 1;
            MemCount = 1;
            MemReturn = 1;
            MemResting = 1;
            GiftExchange = 1;
            IntegralVariation = 1;
            MemDelay = 1;
            CashWithdrawal = 1;
            BalanceTransfer = 1;
        }

        /// <summary>
        /// 商品消费
        /// </summary>
        public int GoodsConsume { get; set; }

        /// <summary>
        /// 快餐点单
        /// </summary>
        public int FastConsume { get; set; }

        /// <summary>
        /// 房台消费
        /// </summary>
        public int RoomConsume { get; set; }

        /// <summary>
        /// 会员充值
        /// </summary>
        public int MemRecharge { get; set; }

        /// <summary>
        /// 会员计次充值
        /// </summary>
        public int MemCount { get; set; }
        /// <summary>
        /// 会员退款
        /// </summary>
        public int MemReturn { get; set; }

        /// <summary>
        /// 会员挂帐
        /// </summary>
        public int MemResting { get; set; }

        /// <summary>
        /// 会员积分兑换
        /// </summary>
        public int GiftExchange { get; set; }

        /// <summary>
        /// 会员积分变动
        /// </summary>
        public int IntegralVariation { get; set; }

        /// <summary>
        /// 会员有效期变动
        /// </summary>
        public int MemDelay { get; set; }

        /// <summary>
        /// 会员提现
        /// </summary>
        public int CashWithdrawal { get; set; }

        /// <summary>
        /// 会员余额互转
        /// </summary>
        public int BalanceTransfer { get; set; }
    }

    /// <summary>
    /// The templates and print settings arrive here as strings, while ShopPrintTemplateOutputDto
    /// exposes typed config objects. Converting between the two is left to the caller.
    /// </summary>
    public class ShopPrintTemplateInputDto
    {
        /// <summary>
        /// 小票模板
        /// </summary>
        public string TicketTemplate { get; set; }

        /// <summary>
        /// 云小票模板
        /// </summary>
        public string TicketCloudTemplate { get; set; }

        /// <summary>
        /// 三联单模板
        /// </summary>
        public string TriplicateTemplate { get; set; }

        /// <summary>
        ///  打印数据设置
        /// </summary>
        public string PrintSetting { get; set; }

        /// <summary>
        /// 是否私有模板
        /// </summary>
        public int IsPrivite { get; set; }

        /// <summary>
        /// 修改是否同步外门店
        /// </summary>
        public int IsSynchronization { get; set; }
    }

    /// <summary>
    /// Only the ticket template is carried. Cloud, triplicate, kitchen and print settings are
    /// absent from this API shape.
    /// </summary>
    public class APIShopPrintTemplateInputDto
    {
        /// <summary>
        /// 小票模板
        /// </summary>
        public TicketTemplateConfig TicketTemplate { get; set; }
    }

    /// <summary>
    /// This mirrors the input type above and returns only the ticket template.
    /// </summary>
    public class APIShopPrintTemplateOutputDto
    {
        /// <summary>
        /// 小票模板
        /// </summary>
        public TicketTemplateConfig TicketTemplate { get; set; }
    }

    /// <summary>
    /// 记录信息操作DTO
    /// </summary>
    public class ShopSmsChangeLogDto
    {
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// 操作类型（1：发送 2：重置 3：撤回）
        /// </summary>
        public int OptionType { get; set; }
        /// <summary>
        /// 开始短信数
        /// </summary>
        public int StartSMS { get; set; }
        /// <summary>
        /// 变化数
        /// </summary>
        public int ChangeNum { get; set; }
        /// <summary>
        /// 变化后短信数
        /// </summary>
        public int EndSMS { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 时间
        /// </summary>
        public long CreateTime { get; set; }
    }

    /// <summary>
    /// 查询短信操作记录DTO
    /// </summary>
    public class ShopSmsChangeLogSearchDto
    {
        /// <summary>
        /// 操作类型（1：发送 2：重置 3：撤回）
        /// </summary>
        public string OptionType { get; set; }

        /// <summary>
        /// Btime and Etime are strings, unlike the long CreateTime on ShopSmsChangeLogDto. They
        /// must be parsed before comparing.
        /// </summary>
        public string Btime { get; set; }

        public string Etime { get; set; }

        /// <summary>
        /// OptionType in this search DTO is a string, while the log records it as an int.
        /// </summary>
        public string ShopID { get; set; }
    }

    /// <summary>
    /// 短信发送表 Luck_CompMarketingSMSLog  dto 用于SMS相关接口返回数据
    /// </summary>
    public class CompMarketingsmslogDTO
    {
        /// <summary>
        /// 主键（自增型）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None)]
        public long Id { get; set; }
        /// <summary>
        /// 集团ID
        /// </summary>
        public int CompId { get; set; }
        /// <summary>
        /// 是否已点击（0-未点击；1-已点击）
        /// </summary>
        public int IsClick { get; set; }
        /// <summary>
        /// 是否已发送（0-未发送；1-已发送）
        /// </summary>
        public int IsSend { get; set; }
        /// <summary>
        /// 是否已提醒（0-未提醒；1-提醒）
        /// </summary>
        public int IsAlert { get; set; }
        /// <summary>
        /// 操作时间
        /// </summary>
        public long PopUpTime { get; set; }
        /// <summary>
        /// 操作人
        /// </summary>
        public string User { get; set; }

    }
}
