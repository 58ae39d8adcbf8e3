/*
 * Declares a class with no members inside this namespace.
 */
namespace Luck.Garvetra.DTO
{
    public class MPMemberCardDto
    {
    }
}
