namespace Luck.Garvetra.Core
{
    /// <summary>
    /// State handed to IAsynStrategy; like UpdateOnlineUserState it carries no members.
    /// </summary>
    public class UpdateProductStatState
    {
    }
}
