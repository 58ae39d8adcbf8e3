namespace Luck.Garvetra.Application
{
    public partial class MemCardService : ServiceBase
    {
    }
}
