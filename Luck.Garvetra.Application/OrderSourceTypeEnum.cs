namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Source of a top-up: 7 the oil station.
    /// </summary>
    public enum OrderSourceTypeEnum
    {
        Oils = 7
    }
}
