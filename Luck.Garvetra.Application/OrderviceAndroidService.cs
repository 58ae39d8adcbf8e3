/*
 * Stores and looks up OrderviceAndroid records keyed by a trade number, and checks whether an
 * order payment carries that number. SaveOrderviceAndroid assigns a new id and creation data
 * before committing. UpdateOrderviceAndroid commits the given model as is. Both report the unit of
 * work's commit result as status 1 or 0.
 */
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.IRepository;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Weixin.Application;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Web;
using System.Linq;
using StackExchange.Redis;
using Luck.Server.DTO;
using Luck.Garvetra.Data.Enums;
using Luck.Common.Core;
using Luck.Server.Domain;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 功能描述:OrderviceAndroid服务类(Android收银机)
    /// </summary>
    public class OrderviceAndroidService : BusinessService
    {
        private readonly IOrderviceAndroidRepository _OrderviceAndroidRepository;
        public OrderviceAndroidService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _OrderviceAndroidRepository = new OrderviceAndroidRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }


        #region 添加OrderviceAndroid
        public ToResultJson SaveOrderviceAndroid(OrderviceAndroid param)
        {
            // The id comes from IdWorker rather than from the caller, so any Id already on param
            // is replaced.
            param.Id = IdWorker.Current.nextId(false);
            param.Create(_WorkContext.User);
            _OrderviceAndroidRepository.Create(param);
            // Status follows the commit outcome, and the new Id is returned as the result data so
            // the caller can refer to the stored row.
            return new ToResultJson(_UnitOfWork.Commit() ? 1 : 0, "000000", "", param.Id);
        }
        #endregion


        #region 更新OrderviceAndroid
        public ToResultJson UpdateOrderviceAndroid(OrderviceAndroid model)
        {
            _OrderviceAndroidRepository.Update(model);
            return new ToResultJson(_UnitOfWork.Commit() ? 1 : 0, "000000", "");
        }
        #endregion

        #region 根据流水号GetOrderviceAndroidInfo

        public OrderviceAndroid GetOrderviceAndroidInfo(string outTradeNo)
        {
            // Looks the record up by outTradeNo alone; no company filter is applied here.
            return _OrderviceAndroidRepository.Single(p => p.outTradeNo == outTradeNo);
        }
        #endregion


        #region 根据ID判断是否返回OrderPayment
        public bool HasOrderPayment(string outTradeNo)
        {
            bool result = false;
            // Uses the order payment repository from the base class and returns true when any
            // payment for the current company has PayContent equal to the trade number.
            result = _OrderPaymentRepository.Contains(p => p.CompID == _WorkContext.CompID && p.PayContent == outTradeNo); 
            return result;
        }
        #endregion

    }
}
