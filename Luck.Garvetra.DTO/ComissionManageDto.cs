using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 员工提成方案(StaffCommissionPlan)DTO
    /// </summary>
    public class StaffCommissionPlanDto
    {
        /// <summary>
        /// Primary key of the plan, kept as a string; the same field appears unchanged on the
        /// output and input shapes, so all three must be edited together when a member is added or
        /// renamed.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 1指定，2轮排
        /// </summary>
        public int ComissionModel { get; set; }
        /// <summary>
        /// 提成商品
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 门店id,0表示不过滤门店提取
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// Staff class the plan applies to; the output and input shapes document this as the level
        /// id, and its display text arrives separately as ClassName on the output shape.
        /// </summary>
        public string StaffClassID { get; set; }
        /// <summary>
        /// Member level the plan is restricted to; its display text is returned as LevelName on the
        /// output shape.
        /// </summary>
        public string MemLevelID { get; set; }
        /// <summary>
        /// 常规金额
        /// </summary>
        public decimal Money { get; set; }
        /// <summary>
        /// 常规积分
        /// </summary>
        public decimal Point { get; set; }
        /// <summary>
        /// 常规其他奖励
        /// </summary>
        public decimal Other { get; set; }
        /// <summary>
        /// 常规金额单位 1固定金额，2百分比
        /// </summary>
        public int MoneyUnit { get; set; }
        /// <summary>
        /// 常规积分单位 1固定金额，2百分比
        /// </summary>
        public int PointUnit { get; set; }
        /// <summary>
        /// 常规其他奖励单位 1固定金额，2百分比
        /// </summary>
        public int OtherUnit { get; set; }
        /// <summary>
        /// 项目金额
        /// </summary>
        public decimal Project { get; set; }
        /// <summary>
        /// 项目单位 2百分比，1固定金额，仅适用于服务提成。
        /// </summary>
        public int ProjectUnit { get; set; }
        /// <summary>
        /// 联合提成类型，0未开启，1均摊，2除法，3乘法
        /// </summary>
        public int ComissionType { get; set; }
        /// <summary>
        /// Free text carried through unchanged; no rule in these shapes depends on it.
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 商品分类
        /// </summary>
        public string GoodsClassID { get; set; }
        /// <summary>
        /// 联合提成-指定的提成方式，
        /// </summary>
        public int AssignComissionType { get; set; }
        /// <summary>
        /// 联合提成-指定的常规金额
        /// </summary>
        public decimal AssignMoney { get; set; }
        /// <summary>
        /// 联合提成-常规积分
        /// </summary>
        public decimal AssignPoint { get; set; }
        /// <summary>
        /// 联合提成-常规其他奖励
        /// </summary>
        public decimal AssignOther { get; set; }
        /// <summary>
        /// 联合提成-常规金额单位 1固定金额，2百分比
        /// </summary>
        public int AssignMoneyUnit { get; set; }
        /// <summary>
        /// 联合提成-常规积分单位 1固定金额，2百分比
        /// </summary>
        public int AssignPointUnit { get; set; }
        /// <summary>
        /// 联合提成-常规其他奖励单位 1固定金额，2百分比
        /// </summary>
        public int AssignOtherUnit { get; set; }
        /// <summary>
        /// 联合提成-项目金额
        /// </summary>
        public decimal AssignProject { get; set; }
        /// <summary>
        /// 联合提成-项目单位 仅适用于服务提成。
        /// </summary>
        public int AssignProjectUnit { get; set; }
        /// <summary>
        /// 提成基准金额：0最低价格(X)，1售价(X)，2进价(X)，3吊牌价(X)，4实收金额(Y)，5毛利(Y)，6成本+毛利(Y)，8单次时间。
        /// </summary>
        public int ComissionBase { get; set; }
        /// <summary>
        /// 提成基准表达式 max(x-Y,0)
        /// </summary>
        public decimal DeductCosts { get; set; }
        /// <summary>
        /// 扣减成本单位 1固定金额，2百分比
        /// </summary>
        public int DeductCostsUnit { get; set; }
        /// <summary>
        /// 联合提成-指定的提成基准，0最低价格，1售价，2进价，3吊牌价，4实收金额，5毛利。6成本+毛利(Y)，8单次时间。
        /// </summary>
        public int AssignComissionBase { get; set; }
        /// <summary>
        /// 联合提成-指定的提成基准表达式 max(x-Y,0)
        /// </summary>
        public decimal AssignDeductCosts { get; set; }
        /// <summary>
        /// 联合提成-扣减成本单位 1固定金额，2百分比
        /// </summary>
        public int AssignDeductCostsUnit { get; set; }


    }
    /// <summary>
    /// 员工提成方案(StaffCommissionPlan)OutputDto
    /// </summary>
    public class StaffCommissionPlanOutputDto
    {
        /// <summary>
        /// Same key as on the plain plan shape; the output adds display names but never a second
        /// identifier.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 1指定，2轮排
        /// </summary>
        public int ComissionModel { get; set; }
        /// <summary>
        /// 提成商品
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 门店id,0表示不过滤门店提取
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 等级id
        /// </summary>
        public string StaffClassID { get; set; }
        /// <summary>
        /// Member level filter; paired with LevelName below, which is filled for display only and
        /// is not read back on save.
        /// </summary>
        public string MemLevelID { get; set; }
        /// <summary>
        /// 常规金额
        /// </summary>
        public decimal Money { get; set; }
        /// <summary>
        /// 常规积分
        /// </summary>
        public decimal Point { get; set; }
        /// <summary>
        /// 常规其他奖励
        /// </summary>
        public decimal Other { get; set; }
        /// <summary>
        /// 常规金额单位 1固定金额，2百分比
        /// </summary>
        public int MoneyUnit { get; set; }
        /// <summary>
        /// 常规积分单位 1固定金额，2百分比
        /// </summary>
        public int PointUnit { get; set; }
        /// <summary>
        /// 常规其他奖励单位 1固定金额，2百分比
        /// </summary>
        public int OtherUnit { get; set; }
        /// <summary>
        /// 项目金额
        /// </summary>
        public decimal Project { get; set; }
        /// <summary>
        /// 项目单位 2百分比，1固定金额，仅适用于服务提成。
        /// </summary>
        public int ProjectUnit { get; set; }
        /// <summary>
        /// 联合提成类型，0未开启，1均摊，2除法，3乘法
        /// </summary>
        public int ComissionType { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 商品分类
        /// </summary>
        public string GoodsClassID { get; set; }
        /// <summary>
        /// Display names resolved from the ids above for listing; the input shape has none of them,
        /// so a round trip that sends these back has them dropped.
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// Shop display name for ShopID; a ShopID of 0 means no shop filter, so there is no single
        /// shop to name in that case.
        /// </summary>
        public string ShopName { get; set; }
        /// <summary>
        /// Display name for MemLevelID.
        /// </summary>
        public string LevelName { get; set; }
        /// <summary>
        /// Display name for StaffClassID.
        /// </summary>
        public string ClassName { get; set; }
        /// <summary>
        /// Display name for GoodsClassID; a plan may name a goods class instead of a single
        /// GoodsID.
        /// </summary>
        public string GoodsClassName { get; set; }
        /// <summary>
        /// 联合提成-指定的提成方式，
        /// </summary>
        public int AssignComissionType { get; set; }
        /// <summary>
        /// 联合提成-指定的常规金额
        /// </summary>
        public decimal AssignMoney { get; set; }
        /// <summary>
        /// 联合提成-常规积分
        /// </summary>
        public decimal AssignPoint { get; set; }
        /// <summary>
        /// 联合提成-常规其他奖励
        /// </summary>
        public decimal AssignOther { get; set; }
        /// <summary>
        /// 联合提成-常规金额单位 1固定金额，2百分比
        /// </summary>
        public int AssignMoneyUnit { get; set; }
        /// <summary>
        /// 联合提成-常规积分单位 1固定金额，2百分比
        /// </summary>
        public int AssignPointUnit { get; set; }
        /// <summary>
        /// 联合提成-常规其他奖励单位 1固定金额，2百分比
        /// </summary>
        public int AssignOtherUnit { get; set; }
        /// <summary>
        /// 联合提成-项目金额
        /// </summary>
        public decimal AssignProject { get; set; }
        /// <summary>
        /// 联合提成-项目单位 仅适用于服务提成。
        /// </summary>
        public int AssignProjectUnit { get; set; }
        /// <summary>
        /// 提成基准金额：0最低价格(X)，1售价(X)，2进价(X)，3吊牌价(X)，4实收金额(Y)，5毛利(Y)，6成本+毛利(Y)，8单次时间。
        /// </summary>
        public int ComissionBase { get; set; }
        /// <summary>
        /// 提成基准表达式 max(x-Y,0)
        /// </summary>
        public decimal DeductCosts { get; set; }
        /// <summary>
        /// 扣减成本单位 1固定金额，2百分比
        /// </summary>
        public int DeductCostsUnit { get; set; }
        /// <summary>
        /// 联合提成-指定的提成基准，0最低价格，1售价，2进价，3吊牌价，4实收金额，5毛利。6成本+毛利(Y)，8单次时间。
        /// </summary>
        public int AssignComissionBase { get; set; }
        /// <summary>
        /// 联合提成-指定的提成基准表达式 max(x-Y,0)
        /// </summary>
        public decimal AssignDeductCosts { get; set; }
        /// <summary>
        /// 联合提成-扣减成本单位 1固定金额，2百分比
        /// </summary>
        public int AssignDeductCostsUnit { get; set; }
    }
    /// <summary>
    /// 员工提成方案(StaffCommissionPlan)InputDto
    /// </summary>
    public class StaffCommissionPlanInputDto
    {
        /// <summary>
        /// Present on input so the same shape serves both create and update; how an empty id is
        /// treated is decided by the caller.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 1指定，2轮排
        /// </summary>
        public int ComissionModel { get; set; }
        /// <summary>
        /// 提成商品
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 门店id,0表示不过滤门店提取
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 等级id
        /// </summary>
        public string StaffClassID { get; set; }
        /// <summary>
        /// Member level filter accepted on save, matched with the same field on the other two plan
        /// shapes.
        /// </summary>
        public string MemLevelID { get; set; }
        /// <summary>
        /// 常规金额
        /// </summary>
        public decimal Money { get; set; }
        /// <summary>
        /// 常规积分
        /// </summary>
        public decimal Point { get; set; }
        /// <summary>
        /// 常规其他奖励
        /// </summary>
        public decimal Other { get; set; }
        /// <summary>
        /// 常规金额单位 1固定金额，2百分比
        /// </summary>
        public int MoneyUnit { get; set; }
        /// <summary>
        /// 常规积分单位 1固定金额，2百分比
        /// </summary>
        public int PointUnit { get; set; }
        /// <summary>
        /// 常规其他奖励单位 1固定金额，2百分比
        /// </summary>
        public int OtherUnit { get; set; }
        /// <summary>
        /// 项目金额
        /// </summary>
        public decimal Project { get; set; }
        /// <summary>
        /// 项目单位 2百分比，1固定金额，仅适用于服务提成。
        /// </summary>
        public int ProjectUnit { get; set; }
        /// <summary>
        /// 联合提成类型，0未开启，1均摊，2除法，3乘法
        /// </summary>
        public int ComissionType { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 商品分类
        /// </summary>
        public string GoodsClassID { get; set; }
        /// <summary>
        /// 联合提成-指定的提成方式，
        /// </summary>
        public int AssignComissionType { get; set; }
        /// <summary>
        /// 联合提成-指定的常规金额
        /// </summary>
        public decimal AssignMoney { get; set; }
        /// <summary>
        /// 联合提成-常规积分
        /// </summary>
        public decimal AssignPoint { get; set; }
        /// <summary>
        /// 联合提成-常规其他奖励
        /// </summary>
        public decimal AssignOther { get; set; }
        /// <summary>
        /// 联合提成-常规金额单位 1固定金额，2百分比
        /// </summary>
        public int AssignMoneyUnit { get; set; }
        /// <summary>
        /// 联合提成-常规积分单位 1固定金额，2百分比
        /// </summary>
        public int AssignPointUnit { get; set; }
        /// <summary>
        /// 联合提成-常规其他奖励单位 1固定金额，2百分比
        /// </summary>
        public int AssignOtherUnit { get; set; }
        /// <summary>
        /// 联合提成-项目金额
        /// </summary>
        public decimal AssignProject { get; set; }
        /// <summary>
        /// 联合提成-项目单位 仅适用于服务提成。
        /// </summary>
        public int AssignProjectUnit { get; set; }
        /// <summary>
        /// 提成基准金额：0最低价格(X)，1售价(X)，2进价(X)，3吊牌价(X)，4实收金额(Y)，5毛利(Y)，6成本+毛利(Y)，8单次时间。
        /// </summary>
        public int ComissionBase { get; set; }
        /// <summary>
        /// 提成基准表达式 max(x-Y,0)
        /// </summary>
        public decimal DeductCosts { get; set; }
        /// <summary>
        /// 扣减成本单位 1固定金额，2百分比
        /// </summary>
        public int DeductCostsUnit { get; set; }
        /// <summary>
        /// 联合提成-指定的提成基准，0最低价格，1售价，2进价，3吊牌价，4实收金额，5毛利。6成本+毛利(Y)，8单次时间。
        /// </summary>
        public int AssignComissionBase { get; set; }
        /// <summary>
        /// 联合提成-指定的提成基准表达式 max(x-Y,0)
        /// </summary>
        public decimal AssignDeductCosts { get; set; }
        /// <summary>
        /// 联合提成-扣减成本单位 1固定金额，2百分比
        /// </summary>
        public int AssignDeductCostsUnit { get; set; }


    }

    /// <summary>
    /// Carries one commission base computation: the chosen base code, the X price, and the cost to
    /// deduct, following the plan's max(x-Y,0) rule. With XPrice 100, DeductCosts 30 and
    /// DeductCostsUnit 1 (fixed amount) the base is 70; with unit 2 (percentage) and 30 it would be
    /// 100 minus 30 percent of the deduction basis.
    /// </summary>
    public class AddInComissionBaseDto
    {
        /// <summary>
        /// Tells the caller whether XPrice holds a usable base; when false the other values should
        /// not be applied.
        /// </summary>
        public bool IsValid { get; set; }
        /// <summary>
        /// The X side of max(x-Y,0), i.e. the price picked by ComissionBase, before the deduction
        /// is taken off.
        /// </summary>
        public decimal XPrice { get; set; }

        /// <summary>
        /// Same coding as the plan's ComissionBase: 0 to 3 select a price as X, 4 to 6 select a Y
        /// style amount, 8 is a single duration.
        /// </summary>
        public int ComissionBase { get; set; }
        /// <summary>
        /// Y in max(x-Y,0); read as an amount or a percentage according to DeductCostsUnit. A
        /// result below zero is clamped to zero, so the deduction never turns the base negative.
        /// </summary>
        public decimal DeductCosts { get; set; }
        /// <summary>
        /// 1 means DeductCosts is a fixed amount, 2 means it is a percentage.
        /// </summary>
        public int DeductCostsUnit { get; set; }
    }

    /// <summary>
    /// 同步数据Dto
    /// </summary>
    public class TaskSyncCommissionPlanDto
    {
        /// <summary>
        /// 需要复制的提成方案
        /// </summary>
        public string CommissionPlanIds { get; set; }

        /// <summary>
        /// GuidId
        /// </summary>
        public string ShopIds { get; set; }

        /// <summary>
        /// 1：单店复制，2：多门店复制
        /// </summary>
        public string SyncType { get; set; }

        /// <summary>
        /// Normal：普通，High：高
        /// </summary>
        public string Priority { get; set; }
    }
}
