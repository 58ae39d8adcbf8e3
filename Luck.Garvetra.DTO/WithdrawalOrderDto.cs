/*
 * Declares WithdrawalOrderDto, a class that has no members.
 */
namespace Luck.Garvetra.DTO
{
    public class WithdrawalOrderDto
    {
    }
}
