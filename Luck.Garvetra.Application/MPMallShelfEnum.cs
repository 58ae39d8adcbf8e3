namespace Luck.Garvetra.Application
{
    /// <summary>IsOnLineShelf of a shop's goods setting: 1 on the online shelf, 2 off.</summary>
    public enum MPMallShelfEnum
    {
        NotShelf = 2
    }
}
