namespace Luck.Garvetra.Application
{
    /// <summary>The status of a ToResultJson reply as the member extension passes it: 1 success, 0 failure.</summary>
    public enum CommandStatus
    {
        Error = 0,
        OK = 1
    }
}
