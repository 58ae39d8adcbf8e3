/*
 * An operator's name and mobile, with no base class.
 */
namespace Luck.Server.Domain.Entities.BraneTia
{
    public class BraneTia_OptInfo
    {
        public string Id { get; set; }
        public string MasterName { get; set; }
        public string Mobile { get; set; }

    }
}
