using System.Collections.Generic;
using System.Linq;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Application
{
    public partial class OrderBusinessService
    {
        /// <summary>
        /// The check of a pending online-payment order (CheckTodoOrder's orders other than
        /// reservations): the temp order's check of its type and bill (CheckOrderTemp), whose
        /// account movements CheckTodoOrder logs; memberIds gets the members whose accounts it
        /// changed, so their cached balances are cleared.
        /// </summary>
        private ToResultJson VerifyTodoOrder(TodoOrder order, ref List<string> memberIds)
        {
            decimal money;
            var result = CheckOrderTemp(order.OrderType, order.OrderInfoJson, order.Source, out money);
            if (result.status == 1)
            {
                List<OrderTempAccountLog> logs = ((dynamic)result.data).OrderTempAccountLogList;
                foreach (var memId in logs.Select(p => p.MemID).Distinct())
                {
                    if (!memberIds.Contains(memId))
                    {
                        memberIds.Add(memId);
                    }
                }
            }
            return result;
        }
    }
}
