namespace Luck.Garvetra.Application
{
    /// <summary>The 1/0 flags of the tables (IsDelete, IsShelf, IsResting...): 1 yes, 0 no.</summary>
    public enum YesOrNoType
    {
        No = 0,
        Yes = 1
    }
}
