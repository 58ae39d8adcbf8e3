/*
 * Two read-only queries and a single-item lookup over goods records, all limited to the current
 * company in _WorkContext. GetOnShelfGoodsIds returns the IDs of goods to show as shelved for the
 * current shop. When IsOnLine is 1 it reads the mall shelf table; otherwise it reads each goods
 * record's own IsShelf flag. In both cases, per-shop GoodsShopSetting rows can add IDs or remove
 * IDs. GetGiveawayListPage builds a paged MySQL query over goods with IsGift=2, and
 * FindGiveawayInfo copies one goods record into a DTO.
 */
using EmitMapper;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Garvetra.SMS;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace Luck.Garvetra.Application
{
    public partial class GoodsInfoService : ServiceBase
    {
        /// <summary>
        /// 获取需要上线的商品
        /// </summary>
        /// <returns></returns>
        public List<string> GetOnShelfGoodsIds(SysArgumentsDto sysArg, int IsOnLine = 0)
        {
            // Starts empty and gathers IDs from several sources, which may overlap; the IDs are
            // de-duplicated at the end of each branch.
            List<string> goodsIds = new List<string>();
            // Any IsOnLine value other than 1 falls through to the IsShelf-based branch below.
            if (IsOnLine == 1)
            {
                //获取所有需要上线的商品
                List<MPMallShelvesGoods> shelvesGoods = _MPMallShelvesGoodsRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShelvesStatus == 1);
                //获取当前门店的全部商品
                List<GoodsInfo> goodsInfos = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.IsGift == 0);
                // goodsInfos holds every shop's live, non-gift goods; this subset is the current
                // shop's own goods and is used to split shelf rows into own goods and other shops'
                // goods.
                List<string> currentGoodsIds = goodsInfos.Where(p => p.ShopID == _WorkContext.ShopID).Select(p => p.Id).ToList();

                //获取全部当前门店需要的商品Id
                List<MPMallShelvesGoods> goodsInfoNeedIns = shelvesGoods.Where(p => currentGoodsIds.Contains(p.GoodsID)).ToList();
                if (goodsInfoNeedIns != null && goodsInfoNeedIns.Any())
                {
                    // The current shop's own shelved goods are always included, and the off
                    // settings below are never applied to them.
                    goodsIds.AddRange(goodsInfoNeedIns.Select(p => p.GoodsID).ToList());
                }
                //获取该综合门店下非自身门店设置需要下线的商品集合
                List<GoodsShopSetting> goodsShopSettings = _GoodsShopSettingRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID);

                List<GoodsShopSetting> goodsShopSettingsOn = goodsShopSettings.Where(p => p.IsOnLineShelf == 1).ToList();
                List<GoodsShopSetting> goodsShopSettingsOff = goodsShopSettings.Where(p => p.IsOnLineShelf == 0).ToList();
                List<MPMallShelvesGoods> onShelfGoodsInfo = null;
                // CompSysType 2 and the unshared-goods case get the same narrowing: only settings
                // whose GoodsShopID is MShopID count. Only goods owned by MShopID are candidates,
                // so shelved goods of sibling shops are left out.
                if (_WorkContext.CompSysType == 2)  //加盟店则不能修改门店自己的商品上下架状态
                {
                    // For example, if the shop is S1 and MShopID is M, and shelf rows exist for G1
                    // (owned by S1), G2 (owned by M) and G3 (owned by S2), then the candidates are
                    // just G2.
                    goodsShopSettingsOn = goodsShopSettings.Where(p => p.IsOnLineShelf == 1 && p.GoodsShopID == _WorkContext.MShopID).ToList();
                    goodsShopSettingsOff = goodsShopSettings.Where(p => p.IsOnLineShelf == 0 && p.GoodsShopID == _WorkContext.MShopID).ToList();
                    List<string> mshopGoodsIds = goodsInfos.Where(p => p.ShopID == _WorkContext.MShopID).Select(p => p.Id).ToList();
                    //获取当前加盟店所在的综合店铺上线商品
                    onShelfGoodsInfo = shelvesGoods.Where(p => mshopGoodsIds.Contains(p.GoodsID)).ToList();
                }
                else if (sysArg != null && sysArg.GoodsIsSharedBetweenShop == 0 && _WorkContext.ShopID != _WorkContext.MShopID)
                {
                    goodsShopSettingsOn = goodsShopSettings.Where(p => p.IsOnLineShelf == 1 && p.GoodsShopID == _WorkContext.MShopID).ToList();
                    goodsShopSettingsOff = goodsShopSettings.Where(p => p.IsOnLineShelf == 0 && p.GoodsShopID == _WorkContext.MShopID).ToList();
                    List<string> mshopGoodsIds = goodsInfos.Where(p => p.ShopID == _WorkContext.MShopID).Select(p => p.Id).ToList();
                    //获取当前门店所在的综合店铺上线商品
                    onShelfGoodsInfo = shelvesGoods.Where(p => mshopGoodsIds.Contains(p.GoodsID)).ToList();
                }
                else
                {
                    //获取该门店未上线的商品集合
                    onShelfGoodsInfo = shelvesGoods.Where(p => !currentGoodsIds.Contains(p.GoodsID)).ToList();
                }

                if (goodsShopSettingsOff != null)
                {
                    // Any setting row with IsOnLineShelf 0 for a goods ID removes that candidate.
                    // With the example, an off row for G2 leaves the result as [G1] in the
                    // narrowed branches.
                    var unShelfIds = goodsShopSettingsOff.Select(p => p.GoodsID).Distinct().ToArray();
                    onShelfGoodsInfo = onShelfGoodsInfo.Where(p => !unShelfIds.Contains(p.GoodsID)).ToList();
                    if (onShelfGoodsInfo != null && onShelfGoodsInfo.Any())
                    {
                        goodsIds.AddRange(onShelfGoodsInfo.Select(p => p.GoodsID).ToList());
                    }
                }
                if (goodsIds != null && goodsIds.Any())
                {
                    // The same ID can arrive from both the own-goods step and the candidate step,
                    // so Distinct keeps one copy and preserves first-seen order.
                    goodsIds = goodsIds.Distinct().ToList();
                }
                else
                {
                    goodsIds = new List<string>();
                }

            }
            else
            {
                //先获取当前门店已上架商品

                List<GoodsInfo> goodsInfosNeeds = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID && p.IsShelf == 1 && p.IsDelete == 0 && p.IsGift == 0);

                if (goodsInfosNeeds != null && goodsInfosNeeds.Any())
                {
                    // The shop's own goods with IsShelf 1 are always kept; later steps only add
                    // IDs.
                    goodsIds.AddRange(goodsInfosNeeds.Select(p => p.Id).ToList());
                }

                //先获取当前门店的商品上下架设置
                //优先使用门店的上下架设置，如果没有设置，默认按照商品主表的上下架设置
                //默认值是0

                List<GoodsShopSetting> goodsShopSettings = _GoodsShopSettingRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID);

                // These use IsOfflineShelf, a separate flag from IsOnLineShelf used in the branch
                // above, so the two branches can differ for the same goods.
                List<GoodsShopSetting> goodsShopSettingsOn = goodsShopSettings.Where(p => p.IsOfflineShelf == 1).ToList();
                List<GoodsShopSetting> goodsShopSettingsOff = goodsShopSettings.Where(p => p.IsOfflineShelf == 0).ToList();

                List<GoodsInfo> goodsInfosNeedOn = null;
                // This tests the unshared-goods, non-main-shop condition but not CompSysType, so
                // here a franchise shop follows the else path unless that condition also holds.
                if (sysArg != null && sysArg.GoodsIsSharedBetweenShop == 0 && _WorkContext.ShopID != _WorkContext.MShopID)
                {
                    //总店商品的上下架设置及总店已上架商品
                    goodsShopSettingsOn = goodsShopSettings.Where(p => p.IsOfflineShelf == 1 && p.GoodsShopID == _WorkContext.MShopID).ToList();
                    goodsShopSettingsOff = goodsShopSettings.Where(p => p.IsOfflineShelf == 0 && p.GoodsShopID == _WorkContext.MShopID).ToList();
                    // Candidates are the main shop's goods whose own IsShelf is 1.
                    goodsInfosNeedOn = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.MShopID && p.IsShelf == 1 && p.IsDelete == 0 && p.IsGift == 0);
                }
                else
                {
                    //否则获取其他门店已上架商品
                    goodsInfosNeedOn = _GoodsInfoRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID != _WorkContext.ShopID && p.IsShelf == 1 && p.IsDelete == 0 && p.IsGift == 0);
                }

                //然后综合设置的商品减去这些下架的商品
                if (goodsShopSettingsOn != null && goodsShopSettingsOn.Any())
                {
                    // A setting with IsOfflineShelf 1 adds its GoodsID whatever the goods record's
                    // IsShelf value is. This is how a shop turns on goods that belong to another
                    // shop.
                    goodsIds.AddRange(goodsShopSettingsOn.Select(p => p.GoodsID).Distinct().ToList());
                }
                if (goodsShopSettingsOff != null)
                {
                    var unShelfIds = goodsShopSettingsOff.Select(p => p.GoodsID).Distinct().ToArray();
                    // A setting with IsOfflineShelf 0 hides another shop's shelved goods from this
                    // shop. It does not affect the shop's own goods, which were added earlier.
                    goodsInfosNeedOn = goodsInfosNeedOn.Where(p => !unShelfIds.Contains(p.Id)).ToList();
                    if (goodsInfosNeedOn != null && goodsInfosNeedOn.Any())
                    {
                        goodsIds.AddRange(goodsInfosNeedOn.Select(p => p.Id).ToList());
                    }
                }
                if (goodsIds != null && goodsIds.Any())
                {
                    goodsIds = goodsIds.Distinct().ToList();
                }
                else
                {
                    goodsIds = new List<string>();
                }
            }
            return goodsIds;
        }

        /// <summary>
        /// 按分页获取随礼Gift
        /// </summary>
        /// <param name="page">当前页码</param>
        /// <param name="rows">每页行数</param>
        /// <param name="total">记录总数</param>
        /// <param name="inputDto">查询条件</param>
        /// <returns></returns>
        public List<GoodsGiveawayListDto> GetGiveawayListPage(int page, int rows, out int total, GoodsGiveawaySearchDto inputDto)
        {
            // Loads the company's system arguments; a null result is treated like shared goods, so
            // no shop restriction is added.
            SysArgumentsDto sysArg = new SysArgumentService(this._WorkContext).GetCacheByCompID(false);
            StringBuilder sqlMaster = new StringBuilder();
            sqlMaster.Append(" select g.Id,g.GoodsCode,g.GoodsName,g.NameCode,g.GoodsClass,c.ClassName as GoodsClassName,g.GoodsType,g.XPrice,g.Images, ");
            sqlMaster.Append(" g.MeasureUnit,g.IsShelf,g.Sort,g.ShopID,s.ShopName,g.CreateTime ");

            sqlMaster.Append(" from tbl_goods g LEFT JOIN tbl_goods_class c on g.CompID=c.CompID and g.GoodsClass=c.Id  ");
            // IsGift=2 picks giveaway items, while GetOnShelfGoodsIds only handles IsGift=0. The
            // LEFT JOINs keep goods whose class or shop row is missing; those rows get a null
            // ClassName or ShopName.
            sqlMaster.AppendFormat(" LEFT JOIN tbl_shop s on g.CompID=s.CompID and g.ShopID=s.Id where g.CompID={0} and g.IsDelete=0 and g.IsGift=2 ", _WorkContext.CompID);
            // With no ShopID filter, a non-main shop in an unshared setup sees its own and the
            // main shop's giveaways. Every other case sees all shops in the company.
            if (string.IsNullOrWhiteSpace(inputDto.ShopID)) {
                //如果启用了配置，并且该门店是从门店，则只获取当前门店和总店的商品
                if (sysArg != null && sysArg.GoodsIsSharedBetweenShop == 0 && _WorkContext.ShopID != _WorkContext.MShopID)
                {
                    sqlMaster.Append(" and (g.ShopID=@CurrentShopID or g.ShopID=@MShopID)");
                }
                
            }
            else
            {
                sqlMaster.Append(" and g.ShopID=@ShopID ");
            }
            

            if (!string.IsNullOrEmpty(inputDto.GoodsCode))
            {
                // One search text matches a name substring or an exact GoodsCode or NameCode.
                sqlMaster.Append(" AND (g.GoodsName like CONCAT('%',@GoodsCode,'%')  OR g.GoodsCode=@GoodsCode OR g.NameCode=@GoodsCode)");
            }
            // A GoodsClass of "0" counts as no class filter.
            if (!string.IsNullOrEmpty(inputDto.GoodsClass) && inputDto.GoodsClass != "0")
            {
                sqlMaster.Append(" AND g.GoodsClass = @GoodsClass ");
            }
            if (inputDto.GoodsType > 0)
            {
                // GoodsType is an int, so it is formatted straight into the SQL; zero or negative
                // values add no filter.
                sqlMaster.AppendFormat(" AND g.GoodsType = {0} ", inputDto.GoodsType);
            }
            if (!string.IsNullOrEmpty(inputDto.MasterID))
            {
                sqlMaster.Append(" AND g.CreateUid = @MasterID ");
            }
            if (!string.IsNullOrWhiteSpace(inputDto.StartTime))
            {
                // Each date string is widened to whole days, from 00:00:00 on the start day to
                // 23:59:59 on the end day. Both ends are inclusive. Convert.ToDateTime throws on
                // text that cannot be parsed.
                sqlMaster.AppendFormat(" AND g.CreateTime >={0} ", Convert.ToDateTime(inputDto.StartTime + " 00:00:00").ToLongValue());
            }
            if (!string.IsNullOrWhiteSpace(inputDto.EndTime))
            {
                sqlMaster.AppendFormat(" AND g.CreateTime <={0} ", Convert.ToDateTime(inputDto.EndTime + " 23:59:59").ToLongValue());
            }
            sqlMaster.Append(" ORDER BY g.CreateTime desc  ");

            // The offset is (page - 1) * rows, and page 0 is treated like page 1. For example,
            // page 3 with 20 rows gives LIMIT 40, 20. A negative page would give a negative
            // offset.
            string limitSql = string.Format(" LIMIT {0}, {1}  ", page == 0 ? 0 : (page - 1) * rows, rows);

            // MySQL's SQL_CALC_FOUND_ROWS makes FOUND_ROWS() in the second statement return the
            // count the first SELECT matched without its LIMIT. That count is selected as total.
            string pageSql = string.Format(" SELECT SQL_CALC_FOUND_ROWS * FROM  ({0}) tbl {1}; SELECT FOUND_ROWS() as total; ", sqlMaster.ToString(), limitSql);

            // All named parameters are supplied even when their filter was not appended; only the
            // ones present in the SQL text are referenced.
            var sqlParams = new
            {
                CurrentShopID = _WorkContext.ShopID,
                MShopID = _WorkContext.MShopID,
                ShopID = inputDto.ShopID,
                GoodsCode = inputDto.GoodsCode,
                GoodsClass = inputDto.GoodsClass,
                MasterID = inputDto.MasterID
            };

            // The query runs on the read connection string.
            List<GoodsGiveawayListDto> info = new MySqlDapperRepository(this._WorkContext.ReadConnectString).GetPaged<GoodsGiveawayListDto>(pageSql, out total, sqlParams);

            if (info == null || !info.Any())
            {
                // Callers get an empty list rather than null when no rows match.
                return new List<GoodsGiveawayListDto>();
            }
            return info;
        }

        /// <summary>
        /// 查询随礼基本信息
        /// </summary>
        /// <param name="goodId"></param>
        /// <returns></returns>
        public GoodsGiveawayInfoDto FindGiveawayInfo(string goodId)
        {
            GoodsGiveawayInfoDto dto = null;
            // The lookup is by company and Id only; IsGift and IsDelete are not checked, so any
            // goods record with that Id is returned.
            GoodsInfo goods = _GoodsInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == goodId);
            if (goods != null)
            {
                dto = new GoodsGiveawayInfoDto()
                {
                    Id = goods.Id,
                    GoodsCode = goods.GoodsCode,
                    GoodsName = goods.GoodsName,
                    NameCode = goods.NameCode,
                    GoodsClass = goods.GoodsClass,
                    GoodsType = goods.GoodsType,
                    XPrice = goods.XPrice,
                    Images = goods.Images,
                    MeasureUnit = goods.MeasureUnit,
                    Sort = goods.Sort,

                };
            }
            // Returns null when no record matches. Fields such as ShopID and IsShelf are not
            // copied into the DTO.
            return dto;
        }
    }
}
