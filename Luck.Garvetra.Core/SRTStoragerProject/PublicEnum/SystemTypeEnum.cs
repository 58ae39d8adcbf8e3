namespace SRTStoragerProject.PublicEnum
{
    /// <summary>tbl_complist.SystemType under the cloud-print login's name: 3 the member system this API serves.</summary>
    public enum SystemTypeEnum
    {
        会员系统 = 3
    }
}
