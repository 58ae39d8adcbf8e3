/*
 * Role DTOs layered by inheritance. The base pairs Id and RoleName, the input adds three
 * permission strings for PC, client and app, the output adds CreateTime and MasterCount, and the
 * shop variant adds ShopID.
 */
namespace Luck.Garvetra.DTO
{
    public class MasterRoleDto
    {
        public string Id { get; set; }
        public string RoleName { get; set; }
    }

    public class MasterRoleInputDto: MasterRoleDto
    {
        public string PCPermissions { get; set; }
        public string ClientPermissions { get; set; }
        public string AppPermissions { get; set; }
    }


    public class MasterRoleOutputDto :MasterRoleInputDto
    {
        public long CreateTime { get; set; }
        public int MasterCount { get; set; }
    }

    public class MasterRoleShopDto : MasterRoleDto
    {
        public string ShopID { get; set; }
    }
}
