namespace Luck.Garvetra.Application
{
    /// <summary>
    /// BillMode of a reservation: 1 a person's single visit, 2 a room.
    /// </summary>
    public enum EShopMode
    {
        Person = 1,
        Room = 2
    }
}
