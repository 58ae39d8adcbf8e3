/*
 * Gives 1/0 flag columns names to compare against and write.
 */
namespace Luck.Garvetra.Application
{
    /// <summary>A 1/0 switch.</summary>
    public enum GeneralBool
    {
        False = 0,
        True = 1
    }
}
