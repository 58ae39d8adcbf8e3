/*
 * Counts, rebinds and sums advance-charge (deposit) log rows for the current company, keyed by a
 * bill code, a reservation's bill code or an outside order ID. Reads for rebinding and summaries
 * use hand-built SQL on the read connection string, with string values passed through
 * EscapeDepositSqlValue. Updates go through _AdvanceChargeLogRepository one row at a time. A row
 * counts as still live when its Status is 0, or when its Status is 1 and PaymentAmount is above
 * RefundAmount. Each deposit query shown filters on _WorkContext.CompID.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Luck.Garvetra.Application
{
    public partial class AdvanceChargeService : ServiceBase
    {
        /// <summary>
        /// Counts the company's deposit log rows whose BillCode or ReservationBillCode equals
        /// billCode, whatever their Status. The rows are loaded into a list before counting.
        /// </summary>
        public int GetAdvanceChargeNum(string billCode)
        {
            return this._AdvanceChargeLogRepository.GetAll(true).Where(s=>s.CompID==this._WorkContext.CompID&&(s.BillCode==billCode||s.ReservationBillCode==billCode)).ToList().Count();
        }

        /// <summary>
        /// 订车订金转到开单BillCode上；(电话订车内转邮件订车获取)
        /// </summary>
        /// <param name="reservationOrderID">电话订车ID</param>
        /// <param name="billCode">最新开单</param>
        /// <returns></returns>
        public ToResultJson HandleRestingOrderDeposit(string reservationOrderID, string billCode)
        {
            ToResultJson resultJson = new ToResultJson();
            // Looks up the reservation within the current company. When none matches, the method
            // still reports success (status 1, code 000000), but with null data.
            ReservationOrder reservationOrderInfo = _ReservationOrderRepository.GetAll(true).Where(s => s.CompID == this._WorkContext.CompID && s.Id == reservationOrderID).FirstOrDefault();
            if(reservationOrderInfo!=null)
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.Append(" select * ");
                sbSql.Append(" from tbl_advancechargelog  ");
                // Picks live rows tied either to the new bill or to the reservation's own bill
                // code, so deposits taken at reservation time are found too.
                sbSql.AppendFormat(" where CompID={0} and (BillCode='{1}' OR ReservationBillCode='{2}') and (Status=0 Or (Status=1 and (PaymentAmount-RefundAmount>0)))", this._WorkContext.CompID, EscapeDepositSqlValue(billCode), EscapeDepositSqlValue(reservationOrderInfo.BillCode));
                List<AdvanceChargeLog> result = new MySqlDapperRepository(this._WorkContext.ReadConnectString).Get<AdvanceChargeLog>(sbSql.ToString());
                decimal VoucherAmount = 0;
                string countIDList = string.Empty;
                foreach (var item in result)
                {
                    // Each found row is rebound to the new bill code and saved below, so a later
                    // GetDepositInfo(billCode) finds it.
                    item.BillCode = billCode;
                    if(item.Status==0||item.Status==1)
                    {
                        // The SQL returns only Status 0 or 1 rows, so every returned row adds its
                        // remaining balance. For example, 500 paid plus 300 paid with 100 refunded
                        // give 700.
                        VoucherAmount += item.PaymentAmount - item.RefundAmount;
                    }
                    if (item.ChangeType==1 && !String.IsNullOrWhiteSpace(item.SecondaryCardDetail))
                    {
                        List<SecondaryCardDetailDto> secondaryCardDetailModel = JsonConvert.DeserializeObject<List<SecondaryCardDetailDto>>(item.SecondaryCardDetail);
                        // countIDList collects the CountIDs of every card item log that matches,
                        // joined by commas.
                        countIDList += (countIDList.Length > 0 ? "," : "") + string.Join(",", secondaryCardDetailModel.Select(s => s.CountID).ToList());
                    }
                    // Saves go through the repository, not through the read connection used for
                    // the select.
                    this._AdvanceChargeLogRepository.Update(item);
                }
                resultJson.data = new { VoucherAmount = VoucherAmount, CountIDList = countIDList };
                resultJson.status = 1;
                resultJson.code = "000000";
                return resultJson;
            }
            resultJson.code = "000000";
            resultJson.status = 1;
            resultJson.data = null;
            return resultJson;
        }
        /// <summary>
        /// 获取订车定金
        /// </summary>
        /// <param name="billCode"></param>
        /// <returns></returns>
        public RestingOrderDepositDto GetDepositInfo(string billCode)
        {
            RestingOrderDepositDto restingOrderDepositDto = null;
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append(" select * ");
            sbSql.Append(" from tbl_advancechargelog  ");
            // Only BillCode is matched here, not ReservationBillCode, so reservation deposits
            // appear only after HandleRestingOrderDeposit has rebound them.
            sbSql.AppendFormat(" where CompID={0} and BilLCode='{1}' and (Status=0 Or (Status=1 and (PaymentAmount-RefundAmount>0)))", this._WorkContext.CompID, EscapeDepositSqlValue(billCode));
            List<AdvanceChargeLog> advanceChargeLogModel = new MySqlDapperRepository(this._WorkContext.ReadConnectString).Get<AdvanceChargeLog>(sbSql.ToString());
            if (advanceChargeLogModel != null)
            {
                restingOrderDepositDto = new RestingOrderDepositDto();
                string countIDList = string.Empty;
                // Only ChangeType 0 rows add to the cash amount, so rows of 500 and 300 with 100
                // refunded give 700. ChangeType 1 rows add card CountIDs instead.
                restingOrderDepositDto.AdvanceChargeAmount = advanceChargeLogModel.Where(s => s.ChangeType == 0).Sum(p => p.PaymentAmount - p.RefundAmount);

                // CountIDs from each card row's JSON are joined into one comma list, so 12,15 from
                // one row and 20 from another give 12,15,20.
                foreach (var item in advanceChargeLogModel.Where(s => s.ChangeType == 1 && !String.IsNullOrWhiteSpace(s.SecondaryCardDetail)))
                {
                    List<SecondaryCardDetailDto> secondaryCardDetailModel = JsonConvert.DeserializeObject<List<SecondaryCardDetailDto>>(item.SecondaryCardDetail);
                    countIDList += (countIDList.Length > 0 ? "," : "") + string.Join(",", secondaryCardDetailModel.Select(s => s.CountID).ToList());
                }
                restingOrderDepositDto.CountID = countIDList;
            }
            return restingOrderDepositDto;
        }
        public ReservationOrder GetReservationOrderInfo(string id)
        {
            return _ReservationOrderRepository.GetAll(true).Where(s=>s.CompID==this._WorkContext.CompID&&s.Id==id).FirstOrDefault();
        }
        /// <summary>
        /// 更新定金信息
        /// </summary>
        /// <param name="billCode"></param>
        /// <param name="memberID"></param>
        /// <param name="sourceType">来源 0:Va104 ,1:企业微信</param>
        public void UpdateDepositList(string billCode,string memberID,int sourceType=0)
        {
            ToResultJson resultJson = new ToResultJson();
            // Loads the company's live rows owned by any other member, then narrows them in
            // memory. Rows already owned by memberID are never touched.
            List<AdvanceChargeLog> list = this._AdvanceChargeLogRepository.GetAll(true).Where(s => s.CompID == this._WorkContext.CompID && s.MemID!=memberID && (s.Status==0||(s.Status==1&&(s.PaymentAmount-s.RefundAmount)>0))).ToList();
            if(list!=null&&list.Count>0)
            {
                // sourceType 0 matches either bill code field. Any other value matches OutOrderID
                // against the same billCode argument.
                if(sourceType==0)
                {
                    list = list.Where(s => s.BillCode == billCode || s.ReservationBillCode == billCode).ToList();
                }
                else
                {
                    list = list.Where(s => s.OutOrderID == billCode ).ToList();
                }
            }
            foreach(var item in list)
            {
                // Each matched row is handed to memberID and saved on its own.
                item.MemID = memberID;
                this._AdvanceChargeLogRepository.Update(item);
            }
          
        }

        /// <summary>
        /// 获取支付方式集合
        /// </summary>
        /// <returns></returns>
        public ToResultJson GetRefundPayList()
        {
            CustomPaymentTypeService customeTypeService = new CustomPaymentTypeService(this._WorkContext);
            List<PaymentTypeDto> list = new List<PaymentTypeDto>();
            list = customeTypeService.AllPaymentList(false);
            // An empty list is returned as is, so the removals below run only on a non-empty list.
            if(list.Count<=0)
            {
                return new ToResultJson(1, "000000", "", new { cardTypeList = list });
            }
            // When a code is absent, FirstOrDefault gives null and List.Remove finds nothing to
            // remove, so missing codes need no check.
            list.Remove(list.FirstOrDefault(p => p.PaymentCode == "003"));//自定义虚拟支付
            list.Remove(list.FirstOrDefault(p => p.PaymentCode == "006"));//过期后充值
            list.Remove(list.FirstOrDefault(p => p.PaymentCode == "007"));//留档生金
            list.Remove(list.FirstOrDefault(p => p.PaymentCode == "008"));//死帐
            // Code 021 stays only when the company's IsEnablePayFenQi flag equals 1.
            bool IsPaymentFenQi = new CompService().GetCompPaymentInfo(this._WorkContext.CompCode).IsEnablePayFenQi==1;
            if (!IsPaymentFenQi)
            {
                list.Remove(list.FirstOrDefault(p => p.PaymentCode == "021"));//会员卡分期购车
            }
            return new ToResultJson(1, "000000", "", new { cardTypeList = list });
        }

        /// <summary>
        /// 获取结算列表
        /// </summary>
        /// <param name="regressionDepositList"></param>
        /// <returns></returns>
        public List<AdvanceChargeLog> SettlementList(string billCode,int sourceType, List<RegressionDepositDto> regressionDepositList)
        {
            List<AdvanceChargeLog> list = new List<AdvanceChargeLog>();
            foreach (var item in GetSettlementList(billCode, sourceType, false))
            {
                // regressionDepositList must not be null. Each row is matched by Id to its first
                // entry in that list.
                RegressionDepositDto model = regressionDepositList.Where(s => s.Id == item.Id).FirstOrDefault();
                if(model!=null)
                {
                    // When a refund request is given for a row, RegressionDeposit has already added
                    // it to the row's RefundAmount, beside any earlier refund, and the row is kept
                    // only if something remains. For example, 500 with a 500 refund is dropped, while
                    // 500 with 100 refunded earlier and a 200 refund now is kept as 200.
                    if(item.PaymentAmount-item.RefundAmount>0)
                    {
                        item.PaymentAmount = item.PaymentAmount - item.RefundAmount;
                        list.Add(item);
                    }
                }
                else
                {
                    // Rows without an entry are always kept. For Status 1 rows, PaymentAmount is
                    // replaced by the remaining balance, so 500 with 150 refunded becomes 350.
                    // Other rows keep their full PaymentAmount.
                    if(item.Status==1)
                    {
                        item.PaymentAmount = item.PaymentAmount-item.RefundAmount;
                    }
                    list.Add(item);
                }
            }
            return list;
        }

        private static string EscapeDepositSqlValue(string value)
        {
            // MySqlHelper.EscapeString escapes the value so it can sit inside the single-quoted
            // SQL literals built above. Null is passed through unchanged.
            return value == null ? null : MySql.Data.MySqlClient.MySqlHelper.EscapeString(value);
        }
    }
}
