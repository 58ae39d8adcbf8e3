/*
 * Records that a coupon sent to a WeChat member has been bound into the member's WeChat card pack,
 * and reports the bind state of a coupon code. Every repository is built over the same
 * unit-of-work contexts, so whatever CreateOrUpdate creates or updates is saved only by the single
 * Commit at its end. CreateOrUpdate checks the member, the send record and the card in turn, and
 * stops at the first failure with a status-0 log entry. CheckBind only reads the use-log table.
 */
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;

namespace Luck.Garvetra.Application
{
    public class WxCardTicketUseLogService : ServiceBase
    {

        /// <summary>
        /// The use-log repository is read by both methods and is the only repository this class
        /// writes to.
        /// </summary>
        private readonly IWxCardTicketUseLogRepository _wx_card_ticket_use_logRepository;
        private readonly IConponInfoRepository _ConponInfoRepository;
        private readonly IConponSendLogRepository _ConponSendLogRepository;

        private readonly IWxMemberRepository _Wx_memberRepository;
        private readonly IWxCardTicketRepository _wx_card_ticketRepository;

        /// <summary>
        /// All five repositories share the unit of work's write Context and ReadContext, so staged
        /// changes are held for one Commit.
        /// </summary>
        public WxCardTicketUseLogService(ChainWorkContext _WorkContext)
         : base(_WorkContext)
        {
            _wx_card_ticket_use_logRepository = new WxCardTicketUseLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ConponInfoRepository = new ConponInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ConponSendLogRepository = new ConponSendLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _Wx_memberRepository = new WxMemberRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _wx_card_ticketRepository = new WxCardTicketRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);


        }

        /// <summary>
        /// Looks up the use-log row by code within the current company and shop and returns its
        /// State; 0 means no row was found, so a caller cannot tell a missing row from a stored
        /// State of 0.
        /// </summary>
        public int CheckBind(string couponCode)
        {
            var data= _wx_card_ticket_use_logRepository.Find(x => x.CardTicketCode == couponCode && x.CompID == _WorkContext.CompID && x.ShopID == _WorkContext.ShopID);
            if (data != null)
            {
                return data.State;
            }
            return 0;
        }
        /// <summary>
        /// 券绑定到微信卡包
        /// </summary>
        public bool CreateOrUpdate(string openId, string code, string cardid)
        {
            WxMemberService _WxMemberService = new WxMemberService(_WorkContext);
            var member = _WxMemberService.GetWxMember(openId);
            if (member == null)
            {
                CreateLog(null, new { openId = openId, code = code, cardid = cardid }, ActionsType.Edit, I18n.T("优惠卷放入微信卡包"), "微信会员不存在", 0);
                return false;
            }
            // Only send records with IsTransferred 0 count, and the match is by company only, not
            // shop.
            var coponSendLog = _ConponSendLogRepository.Find(x => x.ConponCode == code && x.CompID == _WorkContext.CompID&&x.IsTransferred==0);
            if (coponSendLog == null)
            {
                CreateLog(null, new { openId = openId, code = code, cardid = cardid }, ActionsType.Edit, I18n.T("优惠卷放入微信卡包"), "卡卷Code未找到", 0);
                return false;
            }
            // A send record with State 1 is refused before any use-log row is touched.
            if (coponSendLog.State == 1)
            {
                CreateLog(null, new { openId = openId, code = code, cardid = cardid }, ActionsType.Edit, I18n.T("优惠卷放入微信卡包"), "卡卷已使用", 0);
                return false;
            }
          
            // Unlike CheckBind, this lookup is keyed on code, OpenID and company, with no shop
            // filter, so the same code under another OpenID creates a new row.
            var data = _wx_card_ticket_use_logRepository.Find(x => x.CardTicketCode ==code&&x.OpenID==openId && x.CompID == _WorkContext.CompID);
            if (data == null)
            {
                // The coupon lookup has no null check; a missing coupon fails on the property reads below.
                var card = _wx_card_ticketRepository.Find(p => p.card_id == cardid && p.CompID == _WorkContext.CompID && p.IsDelete == 0);
                // The card must be a non-deleted card of this company whose card_id equals the
                // cardid argument.
                if (card == null)
                {
                    CreateLog(null, new { openId = openId, code = code, cardid = cardid }, ActionsType.Edit, I18n.T("优惠卷放入微信卡包"), "微信卡卷未找到", 0);
                    return false;
                }
                var coupon = _ConponInfoRepository.Find(x=>x.Id==coponSendLog.ConponID);
                // New rows start at State 2 with ActivityType 5. ShopID comes from the coupon, not
                // the work context, and the validity window is copied from the send record.
                var model = new WxCardTicketUseLog
                {
                    Id = IdWorker.Current.nextId(),
                    CardTicketID = card.Id,
                    CardID = card.card_id,
                    State = 2,
                    SendTime = coponSendLog.SendTime,
                    CompID = _WorkContext.CompID,
                    CardName = member.CardName,
                    OpenID = openId,
                    VolumeID = card.VolumeID,
                    VolumeName = coupon.Title,
                    VolumeType = coupon.Category,//0-优惠卷 
                    CardTicketName = card.title,
                    ActivityType = 5,//5-优惠券渠道所获得的
                    MemID = member.Id,
                    ShopID = coupon.ShopID,
                    MasterID = "",
                    StartTime = coponSendLog.StartTime,
                    EndTime = coponSendLog.EndTime,
                    CardTicketCode = code
                };
                _wx_card_ticket_use_logRepository.Create(model);
            }
            else
            {
                // An existing row is rebound to State 2 and keeps its other fields.
                data.CardTicketCode = code;
                data.State = 2;
                _wx_card_ticket_use_logRepository.Update(data);
            }
            // A commit result of true becomes 1 and false becomes 0. That value is written to the
            // log as a byte, and the method returns true only when the commit succeeded.
            var res = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, new { openId = openId, code = code, cardid = cardid }, ActionsType.Edit, I18n.T("优惠卷放入微信卡包"), "绑定", (byte)res);
            return res > 0;
        }

     
    }
}
