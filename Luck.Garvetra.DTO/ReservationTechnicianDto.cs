namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 预约_技师
    /// </summary>
    public class ReservationTechnicianDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 商家ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 员工ID
        /// </summary>
        public string StaffID { get; set; }
        /// <summary>
        /// 头像地址
        /// </summary>
        public string Avatar { get; set; }
        /// <summary>
        /// 昵称
        /// </summary>
        public string NickName { get; set; }
        /// <summary>
        /// 技师职称
        /// </summary>
        public string TechnicianTitle { get; set; }
        /// <summary>
        /// 技师服务项目(项目id通过逗号拼接成字符串)
        /// </summary>
        public string Projects { get; set; }
        /// <summary>
        /// 技师状态 1.启用 2.禁用
        /// </summary>
        public int TechnicianState { get; set; }
        /// <summary>
        /// 简介 小程序技师列表显示
        /// </summary>
        public string Summary { get; set; }
        /// <summary>
        /// 介绍(文字) 小程序技师详情显示
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 是否删除
        /// </summary>
        public int IsDelete { get; set; }
    }

    /// <summary>
    /// 预约_技师_修改状态请求对象
    /// </summary>
    public class ReservationTechnicianUpdateStateDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 技师状态 1.启用 2.禁用
        /// </summary>
        public int TechnicianState { get; set; }
    }

    /// <summary>
    /// 预约_技师_输出对象
    /// </summary>
    public class ReservationTechnicianOutputDto
    {
        /// <summary>
        /// ID      
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 商家ID
        /// </summary>
        public string ShopID { get; set; }
        /// <summary>
        /// 员工ID
        /// </summary>
        public string StaffID { get; set; }
        /// <summary>
        /// 员工名称
        /// </summary>
        public string StaffName { get; set; }
        /// <summary>
        /// 昵称
        /// </summary>
        public string NickName { get; set; }
        /// <summary>
        /// 技师称谓
        /// </summary>
        public string TechnicianTitle { get; set; }
        /// <summary>
        /// 技师状态 1.启用 2.禁用
        /// </summary>
        public int TechnicianState { get; set; }
        /// <summary>
        /// 是否删除
        /// </summary>
        public int IsDelete { get; set; }

        /// <summary>
        /// 修改标记
        /// </summary>
        public string IsEdit { get; set; }
    }

    /// <summary>
    /// 预约_技师_微信端技师信息
    /// </summary>
    public class ReservationTechnicianWeDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 昵称
        /// </summary>
        public string NickName { get; set; }
        /// <summary>
        /// 头像
        /// </summary>
        public string Avatar { get; set; }
        /// <summary>
        /// 技师称谓
        /// </summary>
        public string TechnicianTitle { get; set; }
        /// <summary>
        /// 简介
        /// </summary>
        public string Summary { get; set; }
        /// <summary>
        /// 服务次数
        /// </summary>
        public int ServiceNum { get; set; }
        /// <summary>
        /// 技师员工ID
        /// </summary>
        public string StaffId { get; set; }
    }

    /// <summary>
    /// 技师详情
    /// </summary>
    public class ReservationTechnicianDetailDto
    {
        /// <summary>
        /// 技师ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 昵称
        /// </summary>
        public string NickName { get; set; }
        /// <summary>
        /// 技师员工ID
        /// </summary>
        public string StaffID { get; set; }
        /// <summary>
        /// 头像
        /// </summary>
        public string Avatar { get; set; }
        /// <summary>
        /// 技师称谓
        /// </summary>
        public string TechnicianTitle { get; set; }
        /// <summary>
        /// 简介
        /// </summary>
        public string Summary { get; set; }
        /// <summary>
        /// 介绍
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 服务项目(服务项目ID通过逗号拼接的字符串)
        /// </summary>
        public string Projects { get; set; }
    }
}
