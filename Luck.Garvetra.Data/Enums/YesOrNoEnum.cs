namespace Luck.Garvetra.Data.Enums
{
    /// <summary>The 1/0 flags of the tables (IsDelete, IsLimit, IsWeighable...): 1 yes, 0 no.</summary>
    public enum YesOrNoEnum
    {
        N = 0,
        NO = 0,
        No = 0,
        否 = 0,
        Y = 1,
        YES = 1,
        Yes = 1
    }
}
