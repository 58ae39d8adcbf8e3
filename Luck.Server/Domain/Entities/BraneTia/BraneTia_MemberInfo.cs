/*
 * A member's card, name and contact details; unlike the entities here, it has no base class.
 */
namespace Luck.Server.Domain.Entities.BraneTia
{
    public class BraneTia_MemberInfo
    {
        public string Id { get; set; }
        public string CardID { get; set; }
        public string CardName { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
    }
}
