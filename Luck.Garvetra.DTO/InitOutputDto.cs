using Luck.Server.DTO;
using Luck.Garvetra.Domain.Entities;
using System.Collections.Generic;


namespace Luck.Garvetra.DTO
{
	/// <summary>
	/// 门店初始化类
	/// </summary>
	public class InitOutputDto
	{
		#region 门店列表
		/// <summary>
		/// 门店列表
		/// </summary>
		public CompInfoDto CompList { set; get; }
		#endregion

		#region 系统参数
		/// <summary>
		/// 系统参数
		/// </summary>
		public SysArgumentsDto SysArguments { set; get; }
		#endregion

		#region 支付方式配置
		/// <summary>
		/// 支付方式配置
		/// </summary>
		public string PaymentConfig { set; get; }
		#endregion

		#region OilPayment
		/// <summary>
		/// OilPayment
		/// </summary>
		public List<PaymentConfigDto> OilPaymentConfig { set; get; }
		#endregion

		#region 门店数据列表
		/// <summary>
		/// 门店数据列表
		/// </summary>
		public List<ShopInfo> ShopList { set; get; }
		#endregion

		#region 会员等级
		/// <summary>
		/// 会员等级
		/// </summary>
		public List<MemberLevel> MemLevelList { set; get; }
		#endregion

		#region 商品分类数据列表
		/// <summary>
		/// 商品分类数据列表
		/// </summary>
		public List<GoodsClass> GoodsClassList { set; get; }
		#endregion

		#region 商品数据列表（含时价商品）
		/// <summary>
		/// 商品数据列表
		/// </summary>
		public List<GoodsInfo> GoodsList { set; get; }
		#endregion

		#region 赠品数据列表
		/// <summary>
		/// 赠品数据列表
		/// </summary>
		public List<GoodsInfo> GiftList { set; get; }
		#endregion

		#region 时价商品计费规则表
		/// <summary>
		/// Billing rules for time-priced goods, which are included in GoodsList. Any property may
		/// be null when the matching data is not loaded.
		/// </summary>
		public List<GoodsTimeRule> GoodsTimeRuleList { set; get; }
		#endregion

		#region 特惠商品
		/// <summary>
		/// 特惠商品
		/// </summary>
		public List<ComboInfo> GoodsComboList { set; get; }
		#endregion

		#region 商品库存列表
		/// <summary>
		/// 商品库存列表
		/// </summary>
		public List<GoodsStock> GoodsStockList { set; get; }
		#endregion

		#region 技师列表
		/// <summary>
		/// 技师列表
		/// </summary>
		public List<Master> MasterList { set; get; }
		#endregion

		#region 员工分类列表
		/// <summary>
		/// 员工分类列表
		/// </summary>
		public List<StaffClass> StaffClassList { set; get; }
		#endregion

		#region 员工列表
		/// <summary>
		/// 员工列表
		/// </summary>
		public List<StaffInfo> StaffList { set; get; }
		#endregion

		#region 门店活动数据列表
		/// <summary>
		/// 门店活动数据列表
		/// </summary>
		public List<Activity> ActivityList { set; get; }
		#endregion

		#region 卡数据列表
		/// <summary>
		/// 卡数据列表
		/// </summary>
		public MemCard MemCardInfo { set; get; }
		#endregion

		#region 提成方案列表
		/// <summary>
		/// 提成方案列表
		/// </summary>
		public List<StaffCommissionPlan> CommissionPlanList { set; get; }
		#endregion

		#region 自定义字段列表
		/// <summary>
		/// 自定义字段
		/// </summary>
		public List<CustomFields> CustomFieldList { set; get; }
		#endregion
		#region 收银台图片存储服务器路径
		/// <summary>
		/// 服务器路径
		/// </summary>
		public string ImageServerPath { set; get; }
		#endregion

		#region 商品规格列表
		/// <summary>
		/// 商品规格列表
		/// </summary>
		public List<GoodsSpecs> SpecsList { set; get; }
		#endregion

		#region 商品规格表
		/// <summary>
		/// 商品规格表
		/// </summary>
		public List<GoodsSpecsDetail> SpecsDetailList { set; get; }
		#endregion

		#region 商品规格特例
		/// <summary>
		/// 商品规格特例
		/// </summary>
		public List<GoodsSpecsList> SpecsListList { set; get; }
		#endregion

		#region 门店商品规格键
		/// <summary>
		/// 门店商品规格键
		/// </summary>
		public List<GoodsSpecsKey> SpecsKeyList { set; get; }
		#endregion

		#region 门店商品规格值
		/// <summary>
		/// 门店商品规格值
		/// </summary>
		public List<GoodsSpecsValue> SpecsValueList { set; get; }
		#endregion

		#region 服务项目列表
		/// <summary>
		/// 服务项目列表
		/// </summary>
		public List<ReservationItem> ResItemList { set; get; }
		#endregion

		#region 排班列表
		/// <summary>
		/// 排班列表
		/// </summary>
		public List<ReservationSchedulingShift> ResSchedulingShiftList { set; get; }
		#endregion

		#region 门店服务设置
		/// <summary>
		/// 门店服务设置
		/// </summary>
		public ReservationSettings ResSetting { set; get; }
		#endregion

		#region 门店技师
		/// <summary>
		/// 门店技师
		/// </summary>
		public List<ReservationTechnician> ResTechnicianList { set; get; }
		#endregion

		/// <summary>
		/// Secondary codes of goods, used for lookups alongside the main goods code.
		/// </summary>
		public List<GoodsSecondaryCode> GoodsSecondaryCodeList { set; get; }
	}

	/// <summary>
	/// POS门店初始化商品类返回对象
	/// </summary>
	public class PosInitOutputDto
	{
		#region 商品分类数据列表
		/// <summary>
		/// 商品分类数据列表
		/// </summary>
		public List<GoodsClass> GoodsClassList { set; get; }
		#endregion

		#region 商品数据列表
		/// <summary>
		/// 商品数据列表
		/// </summary>
		public List<GoodsInfo> GoodsList { set; get; }
		#endregion

		#region 赠品数据列表
		/// <summary>
		/// 赠品数据列表
		/// </summary>
		public List<GoodsInfo> GiftList { set; get; }
		#endregion

		#region 特惠商品
		/// <summary>
		/// 特惠商品
		/// </summary>
		public List<ComboInfo> GoodsComboList { set; get; }
		#endregion

		#region 套餐商品
		/// <summary>
		/// 套餐商品
		/// </summary>
		public List<ComboGoodsDetail> ComboGoodsDetailList { set; get; }
		#endregion

		#region 计次套餐
		/// <summary>
		/// 计次套餐
		/// </summary>
		public List<CountComboInfo> CountComboList { set; get; }
		#endregion

		#region 计次套餐详情
		/// <summary>
		/// 计次套餐详情
		/// </summary>
		public List<CountComboDetail> CountComboDetailList { set; get; }
		#endregion

		#region 商品库存列表
		/// <summary>
		/// 商品库存列表
		/// </summary>
		public List<GoodsStock> GoodsStockList { set; get; }
		#endregion

		#region 商品规格列表
		/// <summary>
		/// 商品规格列表
		/// </summary>
		public List<GoodsSpecs> SpecsList { set; get; }
		#endregion

		#region 商品规格表
		/// <summary>
		/// 商品规格表
		/// </summary>
		public List<GoodsSpecsDetail> SpecsDetailList { set; get; }
		#endregion

		#region 商品规格特例
		/// <summary>
		/// 商品规格特例
		/// </summary>
		public List<GoodsSpecsList> SpecsListList { set; get; }
		#endregion

		#region 门店商品规格键
		/// <summary>
		/// 门店商品规格键
		/// </summary>
		public List<GoodsSpecsKey> SpecsKeyList { set; get; }
		#endregion

		#region 门店商品规格值
		/// <summary>
		/// 门店商品规格值
		/// </summary>
		public List<GoodsSpecsValue> SpecsValueList { set; get; }
		#endregion
		#region 商品副编码
		/// <summary>
		/// 商品副编码
		/// </summary>
		public List<GoodsSecondaryCode> GoodsSecondaryCodeList { set; get; }
		#endregion
	}

	/// <summary>
	/// POS门店初始化基本信息类返回对象
	/// </summary>
	public class InitBaseOutputDto
	{
		#region 门店列表
		/// <summary>
		/// 门店列表
		/// </summary>
		public CompInfoDto CompList { set; get; }
		#endregion

		#region 系统参数
		/// <summary>
		/// 系统参数
		/// </summary>
		public SysArgumentsDto SysArguments { set; get; }
		#endregion

		#region 支付方式配置
		/// <summary>
		/// 支付方式配置
		/// </summary>
		public string PaymentConfig { set; get; }
		#endregion

		#region OilPayment
		/// <summary>
		/// OilPayment
		/// </summary>
		public List<PaymentConfigDto> OilPaymentConfig { set; get; }
		#endregion

		#region 门店数据列表
		/// <summary>
		/// 门店数据列表
		/// </summary>
		public List<ShopInfo> ShopList { set; get; }
		#endregion

		#region 会员等级
		/// <summary>
		/// 会员等级
		/// </summary>
		public List<MemberLevel> MemLevelList { set; get; }
		#endregion

		#region 商品分类数据列表
		/// <summary>
		/// 商品分类数据列表
		/// </summary>
		public List<GoodsClass> GoodsClassList { set; get; }
		#endregion

		#region 赠品数据列表
		/// <summary>
		/// 赠品数据列表
		/// </summary>
		public List<GoodsInfo> GiftList { set; get; }
		#endregion

		#region 时价商品计费规则表
		/// <summary>
		/// Same time rules as in InitOutputDto. InitBaseOutputDto leaves out GoodsList, which is
		/// sent in its own InitGoodsOutputDto.
		/// </summary>
		public List<GoodsTimeRule> GoodsTimeRuleList { set; get; }
		#endregion

		#region 特惠商品
		/// <summary>
		/// 特惠商品
		/// </summary>
		public List<ComboInfo> GoodsComboList { set; get; }
		#endregion

		#region 商品库存列表
		/// <summary>
		/// 商品库存列表
		/// </summary>
		public List<GoodsStock> GoodsStockList { set; get; }
		#endregion

		#region 技师列表
		/// <summary>
		/// 技师列表
		/// </summary>
		public List<Master> MasterList { set; get; }
		#endregion

		#region 员工分类列表
		/// <summary>
		/// 员工分类列表
		/// </summary>
		public List<StaffClass> StaffClassList { set; get; }
		#endregion

		#region 员工列表
		/// <summary>
		/// 员工列表
		/// </summary>
		public List<StaffInfo> StaffList { set; get; }
		#endregion

		#region 门店活动数据列表
		/// <summary>
		/// 门店活动数据列表
		/// </summary>
		public List<Activity> ActivityList { set; get; }
		#endregion

		#region 卡数据列表
		/// <summary>
		/// 卡数据列表
		/// </summary>
		public MemCard MemCardInfo { set; get; }
		#endregion

		#region 提成方案列表
		/// <summary>
		/// 提成方案列表
		/// </summary>
		public List<StaffCommissionPlan> CommissionPlanList { set; get; }
		#endregion

		#region 自定义字段列表
		/// <summary>
		/// 自定义字段
		/// </summary>
		public List<CustomFields> CustomFieldList { set; get; }
		#endregion
		#region 收银台图片存储服务器路径
		/// <summary>
		/// 服务器路径
		/// </summary>
		public string ImageServerPath { set; get; }
		#endregion

		#region 商品规格列表
		/// <summary>
		/// 商品规格列表
		/// </summary>
		public List<GoodsSpecs> SpecsList { set; get; }
		#endregion

		#region 商品规格表
		/// <summary>
		/// 商品规格表
		/// </summary>
		public List<GoodsSpecsDetail> SpecsDetailList { set; get; }
		#endregion

		#region 商品规格特例
		/// <summary>
		/// 商品规格特例
		/// </summary>
		public List<GoodsSpecsList> SpecsListList { set; get; }
		#endregion

		#region 门店商品规格键
		/// <summary>
		/// 门店商品规格键
		/// </summary>
		public List<GoodsSpecsKey> SpecsKeyList { set; get; }
		#endregion

		#region 门店商品规格值
		/// <summary>
		/// 门店商品规格值
		/// </summary>
		public List<GoodsSpecsValue> SpecsValueList { set; get; }
		#endregion

		#region 服务项目列表
		/// <summary>
		/// 服务项目列表
		/// </summary>
		public List<ReservationItem> ResItemList { set; get; }
		#endregion

		#region 排班列表
		/// <summary>
		/// 排班列表
		/// </summary>
		public List<ReservationSchedulingShift> ResSchedulingShiftList { set; get; }
		#endregion

		#region 门店服务设置
		/// <summary>
		/// 门店服务设置
		/// </summary>
		public ReservationSettings ResSetting { set; get; }
		#endregion

		#region 门店技师
		/// <summary>
		/// 门店技师
		/// </summary>
		public List<ReservationTechnician> ResTechnicianList { set; get; }
		#endregion

		/// <summary>
		/// Same as in InitOutputDto. The combo, count-combo and secondary-code goods data is also
		/// sent in PosInitOutputDto.
		/// </summary>
		public List<GoodsSecondaryCode> GoodsSecondaryCodeList { set; get; }
	}

	/// <summary>
	/// POS门店初始化商品类返回对象
	/// </summary>
	public class InitGoodsOutputDto
	{
		#region 商品数据列表（含时价商品）
		/// <summary>
		/// 商品数据列表
		/// </summary>
		public List<GoodsInfo> GoodsList { set; get; }
		#endregion

		/// <summary>
		/// 商品总数
		/// </summary>
		public int TotalNum { set; get; }
	}

		/// <summary>
		/// POS门店初始化库存返回对象
		/// </summary>
		public class InitGoodsStockOutputDto
	{
		#region 商品库存列表
		/// <summary>
		/// 商品库存列表
		/// </summary>
		public List<GoodsStock> GoodsStockList { set; get; }
		#endregion

		/// <summary>
		/// 库存总数
		/// </summary>
		public int TotalNum { set; get; }
	}
}
