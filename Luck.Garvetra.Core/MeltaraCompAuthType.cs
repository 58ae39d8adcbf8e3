namespace Luck.Garvetra.Core
{
    /// <summary>tbl_v8_comp_wx_info.AuthType: 1 the official account is authorised through the system platform.</summary>
    public enum MeltaraCompAuthType
    {
        AdminAuthorized = 1
    }
}
