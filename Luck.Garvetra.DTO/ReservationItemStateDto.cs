namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 更改预约项目状态Dto
    /// </summary>
    public class ReservationItemStateDto
    {

        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public int State { get; set; }


    }
}
