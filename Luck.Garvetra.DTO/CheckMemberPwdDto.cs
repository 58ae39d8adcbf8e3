/*
 * Carries the member ID, password, source code and daughter ID for a password check.
 */
namespace Luck.Garvetra.DTO
{
    public class CheckMemberPwdDto
    {
        public string MemId { get; set; }
        public string MemberPwd { get; set; }
        public int Source { get; set; }
        public string DaughterID { get; set; }
    }
}
