/*
 * Binds and unbinds a member card to a WeChat app account for the current company. Add rejects a
 * duplicate binding, creates a WxMember row and sets the card's IsBindWeChat flag to 1. Delete
 * removes the member's bindings and sets the flag back to 0. Both end with one unit-of-work
 * Commit, whose result becomes the returned status and is written to the operation log.
 */
using System;
using System.Linq;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Omu.ValueInjecter;
using Newtonsoft.Json;
using Luck.Common.Utility;
using Luck.Weixin.DTO;
using Luck.Garvetra.DTO.WeChat;

namespace Luck.Garvetra.Application
{
    public partial class WxMemberService : BusinessService
    {
        private readonly IWxMemberRepository _Wx_memberRepository;
        private readonly IWxCardPackageRepository _wx_card_packageRepository;
        private readonly ISysMemberConfigRepository _SysMemberConfigRepository;
        private readonly IMpSignRuleRepository _MpSignRuleRepository;
        private readonly IMpSignLogRepository _MpSignLogRepository;
        private readonly IMpSignContinuityLogRepository _MpSignContinuityLogRepository;
        private readonly IMpSignLogConponRepository _MpSignLogConponRepository;


        /// <summary>
        /// Every repository is built on the unit of work's write and read contexts, so their
        /// pending changes are meant to be saved together by _UnitOfWork.Commit.
        /// </summary>
        public WxMemberService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _Wx_memberRepository = new WxMemberRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _wx_card_packageRepository = new WxCardPackageRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _SysMemberConfigRepository = new SysMemberConfigRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpSignRuleRepository = new MpSignRuleRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpSignLogRepository = new MpSignLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpSignContinuityLogRepository = new MpSignContinuityLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MpSignLogConponRepository = new MpSignLogConponRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 会员绑定微信
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Add(WxMemberInputDto inputDto)
        {
            ToResultJson toResult = new ToResultJson();
            //判断是否存在
            if (_Wx_memberRepository.Contains(p => p.AppID == inputDto.AppID && p.CompID == _WorkContext.CompID && p.MemID == inputDto.MemID))
            {
                // A binding counts as a duplicate when the same app, company and member already
                // exist; status 0 with code 150901 is returned before anything is written.
                return new ToResultJson(0, "150901");
            }
            WxMember wxMember = new WxMember();
            // Copies matching properties from the input DTO; the id, creation time and company
            // assigned afterwards overwrite any copied values.
            wxMember.InjectFrom(inputDto);
            wxMember.Id = IdWorker.Current.nextId(false, 0L);
            // Creation time is stored as a long value derived from local time, not as a DateTime.
            wxMember.CreateTime = DateTime.Now.ToLongValue();
            wxMember.CompID = _WorkContext.CompID;
           
            _Wx_memberRepository.Create(wxMember);

            //修改会员绑定状态
            var card =  _MemCardRepository.Find(x => x.CompID == _WorkContext.CompID && x.Id == inputDto.MemID);
            // Marks the member's card as bound; the card is matched by company and by member id
            // used as the card's Id.
            card.IsBindWeChat = 1;

            // Status is 1 when Commit succeeds and 0 otherwise; the same value is passed to the
            // log as a byte.
            toResult.status = _UnitOfWork.Commit() ? 1 : 0; ;
            CreateLog(null, wxMember, ActionsType.add, I18n.T("会员绑定微信", "zh_CN"), "会员绑定微信", (byte)toResult.status);
            return toResult;
        }
        /// <summary>
        /// 会员解绑微信
        /// </summary>
        /// <param name="delDto"></param>
        /// <returns></returns>
        public ToResultJson Delete(WxMemberDeleteDto delDto)
        {
            ToResultJson toResult = new ToResultJson();
            //判断是否存在
            if(!_Wx_memberRepository.Contains(p => p.CompID == _WorkContext.CompID && p.MemID == delDto.MemID))
            {
                // Unlike Add, the check ignores AppID: any binding of this member in the company
                // counts, and code 150902 is returned when none exists.
                return new ToResultJson(0, "150902");
            }
            // Removes every binding of the member in the company, across all apps.
            _Wx_memberRepository.Delete(p => p.CompID == _WorkContext.CompID && p.MemID == delDto.MemID);
            var card = _MemCardRepository.Find(x => x.CompID == _WorkContext.CompID && x.Id == delDto.MemID);
            card.IsBindWeChat = 0;
            _MemCardRepository.Update(card);

            toResult.status = _UnitOfWork.Commit() ? 1 : 0; ;
            CreateLog(null, delDto, ActionsType.add, I18n.T("会员绑定微信", "zh_CN"), "会员解绑微信", (byte)toResult.status);
            return toResult;
        }


    }
}
