namespace Luck.Common.Print
{
    /// <summary>
    /// enable of a ticket template field: 1 when the field prints.
    /// </summary>
    public enum FieldEnableTypeEnum
    {
        Yes = 1
    }
}
