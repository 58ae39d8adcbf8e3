/*
 * Carries member profile edits: a single-field change, that same change plus a verification code,
 * a full card edit, and a custom field value. UpdateMemInfoDto packs every kind of change into one
 * string, ChangeValue, selected by ChangeType, while MemCardEditDto sends typed fields together.
 */
using Luck.Server.DTO;


namespace Luck.Garvetra.DTO
{
    public class UpdateMemInfoByAvatarDto
    {
        /// <summary>
        /// 服务器id
        /// </summary>
        public string ServerId { get; set; }

        /// <summary>
        /// 会员标识
        /// </summary>
        public string MemID { get; set; }
    }

    public class UpdateMemInfoDto
    {
        /// <summary>
        /// 微代会员资料修改类型 1:姓名，2.:性别，3.:生日 
        /// </summary>
        public int ChangeType { get; set; }

        /// <summary>
        /// 修改值
        /// </summary>
        public string ChangeValue { get; set; }

        /// <summary>
        /// 标记会员
        /// </summary>
        public string MemId { get; set; }
    }

    /// <summary>
    /// 微代会员资料修改dto
    /// </summary>
    public class WxUpdateMemberInfoDto : UpdateMemInfoDto
    {
        /// <summary>
        /// 验证码
        /// </summary>
        public string YZCode { get; set; }
    }

    /// <summary>
    /// 微代修改会员资料dto
    /// </summary>
    public class MemCardEditDto
    {
        public string Id { get; set; }
        public string CardID { get; set; }
        public string Mobile { get; set; }
        public string CardName { get; set; }
        public string Avatar { get; set; }
        public int Sex { get; set; }
        /// <summary>
        /// The birthday is split into three ints; zero in any part cannot be told apart from a
        /// value that was never set.
        /// </summary>
        public int BirthdayYear { get; set; }
        public int BirthdayMonth { get; set; }
        public int BirthdayDay { get; set; }
        public decimal Money { get; set; }
        public string PassWord { get; set; }
        public string LevelIdentifying { get; set; }
    }

    public class UpdteCustomFieldDto
    {
        public string MemID { get; set; }

        public string CustomID { get; set; }

        public string ModelValue { get; set; }
    }
}
