/*
 * Pairs a member id with a password string; neither has validation attributes.
 */
namespace Luck.Garvetra.DTO
{
    public class MemPassWordDto
    {
        public string MemID { get; set; }
        public string PassWord { get; set; }
    }
}
