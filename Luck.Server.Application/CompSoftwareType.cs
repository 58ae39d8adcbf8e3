/*
 * Names the software code that marks a company's admin-side account.
 */
namespace Luck.Server.Application
{
    /// <summary>
    /// 企业开通的软件（tbl_complist.CompSysType）中的管理端帐号，它不占用业务数据库
    /// </summary>
    public enum CompSoftwareType
    {
        LqbAdmin = 99
    }
}
