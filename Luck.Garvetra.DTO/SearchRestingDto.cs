namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 查询休息开单DTO
    /// </summary>
    public class SearchRestingDto
    {
        /// <summary>
        /// 休息中的订单
        /// </summary>
        public int rest { get; set; }
        /// <summary>
        /// 查询条件
        /// </summary>
        public int openType { get; set; }
        /// <summary>
        /// 员工ID
        /// </summary>
        public string staffID { get; set; }
        /// <summary>
        /// 员工类目ID
        /// </summary>
        public string staffClsId { get; set; }
        /// <summary>
        /// 会员卡ID
        /// </summary>
        public string CardID { get; set; }
    }
}
