/*
 * Carries a mobile number and password for a password reset; the second shape also carries a
 * CardID.
 */
namespace Luck.Garvetra.DTO
{
    public class ForgetPasswordDto
    {
        public string Mobile { get; set; }

        public string PassWord { get; set; }
    }

    public class NewForgetPasswordDto
    {
        public string Mobile { get; set; }

        public string PassWord { get; set; }

        public string CardID { get; set; }
    }
}
