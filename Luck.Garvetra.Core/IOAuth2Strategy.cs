namespace Luck.Garvetra.Core
{
    /// <summary>
    /// The type of the strategy object that LuckOAuth2 loads from its plug-in assembly in bin; the
    /// loader calls none of its members.
    /// </summary>
    public interface IOAuth2Strategy
    {
    }
}
