/*
 * Groups a company code and user credentials with a verify code, a failure count, a GuidSession
 * string and a RememberPwd int.
 */
namespace Luck.Garvetra.DTO
{
    public class LogOnModel
    {
        public string CompCode { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string VerifyCode { get; set; }

        public int FailCount { get; set; }

        public string GuidSession { get; set; }

        public int RememberPwd { get; set; }
    }
}
