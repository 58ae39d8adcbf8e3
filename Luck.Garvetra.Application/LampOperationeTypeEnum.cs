namespace Luck.Garvetra.Application
{
    /// <summary>Operation on a venue's devices: 1 switch on, 2 switch off (3 refresh and 4 remove are passed as numbers).</summary>
    public enum LampOperationeTypeEnum
    {
        On = 1,
        Off = 2
    }
}
