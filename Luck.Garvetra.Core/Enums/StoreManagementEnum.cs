namespace Luck.Garvetra.Enums
{
    /// <summary>The work context's IsStoreManagement: 1 when the operator manages one shop of a chain, 0 otherwise.</summary>
    public enum StoreManagementEnum
    {
        NotStore = 0,
        IsStore = 1
    }
}
