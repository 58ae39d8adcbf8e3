namespace Luck.Garvetra.Application
{
    /// <summary>A 1/0 switch: 1 on, 0 off.</summary>
    public enum EnumWhetherState
    {
        WhetherFalse = 0,
        WhetherTrue = 1
    }
}
