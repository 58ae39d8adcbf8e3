/*
 * Declares a class with no members, so its instances carry no data.
 */
namespace Luck.Server.DTO
{
  public  class SoftVersionModuleDto
    {
    }
}
