using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums;
using Luck.Garvetra.DTO;

namespace Luck.Garvetra.Application
{
    public partial class OrderLogService
    {
        /// <summary>
        /// 固额消费: a fixed amount taken from the member whose card number the bill names (or the
        /// member of its order), paid by the bill's payments, as a quick consume of its own order
        /// type. A bill without its order carries only the amount (TotalMoney) and its source.
        /// </summary>
        public ToResultJson SaveFixedConsumeOrder(FixedConsumeBillDto inputDto)
        {
            var order = inputDto.Order ?? new ConsumeOrderInputDto
            {
                TotalMoney = inputDto.TotalMoney,
                DiscountMoney = inputDto.TotalMoney,
                Source = inputDto.Source
            };
            if (string.IsNullOrWhiteSpace(order.MemID) && !string.IsNullOrWhiteSpace(inputDto.CardID))
            {
                var card = _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.CardID == inputDto.CardID);
                if (card == null)
                {
                    return new ToResultJson(0, "300001");
                }
                order.MemID = card.Id;
            }
            ConsumeSave s;
            var refused = BeginConsumeSave(order, inputDto, inputDto.MemberPwd, null,
                (int)OrderTypeEnum.DeductFixedMoney, BillTypeEnum.OrderLog, 0, out s);
            if (refused != null)
            {
                return refused;
            }
            refused = PayConsumeOrder(s) ?? UseConsumeActivities(s, inputDto.Activities, (int)ActTypeEnum.消费) ?? UseConsumeConpons(s, inputDto.Conpons);
            if (refused != null)
            {
                return refused;
            }
            return EndConsumeSave(s, inputDto.APIVersionNumber, "HYKSXFTZ");
        }
    }
}
