/*
 * Manages a company's WeChat mass-message records: paged listings, create and edit, delete, test
 * previews to one follower, and real mass sends. A send first downloads each cover and inline
 * image over HTTP and uploads it as WeChat media. It then rewrites the article HTML to point at
 * the returned URLs and uploads the articles as one news item. Next it removes the message, media
 * and draft IDs stored from an earlier run, then either previews to one OpenID or sends to the
 * stored recipient list. On success it saves the new IDs through UpdateByMsgID. OpenIDSendMessage
 * builds articles from reply-message and article rows; SendWxGroupSendMsg builds them from reply
 * material, and the Save/Test method pairs call one or the other.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Pay;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data.Enums.Server;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Weixin.Application;
using Luck.Weixin.DTO;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Inherits _WorkContext and _UnitOfWork from ServiceBase; apart from OpenIDSendMessage, which
    /// takes CompID as a parameter, every lookup is scoped to _WorkContext.CompID rather than to a
    /// company supplied by the caller.
    /// </summary>
    public class WxGroupSendMsgService : ServiceBase
    {

        private readonly IWxGroupSendMsgRepository _wx_group_send_msgRepository;
        private readonly IWxUserFansRepository _WxUserFansRepository;
        private readonly IWxReplyMsgRepository _wx_reply_msgRepository;
        private readonly IWxArticleRepository _Wx_articleRepository;
        private readonly IMemCardRepository _MemCardRepository;
        private readonly IWxMemberRepository _Wx_memberRepository;
        /// <summary>
        /// Raw-SQL helper for MySQL built on the read connection string; used by GetMoreNewImgPage
        /// and by the fan OpenID queries, which are hand-written SQL rather than repository calls.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;

        public WxGroupSendMsgService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // Each repository is built on the same write and read contexts of the inherited unit
            // of work, so changes staged through any of them are persisted by the
            // _UnitOfWork.Commit() calls below.
            _wx_group_send_msgRepository = new WxGroupSendMsgRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _WxUserFansRepository = new WxUserFansRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _wx_reply_msgRepository = new WxReplyMsgRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _Wx_articleRepository = new WxArticleRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);
            _MemCardRepository = new MemCardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _Wx_memberRepository = new WxMemberRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// Loads every matching row into memory, takes the count as total, then pages with
        /// Skip/Take; for example page 2 with rows 10 skips 10 and returns items 11 to 20. Page 0
        /// gives a negative skip, which LINQ treats as zero, so it returns the same rows as page 1.
        /// </summary>
        public List<MoreNewImgDto> GetMoreNewImgPage(int page, int rows, out int total)
        {
            StringBuilder Sql = new StringBuilder();
            // Although this is a LEFT JOIN, the WHERE clause tests s.TypeId, so reply rows without
            // a matching article are dropped from the result.
            Sql.Append(@" select r.Id,r.JumpAddress,s.Title,s.synopsis,s.UrlImage from wx_reply_msg r LEFT JOIN wx_article s ON s.Id=r.SId ");
            Sql.AppendFormat(@" where r.type=1 and s.TypeId=1 and r.CompID={0} ", _WorkContext.CompID);

            List<MoreNewImgDto> List = _GarvetraDapperHelper.Instance.Get<MoreNewImgDto>(Sql.ToString());
            // total is the full match count before paging, so callers can compute the number of
            // pages.
            total = List.Count();
            return List.Skip((page - 1) * rows).Take(rows).ToList();
        }



        /// <summary>
        /// 检查客户粉丝
        /// </summary>
        /// <param name="filterDto"></param>
        /// <returns></returns>
        public ToResultJson IsExistWxNickName(WxGroupSendMsgIsExistFilterDto filterDto)
        {
            var toResultJson = new ToResultJson();

            var meminfo = _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.CardID == filterDto.NickName);
            // Starts as an empty entity so that, when no card is found, the Id check below fails
            // and the not-found result is returned; Find may also yield null, hence both checks.
            WxMember wxinfo = new WxMember();
            if (meminfo != null && !string.IsNullOrWhiteSpace(meminfo.Id))
            {
                wxinfo = _Wx_memberRepository.Find(p => p.CompID == _WorkContext.CompID && p.MemID == meminfo.Id && p.AppID == _WorkContext.AuthorizerAppID);
            }

            if (wxinfo != null && !string.IsNullOrEmpty(wxinfo.Id))
            {
                toResultJson.status = 1;
                toResultJson.data = meminfo;

            }
            else
            {
                // Any missing link, whether no card or no WeChat member for this app, produces the
                // same result code.
                return new ToResultJson(0, "150703");
            }

            return toResultJson;
        }



        /// <summary>
        /// 微信群发消息主表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<WxGroupSendMsgDto> GetWxGroupSendMsgPage(int page, int rows, out int total)
        {
            // The count runs on the company-filtered query before ordering and paging, so total
            // covers all of the company's records.
            var data = _wx_group_send_msgRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID);
            total = data.Count();
            // Newest CreateTime first; for example page 3 with rows 20 skips 40. Replymsg is not
            // filled by this projection; NewGetWxGroupSendMsgPage adds it.
            return data.OrderByDescending(p => p.CreateTime).Skip((page - 1) * rows).Take(rows).Select(p => new WxGroupSendMsgDto
            {
                Id = p.Id,
                MassTitle = p.MassTitle,
                Type = p.Type,
                SuccessNumber = p.SuccessNumber,
                LoseNumber = p.LoseNumber,
                CreateTime = p.CreateTime,
                ReleaseTime = p.ReleaseTime,
                Publication = p.Publication,
                State = p.State,
                OpenId = p.OpenId,
                ReplymsgId = p.ReplymsgId
            }
            ).ToList();


        }


        /// <summary>
        /// 微信群发消息主表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<WxGroupSendMsgDto> NewGetWxGroupSendMsgPage(int page, int rows, out int total)
        {
            // Same filtering, count and paging as GetWxGroupSendMsgPage, but each row is also
            // given the title of its reply material.
            var data = _wx_group_send_msgRepository.GetAll(true).Where(p => p.CompID == _WorkContext.CompID);
            total = data.Count();
            var RepBLL = new WxReplyMaterialService(_WorkContext);
            // Loaded once for the whole page and then searched in memory per row, instead of one
            // query per record.
            var replyMaterialList = RepBLL.GetAll();
            var ListWxGroupSendMsg = data.OrderByDescending(p => p.CreateTime).Skip((page - 1) * rows).Take(rows).ToList();
            var commonList = new List<WxGroupSendMsgDto>();
            foreach (var item in ListWxGroupSendMsg)
            {
                var dto = new WxGroupSendMsgDto();
                dto.Id = item.Id;
                dto.MassTitle = item.MassTitle;
                dto.Type = item.Type;
                dto.SuccessNumber = item.SuccessNumber;
                dto.LoseNumber = item.LoseNumber;
                dto.CreateTime = item.CreateTime;
                dto.ReleaseTime = item.ReleaseTime;
                dto.Publication = item.Publication;
                dto.State = item.State;
                dto.OpenId = item.OpenId;
                dto.ReplymsgId = item.ReplymsgId;
                // Defaults to an empty string so rows without a matching material carry "" rather
                // than null.
                dto.Replymsg = "";
                if (replyMaterialList != null && replyMaterialList.Any())
                {
                    // The whole ReplymsgId string is compared with a material Id, so a record
                    // whose ReplymsgId holds several comma-separated IDs gets no title.
                    var OneReplyMaterialModel = replyMaterialList.Find(x => x.Id == item.ReplymsgId);
                    if (OneReplyMaterialModel != null && !string.IsNullOrWhiteSpace(OneReplyMaterialModel.Id))
                    {
                        dto.Replymsg = OneReplyMaterialModel.Title;
                    }
                }

                commonList.Add(dto);
            }

            return commonList;
        }



        /// <summary>
        /// 添加微信群发消息主表
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson SaveWxGroupSendMsgInfo(WxGroupSendMsgInputDto inputDto)
        {
            var toResult = new ToResultJson();

            var model = new WxGroupSendMsg();
            // A blank Id means create; any other value means edit the existing record of this
            // company with that Id.
            if (string.IsNullOrWhiteSpace(inputDto.Id))
            {
                // InjectFrom copies the input's matching properties; the identity, company, app
                // and creation time are then set here rather than taken from the input.
                model.InjectFrom(inputDto);

                model.Id = IdWorker.Current.nextId();
                model.CompID = _WorkContext.CompID;
                model.OriginalAppID = _WorkContext.OriginalAppID;
                model.CreateTime = DateTime.Now.ToLongValue();

                // Type 0 stores the OpenIDs returned by GetWxUserFansIds joined by commas, with a
                // comma placed only before the second and later items; for example ["a","b","c"]
                // becomes "a,b,c". Other types keep whatever OpenId was injected from the input.
                if (model.Type == 0)
                {
                    var OpenIds = GetWxUserFansIds();
                    for (int i = 0; i < OpenIds.Count; i++)
                    {
                        if (i > 0)
                        {
                            model.OpenId += ",";
                        }
                        model.OpenId += OpenIds[i];
                    }
                }

                // New records always start in State 0, which is the only state that editing and
                // sending accept.
                model.State = 0;

                _wx_group_send_msgRepository.Create(model);
                // status is 1 only when Commit returns true; code and msg are then chosen from it.
                toResult.status = _UnitOfWork.Commit() ? 1 : 0;
                if (toResult.status != 1)
                {
                    toResult.code = "009902";
                    toResult.msg = "添加失败！";
                }
                else
                {
                    toResult.msg = "添加成功！";
                }
                // Logged on both success and failure, with the commit outcome as the status byte.
                CreateLog(null, model, ActionsType.Insert, I18n.T("添加群发消息"), "", (byte)toResult.status);
            }
            else
            {
                model = _wx_group_send_msgRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == inputDto.Id);
                if (model == null || string.IsNullOrEmpty(model.Id))
                {
                    // An Id that matches no record of this company ends here, before any change is
                    // made.
                    return new ToResultJson(0, "150701");
                }
                // Snapshot taken before any field changes so CreateLog can record the before and
                // after states.
                var before = model.DeepCopyByReflect();

                // Only records still in State 0 may be edited; otherwise status is not set here
                // and no log entry is written.
                if (model.State == 0)
                {
                    if (inputDto.Type == 0)
                    {
                        // Cleared first so that the freshly joined fan list replaces the stored
                        // list instead of being appended to it.
                        model.OpenId = "";
                        var OpenIds = GetWxUserFansIds();
                        for (int i = 0; i < OpenIds.Count; i++)
                        {
                            if (i > 0)
                            {
                                model.OpenId += ",";
                            }
                            model.OpenId += OpenIds[i];
                        }
                    }
                    else
                    {
                        // For types other than 0 the caller's OpenId string is stored as given.
                        model.OpenId = inputDto.OpenId;
                    }
                    // Only these fields and OpenId change on edit; Id, CompID, OriginalAppID,
                    // CreateTime and the stored WeChat IDs are kept.
                    model.MassTitle = inputDto.MassTitle;
                    model.Type = inputDto.Type;
                    model.ReleaseTime = inputDto.ReleaseTime;
                    model.ReplymsgId = inputDto.ReplymsgId;
                    model.Publication = inputDto.Publication;

                    _wx_group_send_msgRepository.Update(model);
                    toResult.status = _UnitOfWork.Commit() ? 1 : 0;
                    if (toResult.status != 1)
                    {
                        toResult.code = "009902";
                        toResult.msg = "修改微信群发失败！";
                    }
                    else
                    {
                        toResult.msg = "修改微信群发成功！";
                    }
                    CreateLog(before, model, ActionsType.Update, I18n.T("修改添加群发消息"), "", (byte)toResult.status);
                }
                else
                {
                    toResult.code = "009902";
                    toResult.msg = "群发已发送成功,不能修改";
                }
            }

            return toResult;
        }



        /// <summary>
        /// 删除微信群发消息主表
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public ToResultJson DelWxGroupSendMsgInfo(string Id)
        {
            var toResult = new ToResultJson();
            var info = new WxGroupSendMsg();
            ErrorMessage errorMessage = null;
            // An empty or null Id is handled by the else branch, which returns the same not-found
            // code as a missing record.
            if (string.IsNullOrEmpty(Id) is false)
            {
                info = _wx_group_send_msgRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == Id);
                if (info == null || string.IsNullOrEmpty(info.Id))
                {
                    return new ToResultJson(0, "150701");
                }

                if (string.IsNullOrEmpty(info.MsgID) is false)
                {
                    // MsgID must be a numeric string, because long.Parse throws for any other
                    // text.
                    errorMessage = MassMessage.Delete(info.OriginalAppID, long.Parse(info.MsgID));
                    if (errorMessage.IsSuccess == false)
                    {
                        toResult.msg = errorMessage.errmsg;
                        // On a remote failure status carries WeChat's errcode instead of the usual
                        // 0 or 1.
                        toResult.status = errorMessage.errcode;
                        return toResult;
                    }
                }

                if (string.IsNullOrEmpty(info.Media_id) == false)
                {
                    // Media_id may list several IDs; for example "m1,m2" deletes m1 and then m2.
                    // If m2 fails, m1 is already gone while the row still lists both.
                    if (info.Media_id.IndexOf(',') >= 0)
                    {
                        var arr = info.Media_id.Split(',');
                        foreach (string media_id in arr)
                        {
                            errorMessage = MultiMediaHelper.DeleteMaterial(info.OriginalAppID, media_id);
                            if (errorMessage.IsSuccess == false)
                            {
                                toResult.msg = errorMessage.errmsg;
                                toResult.status = errorMessage.errcode;
                                return toResult;
                            }
                        }
                    }
                    else
                    {
                        errorMessage = MultiMediaHelper.DeleteMaterial(info.OriginalAppID, info.Media_id);
                        if (errorMessage.IsSuccess == false)
                        {
                            toResult.msg = errorMessage.errmsg;
                            toResult.status = errorMessage.errcode;
                            return toResult;
                        }
                    }
                }
                if (string.IsNullOrEmpty(info.Draft_Mediaid) == false)
                {
                    errorMessage = MultiMediaHelper.DeleteDraftMaterial(info.OriginalAppID, info.Draft_Mediaid);
                    if (errorMessage.IsSuccess == false)
                    {
                        toResult.msg = errorMessage.errmsg;
                        toResult.status = errorMessage.errcode;
                        return toResult;
                    }
                }
                // Reached only after every remote deletion succeeded; the commit result decides
                // status.
                _wx_group_send_msgRepository.Delete(info);

                toResult.status = _UnitOfWork.Commit() ? 1 : 0;
                if (toResult.status == 1)
                {
                    toResult.msg = "删除微信群发成功";
                }
                else
                {
                    toResult.code = "009902";
                    toResult.msg = "删除微信群发失败";
                }

                // Logged only when the local delete was attempted; the early returns above write
                // no log entry.
                CreateLog(null, info, ActionsType.Delete, I18n.T("删除添加群发消息"), "", (byte)toResult.status);

                return toResult;
            }
            else
            {
                return new ToResultJson(0, "150701");
            }
        }


        /// <summary>
        /// 测试发送微信群发消息
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson TestMassSendMsg(WxGroupSendMsgTestInputDto inputDto)
        {
            var toResult = new ToResultJson();

            var wxFans = _WxUserFansRepository.Find(p => p.CompID == _WorkContext.CompID && p.NickName == inputDto.NickName);
            if (wxFans == null || string.IsNullOrWhiteSpace(wxFans.Id))
            {
                // If several followers share a nickname, which one Find returns is up to the
                // repository.
                return new ToResultJson(0, "150703");
            }

            var model = _wx_group_send_msgRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == inputDto.Id);
            if (model == null || string.IsNullOrWhiteSpace(model.Id))
            {
                return new ToResultJson(0, "150701");
            }

            // Passing a non-empty OpenID makes OpenIDSendMessage take its preview branch instead
            // of a mass send.
            var response = OpenIDSendMessage(model.OriginalAppID, model.Id, wxFans.OpenID, model.CompID);
            if (response.IsSuccess)
            {
                toResult.status = 1;
                toResult.msg = "发送成功！";
            }
            else
            {
                toResult.status = 0; ;
                toResult.code = "009902";
                toResult.msg = response.errmsg;
            }

            // Logs the input DTO rather than the record, and records the send outcome as the
            // status byte.
            CreateLog(null, inputDto, ActionsType.Update, I18n.T("测试发送群发消息"), "", (byte)toResult.status);

            return toResult;
        }



        /// <summary>
        /// 发送群发消息
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson SaveMessageSendOut(WxGroupSendMsgInputDto inputDto)
        {
            var toResult = new ToResultJson();

            var model = _wx_group_send_msgRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == inputDto.Id);
            if (model == null || string.IsNullOrEmpty(model.Id))
            {
                return new ToResultJson(0, "150701");
            }

            if (model.State == 0)
            {
                var response = OpenIDSendMessage(model.OriginalAppID, model.Id, "", model.CompID);
                // On a failed send status is not set, code becomes 150702, and WeChat's error text
                // is returned as msg.
                if (!response.IsSuccess)
                {
                    toResult.msg = response.errmsg;
                    toResult.code = "150702";
                }
                else
                {
                    // Applied after OpenIDSendMessage, which has itself already stored the new
                    // MsgID and media IDs through UpdateByMsgID.
                    model.MassTitle = inputDto.MassTitle;
                    model.Type = inputDto.Type;
                    model.ReleaseTime = inputDto.ReleaseTime;
                    model.ReplymsgId = inputDto.ReplymsgId;
                    model.Publication = inputDto.Publication;
                    _wx_group_send_msgRepository.Update(model);
                    toResult.status = _UnitOfWork.Commit() ? 1 : 0;
                    if (toResult.status != 1)
                    {
                        toResult.code = "009902";
                        toResult.msg = "修改微信群发失败！";
                    }
                    else
                    {
                        toResult.msg = "修改微信群发成功！";
                    }
                }
            }
            else
            {
                toResult.code = "009902";
                toResult.msg = "群发已发送成功,不能修改";
            }

            // Logged for every found record, including records that were not sendable because
            // their State was not 0.
            CreateLog(null, model, ActionsType.Update, I18n.T("发送群发消息"), "", (byte)toResult.status);


            return toResult;
        }


        /// <summary>
        /// UserName is the app identity passed to every WeChat helper; callers pass the record's
        /// OriginalAppID. RId is the record Id, and a non-empty OpenId selects a preview to that
        /// single follower instead of a mass send. The returned ErrorMessage is the outcome of the
        /// last WeChat call made.
        /// </summary>
        public ErrorMessage OpenIDSendMessage(string UserName, string RId, string OpenId, int CompID)
        {
            long msgid = -1;
            string value = string.Empty;
            ErrorMessage error = new ErrorMessage();
            // The record is assumed to exist: its Id is read without a null check, and every
            // caller has already found it.
            WxGroupSendMsg wxgroupsendmsgmodel = _wx_group_send_msgRepository.Find(p => p.CompID == CompID && p.Id == RId);
            List<string> mList = new List<string>();
            IEnumerable<MultiMediaArticleDto> mMultiMediaArticleDto = new List<MultiMediaArticleDto>();
            if (string.IsNullOrEmpty(wxgroupsendmsgmodel.Id) == false)
            {
                // ReplymsgId holds one reply-message Id or several separated by commas; each Id
                // becomes one article of the news item, in the listed order.
                if (wxgroupsendmsgmodel.ReplymsgId.IndexOf(',') > -1)
                {
                    foreach (var item in wxgroupsendmsgmodel.ReplymsgId.Split(','))
                    {
                        WxReplyMsg RepMsg = new WxReplyMsg();
                        WxArticle Shmodel = new WxArticle();
                        // With an empty file URL, Add_MediaComm loads the reply message and its
                        // article for this Id, returns them through the out parameters, and
                        // uploads the article's cover image as the thumbnail.
                        var fmedia = Add_MediaComm(CompID, UserName, MultiMediaTypeEnum.Thumb, "", item, out RepMsg, out Shmodel, out error);
                        if (error.IsSuccess == false)
                        {
                            string err = error.errmsg;
                            LoggerHelper.Redis("微信公众号群发消息" + wxgroupsendmsgmodel.ReplymsgId + "错误：" + error.errmsg);
                            return error;
                        }
                        // mList gathers every media ID uploaded during this send so they can be
                        // stored in Media_id and removed on the next send or on delete.
                        mList.Add(fmedia.media_id);
                        // Null fields become "" before decoding; WxImage decodes to a
                        // comma-separated list of image URLs used inside WxContent.
                        Shmodel.WxImage = CommonUtil.DecodeBase64((Shmodel.WxImage == null ? "" : Shmodel.WxImage));
                        Shmodel.WxContent = CommonUtil.DecodeBase64((Shmodel.WxContent == null ? "" : Shmodel.WxContent));
                        List<string> WxImageList = new List<string>();
                        if (!string.IsNullOrEmpty(Shmodel.WxImage))
                        {
                            if (Shmodel.WxImage.IndexOf(',') == -1)
                            {
                                WxImageList.Add(Shmodel.WxImage);
                            }
                            else
                            {
                                var WxImageSplit = Shmodel.WxImage.Split(',');
                                foreach (var c in WxImageSplit)
                                {
                                    WxImageList.Add(c);
                                }
                            }
                            for (int i = 0; i < WxImageList.Count; i++)
                            {
                                WxReplyMsg RepMsgOne = new WxReplyMsg();
                                WxArticle ShmodelOne = new WxArticle();
                                // With a non-empty FileUrl, Add_MediaComm downloads that URL and
                                // ignores the RId argument, so passing the whole ReplymsgId here
                                // has no effect on the lookup.
                                var fmediaOne = Add_MediaComm(CompID, UserName, MultiMediaTypeEnum.Image, WxImageList[i], wxgroupsendmsgmodel.ReplymsgId, out RepMsgOne, out ShmodelOne, out error);
                                if (error.IsSuccess == false)
                                {
                                    string err = error.errmsg;
                                    LoggerHelper.Redis("微信公众号群发消息" + wxgroupsendmsgmodel.ReplymsgId + " 上传素材错误：" + error.errmsg);
                                    return error;
                                }
                                mList.Add(fmediaOne.media_id);
                                // Every occurrence of the original image URL in the HTML is
                                // replaced with the URL WeChat returned for the uploaded copy.
                                Shmodel.WxContent = Shmodel.WxContent.Replace(WxImageList[i], fmediaOne.url);

                            }
                        }
                        var model = new MultiMediaArticleDto(fmedia.media_id, Shmodel.Title, Shmodel.WxContent);
                        model.Author = Shmodel.Author;
                        // The source link is the reply's JumpAddress when it is set; otherwise it
                        // is the ImageDomain setting followed by the menu_detail page with the
                        // reply message's Id.
                        model.ContentSourceUrl = string.IsNullOrEmpty(RepMsg.JumpAddress) == false ?
                            RepMsg.JumpAddress : Configs.AppSettingsValue("ImageDomain", "") + "/Wechartweb/menu_detail.html?Id=" + RepMsg.Id;
                        model.Digest = Shmodel.Synopsis;
                        // The cover is shown only when the stored flag is exactly 1.
                        model.ShowCoverPic = RepMsg.ShowCoverPic == 1 ? true : false;
                        model.Content = Shmodel.WxContent;
                        (mMultiMediaArticleDto as List<MultiMediaArticleDto>).Add(model);
                    }

                }
                else
                {
                    WxReplyMsg RepMsg = new WxReplyMsg();
                    WxArticle Shmodel = new WxArticle();
                    var fmedia = Add_MediaComm(CompID, UserName, MultiMediaTypeEnum.Thumb, "", wxgroupsendmsgmodel.ReplymsgId, out RepMsg, out Shmodel, out error);
                    if (error.IsSuccess == false)
                    {
                        string err = error.errmsg;
                        LoggerHelper.Redis("微信公众号群发消息错误：" + error.errmsg);
                        return error;
                    }
                    mList.Add(fmedia.media_id);
                    // Unlike the multi-article branch, null fields are left as they are instead of
                    // becoming "", and only non-empty values are decoded.
                    if (!string.IsNullOrEmpty(Shmodel.WxImage))
                    {
                        Shmodel.WxImage = CommonUtil.DecodeBase64(Shmodel.WxImage);
                    }
                    if (!string.IsNullOrEmpty(Shmodel.WxContent))
                    {
                        Shmodel.WxContent = CommonUtil.DecodeBase64(Shmodel.WxContent);
                    }
                    List<string> WxImageList = new List<string>();
                    if (!string.IsNullOrEmpty(Shmodel.WxImage))
                    {
                        if (Shmodel.WxImage.IndexOf(',') == -1)
                        {
                            WxImageList.Add(Shmodel.WxImage);
                        }
                        else
                        {
                            var WxImageSplit = Shmodel.WxImage.Split(',');
                            foreach (var c in WxImageSplit)
                            {
                                WxImageList.Add(c);
                            }
                        }
                        for (int i = 0; i < WxImageList.Count; i++)
                        {
                            WxReplyMsg RepMsgOne = new WxReplyMsg();
                            WxArticle ShmodelOne = new WxArticle();
                            // As in the loop above, the RId argument is ignored because a FileUrl
                            // is supplied.
                            var fmediaOne = Add_MediaComm(CompID, UserName, MultiMediaTypeEnum.Image, WxImageList[i], wxgroupsendmsgmodel.ReplymsgId, out RepMsgOne, out ShmodelOne, out error);
                            if (error.IsSuccess == false)
                            {
                                string err = error.errmsg;
                                LoggerHelper.Redis("微信公众号群发消息 上传素材错误：" + error.errmsg);
                                return error;
                            }
                            mList.Add(fmediaOne.media_id);
                            Shmodel.WxContent = Shmodel.WxContent.Replace(WxImageList[i], fmediaOne.url);
                        }
                    }
                    var model = new MultiMediaArticleDto(fmedia.media_id, Shmodel.Title, Shmodel.WxContent);
                    model.Author = Shmodel.Author;
                    model.ContentSourceUrl = string.IsNullOrEmpty(RepMsg.JumpAddress) == false ?
                        RepMsg.JumpAddress : Configs.AppSettingsValue("ImageDomain", "") + "/Wechartweb/menu_detail.html?Id=" + RepMsg.Id;
                    model.Digest = Shmodel.Synopsis;
                    model.ShowCoverPic = RepMsg.ShowCoverPic == 1 ? true : false;
                    model.Content = Shmodel.WxContent;
                    (mMultiMediaArticleDto as List<MultiMediaArticleDto>).Add(model);
                }
            }
            // Recipients are worked out even on the preview path, where the list is not used.
            IEnumerable<string> userList = new List<string>();
            // For Type 0, OpenId already holds raw OpenIDs, as written by SaveWxGroupSendMsgInfo.
            // For other types it holds wx_user_fans record Ids, which are mapped to OpenIDs below.
            if (wxgroupsendmsgmodel.Type == 0)
            {
                (userList as List<string>).AddRange(wxgroupsendmsgmodel.OpenId.Split(','));
            }
            else if (wxgroupsendmsgmodel.OpenId.IndexOf(',') > -1)
            {
                // One query loads the Id and OpenID of every follower of the company, instead of
                // one lookup per Id.
                var UserFansIdList = GetWxUserFansOpenIds();//直接查表

                var UserIdList = wxgroupsendmsgmodel.OpenId.Split(',');
                foreach (string item in UserIdList)
                {
                    // Ids with no matching follower are skipped; for example "f1,f9", where f9 is
                    // absent, yields only f1's OpenID.
                    var UserOne = UserFansIdList.FirstOrDefault(p => p.Id == item);
                    if (UserOne != null)
                    {
                        (userList as List<string>).Add(UserOne.OpenID);
                    }
                }
            }
            else
            {
                // A single fan Id is looked up directly, and its OpenID is read without a null
                // check, so the fan must exist.
                var UserFansInfo = GetWxUserFansInfo(wxgroupsendmsgmodel.OpenId);
                (userList as List<string>).Add(UserFansInfo.OpenID);
            }

            // All articles go up as one news item. Its media ID is what the preview or mass send
            // refers to.
            var ResponseMediaModel = MultiMediaHelper.UploadAdd_news(UserName, mMultiMediaArticleDto, ref error);
            if (error.IsSuccess == false)
            {
                string err = error.errmsg;
                LoggerHelper.Redis("微信公众号群发消息  上传素材错误   ：" + error.errmsg);
                return error;
            }

            // The result of deleting a previously sent mass message is held in error only until
            // the next call overwrites it, so it does not stop this send.
            if (string.IsNullOrEmpty(wxgroupsendmsgmodel.MsgID) is false)
            {
                error = MassMessage.Delete(UserName, long.Parse(wxgroupsendmsgmodel.MsgID));
            }
            // Earlier uploads are removed one by one, stopping at the first failure. This path
            // leaves Draft_Mediaid untouched.
            if (string.IsNullOrEmpty(wxgroupsendmsgmodel.Media_id) == false)
            {
                if (wxgroupsendmsgmodel.Media_id.IndexOf(',') > -1)
                {
                    var arr = wxgroupsendmsgmodel.Media_id.Split(',');
                    foreach (string media_id in arr)
                    {
                        error = MultiMediaHelper.DeleteMaterial(UserName, media_id);
                        if (error.IsSuccess == false)
                        {
                            string err = error.errmsg;
                            return error;
                        }
                    }
                }
                else
                {
                    error = MultiMediaHelper.DeleteMaterial(UserName, wxgroupsendmsgmodel.Media_id);
                    if (error.IsSuccess == false)
                    {
                        string err = error.errmsg;
                        return error;
                    }
                }
            }
            if (string.IsNullOrEmpty(OpenId) is false)
            {
                // In the preview branch the news item's media ID is also added to mList, so it is
                // stored in Media_id for removal next time.
                mList.Add(ResponseMediaModel.media_id);
                msgid = MassMessage.Preview(UserName, OpenId, MassMessageTypeEnum.Mpnews, ResponseMediaModel.media_id, ref error);
                if (error.IsSuccess)
                {
                    string MidStr = string.Join(",", mList.ToArray());
                    // MsgID is stored as an empty string, so UpdateByMsgID leaves ReleaseTime
                    // unchanged and clears any earlier MsgID.
                    UpdateByMsgID(wxgroupsendmsgmodel.Id, "", MidStr, "");
                }
            }
            else
            {
                msgid = MassMessage.Send(UserName, userList, MassMessageTypeEnum.Mpnews, ResponseMediaModel.media_id, ref error);
                // The status query's result in error, not the Send result alone, decides whether
                // the new IDs are stored.
                MassMessage.GetStatus(UserName, msgid, ref error);
                if (error.IsSuccess)
                {
                    string MidStr = string.Join(",", mList.ToArray());
                    UpdateByMsgID(wxgroupsendmsgmodel.Id, msgid.ToString() ?? "", MidStr, "");
                }
            }
            return error;
        }

        /// <summary>
        /// Downloads one image and uploads it to WeChat as media of the given type. A non-empty
        /// FileUrl is fetched as given. Otherwise the reply message RId and its article are loaded,
        /// returned through the out parameters, and the ImageDomain setting plus the article's
        /// UrlImage is fetched. Download failures surface as exceptions from WebRequest, not
        /// through errorMessage.
        /// </summary>
        public ResponseNewsModelDto Add_MediaComm(int CompID, string userName, MultiMediaTypeEnum type, string FileUrl, string RId, out WxReplyMsg RepMsg, out WxArticle Shmodel, out ErrorMessage errorMessage)
        {
            // The out parameters default to empty entities so callers get non-null objects when
            // FileUrl is used.
            RepMsg = new WxReplyMsg();
            Shmodel = new WxArticle();
            // The name follows the pattern yyyyMMddHHmmss followed by .jpg, so uploads made within
            // the same second share a file name.
            string filename = DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpg";
            string imgurl = Configs.AppSettingsValue("ImageDomain", "");//图片域名显示
            WebRequest wReq;
            if (!string.IsNullOrEmpty(FileUrl))
            {
                wReq = WebRequest.Create(FileUrl);
            }
            else
            {
                RepMsg = GetWxReplyMsgInfo(RId);
                Shmodel = GetWxArticleInfo(RepMsg.SId);
                wReq = WebRequest.Create(imgurl + Shmodel.UrlImage);
            }
            wReq.Method = "GET";
            Image img;
            // The whole response is decoded with System.Drawing before the stream is disposed,
            // then converted to bytes for the upload.
            using (Stream s = wReq.GetResponse().GetResponseStream())
            {
                img = Image.FromStream(s);
            }
            return MultiMediaHelper.Add_Media(userName, type, filename, CommonUtil.ImageToBytes(img), out errorMessage);
        }



        /// <summary>
        /// Overwrites all three stored WeChat IDs, so passing "" clears the previous value.
        /// ReleaseTime is set to now only when a non-blank MsgID is given. Returns false when no
        /// record of this company has the Id, and otherwise returns the commit result.
        /// </summary>
        public bool UpdateByMsgID(string Id, string MsgID, string Media_id, string Draft_mediaid)
        {
            var data = _wx_group_send_msgRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == Id);
            if (data == null || string.IsNullOrEmpty(data.Id))
            {
                return false;
            }
            data.MsgID = MsgID;
            data.Media_id = Media_id;
            data.Draft_Mediaid = Draft_mediaid;
            if (!string.IsNullOrWhiteSpace(MsgID))
            {
                data.ReleaseTime = DateTime.Now.ToLongValue();
            }
            _wx_group_send_msgRepository.Update(data);
            // This commit also persists any other changes staged in the shared unit of work.
            return _UnitOfWork.Commit();
        }

        /// <summary>
        /// 更新群发主信息状态
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ToResultJson UpdateStateByMsgID(WxGroupSendMsgUpdateStateInputDto dto)
        {
            var toResult = new ToResultJson();
            var model = _wx_group_send_msgRepository.Find(p => p.CompID == _WorkContext.CompID && p.MsgID == dto.MsgID);
            if (model == null || string.IsNullOrEmpty(model.Id))
            {
                return new ToResultJson(0, "150701");
            }

            var Before = model.DeepCopyByReflect();
            model.State = dto.State;
            model.LoseNumber = dto.LoseNumber;
            model.SuccessNumber = dto.SuccessNumber;
            _wx_group_send_msgRepository.Update(model);
            toResult.status = _UnitOfWork.Commit() ? 1 : 0;
            if (toResult.status != 1)
            {
                toResult.code = "009902";
                toResult.msg = "更新群发状态失败！";
            }
            else
            {
                toResult.msg = "更新群发状态成功！";
            }
            // Unlike the other log calls, the result message is passed along with the snapshot
            // taken before the change.
            CreateLog(Before, model, ActionsType.Update, I18n.T("更新群发状态"), toResult.msg, (byte)toResult.status);
            return toResult;

        }


        /// <summary>
        /// 测试发送微信群发消息
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson TestWxMassSendMsg(WxGroupSendMsgTestInputDto inputDto)
        {
            var toResult = new ToResultJson();

            var model = _wx_group_send_msgRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == inputDto.Id);
            if (model == null || string.IsNullOrWhiteSpace(model.Id))
            {
                return new ToResultJson(0, "150701");
            }

            var Cardmodel = _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.CardID == inputDto.NickName);
            WxMember model_wm = new WxMember();
            if (Cardmodel != null && !string.IsNullOrWhiteSpace(Cardmodel.Id))
            {
                model_wm = _Wx_memberRepository.Find(p => p.CompID == _WorkContext.CompID && p.MemID == Cardmodel.Id && p.AppID == _WorkContext.AuthorizerAppID);
            }

            // Covers both a missing card, where model_wm stays an empty entity, and a missing
            // WeChat member, where Find returns null.
            if (model_wm == null || string.IsNullOrWhiteSpace(model_wm.Id))
            {
                return new ToResultJson(0, "150703");
            }


            var response = SendWxGroupSendMsg(model, model_wm.OpenID);
            if (response.IsSuccess)
            {
                toResult.status = 1;
                toResult.msg = "发送成功！";
            }
            else
            {
                toResult.status = 0; ;
                toResult.code = "009902";
                toResult.msg = response.errmsg;
            }

            CreateLog(null, inputDto, ActionsType.Update, I18n.T("测试发送群发消息"), "", (byte)toResult.status);

            return toResult;
        }



        /// <summary>
        /// 发送群发消息
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson SaveWxMessageSendOut(WxGroupSendMsgInputDto inputDto)
        {
            var toResult = new ToResultJson();

            var model = _wx_group_send_msgRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == inputDto.Id);
            if (model == null || string.IsNullOrEmpty(model.Id))
            {
                return new ToResultJson(0, "150701");
            }

            if (model.State == 0)
            {
                var response = SendWxGroupSendMsg(model, "");
                if (!response.IsSuccess)
                {
                    toResult.msg = response.errmsg;
                    toResult.code = "150702";
                }
                else
                {
                    model.MassTitle = inputDto.MassTitle;
                    model.Type = inputDto.Type;
                    model.ReleaseTime = inputDto.ReleaseTime;
                    model.ReplymsgId = inputDto.ReplymsgId;
                    model.Publication = inputDto.Publication;
                    _wx_group_send_msgRepository.Update(model);
                    toResult.status = _UnitOfWork.Commit() ? 1 : 0;
                    if (toResult.status != 1)
                    {
                        toResult.code = "009902";
                        toResult.msg = "修改微信群发失败！";
                    }
                    else
                    {
                        toResult.msg = "修改微信群发成功！";
                    }
                }
            }
            else
            {
                toResult.code = "009902";
                toResult.msg = "群发已发送成功,不能修改";
            }

            CreateLog(null, model, ActionsType.Update, I18n.T("发送群发消息"), "", (byte)toResult.status);


            return toResult;
        }


        /// <summary>
        /// 发送群发消息
        /// </summary>
        /// <param name="model"></param>
        /// <param name="OpenId"></param>
        /// <returns></returns>
        public ErrorMessage SendWxGroupSendMsg(WxGroupSendMsg model, string OpenId)
        {
            long msgid = -1;
            string value = string.Empty;
            ErrorMessage errorMessage = new ErrorMessage();
            List<string> mList = new List<string>();
            IEnumerable<MultiMediaArticleDto> mMultiMediaArticleDto = new List<MultiMediaArticleDto>();
            var _ReplyMsgMaterial = new WxReplyMaterialService(_WorkContext);
            var _replyMaterialInfo = _ReplyMsgMaterial.FindWxReplyMaterialInfoData(model.ReplymsgId);
            // A missing material returns an error with code -1 before anything is uploaded.
            if (_replyMaterialInfo == null || string.IsNullOrWhiteSpace(_replyMaterialInfo.Id))
            {
                errorMessage = new ErrorMessage(-1, "图文素材信息不存在");
                return errorMessage;
            }

            if (_replyMaterialInfo.ArticleType == 0 || _replyMaterialInfo.ArticleType == 1)
            {
                // The cover image path is passed to SendWxGroupSendMsg_AddMediaComm, which
                // prefixes ImageDomain unless the path contains "http".
                var fmedia = SendWxGroupSendMsg_AddMediaComm(model.OriginalAppID, MultiMediaTypeEnum.Thumb, _replyMaterialInfo.CoverImage, out errorMessage);
                if (errorMessage.IsSuccess == false)
                {
                    string err = errorMessage.errmsg;
                    LoggerHelper.Redis("微信公众号群发消息错误：" + errorMessage.errmsg);
                    return errorMessage;
                }
                // mList collects the thumbnail and inline-image media IDs of the main article and
                // of every child.
                mList.Add(fmedia.media_id);
                if (!string.IsNullOrEmpty(_replyMaterialInfo.WxImage))
                {
                    _replyMaterialInfo.WxImage = CommonUtil.DecodeBase64(_replyMaterialInfo.WxImage);
                }
                if (!string.IsNullOrEmpty(_replyMaterialInfo.WxContent))
                {
                    _replyMaterialInfo.WxContent = CommonUtil.DecodeBase64(_replyMaterialInfo.WxContent);
                }
                List<string> WxContentImages = new List<string>();
                // After decoding, WxImage is a comma-separated list of the image URLs that appear
                // in WxContent; each is re-uploaded and swapped for the WeChat URL.
                if (!string.IsNullOrEmpty(_replyMaterialInfo.WxImage))
                {
                    if (_replyMaterialInfo.WxImage.IndexOf(',') == -1)
                    {
                        WxContentImages.Add(_replyMaterialInfo.WxImage);
                    }
                    else
                    {
                        var WxImageSplit = _replyMaterialInfo.WxImage.Split(',');
                        foreach (var c in WxImageSplit)
                        {
                            WxContentImages.Add(c);
                        }
                    }
                    for (int i = 0; i < WxContentImages.Count; i++)
                    {
                        WxReplyMsg RepMsgOne = new WxReplyMsg();
                        WxArticle ShmodelOne = new WxArticle();
                        var fmediaOne = SendWxGroupSendMsg_AddMediaComm(model.OriginalAppID, MultiMediaTypeEnum.Image, WxContentImages[i], out errorMessage);
                        if (errorMessage.IsSuccess == false)
                        {
                            string err = errorMessage.errmsg;
                            LoggerHelper.Redis("微信公众号群发消息 上传素材错误：" + errorMessage.errmsg);
                            return errorMessage;
                        }
                        mList.Add(fmediaOne.media_id);
                        _replyMaterialInfo.WxContent = _replyMaterialInfo.WxContent.Replace(WxContentImages[i], fmediaOne.url);
                    }
                }
                var model_info = new MultiMediaArticleDto(fmedia.media_id, _replyMaterialInfo.Title, _replyMaterialInfo.WxContent);
                model_info.Author = _replyMaterialInfo.Author;
                if (!string.IsNullOrEmpty(_replyMaterialInfo.JumpAddress))
                {
                    model_info.ContentSourceUrl = _replyMaterialInfo.JumpAddress;
                }
                else
                {
                    // With no JumpAddress, the source link is an OAuth entry on the WeChatDomain
                    // setting. SubscriptionNumberAuthorize is used when ServiceType is "0", or
                    // when it is "2" and VerifyType is "-1"; every other case uses Authorize. The
                    // main article identifies the company by WeChatCompID.
                    if (_WorkContext.ServiceType == "0" || (_WorkContext.ServiceType == "2" && _WorkContext.VerifyType == "-1"))
                    {
                        model_info.ContentSourceUrl = Configs.AppSettingsValue("WeChatDomain", "") + "/ThirdOAuth2/SubscriptionNumberAuthorize?WeChatCompID=" + _WorkContext.CompID + "&type=MemCard&action=MPReplyMaterial&rmId=" + _replyMaterialInfo.Id;
                    }
                    else
                    {
                        model_info.ContentSourceUrl = Configs.AppSettingsValue("WeChatDomain", "") + "/ThirdOAuth2/Authorize?WeChatCompID=" + _WorkContext.CompID + "&type=MemCard&action=MPReplyMaterial&rmId=" + _replyMaterialInfo.Id;
                    }
                }
                model_info.Digest = _replyMaterialInfo.Synopsis;
                // Shown only when IsShowCover equals 1.
                model_info.ShowCoverPic = _replyMaterialInfo.IsShowCover == 1;
                model_info.Content = _replyMaterialInfo.WxContent;
                (mMultiMediaArticleDto as List<MultiMediaArticleDto>).Add(model_info);
            }
            // Children are added only for ArticleType 1, and each goes through the same cover,
            // inline-image and link steps as the main article.
            if (_replyMaterialInfo.ArticleType == 1 && _replyMaterialInfo.ReplyMaterialSonList.Any())
            {
                foreach (var item in _replyMaterialInfo.ReplyMaterialSonList)
                {
                    var OneSonMediaModel = SendWxGroupSendMsg_AddMediaComm(model.OriginalAppID, MultiMediaTypeEnum.Thumb, item.CoverImage, out errorMessage);
                    if (errorMessage.IsSuccess == false)
                    {
                        string err = errorMessage.errmsg;
                        LoggerHelper.Redis("微信公众号群发消息错误：" + errorMessage.errmsg);
                        return errorMessage;
                    }
                    mList.Add(OneSonMediaModel.media_id);
                    if (!string.IsNullOrEmpty(item.WxImage))
                    {
                        item.WxImage = CommonUtil.DecodeBase64(item.WxImage);
                    }
                    if (!string.IsNullOrEmpty(item.WxContent))
                    {
                        item.WxContent = CommonUtil.DecodeBase64(item.WxContent);
                    }
                    List<string> OneSonWxContentImages = new List<string>();
                    if (!string.IsNullOrEmpty(item.WxImage))
                    {
                        if (item.WxImage.IndexOf(',') == -1)
                        {
                            OneSonWxContentImages.Add(item.WxImage);
                        }
                        else
                        {
                            var OneSonWxImageSplit = item.WxImage.Split(',');
                            foreach (var c in OneSonWxImageSplit)
                            {
                                OneSonWxContentImages.Add(c);
                            }
                        }
                        for (int i = 0; i < OneSonWxContentImages.Count; i++)
                        {
                            WxReplyMsg RepMsgOne = new WxReplyMsg();
                            WxArticle ShmodelOne = new WxArticle();
                            var OneSonImagemediaOne = SendWxGroupSendMsg_AddMediaComm(model.OriginalAppID, MultiMediaTypeEnum.Image, OneSonWxContentImages[i], out errorMessage);
                            if (errorMessage.IsSuccess == false)
                            {
                                string err = errorMessage.errmsg;
                                LoggerHelper.Redis("微信公众号群发消息 上传素材错误：" + errorMessage.errmsg);
                                return errorMessage;
                            }
                            mList.Add(OneSonImagemediaOne.media_id);
                            item.WxContent = item.WxContent.Replace(OneSonWxContentImages[i], OneSonImagemediaOne.url);
                        }
                    }
                    var OneSonModel = new MultiMediaArticleDto(OneSonMediaModel.media_id, item.Title, item.WxContent);
                    OneSonModel.Author = item.Author;
                    if (!string.IsNullOrEmpty(item.JumpAddress))
                    {
                        OneSonModel.ContentSourceUrl = item.JumpAddress;
                    }
                    else
                    {
                        if (_WorkContext.ServiceType == "0" || (_WorkContext.ServiceType == "2" && _WorkContext.VerifyType == "-1"))
                        {
                            // Child links carry WeChatAppID with the authorizer app ID, whereas
                            // the main article's link carries WeChatCompID.
                            OneSonModel.ContentSourceUrl = Configs.AppSettingsValue("WeChatDomain", "") + "/ThirdOAuth2/SubscriptionNumberAuthorize?WeChatAppID=" + _WorkContext.AuthorizerAppID + "&type=MemCard&action=MPReplyMaterial&rmId=" + item.Id;
                        }
                        else
                        {
                            OneSonModel.ContentSourceUrl = Configs.AppSettingsValue("WeChatDomain", "") + "/ThirdOAuth2/Authorize?WeChatAppID=" + _WorkContext.AuthorizerAppID + "&type=MemCard&action=MPReplyMaterial&rmId=" + item.Id;
                        }
                    }
                    OneSonModel.Digest = item.Synopsis;
                    OneSonModel.ShowCoverPic = item.IsShowCover == 1;
                    OneSonModel.Content = item.WxContent;
                    (mMultiMediaArticleDto as List<MultiMediaArticleDto>).Add(OneSonModel);
                }
            }
            var ResponseMediaModel = MultiMediaHelper.UploadAdd_news(model.OriginalAppID, mMultiMediaArticleDto, ref errorMessage);
            // The failure is logged with ChineseMessage, whereas other failures in this method log
            // errmsg.
            if (errorMessage.IsSuccess is false)
            {
                var err = errorMessage.ChineseMessage;
                LoggerHelper.Redis("微信公众号群发消息  上传素材错误   ：" + errorMessage.ChineseMessage);
                return errorMessage;
            }

            if (string.IsNullOrEmpty(model.MsgID) is false)
            {
                // The outcome of deleting the earlier mass message is overwritten by the later
                // calls and does not stop the send.
                errorMessage = MassMessage.Delete(model.OriginalAppID, long.Parse(model.MsgID));
            }
            if (string.IsNullOrEmpty(model.Media_id) == false)
            {
                if (model.Media_id.IndexOf(',') > -1)
                {
                    var arr = model.Media_id.Split(',');
                    foreach (string media_id in arr)
                    {
                        errorMessage = MultiMediaHelper.DeleteMaterial(model.OriginalAppID, media_id);
                        if (errorMessage.IsSuccess == false)
                        {
                            string err = errorMessage.errmsg;
                            return errorMessage;
                        }
                    }
                }
                else
                {
                    errorMessage = MultiMediaHelper.DeleteMaterial(model.OriginalAppID, model.Media_id);
                    if (errorMessage.IsSuccess == false)
                    {
                        string err = errorMessage.errmsg;
                        return errorMessage;
                    }
                }
            }
            // Unlike OpenIDSendMessage, this path also removes the stored draft media before
            // sending.
            if (string.IsNullOrEmpty(model.Draft_Mediaid) == false)
            {
                errorMessage = MultiMediaHelper.DeleteDraftMaterial(model.OriginalAppID, model.Draft_Mediaid);
                if (errorMessage.IsSuccess == false)
                {
                    string err = errorMessage.errmsg;
                    return errorMessage;
                }
            }
            if (string.IsNullOrEmpty(OpenId) is false)
            {
                // A preview stores its news media ID as Draft_Mediaid, keeps it out of the
                // Media_id list, and leaves MsgID empty so ReleaseTime is not set.
                msgid = MassMessage.Preview(model.OriginalAppID, OpenId, MassMessageTypeEnum.Mpnews, ResponseMediaModel.media_id, ref errorMessage);
                if (errorMessage.IsSuccess)
                {
                    string MidStr = string.Join(",", mList.ToArray());
                    UpdateByMsgID(model.Id, "", MidStr, ResponseMediaModel.media_id);
                }
            }
            else
            {
                IEnumerable<string> userList = new List<string>();
                // Here OpenId is always treated as raw OpenIDs separated by commas, whatever the
                // record's Type.
                if (model.OpenId.IndexOf(',') > -1)
                {
                    var UserIdList = model.OpenId.Split(',');
                    foreach (string item in UserIdList)
                    {
                        (userList as List<string>).Add(item);
                    }
                }
                else
                {
                    (userList as List<string>).Add(model.OpenId);
                }
                // A single recipient is padded with an empty entry, so "o1" is sent as ["o1", ""].
                if (userList.Count() == 1)
                {
                    (userList as List<string>).Add("");
                }

                msgid = MassMessage.Send(model.OriginalAppID, userList, MassMessageTypeEnum.Mpnews, ResponseMediaModel.media_id, ref errorMessage);
                // -1 is both the initial value and the value checked here; on it the error from
                // Send is returned and nothing is stored.
                if (msgid == -1)
                {
                    return errorMessage;
                }
                // The status query's result in errorMessage decides whether the new MsgID and
                // media IDs are saved.
                MassMessage.GetStatus(model.OriginalAppID, msgid, ref errorMessage);
                if (errorMessage.IsSuccess)
                {
                    string MidStr = string.Join(",", mList.ToArray());
                    UpdateByMsgID(model.Id, msgid.ToString() ?? "", MidStr, "");
                }
            }
            return errorMessage;
        }

        /// <summary>
        /// Fetches the image and uploads it as WeChat media for the app. A FileUrl containing
        /// "http" anywhere is used as is; otherwise it is treated as a path under the ImageDomain
        /// setting, for example "/upload/a.jpg" becomes ImageDomain + "/upload/a.jpg". FileUrl must
        /// not be null, since IndexOf is called on it.
        /// </summary>
        public ResponseNewsModelDto SendWxGroupSendMsg_AddMediaComm(string originalAppID, MultiMediaTypeEnum type, string FileUrl, out ErrorMessage errorMessage)
        {
            string filename = DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpg";
            string imgurl = Configs.AppSettingsValue("ImageDomain", "");//图片域名显示
            WebRequest wReq;
            if (FileUrl.IndexOf("http") > -1)
            {
                wReq = WebRequest.Create(FileUrl);
            }
            else
            {
                wReq = WebRequest.Create(imgurl + FileUrl);
            }
            wReq.Method = "GET";
            Image img;
            // Failed downloads throw from GetResponse instead of setting errorMessage.
            using (Stream s = wReq.GetResponse().GetResponseStream())
            {
                img = Image.FromStream(s);
            }
            return MultiMediaHelper.Add_Media(originalAppID, type, filename, CommonUtil.ImageToBytes(img), out errorMessage);
        }


        /// <summary>
        /// 获取粉丝列表
        /// </summary>
        /// <returns></returns>
        public List<WxUserFans> GetWxUserFansList()
        {
            // Returns every wx_user_fans row of the company; the meaning of the final true flag is
            // up to the repository.
            return _WxUserFansRepository.Get(p => p.CompID == _WorkContext.CompID, null, true);
        }


        /// <summary>
        /// 获取粉丝OpenIds
        /// </summary>
        /// <returns></returns>
        public List<string> GetWxUserFansIds()
        {
            // Despite the name, reads from tbl_member_card joined to wx_member, not from
            // wx_user_fans. It returns the OpenIDs of WeChat members with AppType 0 linked to
            // non-deleted cards of the company, each OpenID once thanks to GROUP BY.
            return _GarvetraDapperHelper.Instance.Get<string>(string.Format(@"select w.OpenID from tbl_member_card m INNER JOIN wx_member w on m.Id=w.MemID and m.CompID=w.CompID where m.CompID = {0} and m.IsDelete=0 and w.AppType=0 GROUP BY w.OpenID", _WorkContext.CompID));
        }


        /// <summary>
        /// 获取粉丝OpenIds
        /// </summary>
        /// <returns></returns>
        public List<WxUserFans> GetWxUserFansOpenIds()
        {
            // Only Id and OpenID are selected, so the other properties of the returned entities
            // keep their defaults; OpenIDSendMessage uses this to map fan Ids to OpenIDs.
            return _GarvetraDapperHelper.Instance.Get<WxUserFans>(string.Format(@"SELECT Id,OpenID FROM `wx_user_fans` WHERE CompID = {0}", _WorkContext.CompID));
        }


        /// <summary>
        /// 获取粉丝OpenId
        /// </summary>
        /// <returns></returns>
        public WxUserFans GetWxUserFansInfo(string Id)
        {
            // Returns the company's follower with this record Id, as given by the repository's
            // Find when none matches.
            return _WxUserFansRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == Id);
        }



        /// <summary>
        ///   获取微信回复表
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public WxReplyMsg GetWxReplyMsgInfo(string Id)
        {
            // Used by Add_MediaComm to load the reply message whose SId points at the article.
            return _wx_reply_msgRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == Id);
        }

        /// <summary>
        ///  获取文章信息表
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public WxArticle GetWxArticleInfo(string Id)
        {
            // Looks the article up by Id within the current company.
            return _Wx_articleRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == Id);
        }


        #region 缓存
        /// <summary>
        /// 获取缓存列表
        /// </summary>
        /// <returns></returns>
        public List<WxGroupSendMsg> GetCacheList()
        {
            // The key is the company code in lower case followed by ":WxGroupSendMsg:All", and
            // GetList is passed as the loader for it. None of the write methods in this class call
            // RemoveCacheList.
            return LuckCache.CacheInstance.Get($"{_WorkContext.CompCode.ToLower()}:WxGroupSendMsg:All", () => GetList());
        }

        /// <summary>
        /// 移除缓存列表
        /// </summary>
        /// <returns></returns>
        public void RemoveCacheList()
        {
            // Removes the same company-specific key that GetCacheList reads.
            LuckCache.CacheInstance.Remove($"{_WorkContext.CompCode.ToLower()}:WxGroupSendMsg:All");
        }


        /// <summary>
        ///  获取一个集合
        /// </summary>
        /// <returns></returns>
        private List<WxGroupSendMsg> GetList()
        {
            // Loads all of the company's records with the repository's third flag set to false,
            // unlike the true passed elsewhere; what the flag controls is up to the repository.
            return _wx_group_send_msgRepository.Get(p => p.CompID == _WorkContext.CompID, null, false);
        }
        #endregion
    }
}
