namespace Luck.Utils.Printer
{
    /// <summary>
    /// Status of a ToResultJson: 1 success, as every other result of the printers sets it.
    /// </summary>
    public enum ResultResponseMeaage
    {
        Success = 1
    }
}
