namespace SRTStoragerProject.PublicEnum
{
    /// <summary>tbl_complist.CompStatus under the cloud-print login's names: 1 normal, 0 not allowed to log in.</summary>
    public enum LoudStateEnum
    {
        禁止登录 = 0,
        正常 = 1
    }
}
