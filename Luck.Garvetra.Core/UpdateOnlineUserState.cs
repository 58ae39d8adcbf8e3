/*
 * Declares an empty public class with no members or state.
 */
namespace Luck.Garvetra.Core
{
    public class UpdateOnlineUserState
    {
    }
}
