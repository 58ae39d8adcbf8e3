using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 排号订单保存DTO
    /// </summary>
    public class ChowlineOrderSaveDto
    {
        /// <summary>
        /// 进店人数
        /// </summary>
        public int PeopleCount { get; set; }

        /// <summary>
        /// 用户openId
        /// </summary>
        public string OpenID { get; set; }
    }
}
