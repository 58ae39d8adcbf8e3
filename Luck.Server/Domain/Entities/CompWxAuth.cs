using Luck.Common.Core;

namespace Luck.Server.Domain.Entities
{
	/// <summary>
	/// 商家第三方微信应用(公众平台等)绑定表
	/// </summary>
	public class CompWxAuth : EntityBase
	{
		/// <summary>
		/// QRCode starts as an empty string so a new binding never carries null into a non-null
		/// column or string use.
		/// </summary>
		public CompWxAuth()
		{
			QRCode = string.Empty;
		}
		/// <summary>
		/// 商家ID
		/// </summary>
		public int CompID { get; set; }

		/// <summary>
		/// 微信公众平台号apppid
		/// </summary>
		public string AuthorizerAppID { get; set; }

		/// <summary>
		/// 原始wxid
		/// </summary>
		public string OriginalAppID { get; set; }

		/// <summary>
		/// 公众平台二维码
		/// </summary>
		public string QRCode { get; set; }

		/// <summary>
		/// 昵称
		/// </summary>
		public string NickName { get; set; }

		/// <summary>
		/// 平台类型(0：微信小程序 1:公众服务平台 )
		/// </summary>
		public string ServiceType { get; set; }

		/// <summary>
		/// 平台认证信息(0未认证 1已认证)
		/// </summary>
		public string VerifyType { get; set; }

		/// <summary>
		/// 授权时间
		/// </summary>
		public long AuthorizedTime { get; set; }
		/// <summary>
		/// 主待操作
		/// </summary>
		public string PrincipalName { get; set; }
		/// <summary>
		/// 公众号微信号
		/// </summary>
		public string Alias { get; set; }
		/// <summary>
		/// 授权类型(0:独立授权(收钱吧) 1:委托授权)
		/// </summary>
		public int AuthType { get; set; }
		/// <summary>
		/// 微信消息授权(0:所有平台，1:只开放给自己，自己的其它项目使用)
		/// </summary>
		public int AuthPlat { get; set; }
		/// <summary>
		/// 是否删除
		/// </summary>
		public int IsDelete { get; set; }
		/// <summary>
		/// 删除时间
		/// </summary>
		public long? DeleteTime { get; set; }
		/// <summary>
		/// 删除用户
		/// </summary>
		public int DeleteUid { get; set; }

	}
}
