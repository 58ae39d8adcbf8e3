namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 计算提成时用到的会员信息
    /// </summary>
    public class MemberInfoOutputDto
    {
        /// <summary>
        /// 会员等级ID
        /// </summary>
        public string LevelID { get; set; }
    }
}
