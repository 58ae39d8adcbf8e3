namespace Luck.Garvetra.Core
{
    /// <summary>ToResultJson.status of a refused request.</summary>
    public enum ResultStatus
    {
        fail = 0
    }
}
