using Luck.Server.Application;
using Luck.Server.DTO;
using Luck.Server.Domain;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.SMS;
using Luck.Weixin.DTO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Luck.Common.Utility;
using System.Data;
using System.Data.SqlClient;
using Luck.Common.Redis;
using StackExchange.Redis;
using Luck.Common.Log4Net;
using MySql.Data.MySqlClient;

namespace Luck.Garvetra.Application
{
    public partial class AdvanceChargeService : ServiceBase
    {
        /// <summary>
        /// Returns true when another member (not the guest card) already holds an advance-charge
        /// record for this bill, either as its own bill or as its reservation bill.
        /// </summary>
        public bool CheckIsExsitMember(string billCode)
        {
            var memcard = new MemCardService(_WorkContext).GetGuest();
            // Status 0 always counts; status 1 counts only while payment minus refund is still
            // above zero, so fully refunded records are ignored.
            var isExsitAdvanceChargeLogs = _AdvanceChargeLogRepository.GetAll().Where(s => s.CompID == _WorkContext.CompID &&
            s.MemID != memcard.Id &&
            (s.BillCode == billCode || s.ReservationBillCode == billCode) &&
            (s.Status == 0 || (s.Status == 1 && (s.PaymentAmount - s.RefundAmount) > 0))).ToList();
            if (isExsitAdvanceChargeLogs.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true when the bill (as its own bill or as its reservation bill) still holds a
        /// deposit: a record open (status 0) or refunded only in part.
        /// </summary>
        public bool IsExistDeposit(string billCode)
        {
            return _AdvanceChargeLogRepository.GetAll().Any(s => s.CompID == _WorkContext.CompID &&
            (s.BillCode == billCode || s.ReservationBillCode == billCode) &&
            (s.Status == 0 || (s.Status == 1 && (s.PaymentAmount - s.RefundAmount) > 0)));
        }

        /// <summary>
        /// The deposit records of the bill (as its own bill or as its reservation bill) that took
        /// counts from the member's count cards (SecondaryCardDetail holds them).
        /// </summary>
        public List<AdvanceChargeLog> GetCardCountDepositList(string billCode)
        {
            return _AdvanceChargeLogRepository.GetAll().Where(s => s.CompID == _WorkContext.CompID &&
            (s.BillCode == billCode || s.ReservationBillCode == billCode) &&
            s.SecondaryCardDetail != null && s.SecondaryCardDetail != "").ToList();
        }

        /// <summary>
        /// Returns true when an advance-charge record of this bill (as its own bill or as its
        /// reservation bill) belongs to a member whose card is deleted or gone.
        /// </summary>
        public bool CheckIsDeleteMember(string billCode)
        {
            var memIds = _AdvanceChargeLogRepository.GetAll().Where(s => s.CompID == _WorkContext.CompID &&
            (s.BillCode == billCode || s.ReservationBillCode == billCode)).Select(s => s.MemID).Distinct().ToList();
            if (memIds.Count == 0)
            {
                return false;
            }
            var liveIds = _MemCardRepository.GetAll().Where(m => m.CompID == _WorkContext.CompID && memIds.Contains(m.Id) && m.IsDelete == 0).Select(m => m.Id).ToList();
            return memIds.Any(id => !liveIds.Contains(id));
        }

        /// <summary>
        ///检测当前计次是否存在于其他删分卡中
        /// </summary>
        /// <param name="reservationOrderID"></param>
        /// <param name="countId"></param>
        /// <returns>true：表示存在；false：不存在</returns>
        public bool CheckIsExistSecondaryCard(string reservationOrderID, string countId)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("select * from tbl_advancechargelog ");
            // A null countId formats as an empty string, making the LIKE pattern '%%', which
            // matches every open record of the company.
            sql.AppendFormat(" where CompID = {0} and SecondaryCardDetail like  '%{1}%' and `Status` = 0  ", this._WorkContext.CompID, countId == null ? null : MySqlHelper.EscapeString(countId));
            // Without a reservation order, or when its id is not found, the check covers all open
            // secondary-card records of the company, not just one bill.
            if (!string.IsNullOrWhiteSpace(reservationOrderID))
            {
                var reservationOrder = _ReservationOrderRepository.GetAll().Where(s => s.CompID == _WorkContext.CompID && s.Id == reservationOrderID).FirstOrDefault();
                if (reservationOrder != null)
                {
                    sql.AppendFormat(" and (ReservationBillCode = '{0}' or BillCode = '{0}') ", reservationOrder.BillCode == null ? null : MySqlHelper.EscapeString(reservationOrder.BillCode));
                }
            }
            // Runs on the read connection, so records written moments earlier may not yet be
            // visible.
            var advanceChargeLog = new MySqlDapperRepository(_WorkContext.ReadConnectString).Get<AdvanceChargeLog>(sql.ToString());
            if (advanceChargeLog != null && advanceChargeLog.Count > 0)
            {
                return true;
            }
            return false;
        }
    }
}
