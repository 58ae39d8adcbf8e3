/*
 * Manages auto-reply rules for the current company, identified by CompID and CompCode from the
 * work context. Reads of rules go through a cached per-company list, and the paged table instead
 * runs raw MySQL through a Dapper helper on the read connection. Add, update, delete and the
 * attention toggle stage changes in repositories that share one unit of work, then persist them
 * with a single Commit. After a successful commit they drop the cached rule list, and also the
 * detail cache where detail rows changed, so the next GetAll reloads from the database.
 * ArticleToReplyMaterial copies article, reply-message and group-send rows into the material,
 * auto-reply and detail tables in one commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.IRepository;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Weixin.Application;
using Luck.Weixin.DTO;
using MySql.Data.MySqlClient;

using Dapper;
using System.Data.SqlClient;
using System.Data;
using Luck.Server.Domain;

using IMasterRepository = Luck.Garvetra.Domain.IMasterRepository; 
using MasterRepository = Luck.Garvetra.Domain.Repository.MasterRepository<Luck.Garvetra.Domain.GarvetraDbContext>;
using Luck.Common;

using IWxAutoReplyRepository = Luck.Garvetra.Domain.IRepository.IWxAutoReplyRepository;
using WxAutoReplyRepository = Luck.Garvetra.Domain.Repository.WxAutoReplyRepository<Luck.Garvetra.Domain.GarvetraDbContext>;
using IWxAutoReplyDetailRepository = Luck.Garvetra.Domain.IRepository.IWxAutoReplyDetailRepository;
using WxAutoReplyDetailRepository = Luck.Garvetra.Domain.Repository.WxAutoReplyDetailRepository<Luck.Garvetra.Domain.GarvetraDbContext>;
using IWxReplyMaterialRepository = Luck.Garvetra.Domain.IRepository.IWxReplyMaterialRepository;
using WxReplyMaterialRepository = Luck.Garvetra.Domain.Repository.WxReplyMaterialRepository<Luck.Garvetra.Domain.GarvetraDbContext>;
using IWxArticleRepository = Luck.Garvetra.Domain.IWxArticleRepository;
using WxArticelRepository = Luck.Garvetra.Domain.Repository.WxArticleRepository<Luck.Garvetra.Domain.GarvetraDbContext>;
using IWxReplyMsgRepository = Luck.Garvetra.Domain.IWxReplyMsgRepository;
using WxReplyMsgRepository = Luck.Garvetra.Domain.Repository.WxReplyMsgRepository<Luck.Garvetra.Domain.GarvetraDbContext>;
using IWxGroupSendMsg = Luck.Garvetra.Domain.IWxGroupSendMsgRepository;
using WxGroupSendMsgRepository = Luck.Garvetra.Domain.Repository.WxGroupSendMsgRepository<Luck.Garvetra.Domain.GarvetraDbContext>;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Service for auto-reply rules and their detail rows, with every rule query limited to the
    /// caller's CompID.
    /// </summary>
    public class WxAutoReplyService : ServiceBase
    {


        /// <summary>
        /// Each repository is built in the constructor over the same unit-of-work contexts, so
        /// staged changes in any of them are saved together by one _UnitOfWork.Commit.
        /// </summary>
        private readonly IWxAutoReplyRepository _WxAutoReplyRepository;
        private readonly IWxAutoReplyDetailRepository _WxAutoReplyDetailRepository;
        private readonly IWxReplyMaterialRepository _WxReplyMaterialRepository;
        private readonly IWxArticleRepository _wx_articleRepository;
        private readonly IWxReplyMsgRepository _wx_reply_msgRepository;
        private readonly IMasterRepository _MasterRepository;
        private readonly IWxGroupSendMsg _wx_group_send_msgRepository;

        /// <summary>
        /// Every repository gets the unit of work's write Context and ReadContext. A create in one
        /// repository and a delete in another therefore end up in the same commit.
        /// </summary>
        public WxAutoReplyService(ChainWorkContext _WorkContext) :
            base(_WorkContext)
        {
            this._WxAutoReplyRepository = new WxAutoReplyRepository(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
            this._WxAutoReplyDetailRepository = new WxAutoReplyDetailRepository(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
            this._WxReplyMaterialRepository = new WxReplyMaterialRepository(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
            this._wx_articleRepository = new WxArticelRepository(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
            this._wx_reply_msgRepository = new WxReplyMsgRepository(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
            this._MasterRepository = new MasterRepository(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
            this._wx_group_send_msgRepository = new WxGroupSendMsgRepository(this._UnitOfWork.Context, this._UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 获取微信回复数据列表
        /// </summary>
        /// <param name="key"></param>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<WxAutoReplyDto> GetWxAutoReplyTableData(string key, int page, int rows, out int total)
        {
            // The out parameter must be assigned on every path; GetPaged receives it again as out
            // and sets the real count.
            total = 0;

            StringBuilder sb = new StringBuilder();
            sb.Append(" select Id,Title,KeyWords,MatchModel,ReplyType,IsAttention,CreateTime from wx_autoreply ");
            // The company filter is formatted straight into the SQL text, so rows from other
            // companies never appear in the page or the count.
            sb.AppendFormat(" where CompID={0} ", _WorkContext.CompID);
            if (!string.IsNullOrWhiteSpace(key))
            {
                // The search text is bound as @key and wrapped in % on both sides for a substring
                // match on Title or KeyWords. When key is blank the clause is left out and the
                // @key value passed below goes unused.
                sb.Append(" and (Title like CONCAT('%', @key, '%') or KeyWords like CONCAT('%', @key, '%') ) ");
            }

            // Offset is (page - 1) * rows. For example page 3 with rows 20 gives LIMIT 40, 20, and
            // page 0 is treated like page 1, giving LIMIT 0, 20.
            string sOrder = string.Format(" ORDER BY CreateTime desc LIMIT {0}, {1}  ",
                page == 0 ? 0 : (page - 1) * rows, rows);

            // The inner query is wrapped so ORDER BY and LIMIT apply to it. SQL_CALC_FOUND_ROWS
            // with the following SELECT FOUND_ROWS() returns the match count without the LIMIT as
            // a second result named total.
            string strSql = string.Format(" select SQL_CALC_FOUND_ROWS * from ({0}) tbl {1} ;  SELECT FOUND_ROWS() as total; ",
                sb.ToString(), sOrder);

            var resultData = new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<WxAutoReplyDto>(strSql, out total, new { key = key });

            // Callers always get a list: an empty page, or a null result from GetPaged, becomes an
            // empty list.
            if (resultData == null || !resultData.Any())
            {
                return new List<WxAutoReplyDto>();
            }

            return resultData;
        }

        /// <summary>
        /// 获取微信回复查看数据
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public ToResultJson FindWxAutoReplyInfoData(string Id)
        {
            // Lookup goes through the cached company list, so an Id from another company is
            // reported as not found.
            WxAutoReply reply_msg_info = FindWxAutoReplyInfoByID(Id);
            if (reply_msg_info == null || string.IsNullOrWhiteSpace(reply_msg_info.Id))
            {
                return new ToResultJson(0, "009905", "自动回复详情数据不存在");
            }

            WxAutoReplyInfoDto model_return = new WxAutoReplyInfoDto();
            model_return.Id = reply_msg_info.Id;
            model_return.Title = reply_msg_info.Title;         
            model_return.KeyWords = reply_msg_info.KeyWords;
            model_return.MatchModel = reply_msg_info.MatchModel;
            model_return.ReplyType = reply_msg_info.ReplyType;

            ////回复详情列表
            model_return.DetailList = new List<WxAutoReplyDetailDto>();
            // Details come from the detail service's full list, filtered to this rule. The query
            // is deferred, so Any and the foreach below each enumerate it.
            IEnumerable<WxAutoReplyDetail> autodetail_list = new WxAutoReplyDetailService(_WorkContext).GetAll().Where(p => p.AutoReplyID == reply_msg_info.Id);
            if (autodetail_list != null && autodetail_list.Any())
            {
                //获取图文DetailType=1
                string[] imgtextIds = autodetail_list.Where(p => p.DetailType == 1).Select(p => p.Content).ToArray();
                //图文列表
                List<WxReplyMaterial> img_text_list = new WxReplyMaterialService(_WorkContext).GetAll().Where(p => imgtextIds.Contains(p.Id)).ToList();
                
                // Each detail row is copied into a DTO in the order the detail list yields them.
                foreach (WxAutoReplyDetail infomodel in autodetail_list)
                {
                    WxAutoReplyDetailDto tempmodel = new WxAutoReplyDetailDto();
                    tempmodel.Id = infomodel.Id;
                    tempmodel.AutoReplyID = infomodel.AutoReplyID;
                    tempmodel.Content = infomodel.Content;
                    tempmodel.DetailType = infomodel.DetailType;
                    // Title stays empty for text details and for material Ids with no matching
                    // material. Only a type 1 detail whose material is found gets that material's
                    // title.
                    tempmodel.Title = "";
                    if (tempmodel.DetailType == 1)
                    {
                        WxReplyMaterial tempinfo = img_text_list.Find(p => p.Id == tempmodel.Content);
                        if (tempinfo != null && !string.IsNullOrWhiteSpace(tempinfo.Id))
                        {
                            tempmodel.Title = tempinfo.Title;
                        }
                    }

                    // The data is wrapped in a success result with code "000000"; the not-found
                    // path returns code 0 with "009905".
                    model_return.DetailList.Add(tempmodel);
                }
            }

            return new ToResultJson(1, "000000", "", model_return);
        }

        /// <summary>
        /// 设置关注语
        /// </summary>
        /// <param name="Id"></param>
        /// <param name="IsAttention"></param>
        /// <returns></returns>
        public ToResultJson SetIsAttention(string Id, int IsAttention)
        {
            //检查记录是否存在
            WxAutoReply wx_autoreply_info = _WxAutoReplyRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == Id);
            // A rule missing for this company, or stored with a blank Id, ends with the not-found
            // result before anything is changed.
            if (wx_autoreply_info == null || string.IsNullOrWhiteSpace(wx_autoreply_info.Id))
            {
                return new ToResultJson(0, "009905", "自动回复详情数据不存在");
            }

            // Setting 1 keeps one attention reply per company by clearing the flag on another rule
            // that has it. Find yields a single record, so if several others were flagged, only
            // that one is cleared.
            if (IsAttention == 1)
            {
                // 检查是否已存在关注语
                WxAutoReply model = _WxAutoReplyRepository.Find(p => p.CompID == _WorkContext.CompID && p.IsAttention == 1 && p.Id != wx_autoreply_info.Id);
                if (model != null && !string.IsNullOrWhiteSpace(model.Id))
                {
                    // This update is only staged; it is persisted by the same commit as the target
                    // rule below, so both flags change together.
                    model.IsAttention = 0;
                    _WxAutoReplyRepository.Update(model);
                }
            }

            // Any IsAttention value is stored as given. Only the value 1 triggers the clearing
            // above; 0 simply unflags this rule.
            wx_autoreply_info.IsAttention = IsAttention;
            _WxAutoReplyRepository.Update(wx_autoreply_info);

            // Commit returns a bool that is turned into 1 or 0. The same number is the result code
            // and the status byte in the log.
            int result_code = this._UnitOfWork.Commit() ? 1 : 0;
            if (result_code == 1)
            {
                //移除缓存
                this.RemoveCacheList();

                // The cache is dropped before logging so later reads see the new flag. The log
                // entry is written with ActionsType.Insert and no previous state.
                CreateLog(null, wx_autoreply_info, ActionsType.Insert, I18n.T("设置关注回复"), "", (byte)result_code);

                return new ToResultJson(1, "000000", "");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 添加微信自动回复
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson AddWxAutoReplyInfo(WxAutoReplyInfoDto inputDto)
        {
            //检查是否已存在该关键词的自动回复
            if (this.GetAll().Where(p => p.KeyWords == inputDto.KeyWords && p.KeyWords != "").Any())
            {
                // The duplicate test compares KeyWords exactly against the company's cached rules.
                // Rules with an empty keyword are skipped, so any number of rules may have no
                // keyword.
                return new ToResultJson(0, "009901", string.Format("回复关键词【{0}】已存在", inputDto.KeyWords));
            }

            // The rule gets a fresh id from IdWorker, starts with IsAttention 0 and records the
            // caller's UID. The creation time is stored as the long value from ToLongValue.
            WxAutoReply wx_auto_reply_info =
                new WxAutoReply()
                {
                    Id = IdWorker.Current.nextId(),
                    Title = inputDto.Title,
                    KeyWords = inputDto.KeyWords,
                    MatchModel = inputDto.MatchModel,
                    ReplyType = inputDto.ReplyType,
                    IsAttention = 0,
                    CompID = _WorkContext.CompID,
                    CreateTime = DateTime.Now.ToLongValue(),
                    CreateUid = _WorkContext.UID,
                };

            // The rule is staged before its details, and each detail points to it through
            // AutoReplyID.
            _WxAutoReplyRepository.Create(wx_auto_reply_info);//自动回复

            //添加内容
            foreach (WxAutoReplyDetailDto tempitem in inputDto.DetailList)
            {

                WxAutoReplyDetail tempinfo =
                    new WxAutoReplyDetail()
                    {
                        Id = IdWorker.Current.nextId(),
                        AutoReplyID = wx_auto_reply_info.Id,
                        Content = tempitem.Content,
                        DetailType = tempitem.DetailType,
                        CompID = _WorkContext.CompID,
                    };
                // Text details (DetailType 0) arrive in JavaScript escape form, such as %uXXXX
                // sequences, and are unescaped before storage. Other detail types keep Content
                // exactly as sent.
                if (tempitem.DetailType == 0)
                {
                    tempinfo.Content = Microsoft.JScript.GlobalObject.unescape(tempitem.Content);
                }

                // Each detail gets its own fresh id and the caller's CompID. Nothing is written
                // until the commit below.
                _WxAutoReplyDetailRepository.Create(tempinfo);
            }

            // The rule and all its details are saved in one commit. On failure neither cache is
            // cleared and the result code is "009902".
            int result_code = this._UnitOfWork.Commit() ? 1 : 0;
            if (result_code == 1)
            {
                //清除自动回复详情缓存
                new WxAutoReplyDetailService(this._WorkContext).RemoveCacheList();

                //移除缓存
                this.RemoveCacheList();

                // On success the new rule is logged as an insert, and its id is returned in the
                // result data.
                CreateLog(null, wx_auto_reply_info, ActionsType.Insert, I18n.T("自动回复"), "", (byte)result_code);

                return new ToResultJson(1, "000000", "", wx_auto_reply_info.Id);
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 修改微信自动回复
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson UpdateWxAutoReplyInfo(WxAutoReplyInfoDto inputDto)
        {
            //检查键词是否存在
            WxAutoReply reply_msg_info = this.FindWxAutoReplyInfoByID(inputDto.Id);
            // Missing rule is reported before the keyword check, so an unknown Id never reaches
            // the duplicate test.
            if (reply_msg_info == null || string.IsNullOrWhiteSpace(reply_msg_info.Id))
            {
                return new ToResultJson(0, "009905", "自动回复详情数据不存在");
            }

            //检查是否已存在该关键词的自动回复
            if (this.GetAll().Where(p => p.KeyWords == inputDto.KeyWords && p.KeyWords != "" && p.Id!=reply_msg_info.Id).Any())
            {
                // The duplicate check leaves out the rule being edited, so saving a rule with its
                // own unchanged keyword passes.
                return new ToResultJson(0, "009901", string.Format("回复关键词【{0}】已存在", inputDto.KeyWords));
            }
            // The entity comes from the cached list and is changed in place below. The deep copy
            // keeps the previous values for the update log.
            WxAutoReply wx_autoreply_info = reply_msg_info.DeepCopyByReflect();
            reply_msg_info.Title = inputDto.Title;
            reply_msg_info.KeyWords = inputDto.KeyWords;
            reply_msg_info.MatchModel = inputDto.MatchModel;
            reply_msg_info.ReplyType = inputDto.ReplyType;
            reply_msg_info.ModifyTime = DateTime.Now.ToLongValue();
            reply_msg_info.ModifyUid = _WorkContext.UID;

            // IsAttention, CompID and the creation fields are not touched, so an attention rule
            // keeps its flag after an edit.
            _WxAutoReplyRepository.Update(reply_msg_info);

            // Details are replaced, not merged: every existing detail of the rule is staged for
            // deletion, then the input list is recreated with new ids.
            IEnumerable<WxAutoReplyDetail> autodetail_list = new WxAutoReplyDetailService(_WorkContext).GetAll().Where(p => p.AutoReplyID == reply_msg_info.Id);
            if (autodetail_list != null && autodetail_list.Any())
            {
                foreach (WxAutoReplyDetail del_info in autodetail_list)
                {
                    _WxAutoReplyDetailRepository.Delete(del_info);
                }
            }

            //添加内容
            foreach (WxAutoReplyDetailDto tempitem in inputDto.DetailList)
            {

                WxAutoReplyDetail tempinfo =
                    new WxAutoReplyDetail()
                    {
                        Id = IdWorker.Current.nextId(),
                        AutoReplyID = reply_msg_info.Id,
                        Content = tempitem.Content,
                        DetailType = tempitem.DetailType,
                        CompID = _WorkContext.CompID,
                    };
                // The same unescape as in add is applied to text details, so edited text is stored
                // decoded too.
                if (tempitem.DetailType == 0)
                {
                    tempinfo.Content = Microsoft.JScript.GlobalObject.unescape(tempitem.Content);
                }

                _WxAutoReplyDetailRepository.Create(tempinfo);
            }

            // Rule update, detail deletions and detail inserts share one commit. If it fails, the
            // cached entity still holds the edited values until that cache is cleared elsewhere.
            int result_code = this._UnitOfWork.Commit() ? 1 : 0;
            if (result_code == 1)
            {
                //清除自动回复详情缓存
                new WxAutoReplyDetailService(this._WorkContext).RemoveCacheList();

                //移除缓存
                this.RemoveCacheList();

                // The log gets the pre-edit copy as old state and the changed entity as new state.
                CreateLog(wx_autoreply_info, reply_msg_info, ActionsType.Updated, Core.I18n.T("自动回复"), "", (byte)result_code);

                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 删除微信自动回复
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public ToResultJson DeleteWxAutoReplyInfoData(string Id)
        {
            //检查键词是否存在
            WxAutoReply reply_msg_info = this.FindWxAutoReplyInfoByID(Id);
            // Deleting a rule that is not in the company's cached list returns the not-found
            // result with no changes.
            if (reply_msg_info == null || string.IsNullOrWhiteSpace(reply_msg_info.Id))
            {
                return new ToResultJson(0, "009905", "自动回复详情数据不存在");
            }

            // Child details are staged for deletion before the rule itself, and both are removed
            // by the single commit below.
            IEnumerable<WxAutoReplyDetail> autodetail_list = new WxAutoReplyDetailService(_WorkContext).GetAll().Where(p => p.AutoReplyID == reply_msg_info.Id);
            if (autodetail_list != null && autodetail_list.Any())
            {
                foreach (WxAutoReplyDetail del_info in autodetail_list)
                {
                    _WxAutoReplyDetailRepository.Delete(del_info);
                }
            }

            _WxAutoReplyRepository.Delete(reply_msg_info);

            // Both caches are cleared only after a successful commit; on failure the cached rule
            // and details stay as they were.
            int result_code = this._UnitOfWork.Commit() ? 1 : 0;
            if (result_code == 1)
            {
                //清除自动回复详情缓存
                new WxAutoReplyDetailService(this._WorkContext).RemoveCacheList();

                //移除缓存
                this.RemoveCacheList();

                // The deleted rule is logged with no new state beside it.
                CreateLog(null, reply_msg_info, ActionsType.Deleted, I18n.T("自动回复"), "", (byte)result_code);

                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 获取企业所有自动回复关键词列表
        /// </summary>
        /// <returns></returns>
        public List<WxAutoReplyKeyWordsDto> GetWxAllAutoReplyKeyWords()
        {
            // Built from the cached list, newest first. Rules with an empty keyword are included
            // as empty entries.
            return GetAll().OrderByDescending(p=>p.CreateTime)
                .Select(p => new WxAutoReplyKeyWordsDto() { keywords=p.KeyWords}).ToList();
        }


        //共享素材 --临时用
        public ToResultJson ArticleToReplyMaterial()
        {
            // Each article becomes a reply material with the same Id, so a reference to the
            // article Id can point at the new material. Cover and jump fields get fixed defaults.
            List<WxArticle> wx_article_list = this._wx_articleRepository.GetAll(true).ToList();
            if (wx_article_list != null && wx_article_list.Any())
            {
                foreach(WxArticle temp_article_info in wx_article_list)
                {
                    WxReplyMaterial temp_m = new WxReplyMaterial();
                    temp_m.Id = temp_article_info.Id;
                    temp_m.Title = temp_article_info.Title;
                    temp_m.Author = temp_article_info.Author;
                    temp_m.CoverImage = temp_article_info.UrlImage;
                    temp_m.IsShowCover = 0;
                    temp_m.Synopsis = temp_article_info.Synopsis;
                    temp_m.Content = temp_article_info.Content;
                    temp_m.ArticleType = 0;
                    temp_m.JumpAddress = string.Empty;
                    temp_m.ParentID = string.Empty;
                    temp_m.WxContent = temp_article_info.WxContent;
                    temp_m.WxImage = temp_article_info.WxImage;
                    temp_m.CompID = temp_article_info.CompID;
                    // CreateUid falls back to the company id as text. It is replaced by the Id of
                    // the company's master with RoleId "admin" when one is found.
                    temp_m.CreateUid = temp_article_info.CompID.ToString();
                    // The article's CreateTime is converted to a DateTime and then to the long
                    // form used by the material table.
                    temp_m.CreateTime = Convert.ToDateTime(temp_article_info.CreateTime).ToLongValue();

                    Master master_info = this._MasterRepository.Find(p => p.CompID == temp_article_info.CompID && p.RoleId == "admin");
                    if (master_info!=null && !string.IsNullOrWhiteSpace(master_info.Id))
                    {
                        temp_m.CreateUid = master_info.Id;
                    }

                    this._WxReplyMaterialRepository.Create(temp_m);
                }
            }

            // Each reply message becomes an auto-reply with the same Id, its keywords used as both
            // Title and KeyWords, and ReplyType 0.
            List<WxReplyMsg> reply_msg_list = this._wx_reply_msgRepository.GetAll(true).ToList();
            if (reply_msg_list !=null && reply_msg_list.Any())
            {
                foreach(WxReplyMsg temp_reply_msg_info in reply_msg_list)
                {
                    WxAutoReply tempq = new WxAutoReply();
                    tempq.Id = temp_reply_msg_info.Id;
                    tempq.Title= temp_reply_msg_info.keywords;
                    tempq.KeyWords = temp_reply_msg_info.keywords;
                    tempq.MatchModel = temp_reply_msg_info.matchModel;
                    tempq.ReplyType = 0;
                    tempq.IsAttention = temp_reply_msg_info.IsAttention;
                    tempq.CompID = temp_reply_msg_info.CompID;
                    tempq.CreateUid = temp_reply_msg_info.CompID.ToString();
                    tempq.CreateTime = temp_reply_msg_info.CreateTime;

                    Master master_info = this._MasterRepository.Find(p => p.CompID == temp_reply_msg_info.CompID && p.RoleId == "admin");
                    if (master_info != null && !string.IsNullOrWhiteSpace(master_info.Id))
                    {
                        tempq.CreateUid = master_info.Id;
                    }

                    this._WxAutoReplyRepository.Create(tempq);

                    // Each migrated rule gets exactly one detail that keeps the message's type.
                    // Type 0 stores the reply text as Content; every other type stores SId.
                    WxAutoReplyDetail tempinfo =
                    new WxAutoReplyDetail()
                    {
                        Id = IdWorker.Current.nextId(),
                        AutoReplyID = temp_reply_msg_info.Id,
                        DetailType = temp_reply_msg_info.type 
                    };
                    if (temp_reply_msg_info.type == 0)
                    {
                        tempinfo.Content = temp_reply_msg_info.replyMsg;
                    }
                    else
                    {
                        tempinfo.Content = temp_reply_msg_info.SId;
                    }

                    tempinfo.CompID = temp_reply_msg_info.CompID;

                    _WxAutoReplyDetailRepository.Create(tempinfo);
                }
            }

            // Group-send rows that reference a migrated reply message by Id are repointed to that
            // message's SId. Messages with a blank SId leave their group-send rows unchanged.
            List<WxGroupSendMsg> wx_group_send_list = this._wx_group_send_msgRepository.GetAll(true).ToList();
            if (wx_group_send_list != null && wx_group_send_list.Any())
            {
                foreach (WxGroupSendMsg temp_send_msg in wx_group_send_list)
                {
                    // The match needs the same CompID as well as the Id, so a group-send row never
                    // picks up another company's message.
                    WxReplyMsg temp_reply_msg = reply_msg_list.FirstOrDefault(p => p.CompID == temp_send_msg.CompID && p.Id == temp_send_msg.ReplymsgId);
                    if (temp_reply_msg != null && !string.IsNullOrWhiteSpace(temp_reply_msg.Id) && !string.IsNullOrWhiteSpace(temp_reply_msg.SId))
                    {
                        temp_send_msg.ReplymsgId = temp_reply_msg.SId;
                        this._wx_group_send_msgRepository.Update(temp_send_msg);
                    }
                }
            }


            // All migrated rows and the group-send updates are saved in one commit. No cache is
            // cleared here, so cached rule lists keep their old contents.
            int result_code = this._UnitOfWork.Commit() ? 1 : 0;
            if (result_code == 1)
            {
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }



        /// <summary>
        /// 通过ID查找自动回复信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public WxAutoReply FindWxAutoReplyInfoByID(string id)
        {
            // Returns null when no cached rule for this company has the Id; callers check both
            // null and a blank Id.
            return this.GetAll().FirstOrDefault(p => p.Id == id);
        }
        /// <summary>
        /// 获取所有自动回复数据
        /// </summary>
        /// <returns></returns>
        public List<WxAutoReply> GetAll()
        {
            // Every rule read in this service comes from the cache; only GetWxAutoReplyTableData
            // queries the database directly.
            return GetCacheList();
        }

        public void RemoveCacheList()
        {
            // The key is the lower-cased company code plus ":WxAutoReply:All", the same key
            // GetCacheList reads. For example, code "AB1" gives "ab1:WxAutoReply:All".
            LuckCache.CacheInstance.Remove(string.Format("{0}:WxAutoReply:All", _WorkContext.CompCode.ToLower()));
        }
        private List<WxAutoReply> GetCacheList()
        {
            // The delegate passed with the key loads all rules whose CompID matches the current
            // company through the write-context repository. That list is what the cache holds
            // under this key.
            return LuckCache.CacheInstance.Get<List<WxAutoReply>>(string.Format("{0}:WxAutoReply:All",
                _WorkContext.CompCode.ToLower()), () =>
                {
                    return this._WxAutoReplyRepository.Get(p => p.CompID == _WorkContext.CompID);
                });

        }
    }
}
