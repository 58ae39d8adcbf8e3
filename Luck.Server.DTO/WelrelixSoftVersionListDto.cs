/*
 * A version entry with ID, name and remark, the same name and remark fields tbl_v8_version also
 * holds.
 */
namespace Luck.Server.DTO
{
    public class WelrelixSoftVersionListDto
    {
        public int Id { get; set; }

        /// <summary>
        /// 版本名称
        /// </summary>
        public string VersionName { get; set; }

        /// <summary>
        /// 版本简介
        /// </summary>
        public string VersionRemark { get; set; }
    }
}
