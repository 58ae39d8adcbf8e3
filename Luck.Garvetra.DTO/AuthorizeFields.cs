using Luck.Common.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 授权数据实体类
    /// </summary>
    public class AuthorizeFields
    {
        /// <summary>
        /// 营业
        /// </summary>
        public bool IsHaveBusiness { get; set; }
        /// <summary>
        /// 快速消费
        /// </summary>
        public bool IsHaveQuickConsume { get; set; }
        /// <summary>
        /// 优选商品
        /// </summary>
        public bool IsHaveGoodConsume { get; set; }
        /// <summary>
        /// 会员充值
        /// </summary>
        public bool IsHaveRechargeMoney { get; set; }
        /// <summary>
        /// 卡项充值
        /// </summary>
        public bool IsHaveRechargeCount { get; set; }
        /// <summary>
        /// 礼品兑换
        /// </summary>
        public bool IsHaveGiftExchange { get; set; }
        /// <summary>
        /// 退货退款
        /// </summary>
        public bool IsHaveReturnGoods { get; set; }
        /// <summary>
        /// 会员
        /// </summary>
        public bool IsHaveMember { get; set; }
        /// <summary>
        /// 会员登记
        /// </summary>
        public bool IsHaveMemRegister { get; set; }
        /// <summary>
        /// 会员列表
        /// </summary>
        public bool IsHaveMemList { get; set; }

        /// <summary>
        /// 会员等级
        /// </summary>
        public bool IsHaveMemLevel { get; set; }

        /// <summary>
        /// 营业调整
        /// </summary>
        public bool IsHaveBusinessAdjust { get; set; }
        /// <summary>
        /// 批量清零
        /// </summary>
        public bool IsHaveBatchUpdatePoint { get; set; }
        /// <summary>
        /// 会员录入
        /// </summary>
        public bool IsHaveMemberInput { get; set; }
        /// <summary>
        /// 推荐
        /// </summary>
        public bool IsHaveRecommend { get; set; }

        #region 商品表

        /// <summary>
        /// 商品
        /// </summary>
        public bool IsHaveGoods { get; set; }

        /// <summary>
        /// 添加商品
        /// </summary>
        public bool IsHaveAddGoods { get; set; }

        /// <summary>
        /// 商品档案
        /// </summary>
        public bool IsHaveGoodsList { get; set; }
        /// <summary>
        /// 类别管理
        /// </summary>
        public bool IsHaveGoodsClass { get; set; }

        /// <summary>
        /// 商品资料录入
        /// </summary>
        public bool IsHaveGoodsDataInput { get; set; }

        #endregion

        #region 库存管理

        /// <summary>
        /// 库存管理
        /// </summary>
        public bool IsHaveStock { get; set; }
        /// <summary>
        /// 供应商管理
        /// </summary>
        public bool IsHaveSupplier { get; set; }
        /// <summary>
        /// 入库管理
        /// </summary>
        public bool IsHaveStockIn { get; set; }
        /// <summary>
        /// 领用管理
        /// </summary>
        public bool IsHaveStockAppropriation { get; set; }
        /// <summary>
        /// 库存盘点
        /// </summary>
        public bool IsHaveStockInventory { get; set; }
        #endregion

        #region    短信管理
        /// <summary>
        /// 短信/邮件/微信
        /// </summary>
        public bool IsHaveMemberYX { get; set; }
        /// <summary>
        /// 短信发送
        /// </summary>
        public bool IsHaveSmsSend { get; set; }
        /// <summary>
        /// 短信模版设置
        /// </summary>
        public bool IsHaveSysSmsSetup { get; set; }
        /// <summary>
        /// 账户信息
        /// </summary>
        public bool IsHaveShopSMSNum { get; set; }
        /// <summary>
        /// 短信发送历史纪录
        /// </summary>
        public bool IsHaveSmsHistory { get; set; }
        /// <summary>
        /// 会员活动设定
        /// </summary>
        public bool IsHaveActivity { get; set; }
        /// <summary>
        /// 微信设置
        /// </summary>
        public bool IsHavewinxin { get; set; }
        /// <summary>
        /// 邮件模版设置
        /// </summary>
        public bool IsHaveEmailSend { get; set; }
        /// <summary>
        /// 邮件发送历史记录
        /// </summary>
        public bool IsHaveEmailHistory { get; set; }
        #endregion

        #region 报表统计
        /// <summary>
        /// 报表统计
        /// </summary>
        public bool IsHaveReport { get; set; }
        /// <summary>
        ///会员报表统计
        /// </summary>
        public bool IsHaveMemberReport { get; set; }
        /// <summary>
        /// 商品报表统计
        /// </summary>
        public bool IsHaveGoodsReport { get; set; }
        /// <summary>
        /// 消费统计
        /// </summary>
        public bool IsHaveConsumptionReport { get; set; }
        /// <summary>
        ///员工统计
        /// </summary>
        public bool IsHaveStaffReport { get; set; }
        /// <summary>
        /// 综合分析报表统计
        /// </summary>
        public bool IsHaveComplexReport { get; set; }
        #endregion


        #region  系统管理
        /// <summary>
        /// 用户管理
        /// </summary>
        public bool IsHaveUserManager { get; set; }
        /// <summary>
        /// 个人设置
        /// </summary>
        public bool IsHaveMyMaster { get; set; }
        /// <summary>
        /// 门店选择
        /// </summary>
        public bool IsHaveMyShop { get; set; }
        /// <summary>
        /// 系统账户
        /// </summary>
        public bool IsHaveMasterManager { get; set; }
        /// <summary>
        /// 系统角色
        /// </summary>
        public bool IsHaveMasterRole { get; set; }
        /// <summary>
        /// 门店账户
        /// </summary>
        public bool IsHaveShopManager { get; set; }
        /// <summary>
        /// 操作日志
        /// </summary>
        public bool IsHaveSysLog { get; set; }
        /// <summary>
        /// 系统设置
        /// </summary>
        public bool IsHaveSysSetup { get; set; }

        /// <summary>
        /// 参数设置 “系统设置”
        /// </summary>
        public bool IsHaveSystemSetup { get; set; }

        /// <summary>
        /// 自定义字段
        /// </summary>
        public bool IsHaveCustomField { get; set; }
        /// <summary>
        /// 推介人列表
        /// </summary>
        public bool IsHaveRefererSetup { get; set; }
        /// <summary>
        /// 发布公告
        /// </summary>
        public bool IsHaveNotice { get; set; }

        /// <summary>
        /// 发票管理
        /// </summary>
        public bool IsHaveInvoice { get; set; }
        /// <summary>
        /// 提醒通知
        /// </summary>
        public bool IsHaveRemind { get; set; }

        /// <summary>
        /// 数据维护
        /// </summary>
        public bool IsHaveDataBase { get; set; }
        /// <summary>
        /// 员工档案
        /// </summary>
        public bool IsHaveStaff { get; set; }
        #endregion
    }

    /// <summary>
    /// Search filter for stock transfers between shops. STime and ETime are nullable, so null means
    /// no bound on that side; ApplyStatus and Status are strings here but ints on the output DTO.
    /// </summary>
    public class CargoFlowSearchDto
    {
        /// <summary>
        /// Kind of transfer list being searched.
        /// </summary>
        public int ListType { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public Nullable<long> STime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public Nullable<long> ETime { get; set; }
        /// <summary>
        /// 单据号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 调入门店ID
        /// </summary>
        public string InShop { get; set; }
        /// <summary>
        /// 调出门店ID
        /// </summary>
        public string OutShop { get; set; }
        /// <summary>
        /// 货流状态ID
        /// </summary>
        public string ApplyStatus { get; set; }
        /// <summary>
        /// 审核状态ID
        /// </summary>
        public string Status { get; set; }
    }

    /// <summary>
    /// One stock transfer bill for display and export. Ignore fields hold raw IDs and timestamps;
    /// Description fields hold the formatted text that goes into the export.
    /// </summary>
    public class CargoFlowOutputDto
    {
        /// <summary>
        /// 获取或设置 单据ID
        /// </summary>
        [Ignore]
        public string Id { get; set; }

        /// <summary>
        /// Transfer list type; not exported.
        /// </summary>
        [Ignore]
        public int ListType { get; set; }

        /// <summary>
        /// 获取或设置 单据号
        /// </summary>
        [Description("单据号")]
        public string BillCode { get; set; }

        /// <summary>
        /// 获取或设置 原单ID
        /// </summary>
        [Description("原单号")]
        public string FormOrderCode { get; set; }

        /// <summary>
        /// 获取或设置 调出门店ID
        /// </summary>
        [Description("调出门店")]
        public string OutShopName { get; set; }

        /// <summary>
        /// 获取或设置 商品数量
        /// </summary>
        [Description("商品数量")]
        public decimal GoodsCount { get; set; }

        /// <summary>
        /// 获取或设置 商品总额
        /// </summary>
        [Description("商品总额")]
        public decimal GoodsAmount { get; set; }

        /// <summary>
        /// 获取或设置 调入门店ID
        /// </summary>
        [Ignore]
        public string InShop { get; set; }

        /// <summary>
        /// 获取或设置 调入门店ID
        /// </summary>
        [Description("调入门店")]
        public string InShopName { get; set; }

        /// <summary>
        /// 获取或设置 收货状态
        /// </summary>
        [Description("审核状态")]
        public string ApplyStatusStr { get; set; }

        /// <summary>
        /// 获取或设置 收货人
        /// </summary>
        [Description("审核人")]
        public string ApplyUName { get; set; }

        /// <summary>
        /// 获取或设置 收货时间
        /// </summary>
        [Description("审核日期")]
        public string ApplyTimeStr { get; set; }

        /// <summary>
        /// 获取或设置 单据状态
        /// </summary>
        [Description("单据状态")]
        public string StatusStr { get; set; }

        /// <summary>
        /// 获取或设置 制单人
        /// </summary>
        [Description("制单人")]
        public string CreateName { get; set; }

        /// <summary>
        /// 获取或设置 制单时间
        /// </summary>
        [Description("制单时间")]
        public string CreateTimeStr { get; set; }

        /// <summary>
        /// 获取或设置 备注
        /// </summary>
        [Description("备注")]
        public string Remark { get; set; }

        /// <summary>
        /// 获取或设置 有效期
        /// </summary>
        [Description("有效期")]
        public string VldTimeStr { get; set; }

        /// <summary>
        /// 获取或设置 有效期
        /// </summary>
        [Ignore]
        public long VldTime { get; set; }

        /// <summary>
        /// 获取或设置 调出门店ID
        /// </summary>
        [Ignore]
        public string OutShop { get; set; }

        /// <summary>
        /// 获取或设置 收货状态ID
        /// </summary>
        [Ignore]
        public int ApplyStatus { get; set; }

        /// <summary>
        /// 获取或设置 收货人ID
        /// </summary>
        [Ignore]
        public string ApplyUid { get; set; }

        /// <summary>
        /// 获取或设置 收货时间
        /// </summary>
        [Ignore]
        public long ApplyTime { get; set; }

        /// <summary>
        /// 获取或设置 单据状态ID
        /// </summary>
        [Ignore]
        public int Status { get; set; }

        /// <summary>
        /// 获取或设置 制单人ID
        /// </summary>
        [Ignore]
        public string CreateUid { get; set; }

        /// <summary>
        /// 获取或设置 制单时间
        /// </summary>
        [Ignore]
        public long CreateTime { get; set; }

        /// <summary>
        /// 获取或设置 原来表里关联ID
        /// </summary>
        [Ignore]
        public Nullable<long> FormOrderID { get; set; }
    }

    /// <summary>
    /// A transfer bill together with its detail lines.
    /// </summary>
    public class CargoFlowDto: CargoFlowOutputDto
    {
        /// <summary>
        /// 获取或设置 详细列表
        /// </summary>
        public List<CargoFlowDetail> Details { get; set; }
    }

    /// <summary>
    /// 货流录入
    /// </summary>
    public class CargoFlowInputDto : CargoFlowDto
    {
    }

    /// <summary>
    /// One line of a transfer bill. SumAmount is sent as given, for example Num 3 at Price 2.50
    /// would be 7.50, but nothing here checks that.
    /// </summary>
    public class CargoFlowDetail
    {
        /// <summary>
        /// 获取或设置 单据明细ID
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 获取或设置 单据ID
        /// </summary>
        public string OrderID { get; set; }
        /// <summary>
        /// 获取或设置 商品ID
        /// </summary>
        public string GoodsID { get; set; }
        /// <summary>
        /// 获取或设置 商品条码
        /// </summary>
        public string GoodsCode { get; set; }
        /// <summary>
        /// 获取或设置 商品名称
        /// </summary>
        public string GoodsName { get; set; }
        /// <summary>
        /// 规格ID
        /// </summary>
        public string SpecsId { get; set; }
        /// <summary>
        /// 规格编号
        /// </summary>
        public string SpecsNo { get; set; }
        /// <summary>
        /// 规格计量单位
        /// </summary>
        public string MeasureUnit { get; set; }

        /// <summary>
        /// 规格名称
        /// </summary>
        public string SpecsName { get; set; }
        /// <summary>
        /// 获取或设置 数量
        /// </summary>
        public decimal Num { get; set; }
        /// <summary>
        /// 获取或设置 商品价格
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 获取或设置 商品总额
        /// </summary>
        public decimal SumAmount { get; set; }
        /// <summary>
        /// 获取或设置 是否称重 0：计件 1：计重 2：计量
        /// </summary>
        public int IsWeighable { get; set; }
    }

    /// <summary>
    /// Sets the receiving status on a transfer bill.
    /// </summary>
    public class ApplyCargo
    {
        /// <summary>
        /// Transfer bill ID.
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// New receiving status.
        /// </summary>
        public int ApplyStatus { get; set; }
    }
    /// <summary>
    /// Looks up a transfer bill by number and type.
    /// </summary>
    public class CargoSearchForm
    {
        /// <summary>
        ///单据编号
        /// </summary>
        public string BillCode { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public int ListType { get; set; }
    }

}
