using System.Collections.Generic;
using System.Linq;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;

namespace Luck.Garvetra.Application
{
    public partial class OrderLogService
    {
        /// <summary>
        /// The ticket of the order with this bill code (the venue opening's ticket for a venue
        /// order), as the online-order reprint asks for it.
        /// </summary>
        public object GetTicketMsgByBillCode(string billcode)
        {
            var order = _OrderLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.BillCode == billcode, false);
            if (order == null)
            {
                var session = _OrderVenueDetailRepository.Single(p => p.CompID == _WorkContext.CompID && p.OrderCode == billcode);
                return session == null ? null : GetInverseVenueCreateTicketMsg(session.Id);
            }
            return GetInverseVenueCreateTicketMsg(order.Id);
        }

        /// <summary>
        /// The members of a group-buying group who have joined it (their log past state 0), the
        /// group leader first, each by the member card their mini-program open id is bound to.
        /// </summary>
        public List<GroupMemberDto> GetGroupMemberList(string groupId)
        {
            var logs = _MpGroupBuyingLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.GroupID == groupId && p.State != 0)
                .OrderByDescending(p => p.IsTroupe).ThenBy(p => p.CreateTime).ToList();
            var openIds = logs.Select(p => p.OpenID).ToList();
            var bindings = _WxMemberRepository.Get(p => p.CompID == _WorkContext.CompID && openIds.Contains(p.OpenID)).ToList();
            var memIds = bindings.Select(p => p.MemID).ToList();
            var members = _MemCardRepository.Get(p => p.CompID == _WorkContext.CompID && memIds.Contains(p.Id)).ToList();
            return logs.Select(p =>
            {
                var binding = bindings.FirstOrDefault(b => b.OpenID == p.OpenID);
                var member = binding == null ? null : members.FirstOrDefault(m => m.Id == binding.MemID);
                return new GroupMemberDto
                {
                    CreateTime = p.CreateTime,
                    Avatar = member == null ? "" : member.Avatar,
                    CardName = member == null ? "" : member.CardName,
                    IsTroupe = p.IsTroupe,
                    BillCode = p.BillCode
                };
            }).ToList();
        }

        /// <summary>
        /// A goods order's staff commission worked out again (a mall order's, when it is written
        /// off with the staff who served it): its old commission logs are replaced.
        /// </summary>
        public void CalculateStaffCommission(OrderLog model, List<OrderStaffCommissionDto> inputStaffs, List<ConsumeOrderDetailInputDto> inputDetails, List<OrderPaymentDto> payments, MemCard member)
        {
            new OrderTaskQueueService(_WorkContext).SetGoodsConsumeCalculateStaffCommission(model, inputStaffs ?? new List<OrderStaffCommissionDto>(), inputDetails, payments, member);
        }
    }
}
