namespace Luck.Garvetra.Application
{
    public partial class BusinessService : ServiceBase
    {
    }
}
