namespace Luck.Garvetra.Core
{
    /// <summary>tbl_comp_transfer_log.State: 0 waiting, 1 running (a login is refused with 100021 meanwhile).</summary>
    public static class CompTransferLogState
    {
        public const int Pendding = 0;
        public const int Ing = 1;
    }
}
