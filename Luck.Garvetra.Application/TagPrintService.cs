/*
 * Serves label print templates and each user's saved field values for them. GetAllTemp and
 * GetTempByID read templates that are either shared (CompID 0) or belong to the caller's company,
 * with their detail rows. GetAllTemp also overlays values from tbl_tagprint_detail_user, read
 * through the read connection. SaveUserTagPrint replaces those per-user rows through the write
 * connection by deleting the old rows and then inserting new ones.
 */
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace Luck.Garvetra.Application
{
    public class TagPrintService : ServiceBase
    {
        #region 属性
        private readonly ITagPrintRepository _TagPrintRepository = null;//默认仓储基类
        private readonly ITagPrintDetailRepository _TagPrintDetailRepository = null;//默认仓储基类
        /// <summary>
        /// Bound to the write connection string and used only by SaveUserTagPrint.
        /// </summary>
        private GarvetraDapperHelper _GarvetraWriteDapperHelper;

        #endregion

        #region 构造函数和依赖注入

        /// <summary>
        /// Bound to the read connection string and used by GetAllTemp to load per-user values.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;
        /// <summary>
        /// 默认的构造函数,仅用于依赖注入
        /// </summary>
        public TagPrintService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _TagPrintRepository = new TagPrintReoisitory<GarvetraDbContext>(_UnitOfWork.Context,_UnitOfWork.ReadContext);
            _TagPrintDetailRepository = new TagPrintDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GarvetraDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ReadConnectString);
            _GarvetraWriteDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ConnectString);
        }
        #endregion

        /// <summary>
        /// 获取所有模板
        /// </summary>
        /// <returns></returns>
        public List<TagPrintDto> GetAllTemp(int type)
        {
            List<TagPrintDto> result = new List<TagPrintDto>();
            // CompID 0 pulls in shared templates next to the caller's company templates, and only
            // rows of the requested ticket type are kept.
            var List = _TagPrintRepository.Get(x => (x.CompID == 0|| x.CompID == _WorkContext.CompID)&& x.TicketType == type, null, true).ToList();
            // Saved values are scoped to the current company, shop and user, the same scope that
            // SaveUserTagPrint deletes and inserts under.
            var sql = $@" select * from tbl_tagprint_detail_user where compId='{_WorkContext.CompID}' and shop_id='{_WorkContext.ShopID}' and create_uid='{_WorkContext.UID}'";
            //个性化用户参数
            List<TagPrintDetailUser> TagPrintDetailUserList = _GarvetraDapperHelper.Instance.Get<TagPrintDetailUser>(sql);
            foreach (var item in List)
            {
                TagPrintDto tempEntity = new TagPrintDto();
                tempEntity.InjectFrom(item);
               
                // Details are queried once per template, so N templates cost N extra queries.
                tempEntity.DetailList = _TagPrintDetailRepository.Get(x => x.TagId == item.Id, null, true).ToList();

                // When the user has saved nothing, each detail keeps the FieldValue stored with
                // the template.
                if (TagPrintDetailUserList != null && TagPrintDetailUserList.Any())
                {
                   //遍历设置个性化内容
                   foreach(var itemde in tempEntity.DetailList)
                    {
                        // A saved row applies only if tag id, field code and field name all match,
                        // and the first match wins. Example: a detail (TagId "T1", FieldCode
                        // "price", FieldName "Price") takes field_value from a saved row with
                        // those three values, but ignores a row whose name is "Cost".
                        var detailUser = TagPrintDetailUserList.Find(p => p.tagid == itemde.TagId && p.field_code == itemde.FieldCode && p.field_name == itemde.FieldName);
                        if (detailUser != null)
                        {
                            itemde.FieldValue = detailUser.field_value;
                        }
                    }
                }
                result.Add(tempEntity);
            }
            return result;
        }

        /// <summary>
        /// 根据ID获取模板
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public TagPrintDto GetTempByID(string id)
        {
            // Returns an empty dto, not null, when the id is unknown or belongs to another
            // company, and no per-user values are applied here.
            TagPrintDto dto = new TagPrintDto();
            var list = _TagPrintRepository.Single(x => (x.CompID == 0 || x.CompID == _WorkContext.CompID) && x.Id == id, true);
            if (list != null)
            {
                dto.InjectFrom(list);
                dto.DetailList = _TagPrintDetailRepository.Get(x => x.TagId == list.Id, null, true).ToList();
            }
            return dto;
        }


        /// <summary>
        /// 保存用户自定义模板
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public ToResultJson SaveUserTagPrint(UserTagPrintInputDto dto)
        {
            ToResultJson toResult = new ToResultJson(1, "000000", "操作成功");
            // The empty check runs before the delete, so a rejected request leaves the user's
            // existing saved values untouched.
            if (dto.DetailList == null || dto.DetailList.Count == 0)
            {
                return new ToResultJson(0, "009901", "模板详情信息不能为空！");
            }

            //删除商户对应的 模板参数
            var tagId = (dto.TagId ?? string.Empty).Replace("'", "''");
            // Removes only this user's rows for this tag in this shop, so saving acts as a full
            // overwrite of that tag's values.
            var deleteSql = $"delete from tbl_tagprint_detail_user where compId='{_WorkContext.CompID}' and shop_id='{_WorkContext.ShopID}' and create_uid='{_WorkContext.UID}' and tagid='{tagId}'";
            // The delete runs as its own call before the inserts. If the later Execute fails, the
            // old rows are already removed.
            _GarvetraWriteDapperHelper.Instance.Delete(deleteSql);
            List<string> _sqls = new List<string>();
            foreach(var f in dto.DetailList)
            {
                // Each detail becomes one insert row with a fresh IdWorker id and a shared
                // company, shop, user and time stamp, taken from DateTime.Now via ToLongValue.
                var insertDetailSql = Luck.Common.Core.SqlDbTool.GetInsertSql<TagPrintDetailUser>(new Domain.Entities.TagPrintDetailUser
                {
                      id =  IdWorker.Current.nextId(false, 0L),
                    tagid = dto.TagId,
                    field_code = f.FieldCode,
                    field_name = f.FieldName,
                    field_value = f.FieldValue,
                    create_uid = _WorkContext.UID,
                    create_time = DateTime.Now.ToLongValue(),
                    shop_id = _WorkContext.ShopID,
                    compId = _WorkContext.CompID,

                }, "tbl_tagprint_detail_user", "*", true);
                _sqls.Add(insertDetailSql);
            }
            // All inserts go to Execute in one call, and a returned count of zero or less is
            // reported as a database failure.
            int result = _GarvetraWriteDapperHelper.Instance.Execute(_sqls);
            if (result <= 0)
            {
                toResult = new ToResultJson(0, "009901", "数据库执行失败！");
            }
            return toResult;
        }
    }

}
