namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 订单后台
    /// </summary>
    public class OrderTaskDto
    {

    }
}
