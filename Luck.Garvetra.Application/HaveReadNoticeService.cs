/*
 * Stores and lists the notices a user has read. Add copies the input DTO into a new record,
 * commits it through the unit of work and logs the outcome. GetReadNoticeByUID returns the current
 * user's records within the current company as output DTOs.
 */
#region Using Directives

using Luck.Common.Core;
using Luck.Server.Application;
using Luck.Server.Domain;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Omu.ValueInjecter;
using System.Collections.Generic;

#endregion

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 用户已阅公告记录接口实现
    /// </summary>
    public class HaveReadNoticeService : ServiceBase
    {
        private readonly IHaveReadNoticeRepository _HaveReadNoticeRepository;

        public HaveReadNoticeService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            this._HaveReadNoticeRepository = new HaveReadNoticeRepository<GarvetraDbContext>(_UnitOfWork.Context, this._UnitOfWork.ReadContext);
        }

        /// <summary>
        /// Only status is set on the result: 1 if the commit succeeded and 0 otherwise; code, msg
        /// and data are not set here.
        /// </summary>
        public ToResultJson Add(HaveReadNoticeInputDto inputDto)
        {
            ToResultJson result = new ToResultJson();
            HaveReadNotice model = new HaveReadNotice();
            model.InjectFrom(inputDto);
            model.Create(_WorkContext.User);
            _HaveReadNoticeRepository.Create(model);
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            // The record goes in as the log's second object, and the log is written whether or not
            // the commit succeeded.
            CreateLog(null, model, ActionsType.Add, I18n.T("公告阅读"), "创建公告阅读记录", (byte)(result.status));
            return result;
        }

        /// <summary>
        /// 获取用户已阅读公告信息
        /// </summary>
        /// <returns>阅读的公告的列表对象</returns>
        public List<HaveReadNoticeOutputDto> GetReadNoticeByUID()
        {
            List<HaveReadNoticeOutputDto> haveReadNoticeOutputDtos = new List<HaveReadNoticeOutputDto>();
            // Filtered on both company and creator, so a user sees only their own read records.
            List<HaveReadNotice> haveReadNotices = _HaveReadNoticeRepository.Get(p => p.CompID == _WorkContext.CompID&&p.CreateUid==_WorkContext.UID, null, true);
            // Each record is copied into its own output object through InjectFrom.
            foreach (HaveReadNotice haveReadNotice in haveReadNotices)
            {
                HaveReadNoticeOutputDto haveReadNoticeOutputDto = new HaveReadNoticeOutputDto();
                haveReadNoticeOutputDto.InjectFrom(haveReadNotice);
                haveReadNoticeOutputDtos.Add(haveReadNoticeOutputDto);
            }
            return haveReadNoticeOutputDtos;
        }
        
    }
}
