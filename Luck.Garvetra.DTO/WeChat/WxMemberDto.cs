using System.Collections.Generic;
using System.Runtime.Serialization;
using Luck.Server.DTO;
using Luck.Server.Filter;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Core.ExcelExport.Config;
using Luck.Garvetra.Core.PageExcelOutput.DataSourceParame;

namespace Luck.Garvetra.DTO.WeChat
{
    /// <summary>
    /// 小程序 会员输入参数 数据传输对象
    /// </summary>
    public class WxMemberInputDto
    {
        /// <summary>
        /// 应用类型（1=会员小程序 2=商家小程序3=公众号）
        /// </summary>
        public int AppType { get; set; }
        
        /// <summary>
        /// 应用ID
        /// </summary>
        public string AppID { get; set; }

        /// <summary>
        /// 用户标示
        /// </summary>
        public string OpenID { get; set; }

        /// <summary>
        /// 用户Id
        /// </summary>
        public string MemID { get; set; }
    }

    /// <summary>
    /// Wx 会员删除dto
    /// </summary>
    public class WxMemberDeleteDto
    {
        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemID { get; set; }
    }



    /// <summary>
    ///  微信 会员注册配置 数据传输对象
    /// </summary>
    [DataContract]
    public class WxMemRegConfigOutputDto
    {
        /// <summary>
        /// 1 when the field is custom and CustomfieldId applies.
        /// </summary>
        [DataMember]
        public int IsCustomfield { get; set; }

        /// <summary>
        /// Custom field key; used only when IsCustomfield is 1.
        /// </summary>
        [DataMember]
        public string CustomfieldId { get; set; }

        /// <summary>
        /// Field display name.
        /// </summary>
        [DataMember]
        public string ItemName { get; set; }

        /// <summary>
        /// Reserved field English name for built-in fields.
        /// </summary>
        [DataMember]
        public string ItemEshName { get; set; }

        /// <summary>
        /// 0 optional, 1 required.
        /// </summary>
        [DataMember]
        public int IsRequired { get; set; }

        /// <summary>
        /// 0 string, 1 integer, 2 decimal.
        /// </summary>
        [DataMember]
        public int ItemType { get; set; }
      
    }

    /// <summary>
    /// Sign-up field config with the member's entered value.
    /// </summary>
    public class WxMemRegConfigByRegDto
    {
        /// <summary>
        /// 1 when the field is custom.
        /// </summary>
        public int IsCustomfield { get; set; }

        /// <summary>
        /// Custom field key.
        /// </summary>
        public string CustomfieldId { get; set; }

        /// <summary>
        /// Field display name.
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// Reserved field English name.
        /// </summary>
        public string ItemEshName { get; set; }

        /// <summary>
        /// 0 optional, 1 required.
        /// </summary>
        public int IsRequired { get; set; }

        /// <summary>
        /// 0 string, 1 integer, 2 decimal; FieldValue should parse to this type.
        /// </summary>
        public int ItemType { get; set; }


        /// <summary>
        /// Entered value as text whatever the ItemType.
        /// </summary>
        public string FieldValue { get; set; }
    }


    /// <summary>
    ///微信会员注册输入 数据传输对象
    /// </summary>
    public class WxMemRegInputDto
    {
        /// <summary>
        /// 会员开通方式（1=微信开通）
        /// </summary>
        public int MemShopType { get; set; }

        /// <summary>
        /// 选定注册门店ID
        /// </summary>
        public string MemShop { get; set; }

        /// <summary>
        /// 注册方式（1=微信CodeWeChatController 2=手机联系方式（手机、固定电话、ICCard） 3=三方登录方式  ）
        /// </summary>
        public int RegisterType { get; set; }

        /// <summary>
        /// 会员注册配置
        /// </summary>
        public List<WxMemRegConfigInputDto> WxMemRegConfigDto { get; set; }
    }

    /// <summary>
    /// Wx会员选填配置Dto
    /// </summary>
    public class WxMemRegConfigInputDto
    {
        /// <summary>
        ///  是否自定义字段
        /// </summary>
        public int IsCustomfield { get; set; }

        /// <summary>
        /// 所选定义字段ID
        /// </summary>
        public string CustomfieldId { get; set; }

        /// <summary>
        /// 字段显示名称
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 系统保留字段英文名称
        /// </summary>
        public string ItemEshName { get; set; }

        /// <summary>
        /// 是否必填（0=非必填 1=必填）
        /// </summary>
        public int IsRequired { get; set; }

        /// <summary>
        /// 属性类型（0=字符串 1=整数 2=小数）
        /// </summary>
        public int ItemType { get; set; }
    }
}
