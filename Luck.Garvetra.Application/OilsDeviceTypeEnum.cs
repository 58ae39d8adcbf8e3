namespace Luck.Garvetra.Application
{
    /// <summary>
    /// EquipmentType of a self-pay code's controller: 1 a thermal printer, 2 a BaiWang controller.
    /// </summary>
    public enum OilsDeviceTypeEnum
    {
        ThermalPrinter = 1,
        BaiWang = 2
    }
}
