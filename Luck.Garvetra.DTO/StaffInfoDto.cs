using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Data.Enums;
using Luck.Common.Core;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 员工Base实体
    /// </summary>
    public class StaffInfoBaseDto
    {
        /// <summary>
        /// ClassName is duplicated here alongside StaffClassId and must be kept in step with it
        /// when filled.
        /// </summary>
        public string Id { get; set; }

        public string StaffClassId { get; set; }

        public string StaffName { get; set; }

        public int Sex { get; set; }

        public string ClassName { get; set; }
    }

    /// <summary>
    /// 员工管理输出实体
    /// </summary>
    public class StaffInfoOutputDto
    {
        /// <summary>
        /// ClassId and ShopId here correspond to ClassID and ShopID on CreateStaffInfoInputDto. The
        /// differing case matters for case-sensitive mapping.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 分类ID
        /// </summary>
        public string ClassId { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopId { get; set; }

        /// <summary>
        /// 分类名称
        /// </summary>
        public string ClassName { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        public string ShopName { get; set; }

        /// <summary>
        /// 企业集团名称
        /// </summary>
        public string CompName { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        public string StaffName { get; set; }

        /// <summary>
        /// 电话号码
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// 家庭住址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 能否登录
        /// </summary>
        public int IsReg { get; set; }

        /// <summary>
        /// 能否销售
        /// </summary>
        public int IsSales { get; set; }

        /// <summary>
        /// 能否前台收银
        /// </summary>
        public int IsPay { get; set; }

        /// <summary>
        /// 能否点单
        /// </summary>
        public int IsCount { get; set; }

        /// <summary>
        /// IsCombo is a byte while the other permission flags are int, so mapping it needs its own
        /// conversion.
        /// </summary>
        public byte IsCombo { get; set; }

        /// <summary>
        /// 是否参与消费
        /// </summary>
        public int IsOils { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreateTime { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        public int Sex { get; set; }

        /// <summary>
        /// 微信openid
        /// </summary>
        public string OpenID { get; set; }

        /// <summary>
        /// 是否删除
        /// </summary>
        public int IsDelete { get; set; }

        /// <summary>
        /// 归属员工
        /// </summary>
        public string AscriptionUserID { get; set; }

        /// <summary>
        /// 归属员工名称
        /// </summary>
        public string AscriptionUserName { get; set; }

        /// <summary>
        /// 计次卡提成方式
        /// </summary>
        public string AutomaticCommissionType { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Described { get; set; }
    }

    /// <summary>
    /// 查询员工
    /// </summary>
    public class SearchStaffDto
    {
        /// <summary>
        /// 部门分类ID
        /// </summary>
        public string StaffClassId { get; set; }
        /// <summary>
        /// ShopID is an optional filter like StaffClassId, and null means it was not supplied.
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        public string StaffName { get; set; }

    }

    /// <summary>
    /// 新增编辑员工入参
    /// </summary>
    public class CreateStaffInfoInputDto
    {
        public string Id { get; set; }

        /// <summary>
        /// 分类ID
        /// </summary>
        [Required(AllowEmptyStrings = false, ErrorMessage = "必须选择一个分类")]
        public string ClassID { get; set; }

        /// <summary>
        /// The pattern allows 1 to 20 characters, each an ASCII letter, digit, underscore, or CJK
        /// ideograph in U+4E00 to U+9FFF. For example "张三_01" passes, while "张 三" fails on the
        /// space and 21 characters fail on length. RegularExpressionAttribute treats null or empty
        /// as valid, so the Required attribute below is what rejects a missing name.
        /// </summary>
        [RegularExpression(@"^[a-zA-Z0-9_\u4e00-\u9fff]{1,20}$", ErrorMessage = "必须是1-20位字母,数字,汉字,下划线")]
        [Required(AllowEmptyStrings = false, ErrorMessage = "请输入用户名")]
        [DisplayName("姓名")]
        public string StaffName { get; set; }

        /// <summary>
        /// A valid number has 11 digits: a leading 1, then 3 to 9, then nine more digits. For
        /// example 13800000000 passes and 12800000000 fails. This property has no Required
        /// attribute, so a null or empty Mobile passes validation.
        /// </summary>
        [RegularExpression(@"^1[3456789]\d{9}$", ErrorMessage = "手机号码不正确")]
        public string Mobile { get; set; }

        public string Address { get; set; }

        /// <summary>
        /// 能否登录
        /// </summary>
        public int IsReg { get; set; }

        /// <summary>
        /// 能否销售
        /// </summary>
        public int IsSales { get; set; }

        /// <summary>
        /// 能否前台收银
        /// </summary>
        public int IsPay { get; set; }

        /// <summary>
        /// 能否点单
        /// </summary>
        public int IsCount { get; set; }
        /// <summary>
        /// IsCombo is a byte here as in StaffInfoOutputDto.
        /// </summary>
        public byte IsCombo { get; set; }

        /// <summary>
        /// 所属门店
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 是否参与提成
        /// </summary>
        public int IsOils { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        public int Sex { get; set; }

        /// <summary>
        /// 归属员工ID
        /// </summary>
        public string AscriptionUserID { get; set; }

        /// <summary>
        /// 计次卡提成方式更新
        /// </summary>
        public string AutomaticCommissionType { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Described { get; set; }
    }

    /// <summary>
    /// 员工分类与员工对应关系
    /// </summary>
    public class StaffTreeDto
    {
        public string Id { get; set; }

        /// <summary>
        /// 类名
        /// </summary>
        public string ClassName { get; set; }
        /// <summary>
        /// Staffs has no initializer, so it is null until assigned. Callers must check before
        /// enumerating.
        /// </summary>
        public List<StaffInfoBaseDto> Staffs { get; set; }
    }

    /// <summary>
    /// 员工人员搜索
    /// </summary>
    public class SearchStaffInfoDto
    {
        /// <summary>
        /// page and rows are plain ints with no lower bound, so 0 or negative values reach the
        /// caller unchanged.
        /// </summary>
        public int page { get; set; }

        public int rows { get; set; }

        public string staffName { get; set; }

        public string shopId { get; set; }
       
    }

    /// <summary>
    /// 员工人员搜索结果
    /// </summary>
    public class SearchStaffInfoResultDto
    {
        /// <summary>
        /// 用户与员工关系ID
        /// </summary>
        public string StaffId { get; set; }

        public string StaffMasterId { get; set; }

        public string ShopId { get; set; }

        public string MasterId { get; set; }

        public string ShopName { get; set; }

        public string StaffName { get; set; }

        public int Role { get; set; }


        /// <summary>
        /// This property is read-only and recomputed from Role on every read by casting Role to
        /// WechatRoleEnum. Assigning to it is impossible, so changing the displayed role means
        /// changing Role. C# allows the cast for any int, including values that match no member of
        /// the enum.
        /// </summary>
        public string RoleCh { get { return LuckEnumUtil.ConvertToDesc((WechatRoleEnum)Role); } }
        public string UserAccount { get; set; }
    }

    /// <summary>
    /// 指定员工
    /// </summary>
    public class OptionUserMasterDto
    {
        public int Role { get; set; }

        /// <summary>
        /// 用户与员工关系ID
        /// </summary>
        public string StaffMasterId { get; set; }

        public string MasterId { get; set; }
        public string StaffId { get; set; }

        public string ShopID { get; set; }
    }


    /// <summary>
    /// 员工编辑 传递小程序Openid
    /// </summary>
    public class OptionUserMasterCheckDto
    {
        public int Role { get; set; }

        /// <summary>
        /// 用户与员工关系ID
        /// </summary>
        public string StaffMasterId { get; set; }

        public string MasterId { get; set; }

        public string StaffId { get; set; }

        public string ShopID { get; set; }
        // 企业微信接口
        public string QyUserid { get; set; }
        public string QyCorpid { get; set; }
        public string Openid { get; set; }
    }

    /// <summary>
    /// 售后回访搜索
    /// </summary>
    public class SearchReturnVisitDto
    {
        /// <summary>
        /// Nullable times let either end of the range be left open.
        /// </summary>
        public DateTime? STime { get; set; }

        public DateTime? ETime { get; set; }

        public string Key { get; set; }

        public int Classify { get; set; }

        public int rows { get; set; }

        public int page { get; set; }

        public string shopId { get; set; }

        public string MasterId { get; set; }
    }

    /// <summary>
    /// 售后回访详情搜索
    /// </summary>
    public class SearchReturnVisitDetailDto
    {
        public string ReturnVisitId { get; set; }

        /// <summary>
        /// rows and page are unchecked ints, as on SearchReturnVisitDto.
        /// </summary>
        public int rows { get; set; }

        public int page { get; set; }
    }


    /// <summary>
    /// 个人中心查询DTO
    /// </summary>
    public class StaffCenterDto
    {
        /// <summary>
        /// The nested StaffInfo is null unless assigned.
        /// </summary>
        public StaffInfoOutputDto StaffInfo { get; set; }
        /// <summary>
        /// 今日销售提成金额
        /// </summary>
        public string TodayAmount { get; set; }

        /// <summary>
        ///今月销售提成金额
        /// </summary>
        public string MonthAmount { get; set; }

        /// <summary>
        /// CustomerNum is an int count, while the amounts above are strings.
        /// </summary>
        public int CustomerNum { get; set; }
    }


    //  提成-会员卡-员工重复 某员工提成信息和本次操作输入的重复会员卡信息
    public class CommissionRepeatStaffInfoDto
    {
        /// <summary>
        /// 会员卡售卡操作类型 新购 续充 激活
        /// </summary>
        public string CommissionType { get; set; }
        /// <summary>
        /// 会员卡重复的员工id，以逗号','隔开
        /// </summary>
        public string RepeatStaff { get; set; }
    }

    /// <summary>
    /// 售卡或售后卡dto
    /// </summary>
    public class SaleCardOrTopUpDto
    {
        /// <summary>
        /// Other is read according to OtherUnit. OtherUnit 0 means Other is a fixed amount, and 1
        /// means a percentage, so Other = 5 is either 5 or 5 percent depending on OtherUnit.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 提成方式
        /// </summary>
        public int ComissionModel { get; set; }

        /// <summary>
        /// 所属门店
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 员工分类
        /// </summary>
        public string StaffClassID { get; set; }

        /// <summary>
        /// 会员分类
        /// </summary>
        public string MemLevelID { get; set; }

        /// <summary>
        /// 提成金额(或百分百)
        /// </summary>
        public decimal Other { get; set; }
        /// <summary>
        /// 金额选项(0 金额 1 百分比)
        /// </summary>
        public int OtherUnit { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }

}
