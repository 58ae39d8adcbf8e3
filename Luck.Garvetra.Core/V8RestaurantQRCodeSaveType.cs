namespace Luck.Garvetra.Core
{
    /// <summary>SaveV8RestaurantQRCode operateType: 0 update the registry row (an unbinding clears its company, shop and desk), 1 add, 2 delete.</summary>
    public enum V8RestaurantQRCodeSaveType
    {
        修改 = 0,
        新增 = 1,
        删除 = 2,
        解除绑定 = 0,
        解除绑定非点单二维码 = 0
    }
}
