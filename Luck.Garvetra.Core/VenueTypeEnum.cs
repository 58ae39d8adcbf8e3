namespace Luck.Garvetra.Core
{
    /// <summary>A venue VenueStatus: 1 free, 2 in use, 3 reserved, 4 being cleaned.</summary>
    public enum VenueTypeEnum
    {
        free = 1,
        inUse = 2,
        reserved = 3,
        cleaning = 4
    }
}
