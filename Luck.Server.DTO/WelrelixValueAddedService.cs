/*
 * A value-added service entry with an ID, display name and permissions text.
 */
namespace Luck.Server.DTO
{
   public class WelrelixValueAddedService
    {
        public int Id { get; set; }

        public string ServiceName { get; set; }

        public string Permissions { get; set; }
    }
}
