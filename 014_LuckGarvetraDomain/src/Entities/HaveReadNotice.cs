namespace Luck.Garvetra.Domain.Entities
{
    public class HaveReadNotice : GarvetraCreateEntityBase
    {
    }
}
