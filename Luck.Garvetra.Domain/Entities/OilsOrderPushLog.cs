using Luck.Common.Core;

namespace Luck.Garvetra.Domain.Entities;

/// <summary>
///     加油订单推送失败日志
/// </summary>
public class OilsOrderPushLog : EntityBase<string>
{
    /// <summary>
    /// 推送人账户
    /// </summary>        
    public string PushUID { get; set; }

    /// <summary>
    /// 推送内容
    /// </summary>        
    public string PushContent { get; set; }

    /// <summary>
    /// 推送参数
    /// </summary>        
    public string PushData { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>        
    public long CreateTime { get; set; }

    /// <summary>
    /// 账户公司ID
    /// </summary>        
    public int CompID { get; set; }

    /// <summary>
    /// 状态,0:失败,1:成功
    /// </summary>        
    public int State { get; set; }

    /// <summary>
    /// 失败消息
    /// </summary>        
    public string ErrMsg { get; set; }
    /// <summary>
    /// 推送方式，0：微信推送 1：极光推送
    /// </summary>  
    public int  PushType { get; set; }
    /// <summary>
    /// 极光 标识
    /// </summary>
    public string    AppKey { get; set; }
    /// <summary>
    /// 极光包名
    /// </summary>
    public string PackageName { get; set; }
}
