/*
 * Manages mini-program mall shelf records for goods, all scoped to the work context's CompID. It
 * lists goods as pages, joining each one to its shelf settings and freight template name. It reads
 * shelf parameters and detail info, creates or updates detail info, switches shelf status and sets
 * freight. Goods with no shelf row show as status 0 in the listing. SetShelvesStatus or
 * SetTemplate creates that row the first time it is needed. Each write method queues its creates
 * and updates on the repositories, then calls _UnitOfWork.Commit once, so a whole batch is saved
 * in that one commit.
 */
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Server.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Common.Core;
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using Omu.ValueInjecter;
using Luck.Common.Extensions;
using Luck.Server.Application;
namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 小程序商城商品上架服务
    /// </summary>
    public class MpShelvesGoodsService : ServiceBase
    {
        private readonly IGoodsInfoRepository _GoodsInfoRepository;
        private readonly IMPMallShelvesGoodsRepository _MPMallShelvesGoodsRepository;
        private readonly IMPMallShelvesGoodsInfoRepository _MPMallShelvesGoodsInfoRepository;

        public MpShelvesGoodsService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            // All three repositories share the unit of work's write and read contexts, so changes
            // queued on any of them are saved by the single _UnitOfWork.Commit call in each write
            // method.
            this._GoodsInfoRepository = new GoodsInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._MPMallShelvesGoodsRepository = new MPMallShelvesGoodsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            this._MPMallShelvesGoodsInfoRepository = new MPMallShelvesGoodsInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }

        /// <summary>
        /// 获取商品列表
        /// </summary>
        public List<MPGoodsDto> GetGoodsListByPage(int page, int rows, out int total,string GoodsCode,string ShelvesStatus)
        {
            StringBuilder sql = new StringBuilder();
            // Because of the LEFT JOINs, goods with no shelf row still appear, with ShelvesStatus
            // 0 from IFNULL. When FreightTemplate is 1 the name is built from the fixed freight,
            // e.g. 5.678 becomes 固定运费5.67元, since TRUNCATE cuts to two decimals without rounding;
            // otherwise it is the joined template name or an empty string.
            sql.AppendFormat(@"SELECT g.Id,g.GoodsCode,g.GoodsName,g.Specials,g.Price,g.GoodsType,IFNULL(s.ShelvesStatus,0) ShelvesStatus,CASE s.FreightTemplate WHEN 1 THEN CONCAT('固定运费',truncate(s.FixedFreight,2),'元') ELSE IFNULL(f.TemplateName, '') END TemplateName,g.CreateTime FROM tbl_goods g LEFT JOIN mp_mall_shelves_goods s ON s.GoodsID = g.Id LEFT JOIN mp_freight_rules_template f ON f.Id = s.FreightTemplateID WHERE 1=1");
            if (!string.IsNullOrWhiteSpace(GoodsCode))
            {
                // The one GoodsCode argument drives both tests: an exact code match, or a name
                // containing it through the %-wrapped GoodsName parameter built below.
                sql.Append(" AND (g.GoodsCode=@GoodsCode OR g.GoodsName LIKE @GoodsName)");
            }
            // Keeps only goods that are not deleted, not gifts and not weighable, with GoodsType 1
            // or 2.
            sql.Append(" AND g.IsDelete=0  AND g.IsGift=0 AND g.IsWeighable=0 AND g.GoodsType IN (1,2)");
            sql.AppendFormat(" AND g.CompID='{0}' AND g.ShopId='{1}'", _WorkContext.CompID, _WorkContext.ShopID);
            // The status filter and paging go on the outer query because ShelvesStatus is a
            // computed alias that exists only in the derived table. Offset: page 0 and page 1 both
            // give 0; page 3 with 20 rows gives LIMIT 40,20.
            string where = "";
            if (!string.IsNullOrWhiteSpace(ShelvesStatus))
            {
                where = string.Format(" WHERE ShelvesStatus=@ShelvesStatus ORDER BY CreateTime DESC LIMIT {0},{1}  ", page == 0 ? 0 : (page - 1) * rows, rows);
            }
            else
            {
                where = string.Format(" ORDER BY CreateTime DESC LIMIT {0},{1}  ", page == 0 ? 0 : (page - 1) * rows, rows);
            }
            // SQL_CALC_FOUND_ROWS with the following FOUND_ROWS() makes MySQL report the full
            // match count ignoring LIMIT, which becomes the total for paging.
            var strsql = "SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + sql.ToString() + ") tbl " + where + " ; SELECT FOUND_ROWS() as total;";
            // An out parameter must be assigned before it is passed on; GetPaged sets the real
            // count.
            total = 0;
            var param = new { GoodsCode = GoodsCode, GoodsName = "%" + GoodsCode + "%", ShelvesStatus = ShelvesStatus };
            // Runs on the read connection string through Dapper, outside the unit of work's
            // contexts.
            return new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<MPGoodsDto>(strsql, out total, param);
        }

        /// <summary>
        /// 获取商品上架参数
        /// </summary>
        public ToResultJson GetMpShelvesGoods(string goodsid)
        {
            // The result starts as failed and becomes status 1 carrying the entity only when a
            // shelf row is found.
            ToResultJson res = new ToResultJson() {  status = (int)Status.Failed };
            // SingleOrDefault gives null when no row matches and throws if more than one row has
            // this GoodsID and CompID.
            var shelvesgoods = _MPMallShelvesGoodsRepository.Get(m => m.GoodsID == goodsid && m.CompID == _WorkContext.CompID).SingleOrDefault();
            if (shelvesgoods != null)
            {
                res.status = 1;
                res.data = shelvesgoods;
            }
            return res;
        }

        /// <summary>
        /// 获取商品上架参数
        /// </summary>
        public MPMallShelvesGoods GetMpGoodByGoodId(string goodid)
        {
            // Returns the entity itself rather than a ToResultJson wrapper.
            return _MPMallShelvesGoodsRepository.Find(m => m.GoodsID == goodid && m.CompID == _WorkContext.CompID);
        }

        /// <summary>
        /// 保存小程序商城商品详细信息
        /// </summary>
        public ToResultJson SaveMpShelvesGoodsInfo(MpGoodsInfoIutputDto inputDto)
        {
            ToResultJson res = new ToResultJson() { status = (int)Status.Failed };
            // Matches on the detail record's own Id, not on GoodsID; when no record has that Id, a
            // new one is created.
            var mpgoodsinfo = _MPMallShelvesGoodsInfoRepository.Get(m => m.Id == inputDto.Id && m.CompID == _WorkContext.CompID).SingleOrDefault();
            if (mpgoodsinfo != null)
            {
                // InjectFrom copies same-named, same-typed properties from the DTO onto the stored
                // entity before the modify stamps are applied.
                mpgoodsinfo.InjectFrom(inputDto);
                mpgoodsinfo.ModifyTime = DateTime.Now.ToLongValue();
                mpgoodsinfo.ModifyUid = _WorkContext.UID;            
                _MPMallShelvesGoodsInfoRepository.Update(mpgoodsinfo);
            }
            else
            {
                mpgoodsinfo = new MPMallShelvesGoodsInfo();
                mpgoodsinfo.InjectFrom(inputDto);
                // Id, CreateTime, CreateUid and CompID are assigned after InjectFrom, so these
                // values replace any same-named ones copied from the DTO.
                mpgoodsinfo.Id = IdWorker.Current.nextId();
                mpgoodsinfo.CreateTime = DateTime.Now.ToLongValue();
                mpgoodsinfo.CreateUid = _WorkContext.UID;
                mpgoodsinfo.CompID = _WorkContext.CompID;
                _MPMallShelvesGoodsInfoRepository.Create(mpgoodsinfo);
            }

            // res.status only chooses which new result to return: status 1 with code 000000 after
            // a successful commit, otherwise status 0 with 009902.
            res.status = _UnitOfWork.Commit() ? (int)Status.Success : (int)Status.Failed;
            if (res.status == (int)Status.Success)
            {
                return new ToResultJson(1, "000000");
               
            }
           
            return new ToResultJson(0, "009902");
        }

        /// <summary>
        /// 获取商品详细信息
        /// </summary>
        public ToResultJson GetMpShelvesGoodsInfo(string goodsid)
        {
            ToResultJson res = new ToResultJson() { status = (int)Status.Failed };
            // The company record sets the scope. When CompSysType is 2, both lookups below also
            // filter by the context's MShopID. A null compinfo or any other type filters by CompID
            // only.
            var compinfo = new CompService().GetCompInfoByID(_WorkContext.CompID);
            MPMallShelvesGoodsInfo shelvesgoods = new MPMallShelvesGoodsInfo();
            if (compinfo != null && compinfo.CompSysType == 2)
            {
                shelvesgoods = _MPMallShelvesGoodsInfoRepository.Get(m => m.GoodsID == goodsid && m.CompID == _WorkContext.CompID && m.ShopId == _WorkContext.MShopID).SingleOrDefault();
            }
            else
            {
                shelvesgoods = _MPMallShelvesGoodsInfoRepository.Get(m => m.GoodsID == goodsid && m.CompID == _WorkContext.CompID).SingleOrDefault();
            }

            MpGoodsInfoOutputDto outputDto = new MpGoodsInfoOutputDto();
            // With no detail record, the output DTO stays empty and may still be returned below.
            if (shelvesgoods != null)
            {
                outputDto.InjectFrom(shelvesgoods);
            }

            GoodsInfo ssg = new GoodsInfo();
            if (compinfo != null && compinfo.CompSysType == 2)
            {
                ssg = _GoodsInfoRepository.Get(m => m.CompID == _WorkContext.CompID && m.Id == goodsid && m.ShopID==_WorkContext.MShopID).SingleOrDefault();
            }
            else
            {
                ssg = _GoodsInfoRepository.Get(m => m.CompID == _WorkContext.CompID && m.Id == goodsid).SingleOrDefault();
            }
            // Success depends only on the goods record: detail info may be missing and the result
            // still has status 1, with just GoodsName filled.
            if (ssg != null && !string.IsNullOrEmpty(ssg.Id))
            {
                outputDto.GoodsName = ssg.GoodsName;
                res.status = 1;
                res.data = outputDto;
            }           
            return res;
        }

        /// <summary>
        /// 获取商品详细信息
        /// </summary>
        public MPMallShelvesGoodsInfo GetMpShelvesGoodsInfoByGoodId(string goodsid)
        {
            // Same lookup as the company-only branch of GetMpShelvesGoodsInfo, returning the raw
            // entity or null.
            return _MPMallShelvesGoodsInfoRepository.Get(m => m.GoodsID == goodsid && m.CompID == _WorkContext.CompID).SingleOrDefault();

        }

        /// <summary>
        /// 设置商品上下架
        /// </summary>
        public ToResultJson SetShelvesStatus(List<MpGoodsShelvesDto> inputDto)
        {
            ToResultJson res = new ToResultJson() { status = (int)Status.Failed };
            // A null list skips the loop but still commits, so the call can report success with
            // nothing changed.
            if (inputDto != null)
            {
                foreach (var item in inputDto)
                {
                    // Each item's Id is a goods Id, matched against GoodsID. A missing row is
                    // created with FreightTemplate 1 and FixedFreight 0, which the listing shows
                    // as a fixed freight of zero.
                    var shelvesgoods = _MPMallShelvesGoodsRepository.Get(m => m.GoodsID == item.Id && m.CompID == _WorkContext.CompID).SingleOrDefault();
                    if (shelvesgoods == null)
                    {
                        MPMallShelvesGoods msg = new MPMallShelvesGoods();
                        msg.Id = IdWorker.Current.nextId();
                        msg.ShelvesStatus = item.ShelvesStatus;
                        msg.FreightTemplate = 1;
                        msg.FixedFreight = 0;
                        msg.GoodsID = item.Id;
                        msg.CreateTime = DateTime.Now.ToLongValue();
                        msg.CreateUid = _WorkContext.UID;
                        msg.CompID = _WorkContext.CompID;
                        _MPMallShelvesGoodsRepository.Create(msg);
                    }
                    else
                    {
                        // For an existing row only the status changes; freight settings stay as
                        // they were.
                        shelvesgoods.ShelvesStatus = item.ShelvesStatus;
                        _MPMallShelvesGoodsRepository.Update(shelvesgoods);
                    }

                }
            }
            // Every item's change is saved in this one commit.
            res.status = _UnitOfWork.Commit() ? (int)Status.Success : (int)Status.Failed;
            if (res.status == (int)Status.Success)
            {
                return new ToResultJson( 1,"000000");

            }

            return new ToResultJson(0, "009902");
        }
        /// <summary>
        /// 设置运费
        /// </summary>
        public ToResultJson SetTemplate(List<MpGoodsShelvesDto> inputDto)
        {
            ToResultJson res = new ToResultJson() { status = (int)Status.Failed};
            if (inputDto != null)
            {
                foreach (var item in inputDto)
                {
                    // Unlike SetShelvesStatus, items whose goods record is missing or marked
                    // deleted are skipped without error.
                    var goodsinfo = _GoodsInfoRepository.Find(m => m.Id == item.Id && m.CompID == _WorkContext.CompID && m.IsDelete == 0);
                    if (goodsinfo != null)
                    {
                        var shelvesgoods = _MPMallShelvesGoodsRepository.Get(m => m.GoodsID == item.Id && m.CompID == _WorkContext.CompID).SingleOrDefault();
                        if (shelvesgoods == null)
                        {
                            MPMallShelvesGoods msg = new MPMallShelvesGoods();
                            msg.Id = IdWorker.Current.nextId();
                            // Rows created while setting freight start at ShelvesStatus 0, the
                            // same value the listing gives goods with no shelf row.
                            msg.ShelvesStatus = 0;
                            msg.FreightTemplate = item.FreightTemplate;
                            msg.FixedFreight = item.FixedFreight;
                            msg.FreightTemplateID = item.FreightTemplateID;
                            msg.GoodsID = item.Id;
                            msg.CreateTime = DateTime.Now.ToLongValue();
                            msg.CreateUid = _WorkContext.UID;
                            msg.CompID = _WorkContext.CompID;
                            _MPMallShelvesGoodsRepository.Create(msg);
                        }
                        else
                        {
                            // An existing row keeps its shelf status; only the three freight
                            // fields are overwritten.
                            shelvesgoods.FreightTemplate = item.FreightTemplate;
                            shelvesgoods.FixedFreight = item.FixedFreight;
                            shelvesgoods.FreightTemplateID = item.FreightTemplateID;
                            _MPMallShelvesGoodsRepository.Update(shelvesgoods);
                        }
                    }

                }
            }
            // Even when every item was skipped, the commit still runs, and its outcome alone sets
            // the returned status.
            res.status = _UnitOfWork.Commit() ? (int)Status.Success : (int)Status.Failed;
            if (res.status == (int)Status.Success)
            {
                return new ToResultJson(1, "000000");
            }

            return new ToResultJson(0, "009902");
        }
    }
}
