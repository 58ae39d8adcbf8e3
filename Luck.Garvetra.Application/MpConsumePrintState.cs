namespace Luck.Garvetra.Application
{
    /// <summary>PrintState of a mini-program order's print record (tbl_MpConsume_printlog, an int column that defaults to 0): 0 waiting to be printed.</summary>
    public static class MpConsumePrintState
    {
        public const int 待打印状态 = 0;
    }
}
