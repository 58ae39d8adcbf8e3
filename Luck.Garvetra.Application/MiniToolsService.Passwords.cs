/*
 * Sets the password of a company's admin row in tbl_user to an MD5 hash of either a fixed default
 * or a caller-supplied value, returning 1 with "000000" on success or 0 with "009902".
 */
namespace Luck.Garvetra.Application
{
    using Luck.Common.Utility;
    using Luck.Garvetra.Core;
    using Luck.Garvetra.Domain;
    using System.Runtime.CompilerServices;

    public partial class MiniToolsService : ServiceBase
    {
        public ToResultJson InitPwd(int CompId)
        {
            // Success needs at least one updated row, so a company with no admin row gets the
            // failure result.
            if (this._GarvetraDapperHelper.Instance.Update(string.Format("UPDATE tbl_user SET `Password`='{0}' WHERE CompID='{1}' AND UserAccount='admin'", SecureHelper.MD5("123456"), CompId), null) > 0)
            {
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        public ToResultJson UpdatePwdForSecurity(int CompId, string password)
        {
            // Same update and result codes as InitPwd, but hashes the caller's password instead of
            // the fixed default.
            if (this._GarvetraDapperHelper.Instance.Update(string.Format("UPDATE tbl_user SET `Password`='{0}' WHERE CompID='{1}' AND UserAccount='admin'", SecureHelper.MD5(password), CompId), null) > 0)
            {
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }
    }
}
