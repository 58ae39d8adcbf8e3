using Luck.Common.Core;
using Luck.Common.Log4Net;
using Luck.Common.Pay;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Utils.Printer;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Data;
using Luck.Garvetra.DTO.Order;
using System.Data.SqlClient;
using Luck.Garvetra.Application;

namespace Luck.Garvetra.Application
{
	public partial class OilsOrderService : BusinessService
	{
	}
}
