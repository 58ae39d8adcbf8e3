namespace Luck.Garvetra.Domain
{
    /// <summary>
    /// The name some services use for the repository factory; Default and CreateDomain come from
    /// DomainFactory.
    /// </summary>
    public class GarvetraDomainFactory : DomainFactory
    {
    }
}
