/*
 * Records WeChat follow and unfollow events for fans of the current company and app, and serves a
 * paged fan list. Subscribe and UnSubscribe find a fan by company, OpenID and original app ID.
 * They then update it or create it, commit, drop the cached fan list only on success and write an
 * audit log. The paged list does not use the repository: it builds a SQL condition and a derived
 * member table and runs them through the Dapper helper on the read connection string.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text;
using System.Text.RegularExpressions;
using Luck.Common.Core;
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
  public class WxUserFansService : ServiceBase
  {
    private readonly IWxUserFansRepository _WxUserFansRepository;
    /// <summary>
    /// Query helper for MySQL bound to the read connection string; used only by the paged GetList.
    /// </summary>
    private GarvetraDapperHelper _GarvetraDapperHelper;

    public WxUserFansService(ChainWorkContext _WorkContext) : base(_WorkContext)
    {
      this._WxUserFansRepository = new WxUserFansRepository<GarvetraDbContext>(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
      this._GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);
    }

    /// <summary>
    ///  关注
    /// </summary>
    public ToResultJson Subscribe(WxUserFansSubscribeDto dto)
    {
      ToResultJson systemMsgResult = new ToResultJson();
      // An existing fan only has its attention flag set back to 1; the rest of the DTO is not
      // applied to it.
      WxUserFans wxUserFans = this._WxUserFansRepository.Find((Expression<Func<WxUserFans, bool>>) (p => p.CompID == this._WorkContext.CompID && p.OpenID == dto.OpenID && p.OriginalAppID == this._WorkContext.OriginalAppID));
      if (wxUserFans != null)
      {
        wxUserFans.isAttention = 1;
        this._WxUserFansRepository.Update(wxUserFans);
      }
      else
      {
        wxUserFans = new WxUserFans();
        wxUserFans.Id = IdWorker.Current.nextId(false, 0L);
        StaticValueInjecter.InjectFrom((object) wxUserFans, (object) dto);
        // CompID and CreateTime are set after the copy, so they override any matching values from
        // the DTO.
        wxUserFans.CompID = this._WorkContext.CompID;
        wxUserFans.CreateTime = DateTime.Now.ToLongValue();
        this._WxUserFansRepository.Create(wxUserFans);
      }
      // The cache is removed only when the commit succeeds, while the log below is written in both
      // cases.
      systemMsgResult.status = this._UnitOfWork.Commit() ? 1 : 0;
      if (systemMsgResult.status == 1)
        this.RemoveCacheList();
      this.CreateLog((object) null, (object) wxUserFans, ActionsType.insert, I18n.T("微信公众号关注"), "微信公众号关注", (byte) systemMsgResult.status);
      return systemMsgResult;
    }

    /// <summary>
    ///  取关
    /// </summary>
    public ToResultJson UnSubscribe(WxUserFansUnSubscribeDto dto)
    {
      ToResultJson systemMsgResult = new ToResultJson();
      WxUserFans wxUserFans = this._WxUserFansRepository.Find((Expression<Func<WxUserFans, bool>>) (p => p.CompID == this._WorkContext.CompID && p.OpenID == dto.OpenID && p.OriginalAppID == this._WorkContext.OriginalAppID));
      // An unknown fan returns code 151201 with no commit and no log.
      if (wxUserFans == null)
        return new ToResultJson(0, "151201");
      // Before-image for the audit log, taken before the flag is cleared.
      WxUserFans nowStatus = wxUserFans.DeepCopyByReflect<WxUserFans>();
      wxUserFans.isAttention = 0;
      this._WxUserFansRepository.Update(wxUserFans);
      systemMsgResult.status = this._UnitOfWork.Commit() ? 1 : 0;
      if (systemMsgResult.status == 1)
        this.RemoveCacheList();
      this.CreateLog((object) nowStatus, (object) wxUserFans, ActionsType.insert, I18n.T("微信公众号关注"), "微信公众号取消关注", (byte) systemMsgResult.status);
      return systemMsgResult;
    }

    /// <summary>
    ///  分页获取列表
    /// </summary>
    public List<WxUserFansOutputDto> GetList(
      int page,
      int rows,
      out int total,
      WxUserFansFilterDto filterDto,
      string sort = "CreateTime",
      bool isAsc = false)
    {
      System.Text.StringBuilder stringBuilder = new StringBuilder();
      // The condition restricts rows to the current company and to the authorizer app ID, matched
      // against columns of the derived table below.
      stringBuilder.AppendFormat("CompID = {0}", (object) this._WorkContext.CompID);
      stringBuilder.Append(" AND ");
      stringBuilder.AppendFormat("AppID='{0}'", (object) this._WorkContext.AuthorizerAppID);
      // Backslashes and single quotes are doubled before the value is placed in quotes: O'Neil
      // becomes 'O''Neil'.
      if (!string.IsNullOrEmpty(filterDto.NickName))
      {
        stringBuilder.Append(" AND ");
        // The NickName filter is compared against NickName.
        stringBuilder.AppendFormat("NickName = '{0}'", (object) filterDto.NickName.Replace("\\", "\\\\").Replace("'", "''"));
      }
      // Both null and 99 mean no sex filter.
      if (filterDto.Sex.HasValue && filterDto.Sex.GetValueOrDefault() != 99)
      {
        stringBuilder.Append(" AND ");
        stringBuilder.AppendFormat("Sex = {0}", (object) filterDto.Sex.Value);
      }
      // The sort column is used only if it looks like a plain identifier; otherwise no ORDER BY is
      // added. The clause is appended to the condition string, and the default gives CreateTime
      // DESC, newest first.
      if (!string.IsNullOrEmpty(sort) && Regex.IsMatch(sort, "^[A-Za-z_][A-Za-z0-9_]*$"))
        stringBuilder.AppendFormat(" ORDER BY {0} {1}", (object) sort, isAsc ? (object) "ASC" : (object) "DESC");
      // The subquery joins member cards to platform members with AppType 0 and groups by OpenID
      // together with the other selected columns. The last follow time per OpenID and card
      // becomes CreateTime.
      string Tbname = string.Format("(select m.Id,m.CardID,m.CardName as NickName,m.Sex,Max(w.CreateTime) as CreateTime,w.OpenID,m.Avatar as PhotoUri,w.AppID,m.CompID from tbl_member_card m INNER JOIN wx_member w on m.Id=w.MemID and m.CompID=w.CompID where m.CompID = {0} and m.IsDelete=0 and w.AppType=0 GROUP BY w.OpenID,m.Id,m.CardID,m.CardName,m.Sex,m.Avatar,w.AppID,m.CompID) o", (object) this._WorkContext.CompID);
      // "*".Split(',') yields a single "*" entry, so every column of the derived table is
      // selected.
      return this._GarvetraDapperHelper.Instance.GetPaged<WxUserFansOutputDto>(page, rows, Tbname, stringBuilder.ToString(), out total, "*".Split(','));
    }

    /// <summary>
    /// On a cache miss the parameterless private GetList loads the fans; the key follows the
    /// pattern "abc:WxUserFans:All".
    /// </summary>
    public System.Collections.Generic.List<WxUserFans> GetCacheList() => LuckCache.CacheInstance.Get<List<WxUserFans>>(string.Format("{0}:WxUserFans:All", (object) this._WorkContext.CompCode.ToLower()), (Func<List<WxUserFans>>) (() => this.GetList()));

    public void RemoveCacheList() => LuckCache.CacheInstance.Remove(string.Format("{0}:WxUserFans:All", (object) this._WorkContext.CompCode.ToLower()));

    /// <summary>
    /// Loads every fan record of the current company, with no app ID filter.
    /// </summary>
    private System.Collections.Generic.List<WxUserFans> GetList() => this._WxUserFansRepository.Get((Expression<Func<WxUserFans, bool>>) (p => p.CompID == this._WorkContext.CompID));
  }
}
