namespace Luck.Garvetra.Application
{
    /// <summary>SpecsType of a goods item (1 not fixed, 2 fixed specs, 3 tare): 2, the goods sold by spec.</summary>
    public enum SpecsType
    {
        Yes = 2
    }
}
