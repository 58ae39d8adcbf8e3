namespace Luck.Garvetra.Application
{
    /// <summary>A 1/0 switch: 0 off.</summary>
    public enum OpenState
    {
        关闭 = 0
    }
}
