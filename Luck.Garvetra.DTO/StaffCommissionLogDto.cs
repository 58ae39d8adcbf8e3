using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.Enums;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// CreateTime is a string here, while StaffCommissionLogByOrderCodeDto uses an int for the same
    /// name.
    /// </summary>
    public class StaffCommissionLogOutputDto
    {
        /// <summary>
        /// 员工编码
        /// </summary>
        public string StaffID { get; set; }

        /// <summary>
        /// 员工名称
        /// </summary>
        public string StaffName { get; set; }

        /// <summary>
        /// 员工分类编码
        /// </summary>
        public string ClassID { get; set; }

        /// <summary>
        /// 佣金类型
        /// </summary>
        public string StaffType { get; set; }

        /// <summary>
        /// 单据号
        /// </summary>
        public string OrderCode { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 添加时间
        /// </summary>
        public string CreateTime { get; set; }

        /// <summary>
        /// 门店编码
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 点单的用户
        /// </summary>
        public string CreateUid { get; set; }

        /// <summary>
        /// 积分提成
        /// </summary>
        public decimal Point { get; set; }

        /// <summary>
        /// 商品的唯一编码
        /// </summary>
        public string GoodsID { get; set; }

        /// <summary>
        /// 会员卡等级编码
        /// </summary>
        public string LevelID { get; set; }

        /// <summary>
        /// 余额提成
        /// </summary>
        public decimal Money { get; set; }

        /// <summary>
        /// 库存提成
        /// </summary>
        public decimal Other { get; set; }

        /// <summary>
        /// 项目提成
        /// </summary>
        public decimal Project { get; set; }

        /// <summary>
        /// 折后金额提成
        /// </summary>
        public decimal Commission { get; set; }
    }


    /// <summary>
    /// 员工绩效
    /// </summary>
    public class StaffCommissionLogEmployeeDto
    {
        /// <summary>
        /// 员工ID
        /// </summary>
        public string StaffID { get; set; }
        /// <summary>
        /// 员工名称
        /// </summary>
        public string StaffName { get; set; }

        /// <summary>
        /// 提成总额
        /// </summary>
        public decimal Commission { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        public string ClassName { get; set; }

        /// <summary>
        /// 门店
        /// </summary>
        public string ShopName { get; set; }

        /// <summary>
        /// 门店Id
        /// </summary>
        public string ShopID { get; set; }

        /// <summary>
        /// 开卡数
        /// </summary>
        public int CardNumber { get; set; }
    }


    /// <summary>
    /// This type carries only a name and a total, so nothing links a row back to a StaffID.
    /// </summary>
    public class StaffCommissionLogStaffTop3Dto
    {
        /// <summary>
        /// 员工姓名
        /// </summary>
        public string StaffName { get; set; }

        /// <summary>
        /// TOP3 员工总额
        /// </summary>
        public decimal Commission { get; set; }
    }


    /// <summary>
    /// Departments are identified by name only, so two classes with the same name cannot be told
    /// apart here.
    /// </summary>
    public class StaffCommissionLogStaffClassTop3Dto
    {
        /// <summary>
        /// 部门名称
        /// </summary>
        public string ClassName { get; set; }

        /// <summary> 
        /// 提成总额
        /// </summary>
        public decimal Commission { get; set; }
    }

    /// <summary>
    /// 服务员绩效统计 去重单据号
    /// </summary>
    public class StaffCommissionLogByOrderCodeDto
    {
        /// <summary>
        /// 员工ID
        /// </summary>
        public string StaffID { get; set; }

        /// <summary>
        /// 员工名称
        /// </summary>
        public string StaffName { get; set; }

        /// <summary>
        /// 提成总额
        /// </summary>
        public decimal Commission { get; set; }

        /// <summary>
        /// 单据号
        /// </summary>
        public string OrderCode { get; set; }

        /// <summary>
        /// 提成类型
        /// </summary>
        public string StaffType { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public int CreateTime { get; set; }
    }

    /// <summary>
    /// 服务员绩效统计 去重提成类型
    /// </summary>
    public class StaffCommissionLogByCommissionDto
    {
        /// <summary>
        /// 余额提成
        /// </summary>
        public decimal Money { get; set; }

        /// <summary>
        /// 积分提成
        /// </summary>
        public decimal Point { get; set; }

        /// <summary>
        /// 其他提成
        /// </summary>
        public decimal Other { get; set; }

        /// <summary>
        /// 项目提成
        /// </summary>
        public decimal Project { get; set; }
    }

    /// <summary>
    /// 服务员绩效统计 会员卡
    /// </summary>
    public class StaffCommissionLogByMemCardInfoDto
    {
        /// <summary>
        /// 会员卡ID
        /// </summary>
        public string CardID { get; set; }

        /// <summary>
        /// 会员卡名
        /// </summary>
        public string CardName { get; set; }

        /// <summary>
        /// 会员等级
        /// </summary>
        public string LevelName { get; set; }

        /// <summary>
        /// 会员卡余额
        /// </summary>
        public decimal Money { get; set; }

        /// <summary>
        /// 会员卡积分
        /// </summary>
        public decimal Point { get; set; }

        /// <summary>
        /// 会员卡金额
        /// </summary>
        public decimal CardMoney { get; set; }
    }
}
