using System.Collections.Generic;
using System.Data.Common;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 计费规则模板
    /// </summary>	
    public class RoomChargeRule
    {
        /// <summary>
        /// ID
        /// </summary>
        public string id { get; set; }
        /// <summary>
        /// 规则名称
        /// </summary>
        public string rule_name { get; set; }
        /// <summary>
        /// 是否赠送积分0赠送 1不赠送
        /// </summary>
        public int is_member_point { get; set; }
        /// <summary>
        /// 是否活动模板|0否|1是
        /// </summary>
        public int is_activity { get; set; }
        /// <summary>
        /// 是否开启会员折扣0是 1否
        /// </summary>
        public int is_member_price { get; set; }
        /// <summary>
        /// 起步时间
        /// </summary>
        public int start_minute { get; set; }
        /// <summary>
        /// 起步价
        /// </summary>
        public decimal start_money { get; set; }
        /// <summary>
        /// 会员价
        /// </summary>
        public decimal member_money { get; set; }
        /// <summary>
        /// 会员级别|阶梯消费|0|否|1|是
        /// </summary>
        public string level_money { get; set; }
        /// <summary>
        ///  是否开启打钟提醒0代表不提醒1代表提醒
        /// </summary>
        public int open_reminder { get; set; }
        /// <summary>
        ///  提醒时间
        /// </summary>
        public int reminder_minute { get; set; }
        /// <summary>
        /// 计费方式0=>按半小时结算1=>按时间区间结算
        /// </summary>
        public int charge_type { get; set; }
        /// <summary>
        /// 跨时段缴费方式0:按高收费 1:按实际时段收费
        /// </summary>
        public int multi_time_type { get; set; }
        /// <summary>
        /// 按半小时结算的话,charge_rule必须存在值，说明：数据结构为JSON数据
        ///{0:{"money":15,"member_level":[{"level":1,"money":15},{"level":2,"money":15},{"level":3,"money":15}],"member_money":15},1:{"money":15,"member_level":[{"level":1,"money":1
        /// </summary>
        public string charge_rule { get; set; }
        /// <summary>
        /// 超出部分收费方式0=>不跨段超时收费,1=>到整点收费2=>超出部分按照固定时间段收费
        /// </summary>
        public int charge_exceed_type { get; set; }
        /// <summary>
        /// 超出时间区间段开始
        /// </summary>
        public int charge_exceed_interval_start { get; set; }
        /// <summary>
        /// 超出时间区间段终止
        /// </summary>
        public int charge_exceed_interval_to { get; set; }
        /// <summary>
        /// 超出时间区间段下一个区间开始
        /// </summary>
        public int charge_exceed_interval_end { get; set; }
        /// <summary>
        /// 跨段超时收费方式0=> 不收费1=>按半小时收费2=>按固定时间段收费
        /// </summary>
        public int charge_cross_type { get; set; }
        /// <summary>
        /// 跨时段超时收费时长,分钟
        /// </summary>
        public int charge_minute { get; set; }
        /// <summary>
        /// 跨时段超出收费金额
        /// </summary>
        public decimal charge_money { get; set; }
        /// <summary>
        /// 跨段超出收费会员价金额
        /// </summary>
        public decimal charge_member_money { get; set; }
        /// <summary>
        /// 跨段超出收费阶梯会员级别价格
        /// </summary>
        public string charge_level_money { get; set; }
        /// <summary>
        /// 间接使用的id，为了不影响修改规则，这个规则可能有时段定价的表存在多条数据
        /// </summary>
        public string rule_id { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string shop_id { get; set; }
        /// <summary>
        /// 租户ID
        /// </summary>
        public string compId { get; set; }
        /// <summary>
        /// 修改版本号
        /// </summary>
        public int revision { get; set; }
        /// <summary>
        /// 创建人唯一编号
        /// </summary>
        public string create_uid { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public long create_time { get; set; }
        /// <summary>
        /// 修改人
        /// </summary>
        public string modify_uid { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        public long modify_time { get; set; }
        /// <summary>
        /// 删除状态标识0未删除1已删除
        /// </summary>
        public int is_delete { get; set; }
        /// <summary>
        /// 删除操作员
        /// </summary>
        public string delete_uid { get; set; }
        /// <summary>
        /// 删除时间
        /// </summary>
        public long delete_time { get; set; }
    }

    /// <summary>
    /// 阶梯会员Dto
    /// </summary>
    public class RoomChargeRuleLevelMoney
    {
        /// <summary>
        /// 阶梯级别
        /// </summary>
        public string level { get; set; }
        /// <summary>
        /// 阶梯金额
        /// </summary>
        public decimal money { get; set; }
    }

    /// <summary>
    /// 计费规则模板类型一Dto
    /// </summary>
    public class RoomChargeRuleTypeDto
    {
        /// <summary>
        /// 会员价金额
        /// </summary>
        public decimal memberMoney { get; set; }
        /// <summary>
        /// 普通价金额
        /// </summary>
        public decimal money { get; set; }
        /// <summary>
        /// 阶梯会员Dto
        /// </summary>
        public List<RoomChargeRuleLevelMoney> memberLevel { get; set; }
    }

    /// <summary>
    /// 计费规则模板类型二Dto
    /// </summary>
    public class RoomChargeRuleTypeTwoDto
    {
        /// <summary>
        /// 计费时长
        /// </summary>
        public int hour { get; set; }
        /// <summary>
        /// 会员价金额
        /// </summary>
        public decimal memberMoney { get; set; }
        /// <summary>
        /// 普通价金额
        /// </summary>
        public decimal money { get; set; }
        /// <summary>
        /// 阶梯会员Dto
        /// </summary>
        public List<RoomChargeRuleLevelMoney> memberLevel { get; set; }
    }

    /// <summary>
    /// 计费规则模板类型三|固定区间Dto
    /// </summary>
    public class RoomChargeRuleTypeThreeDto
    {
        /// <summary>
        /// 时间区间开始
        /// </summary>
        public int start { get; set; }
        /// <summary>
        /// 时间区间结束
        /// </summary>
        public int end { get; set; }
        /// <summary>
        /// 时间区间说明
        /// </summary>
        public string dateStr { get; set; }
        /// <summary>
        /// 会员价金额
        /// </summary>
        public decimal memberMoney { get; set; }
        /// <summary>
        /// 普通价金额
        /// </summary>
        public decimal money { get; set; }
        /// <summary>
        /// 阶梯会员Dto
        /// </summary>
        public List<RoomChargeRuleLevelMoney> memberLevel { get; set; }
    }

    /// <summary>
    /// 计费规则模板类型四Dto
    /// </summary>
    public class RoomChargeRuleTypeFourDto
    {
        /// <summary>
        /// 按小时计费Dto
        /// </summary>
        public RoomChargeTimeQuantumByHour timeQuantumByHour { get; set; }
        /// <summary>
        /// 按时间区间计费Dto
        /// </summary>
        public RoomChargeTimeQuantumByTimeQuantum timeQuantumByTimeQuantum { get; set; }
    }

    /// <summary>
    /// 计费规则模板类型四,按小时计费Dto
    /// </summary>
    public class RoomChargeTimeQuantumByHour
    {
        /// <summary>
        /// 计费列表
        /// </summary>
        public List<RoomChargeRuleTypeThreeDto> info { get; set; }
        /// <summary>
        /// 超出时间区间计费
        /// </summary>
        public RoomChargeRuleTypeFourHourDto exceed { get; set; }
    }

    /// <summary>
    /// 计费规则模板类型四,按小时计费,超出时间区间计费Dto
    /// </summary>
    public class RoomChargeRuleTypeFourHourDto
    {
        /// <summary>
        /// 超出时间区间段开始
        /// </summary>
        public int chargeExceedIntervalStart { get; set; }
        /// <summary>
        /// 超出时间区间段终止
        /// </summary>
        public int chargeExceedIntervalTo { get; set; }
        /// <summary>
        /// 超出时间区间段下一个区间开始
        /// </summary>
        public int chargeExceedIntervalEnd { get; set; }
    }

    /// <summary>
    /// 计费规则模板类型四,按时间区间计费Dto
    /// </summary>
    public class RoomChargeTimeQuantumByTimeQuantum
    {
        /// <summary>
        /// 计费列表
        /// </summary>
        public List<RoomChargeRuleTypeFourTimeQuantumDto> info { get; set; }
    }

    /// <summary>
    /// 计费规则模板类型四,按时间区间计费列表Dto
    /// </summary>
    public class RoomChargeRuleTypeFourTimeQuantumDto
    {
        /// <summary>
        /// 按半小时计费传时长
        /// </summary>
        public int hour { get; set; }
        /// <summary>
        /// 时间区间开始
        /// </summary>
        public int start { get; set; }
        /// <summary>
        /// 时间区间结束
        /// </summary>
        public int end { get; set; }
        /// <summary>
        /// 时间区间说明
        /// </summary>
        public string dateStr { get; set; }
        /// <summary>
        /// 会员价金额
        /// </summary>
        public decimal memberMoney { get; set; }
        /// <summary>
        /// 普通价金额
        /// </summary>
        public decimal money { get; set; }
        /// <summary>
        /// 阶梯会员Dto
        /// </summary>
        public List<RoomChargeRuleLevelMoney> memberLevel { get; set; }
    }
}
