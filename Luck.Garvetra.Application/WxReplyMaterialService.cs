/*
 * Manages a company's WeChat article materials. ArticleType 0 is a single article and ArticleType
 * 1 is a multi-article parent whose children point back to it through ParentID. The two table
 * methods build MySQL paging queries and run them through a Dapper repository on the read
 * connection. Lookups by Id or ParentID go through a per-company list cached under the lowercased
 * company code. Add, update and delete write through the repository and commit the unit of work;
 * only on success do they clear that cached list and write an operation log, so later cached reads
 * see the change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Luck.Common.Core;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.IRepository;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.Domain.Entities;

using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Server.Domain.Entities;

namespace Luck.Garvetra.Application
{
    public class WxReplyMaterialService : ServiceBase
    {
        private readonly IWxReplyMaterialRepository _WxReplyMaterialRepository;
        public WxReplyMaterialService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            this._WxReplyMaterialRepository = new WxReplyMaterialRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        #region 图文素材管理
        /// <summary>
        /// 图文素材选择列表
        /// </summary>
        /// <param name="key"></param>
        /// <param name="type"></param>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<WxReplyMaterialDto> GetWxSelReplyMaterialTableData(string key, string type, int page, int rows, out int total)
        {
            total = 0;
            StringBuilder sb = new StringBuilder();
            sb.Append(@" select Id,Title,Author,ArticleType,CreateTime from wx_replymaterial ");
            // CompID is formatted straight into the SQL text, while the search key goes in as the
            // @key parameter. The LIKE pattern wraps the key in %, so key "news" matches any title
            // containing "news".
            sb.AppendFormat(@" where CompID={0}   ", _WorkContext.CompID);

            if (!string.IsNullOrWhiteSpace(key))
            {
                sb.Append(@" and Title like @key ");
            }

            //ArticleType 素材类型(0.单图文素材、1.多图文素材)
            if (!string.IsNullOrEmpty(type))
            {
                // Type "0" keeps single articles only. Any other non-empty value selects
                // multi-article parents only (empty ParentID), which leaves their child articles
                // out.
                if (type=="0")
                {
                    sb.Append(@" and ArticleType=0 ");
                }
                else
                {
                    sb.Append(@" and ArticleType=1 and ParentID=''");
                }                
            }
            else
            {
                // With no type given, both single articles and multi-article parents are listed,
                // but child articles are not.
                sb.Append(@" and (ArticleType=0 or (ArticleType=1 and ParentID='') )");
            }

            // Page 0 and page 1 both start at offset 0. Otherwise the offset is (page - 1) * rows;
            // for example, page 3 with 10 rows gives LIMIT 20, 10.
            string sqlOrderByWhere = string.Format(@" ORDER BY CreateTime desc LIMIT {0}, {1}  ", (page == 0 ? 0 : (page - 1) * rows), rows);
            // SQL_CALC_FOUND_ROWS makes the following SELECT FOUND_ROWS() report how many rows the
            // filtered query matches without LIMIT, alongside the requested page.
            string main_sql = string.Format(@" select SQL_CALC_FOUND_ROWS * from ({0}) tbl {1} ;  SELECT FOUND_ROWS() as total; ", sb.ToString(), sqlOrderByWhere);

            var data = new MySqlDapperRepository(this._WorkContext.ReadConnectString).GetPaged<WxReplyMaterialDto>(main_sql, out total, new { key = "%" + key + "%" });
            // A null or empty result is turned into an empty list, so callers get a list rather
            // than null.
            if (data == null || !data.Any())
            {
                return new List<WxReplyMaterialDto>();
            }

            return data;
        }

        /// <summary>
        /// 图文素材管理 - 列表 - 查询列表结果集
        /// </summary>
        /// <param name="key"></param>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<WxReplyMaterialDto> GetWxReplyMaterialTableData(string key, int page, int rows, out int total)
        {
            total = 0;
            StringBuilder sb = new StringBuilder();
            sb.Append(@" select Id,Title,Author,ArticleType,CreateTime from wx_replymaterial ");
            // Unlike the selection list, this query always applies the single-or-parent filter, so
            // child articles of multi-article materials are not listed.
            sb.AppendFormat(@" where CompID={0} and (ArticleType=0 or (ArticleType=1 and ParentID='') ) ", _WorkContext.CompID);

            if (!string.IsNullOrWhiteSpace(key))
            {
                sb.Append(@" and Title like @key ");
            }

            string sqlOrderByWhere = string.Format(@" ORDER BY CreateTime desc LIMIT {0}, {1}  ", (page == 0 ? 0 : (page - 1) * rows), rows);
            string main_sql = string.Format(@" select SQL_CALC_FOUND_ROWS * from ({0}) tbl {1} ;  SELECT FOUND_ROWS() as total; ", sb.ToString(), sqlOrderByWhere);

            var data = new MySqlDapperRepository(this._WorkContext.ReadConnectString).GetPaged<WxReplyMaterialDto>(main_sql, out total, new { key = "%" + key + "%" });
            if (data == null || !data.Any())
            {
                return new List<WxReplyMaterialDto>();
            }

            return data;
        }

        /// <summary>
        /// 图文素材管理 - 详情 - 取详情值
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public WxReplyMaterialInfoDto FindWxReplyMaterialInfoData(string Id)
        {
            // The lookup goes through the cached company list, so an unknown Id, or one from
            // another company, yields an empty DTO rather than null.
            var info = FindWxReplyMaterialInfoByID(Id);
            if (info == null || string.IsNullOrWhiteSpace(info.Id))
            {
                return new WxReplyMaterialInfoDto();
            }

            var model = new WxReplyMaterialInfoDto();
            model.Id = info.Id;
            model.Title = info.Title;
            model.Author = info.Author;
            model.CoverImage = info.CoverImage;
            model.IsShowCover = info.IsShowCover;
            model.Synopsis = info.Synopsis;
            model.Content = info.Content;
            model.ArticleType = info.ArticleType;
            model.JumpAddress = info.JumpAddress;
            // A blank jump name is normalized to an empty string.
            model.JumpAddressName = string.IsNullOrWhiteSpace(info.JumpAddressName) ? "" : info.JumpAddressName;
            model.ParentID = info.ParentID;
            model.CreateTime = info.CreateTime;
            model.WxImage = info.WxImage;
            model.WxContent = info.WxContent;
            model.CompID = info.CompID;

            #region 查询是不是有 多图文素材的子图文素材
            model.ReplyMaterialSonList = new List<WxReplyMaterialSonInfoDto>();
            // Only multi-article materials collect children, matched by ParentID from the same
            // cached list. For any other type the child list stays empty.
            if (model.ArticleType == 1)
            {
                var sonData = GetAll().Where(p => p.ParentID == info.Id);
                if (sonData != null && sonData.Any())
                {
                    foreach (var item in sonData)
                    {
                        var sonInfo=new WxReplyMaterialSonInfoDto();
                        sonInfo.Id = item.Id;
                        sonInfo.Title = item.Title;
                        sonInfo.Author = item.Author;
                        sonInfo.CoverImage = item.CoverImage;
                        sonInfo.IsShowCover = item.IsShowCover;
                        sonInfo.Synopsis = item.Synopsis;
                        sonInfo.Content = item.Content;
                        sonInfo.JumpAddress = item.JumpAddress;
                        sonInfo.JumpAddressName = string.IsNullOrWhiteSpace(item.JumpAddressName) ? "" : item.JumpAddressName;
                        sonInfo.ParentID = item.ParentID;
                        sonInfo.WxImage = item.WxImage;
                        sonInfo.WxContent = item.WxContent;

                        model.ReplyMaterialSonList.Add(sonInfo);
                    }
                }
            }
            #endregion

            return model;
        }

        /// <summary>
        /// 查询预览信息
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public ToResultJson FindWxReplyMaterialDetail(string Id)
        {
            // This preview reads the repository directly, filtered by both company and Id, instead
            // of using the cached list.
            WxReplyMaterial obj = _WxReplyMaterialRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == Id);
            if (obj == null || string.IsNullOrWhiteSpace(obj.Id))
            {
                return new ToResultJson(0, "009905", "图文素材详情数据不存在");
            }

            #region 赋值
            WxReplyMaterialDetailDto model = new WxReplyMaterialDetailDto();
            model.Id = obj.Id;
            model.Title = obj.Title;
            model.Author = obj.Author;
            model.CoverImage = obj.CoverImage;
            model.IsShowCover = obj.IsShowCover;
            model.Synopsis = obj.Synopsis;
            model.Content = obj.Content;
            model.CreateTime = obj.CreateTime;
            #endregion

            //图片域名
            string ImageDomain = Configs.AppSettingsValue("ImageDomain", "");
            // The image domain setting is read with an empty-string default and returned next to
            // the DTO in an anonymous object.
            return new ToResultJson(1, "000000", "", new { model, ImageDomain });
        }

        /// <summary>
        /// 新增图文素材
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson AddWxReplyMaterialInfo(WxReplyMaterialSonInfoDto inputDto)
        {
            WxReplyMaterial model = new WxReplyMaterial();

            model.Id = IdWorker.Current.nextId();
            model.Title = inputDto.Title;
            model.Author = inputDto.Author;
            model.CoverImage = inputDto.CoverImage;
            model.IsShowCover = inputDto.IsShowCover;
            model.Synopsis = inputDto.Synopsis;
            model.Content = inputDto.Content;
            model.ArticleType= inputDto.ArticleType;
            model.JumpAddress = inputDto.JumpAddress;
            model.JumpAddressName = inputDto.JumpAddressName;
            model.WxContent = inputDto.WxContent;
            model.WxImage = inputDto.WxImage;
            model.CompID = _WorkContext.CompID;
            // ParentID and ArticleType come from the caller. A child article is therefore created
            // by passing its parent's Id.
            model.ParentID = inputDto.ParentID;

            model.CreateTime = DateTime.Now.ToLongValue();
            model.CreateUid = _WorkContext.UID;

            _WxReplyMaterialRepository.Create(model);

            var result = this._UnitOfWork.Commit() ? 1 : 0;

            //操作成功
            if (result == 1)
            {
                //删除缓存列表
                this.RemoveCacheList();

                //操作日志
                CreateLog(null, model, ActionsType.Add, I18n.T("图文素材"), "", (byte)result);

                // On success the generated Id is returned as the result's data.
                return new ToResultJson(1, "000000", "",model.Id);
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }

        /// <summary>
        ///  编辑图文素材
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson UpdateWxReplyMaterialInfo(WxReplyMaterialSonInfoDto inputDto)
        {
            var info = FindWxReplyMaterialInfoByID(inputDto.Id);
            if (info == null || string.IsNullOrWhiteSpace(info.Id))
            {
                return new ToResultJson(0, "009905", "图文素材详情数据不存在");
            }

            // The deep copy is taken before any field changes, so the operation log receives the
            // before-state and the after-state.
            var src_Info = info.DeepCopyByReflect();

            #region 赋值
            // ArticleType, ParentID and CompID are not reassigned here, so an edit keeps the
            // article's type and parent.
            info.Title = inputDto.Title;
            info.Author = inputDto.Author;
            info.CoverImage = inputDto.CoverImage;
            info.IsShowCover = inputDto.IsShowCover;
            info.Synopsis = inputDto.Synopsis;
            info.Content = inputDto.Content;
            info.JumpAddress = inputDto.JumpAddress;
            info.JumpAddressName = inputDto.JumpAddressName;
            info.WxContent = inputDto.WxContent;
            info.WxImage = inputDto.WxImage;

            info.ModifyTime = DateTime.Now.ToLongValue();
            info.ModifyUid = _WorkContext.UID;
            #endregion

            _WxReplyMaterialRepository.Update(info);

            var result = this._UnitOfWork.Commit() ? 1 : 0;

            //操作成功
            if (result == 1)
            {
                //删除缓存列表
                this.RemoveCacheList();

                //操作日志
                CreateLog(src_Info, info, ActionsType.Update, I18n.T("图文素材"), "", (byte)result);

                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }

        /// <summary>
        /// 删除图文素材
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public ToResultJson DeleteWxReplyMaterialInfoData(string Id)
        {
            //数据验证
            var info = FindWxReplyMaterialInfoByID(Id);
            if (info == null || string.IsNullOrWhiteSpace(info.Id))
            {
                return new ToResultJson(0, "009905", "图文素材详情数据不存在");
            }

            //用于验证素材是否为会员久久默认素材
            var memjiujiuCompID = new CompService().GetMemjiujiuCompID(_WorkContext.CompID);
            if (!string.IsNullOrEmpty(_WorkContext.AgentAccount))
            {
                Agent agent = new CompService().GetAgentByAccount(_WorkContext.AgentAccount);
                if (agent != null && agent.MemjiujiuCompID != 0)
                {
                    memjiujiuCompID = agent.MemjiujiuCompID.ToString();
                }
            }
            // Deletion is refused only when both the current company ID and the material Id equal
            // that protected value. Any other material is deleted normally.
            if (_WorkContext.CompID.ToString() == memjiujiuCompID && info.Id == memjiujiuCompID)
            {
                return new ToResultJson(0, "009901", "该图文素材为会员久久默认回复素材，不可删除！！");
            }

            //多图文素材，需删除图文素材子集
            if (info.ArticleType == 1)
            {
                // Children of a multi-article material are deleted by ParentID within the same
                // company. They are committed together with the parent's deletion below.
                _WxReplyMaterialRepository.Delete(x => x.ParentID == info.Id && x.CompID == _WorkContext.CompID);
            }

            _WxReplyMaterialRepository.Delete(info);

            // If the commit fails, the cache is left untouched and no log is written.
            var result = this._UnitOfWork.Commit() ? 1 : 0;

            //操作成功
            if (result == 1)
            {
                //删除缓存列表
                this.RemoveCacheList();

                //操作日志
                CreateLog(null, info, ActionsType.Delete, I18n.T("图文素材"), "", (byte)result);

                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }

        /// <summary>
        ///  取图文素材详情值
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public WxReplyMaterial FindWxReplyMaterialInfoByID(string id)
        {
            // Returns null when no cached material has this Id, which is why callers check for
            // both null and a blank Id.
            var model = GetAll().FirstOrDefault(o => o.Id == id);

            return model;
        }

        /// <summary>
        /// 取所有列表值
        /// </summary>
        /// <returns></returns>
        public List<WxReplyMaterial> GetAll()
        {
            return this.GetCacheList();
        }

        /// <summary>
        /// 缓存
        /// </summary>
        public void RemoveCacheList()
        {
            LuckCache.CacheInstance.Remove($"{_WorkContext.CompCode.ToLower()}:WxReplyMaterial:All");
        }

        /// <summary>
        /// 根据PId取子节点数据
        /// </summary>
        /// <param name="pId"></param>
        /// <returns></returns>
        public List<WxReplyMaterial> FindWxReplyMaterialInfoByPID(string pId)
        {
            // An empty pId matches materials stored with an empty ParentID, which is how the table
            // queries identify multi-article parents.
            return GetAll().Where(o => o.ParentID == pId).ToList();
        }

        //从Redis里，获取缓存列表数据
        private List<WxReplyMaterial> GetCacheList()
        {
            // On a miss, the factory loads every material for the current CompID. The list is then
            // reused until RemoveCacheList clears this key after a successful write.
            return LuckCache.CacheInstance.Get($"{_WorkContext.CompCode.ToLower()}:WxReplyMaterial:All", () =>
            {
                return _WxReplyMaterialRepository.Get(p => p.CompID == _WorkContext.CompID);
            });
        }
        #endregion
    }
}
