using System;

namespace Luck.Server.DTO
{
    /// <summary>
    /// 店铺设置
    /// </summary>
    public class GroupBuyAdvertDto
    {
        /// <summary>
        /// IsGroupBuyingAdvert is an int, but the submit-form flag below is a string, so compare it
        /// as text.
        /// </summary>
        public int IsGroupBuyingAdvert { get; set; }
        public string GroupBuyingAdvertTitle { get; set; }
        public string GroupBuyingAdvertUrl { get; set; }
        public string GroupBuyingAdvertImage { get; set; }
        public string IsGroupBuyingAdvertSubmitForm { get; set; }
    }
    /// <summary>
    /// 公共库，创建新店铺参数
    /// </summary>
    public class CompInfoDto
    {
        /// <summary>
        /// Other fields keep their type defaults; PassDate, for example, starts as
        /// DateTime.MinValue.
        /// </summary>
        public CompInfoDto()
        {
            //默认的为0 请重新赋值，设置跟下面的对应
            KefuID = 0;
        }
        /// <summary>
        /// ID is a string here but an int on CompInfo and CompInfoOutDto, so convert when copying.
        /// </summary>
        public string ID { get; set; }
        public string CompCode { get; set; }
        public string CompName { get; set; }
        public string Province { get; set; }
        public string City { get; set; }
        public string Area { get; set; }
        public string CompAddress { get; set; }
        public string LinkName { get; set; }
        public string LinkMobile { get; set; }
        public int DBServerID { get; set; }
        public DateTime PassDate { get; set; }
        public int UserNum { get; set; }
        public int Type { get; set; }
       /// <summary>
       /// 版本类型:0 新版小程序，1旧版小程序
       /// </summary>
        public int VersionType { get; set; }
        public string Content { get; set; }
        public string InterfaceKey { get; set; }
        /// <summary>
        /// 0自然注册
        ///-1销售注册
        ///-2助手注册
        /// </summary>
        public string AgentAccount { get; set; }
        /// <summary>
        /// 当是销售注册时,此键无用
        /// </summary>
        public int SystemType { get; set; }
        /// <summary>
        /// 0、是两端来单自己注册(官网)
        /// 1、是小程序来的单
        /// 2、	指派
        /// 3、管理后台(客服入驻)
        /// 4 两端(通用)
        /// 5、摸金宝
        /// </summary>
        public int RegSource { get; set; }
        /// <summary>
        /// 版本标记
        /// </summary>
        public string AgentTag { get; set; }
        /// <summary>
        /// 版本名称
        /// </summary>
        public string VersionName { get; set; }
      /// <summary>
      /// 客服ID
      /// </summary>
        public int KefuID { get; set; }
        /// <summary>
        /// 客服名称
        /// </summary>
        public string KefuName { get; set; }
    }
    /// <summary>
    /// 获取店铺信息
    /// </summary>
    public class CompInfoOutDto
    {
        /// <summary>
        /// Trimmed view of a store with only ID, code, name and channel tag.
        /// </summary>
        public int ID { get; set; }
        /// <summary>
        /// 店铺标示
        /// </summary>
        public string CompCode { get; set; }
        /// <summary>
        /// 店铺名称
        /// </summary>
        public string CompName { get; set; }
        /// <summary>
        /// 渠道标记
        /// </summary>
        public string AgentTag { get; set; }
    }
    /// <summary>
    /// Pairs a store code with its version name, interface address and key.
    /// </summary>
    public class CompVersion
    {
        /// <summary>
        /// 店铺标识
        /// </summary>
        public string CompCode { get; set; }
        /// <summary>
        /// 版本名称
        /// </summary>
        public string VersionName { get; set; }
        /// <summary>
        /// 店铺网址
        /// </summary>
        public string InterfaceUrl { get; set; }
        /// <summary>
        /// 店铺Key
        /// </summary>
        public string InterfaceKey { get; set; }
        /// <summary>
        /// 店铺图片
        /// </summary>
        public string ImageUrl { get; set; }
    }

    /// <summary>
    /// 版本管理数据库实体
    /// </summary>
    public class tbl_v8_version
    {
        /// <summary>
        /// Version row with audit fields; the create, modify and delete times are long numbers that
        /// read 0 when unset.
        /// </summary>
        public int Id { get; set; }
        public string VersionName { get; set; }
        public int State { get; set; }
        /// <summary>
        /// IsDelete marks removal; DeleteTime and DeleteUid stay 0 until a delete fills them.
        /// </summary>
        public int IsDelete { get; set; }
        public int CreateUid { get; set; }
        public long CreateTime { get; set; }
        public long ModifyTime { get; set; }
        public int ModifyUid { get; set; }
        public long DeleteTime { get; set; }
        public int DeleteUid { get; set; }
        /// <summary>
        /// Both prices are decimal, so money values stay exact.
        /// </summary>
        public decimal LifetimePrice { get; set; }
        public decimal AnnualPrice { get; set; }
        /// <summary>
        /// 测试版本
        /// </summary>
        public int IsTest { get; set; }
        /// <summary>
        /// 渠道
        /// </summary>
        public string AgentTag { get; set; }
        /// <summary>
        /// 权限
        /// </summary>
        public string Permissions { get; set; }

        /// <summary>
        /// 版本Logo
        /// </summary>
        public string VersionLogo { get; set; }
        /// <summary>
        /// 版本简介
        /// </summary>
        public string VersionRemark { get; set; }
        /// <summary>
        /// 解绑定按钮是否显示：0显示、1隐藏
        /// </summary>
        public int IsSelfReg { get; set; }

        /// <summary>
        /// 数据服务
        /// </summary>
        public string DataID { get; set; }

        /// <summary>
        /// 扩展权限的标记位
        /// </summary>
        public int VersionFlag { get; set; }
        /// <summary>
        /// 版本标识
        /// </summary>
        public string VersionIdentification { get; set; }
    }
}
