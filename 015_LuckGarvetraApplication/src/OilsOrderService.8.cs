using EmitMapper.Utils;
using Luck.Common.Core;
using Luck.Common.Log4Net;
using Luck.Common.Pay;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Application.Interface;
using Luck.Server.Domain.Entities;
using Luck.Utils.Printer;
using Luck.Garvetra.Application.Interface;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Enums;
using Luck.Weixin.Application.Interface;
using PaymentAlgorithm = Luck.Garvetra.DTO.PaymentAlgorithm;
using LinqUtility = Luck.Common.Utility.LinqUtility;
using Luck.Garvetra.Data;
using Luck.Garvetra.DTO.Order;
using System.Data.SqlClient;
using Luck.Common.Utility.Cryptography;
using Luck.Garvetra.DTO.Member;
using Luck.Garvetra.Domain.Dapper;
using Luck.Common.Utility.CustomAttribute;
using Luck.Garvetra.Application.Member;
using Luck.Garvetra.Domain.Entities.MingDao;
using Luck.Garvetra.Domain.Commands;
using Luck.Garvetra.Domain.Events;
using Luck.Garvetra.DTO.ECPrint;
using Luck.Garvetra.Application;
using Luck.Garvetra.Domain.Entities.ZhiHui;
using Luck.Garvetra.Application.WxTag;

namespace Luck.Garvetra.Application
{
	public partial class OilsOrderService : BusinessService
	{
	}
}
