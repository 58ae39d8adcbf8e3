namespace Luck.Garvetra.Core
{
    /// <summary>tbl_complist.CompType: 0 an ordinary company, 1 one opened under an agent (the agent lists read CompType=1), 2 the type whose login first chooses a version.</summary>
    public static class CompType
    {
        public const int Org = 0;
        public const int Join = 1;
        public const int Trial = 2;
    }
}
