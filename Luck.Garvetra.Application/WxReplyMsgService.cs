/*
 * Manages keyword auto-reply records for the current company. Reads come from a per-company cached
 * list: the paged listing and the duplicate-keyword check both use it. Writes go through the
 * repository: create, edit, delete and the attention flag each commit the unit of work, write an
 * audit log and then remove the cached list so that the next read reloads it. The cache key comes
 * from the lower-cased company code, while the loader filters by company ID, so both must refer to
 * the same company.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
  public class WxReplyMsgService : ServiceBase
  {
    /// <summary>
    /// Built over the unit of work's write and read contexts; Create, Update and Delete on it only
    /// persist when _UnitOfWork.Commit runs.
    /// </summary>
    private readonly IWxReplyMsgRepository _wx_reply_msgRepository;

    public WxReplyMsgService(ChainWorkContext _WorkContext) : base(_WorkContext)
    {
      this._wx_reply_msgRepository = new WxReplyMsgRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
    }

    /// <summary>
    /// Filters, counts and pages the cached list in memory. total is the count after the type
    /// filter and before paging. page is 1-based: page 2 with rows 10 skips 10 and takes up to 10,
    /// newest CreateTime first.
    /// </summary>
    public List<ReplyMsgOutputDto> GetCustomReplyList(ReplyMsgFilterDto filterDto, int page, int rows, out int total)
    {
      List<WxReplyMsg> all = this.GetCacheList();
      // A null or negative type means no type filter, so all cached records are kept.
      if (filterDto.type.HasValue && filterDto.type.GetValueOrDefault() >= 0)
        all = ((IEnumerable<WxReplyMsg>) all).Where<WxReplyMsg>((Func<WxReplyMsg, bool>) (p => p.type == filterDto.type)).ToList<WxReplyMsg>();
      total = ((IEnumerable<WxReplyMsg>) all).Count<WxReplyMsg>();
      return ((IEnumerable<WxReplyMsg>) ((IEnumerable<WxReplyMsg>) ((IEnumerable<WxReplyMsg>) all).OrderByDescending<WxReplyMsg, long>((Func<WxReplyMsg, long>) (p => p.CreateTime)).Skip<WxReplyMsg>((page - 1) * rows).Take<WxReplyMsg>(rows)).ToList<WxReplyMsg>()).Select<WxReplyMsg, ReplyMsgOutputDto>((Func<WxReplyMsg, ReplyMsgOutputDto>) (p => new ReplyMsgOutputDto()
      {
        Id = p.Id,
        keywords = p.keywords,
        type = p.type,
        matchModel = p.matchModel,
        replyMsg = p.replyMsg,
        SId = p.SId,
        ShowCoverPic = p.ShowCoverPic,
        JumpAddress = p.JumpAddress,
        longitude = p.longitude,
        latitude = p.latitude,
        ViewNumber = p.ViewNumber,
        CreateTime = p.CreateTime,
        NewId = p.NewId,
        IsAttention = p.IsAttention,
        ViewTime = p.ViewTime
      })).ToList<ReplyMsgOutputDto>();
    }

    /// <summary>
    /// Rejects a duplicate keyword before any write. An empty or whitespace Id creates a record;
    /// any other Id edits that record within the current company.
    /// </summary>
    public ToResultJson SaveOrEditCustomReply(ReplyMsgInputDto model)
    {
      ToResultJson systemMsgResult = new ToResultJson(0, "");
      if (this.IsExistKeyWord(model))
        return new ToResultJson(0, "151101");
      if (string.IsNullOrWhiteSpace(model.Id))
      {
        WxReplyMsg entity = new WxReplyMsg();
        // Id, CompID and CreateTime are assigned after the property copy, so they override
        // whatever the input carried for those fields.
        StaticValueInjecter.InjectFrom((object) entity, (object) model);
        entity.Id = IdWorker.Current.nextId(false, 0L);
        entity.CompID = this._WorkContext.CompID;
        entity.CreateTime = DateTime.Now.ToLongValue();
        this._wx_reply_msgRepository.Create(entity);
        systemMsgResult.status = this._UnitOfWork.Commit() ? 1 : 0;
        if (systemMsgResult.status != 1)
        {
          systemMsgResult.code = "009902";
          systemMsgResult.msg = "添加失败！";
        }
        else
          systemMsgResult.msg = "添加成功！";
        this.CreateLog((object) null, (object) model, ActionsType.insert, I18n.T("添加文本自定义回复"), "", (byte) systemMsgResult.status);
      }
      else
      {
        // The lookup is scoped to the current company, so an Id belonging to another company
        // returns code 151102 just as a missing one does.
        WxReplyMsg historyStatus = this._wx_reply_msgRepository.Find((Expression<Func<WxReplyMsg, bool>>) (p => p.CompID == this._WorkContext.CompID && p.Id == model.Id));
        if (historyStatus == null)
          return new ToResultJson(0, "151102");
        // The deep copy keeps the pre-edit state as the before-image for the audit log, because
        // historyStatus itself is modified below.
        WxReplyMsg nowStatus = historyStatus.DeepCopyByReflect<WxReplyMsg>();
        historyStatus.keywords = model.keywords;
        historyStatus.matchModel = model.matchModel;
        historyStatus.replyMsg = model.replyMsg;
        // Only type 1 records take the cover, link and coordinate fields from the input; other
        // types keep their stored values. The type itself is never changed on edit.
        if (historyStatus.type == 1)
        {
          historyStatus.SId = model.SId;
          historyStatus.ShowCoverPic = model.ShowCoverPic;
          historyStatus.JumpAddress = model.JumpAddress;
          historyStatus.longitude = model.longitude;
          historyStatus.latitude = model.latitude;
        }
        this._wx_reply_msgRepository.Update(historyStatus);
        systemMsgResult.status = this._UnitOfWork.Commit() ? 1 : 0;
        if (systemMsgResult.status != 1)
        {
          systemMsgResult.code = "009902";
          systemMsgResult.msg = "修改失败！";
        }
        else
          systemMsgResult.msg = "修改成功！";
        this.CreateLog((object) nowStatus, (object) historyStatus, ActionsType.update, I18n.T("修改文本自定义回复"), "", (byte) systemMsgResult.status);
      }
      // Runs after either branch whatever the commit result, so the next GetCacheList call reloads
      // from the database.
      this.RemoveCacheList();
      return systemMsgResult;
    }

    /// <summary>
    /// Compares keywords exactly against the cached list. On edit the record itself is excluded:
    /// saving record A with A's own keywords passes, while reusing record B's keywords is reported
    /// as a duplicate.
    /// </summary>
    private bool IsExistKeyWord(ReplyMsgInputDto model)
    {
      bool flag = false;
      if (string.IsNullOrEmpty(model.Id))
      {
        if (this.GetCacheList().Where<WxReplyMsg>((Func<WxReplyMsg, bool>) (p => p.keywords == model.keywords)).Count<WxReplyMsg>() > 0)
          flag = true;
      }
      else if (this.GetCacheList().Where<WxReplyMsg>((Func<WxReplyMsg, bool>) (p => p.keywords == model.keywords && p.Id != model.Id)).Count<WxReplyMsg>() > 0)
        flag = true;
      return flag;
    }

    /// <summary>
    /// Returns null when no record with this Id exists for the current company.
    /// </summary>
    public ReplyMsgOutputDto GetReplyMsgOutputInfo(string Id)
    {
      WxReplyMsg re = this._wx_reply_msgRepository.Find((Expression<Func<WxReplyMsg, bool>>) (p => p.CompID == this._WorkContext.CompID && p.Id == Id));
      ReplyMsgOutputDto msgOutputDto = (ReplyMsgOutputDto) null;
      if (re != null)
      {
        msgOutputDto = new ReplyMsgOutputDto();
        StaticValueInjecter.InjectFrom((object) msgOutputDto, (object) re);
      }
      return msgOutputDto;
    }

    public ToResultJson DeleteReplyMsg(string Id)
    {
      ToResultJson t = new ToResultJson();
      WxReplyMsg model = this._wx_reply_msgRepository.Find((Expression<Func<WxReplyMsg, bool>>) (p => p.CompID == this._WorkContext.CompID && p.Id == Id));
      // A missing record returns code 151102 without deleting, logging or touching the cache.
      if (model == null || string.IsNullOrWhiteSpace(model.Id))
        return new ToResultJson(0, "151102");
      this._wx_reply_msgRepository.Delete(model);
      t.status = this._UnitOfWork.Commit() ? 1 : 0;
      if (t.status == 0)
        t.code = "009902";
      t.msg = I18n.T("删除自定义回复信息") + (t.status == 1 ? I18n.T("成功") : I18n.T("失败"));
      this.CreateLog((object) null, (object) model, ActionsType.delete, I18n.T("删除自定义回复信息"), t.msg, (byte) t.status);
      this.RemoveCacheList();
      return t;
    }

    /// <summary>
    /// Moves the attention flag: one other flagged record of the company is cleared and the target
    /// is set, and both updates go into a single commit. If the target is not found the method
    /// returns 151102 before committing, so the pending clear is not committed by this call.
    /// </summary>
    public ToResultJson SetMsgAttention(string Id)
    {
      ToResultJson t = new ToResultJson();
      WxReplyMsg oldModel = this._wx_reply_msgRepository.Find((Expression<Func<WxReplyMsg, bool>>) (p => p.CompID == this._WorkContext.CompID && p.IsAttention == 1 && p.Id != Id));
      if (oldModel != null && !string.IsNullOrWhiteSpace(oldModel.Id))
      {
        oldModel.IsAttention = 0;
        this._wx_reply_msgRepository.Update(oldModel);
      }
      WxReplyMsg model = this._wx_reply_msgRepository.Find((Expression<Func<WxReplyMsg, bool>>) (p => p.CompID == this._WorkContext.CompID && p.Id == Id));
      if (model != null && !string.IsNullOrWhiteSpace(model.Id))
      {
        model.IsAttention = 1;
        this._wx_reply_msgRepository.Update(model);
      }
      else
        return new ToResultJson(0, "151102");
      t.status = this._UnitOfWork.Commit() ? 1 : 0;
      t.msg = I18n.T("设置为关注回复") + (t.status == 1 ? I18n.T("成功") : I18n.T("失败"));
      this.CreateLog((object) null, (object) model, ActionsType.update, I18n.T("设置为关注回复"), t.msg, (byte) t.status);
      this.RemoveCacheList();
      return t;
    }

    /// <summary>
    /// On a cache miss the loader runs GetList; for company code "ABC" the key is
    /// "abc:WxReplyMsg:All".
    /// </summary>
    public System.Collections.Generic.List<WxReplyMsg> GetCacheList() => LuckCache.CacheInstance.Get<List<WxReplyMsg>>(string.Format("{0}:WxReplyMsg:All", (object) this._WorkContext.CompCode.ToLower()), (Func<List<WxReplyMsg>>) (() => this.GetList()));

    public void RemoveCacheList() => LuckCache.CacheInstance.Remove(string.Format("{0}:WxReplyMsg:All", (object) this._WorkContext.CompCode.ToLower()));

    /// <summary>
    /// Loads every reply record of the current company from the repository.
    /// </summary>
    private System.Collections.Generic.List<WxReplyMsg> GetList() => this._wx_reply_msgRepository.Get((Expression<Func<WxReplyMsg, bool>>) (p => p.CompID == this._WorkContext.CompID));
  }
}
