namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     会员实体
/// </summary>
public class MemCard : GarvetraEntityBase
{
    /// <summary>
    /// 會員卡號
    /// </summary>        
    public string CardID { get; set; }

    /// <summary>
    /// 姓名
    /// </summary>        
    public string CardName { get; set; }

    /// <summary>
    /// 手機號碼
    /// </summary>        
    public string Mobile { get; set; }

    /// <summary>
    /// 會員級別
    /// </summary>        
    public string LevelID { get; set; }

    /// <summary>
    /// 店舖編號
    /// </summary>        
    public string ShopID { get; set; }

    /// <summary>
    /// 密碼
    /// </summary>        
    public string PassWord { get; set; }

    /// <summary>
    /// 性別:0無，1男，2女
    /// </summary>        
    public int Sex { get; set; }

    /// <summary>
    /// 身份證號碼
    /// </summary>        
    public string IdentityCode { get; set; }

    /// <summary>
    /// 0公历 1农历 3阳历闰月 4阴历闰月
    /// </summary>        
    public int BirthdayType { get; set; }

    /// <summary>
    /// 生日年
    /// </summary>        
    public int BirthdayYear { get; set; }

    /// <summary>
    /// 生日月
    /// </summary>        
    public int BirthdayMonth { get; set; }

    /// <summary>
    /// 生日日
    /// </summary>        
    public int BirthdayDay { get; set; }

    /// <summary>
    /// 卡狀態0正常,1已挂失,2已消卡,3已禁用
    /// </summary>        
    public int State { get; set; }

    /// <summary>
    /// 到期日期
    /// </summary>        
    public long PassDate { get; set; }

    /// <summary>
    /// 介紹人編碼
    /// </summary>        
    public string Referer { get; set; }

    /// <summary>
    /// 介紹人會員卡號
    /// </summary>        
    public string RefererCardID { get; set; }

    /// <summary>
    /// 介紹人姓名
    /// </summary>        
    public string RefererName { get; set; }

    /// <summary>
    /// 擴展樹
    /// </summary>        
    public string ExtTree { get; set; }

    /// <summary>
    /// 會員推薦導購
    /// </summary>        
    public string Staff { get; set; }

    /// <summary>
    /// 導購員姓名
    /// </summary>        
    public string StaffName { get; set; }

    /// <summary>
    /// 地址
    /// </summary>        
    public string Address { get; set; }

    /// <summary>
    /// 头像URL
    /// </summary>        
    public string Avatar { get; set; }

    /// <summary>
    /// 備註
    /// </summary>        
    public string Remark { get; set; }

    /// <summary>
    /// 储值卡余额
    /// </summary>        
    public decimal CardMoney { get; set; }

    /// <summary>
    /// 车牌号
    /// </summary>        
    public string PlateNumber { get; set; }

    /// <summary>
    /// 注册来源备注
    /// </summary>        
    public int RegSource { get; set; }

    /// <summary>
    /// 外部会员卡号
    /// </summary>        
    public string OutCardID { get; set; }

    /// <summary>
    /// 微信号
    /// </summary>        
    public string WeChatCode { get; set; }

    /// <summary>
    /// 是否绑定微信
    /// </summary>        
    public int IsBindWeChat { get; set; }

    /// <summary>
    /// 刷卡积分
    /// </summary>        
    public int SwingCardPoint { get; set; }
}
