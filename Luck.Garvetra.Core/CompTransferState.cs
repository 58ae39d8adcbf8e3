namespace Luck.Garvetra.Core
{
    /// <summary>tbl_comp_transfer_log.State under the first-generation names: 0 submitted, 1 being processed.</summary>
    public static class CompTransferState
    {
        public const int 投单 = 0;
        public const int 处理中 = 1;
    }
}
