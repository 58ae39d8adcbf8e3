/*
 * Builds print-log records for orders, starting each in the 待打印状态 state; the constructor opens one
 * Dapper helper on the read-log connection string and one on the main connection string, though
 * the method shown uses neither.
 */
using System;
using Luck.Common.Extensions;
using Luck.Common.Core;

using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;

using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;

namespace Luck.Garvetra.Application
{
    public class MpConsumePrintService : ServiceBase
    {
        /// <summary>
        /// Reads use ReadLogConnectString and writes use ConnectString, so the two helpers may
        /// reach different database connections.
        /// </summary>
        protected readonly GarvetraDapperHelper _GarvetraDapperHelper;
        protected readonly GarvetraDapperHelper _GarvetraDapperWriteHelper;

        public MpConsumePrintService(ChainWorkContext workContext) : base(workContext)
        {
            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.Garvetra, _WorkContext.ReadLogConnectString);
            _GarvetraDapperWriteHelper = new GarvetraDapperHelper(DatabaseType.Garvetra, _WorkContext.ConnectString);
        }
        /// <summary>
        /// Returns an unsaved record: the order's CreateUid fills both operator and creator, Id
        /// comes from IdWorker, and CreateTime is the local time through ToLongValue.
        /// </summary>
        public MpConsumePrintLog AddMpConsumePrintLog(OrderLog order)
        {
            return new MpConsumePrintLog
            {
                Id = IdWorker.Current.nextId(),
                OrderID = order.Id,
                PrintState = MpConsumePrintState.待打印状态,
                OrderOperatorID = order.CreateUid,
                CreateUid = order.CreateUid,
                CreateTime = DateTime.Now.ToLongValue(),
                ShopID = order.ShopID,
                CompID = order.CompID,
            };
        }
    }
}
