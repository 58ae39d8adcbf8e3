namespace Luck.Garvetra.Application
{
    /// <summary>Source of the opening-balance top-up order by registration source (0 from 0, 3 from 1/3, 4 from 2/4, 5 from 5, 1 from 6, 2 from 7).</summary>
    public enum ClientSourceType
    {
        MiniProgram = 1,
        AliNewMiniProgram = 2,
        Office = 3,
        Staff = 4,
        SuperAdmin = 5
    }
}
