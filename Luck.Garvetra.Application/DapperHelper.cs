using Luck.Common.Core;
using Luck.Server.Domain;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// The server database's raw SQL helper under the name the services read it by
    /// (DapperHelper.Instance): the connection and database type ServerDapperHelper takes from
    /// the configuration by default.
    /// </summary>
    public static class DapperHelper
    {
        private static readonly ServerDapperHelper _Helper = new ServerDapperHelper();

        public static IDapperRepository Instance { get { return _Helper.Instance; } }
    }
}
