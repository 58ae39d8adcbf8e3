namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Kind of spending a luck-draw activity counts: 1 consumption, 2 top-up.
    /// </summary>
    public enum ActivityProjectCats
    {
        Consume = 1,
        TopUp = 2
    }
}
