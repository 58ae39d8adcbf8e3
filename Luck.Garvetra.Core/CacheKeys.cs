/*
 * Declares an empty public class with no members, fields or state.
 */
namespace Luck.Garvetra.Core
{
    public class CacheKeys
    {
    }
}
