/*
 * Serves gift card write-off (redemption) records to the WeChat side. It lists a consignee's
 * shipped write-offs and looks up their parcel tracking through CommonUtil.GetAliCloudApi. It also
 * lists the shops where an active card can be redeemed, nearest first when the member's
 * coordinates are given, and works out the shipping fee for an area from the freight template. Two
 * raw MySQL queries through MySqlDapperRepository back the paged write-off list and the write-off
 * detail. Each repository query and SQL statement written here filters by _WorkContext.CompID, and
 * most methods wrap their outcome in ToResultJson with status 1 and code "000000" on success.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Utility;
using Luck.Garvetra.DTO;
using Luck.Server.DTO;
using Newtonsoft.Json;
using System.Text;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 礼品券
    /// </summary>
    public partial class MarketingGiftcardService : ServiceBase
    {
        ///<summary>
        /// 微信端获取礼品券核销记录物流信息列表
        ///</summary>
        public ToResultJson FindGiftCardLogForExpress(string Phone)
        {
            // Keeps only write-offs whose consignee mobile equals Phone and whose LogisticsType is
            // 1; a record of another company never matches.
            List<MarketingGiftCardWriteOffLog> wolList = _MarketingGiftCardWriteOffLogRepository.Get(p => p.CompID == _WorkContext.CompID && p.ConsigneeMobile == Phone && p.LogisticsType == 1);
            // The referenced gift card ids are gathered so that every card is loaded in one query
            // rather than one query per write-off.
            List<string> ids = wolList.Select(p => p.GiftCardID).ToList();
            //礼品券信息
            var giftCardList = _MarketingGiftcardRepository.Get(p => p.CompID == _WorkContext.CompID && ids.Contains(p.Id));


            List<WxGiftCardLogForExpressDto> ResultList = new List<WxGiftCardLogForExpressDto>();
            foreach (var item in wolList)
            {
                WxGiftCardLogForExpressDto dto = new WxGiftCardLogForExpressDto()
                {
                    WriteOffID = item.Id.ToString(),
                    GiftCardName = giftCardList.Where(p => p.Id == item.GiftCardID).Select(p => p.GiftCardName).DefaultIfEmpty().FirstOrDefault(),
                    GiftCardCode = item.GiftCardCode,
                    GiftCardState = item.GiftCardState,
                    WriteOffTime = item.WriteOffTime
                };
                ResultList.Add(dto);
            }

            // A phone with no matching records still gets status 1 with an empty list.
            return new ToResultJson(1, "000000", "", ResultList);
        }

        ///<summary>
        /// 微信端礼品券核销记录物流信息详情
        ///</summary>
        public ToResultJson FindGiftCardLogExpressInfo(long WriteOffID)
        {
            // The id lookup is scoped by company, so an id from another company is reported as not
            // found.
            var entity = _MarketingGiftCardWriteOffLogRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == WriteOffID);
            if (entity == null)
            {
                return new ToResultJson(0, "009905", "未查询到物流信息");
            }
            #region 走缓存获取物流信息

            // IsGetExpress is filled in through ref by GetAliCloudApi, and only the value 1 is
            // treated as a successful lookup.
            int IsGetExpress = 0;
            //物流信息
            dynamic ObjExpress = CommonUtil.GetAliCloudApi("1", entity.ExpressNo, entity.ExpressCode, entity.ConsigneeMobile, ref IsGetExpress);

            //缓存获取到，直接返回
            if (IsGetExpress == 1)
            {
                return new ToResultJson(1, "000000")
                {
                    data = ObjExpress
                };
            }
            #endregion

            // Any other IsGetExpress value gives status 0, code 009902, with whatever
            // GetAliCloudApi returned passed as the third argument.
            return new ToResultJson(0, "009902", ObjExpress);
        }

        /// <summary>
        /// 根据物流公司、运单号、手机号查询物流信息
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson FindGiftCardLogExpressInfo(LogisticDto inputDto)
        {
            #region 走缓存获取物流信息
            // Same tracking lookup as the overload above, but the number, carrier code and mobile
            // come straight from the DTO, so no write-off record is needed.
            int IsGetExpress = 0;
            //物流信息
            dynamic ObjExpress = CommonUtil.GetAliCloudApi("1", inputDto.ExpressNumber, inputDto.ExpressType, inputDto.ExpressMobile, ref IsGetExpress);
            //缓存获取到，直接返回
            if (IsGetExpress == 1)
            {
                return new ToResultJson(1, "000000")
                {
                    data = ObjExpress
                };
            }
            #endregion


            return new ToResultJson(0, "009902", ObjExpress);
        }

        /// <summary>
        /// 获取礼品可核销门店信息  微信端
        /// </summary>
        /// <param name="GiftCardId"></param>
        /// <param name="memX"></param>
        /// <param name="memY"></param>
        /// <returns></returns>
        public ToResultJson FindGiftCardShopInfo(string GiftCardId, string memX, string memY)
        {
            // The card must be undeleted and in the enabled state; otherwise the caller gets
            // "invalid information".
            MarketingGiftcard modelData = _MarketingGiftcardRepository.Single(p => p.CompID == _WorkContext.CompID
                && p.IsDelete == (int)EnumIsDelete.WhetherFalse && p.GiftCardState == (int)EnumWhetherState.WhetherTrue
                && p.Id == GiftCardId);
            // A row with a blank Id is treated the same as no row.
            if (modelData == null || string.IsNullOrWhiteSpace(modelData.Id))
            {
                return new ToResultJson(0, "009905", "无效信息");
            }
            // StartTime and EndTime are compared against this long value, so they must be stored
            // in the same form that DateTimeExtension.ToLongValue produces.
            long CurTime = DateTimeExtension.ToLongValue(DateTime.Now);
            if (modelData.StartTime > CurTime)
            {
                return new ToResultJson(0, "009905", "核销码未到活动时间");
            }
            if (modelData.EndTime < CurTime)
            {
                return new ToResultJson(0, "009905", "核销码已过期");
            }
            double memLat = 0;
            double memLong = 0;
            // memX is read as latitude and memY as longitude; a value that fails to parse stays 0,
            // and either being 0 turns off distance sorting below.
            double.TryParse(memX, out memLat);
            double.TryParse(memY, out memLong);


            List<ShopSortByMap> ShopList = new List<ShopSortByMap>();
            // A comma list in ShopIds limits redemption to those shops; an empty list means every
            // shop returned by GetAll.
            if (!string.IsNullOrWhiteSpace(modelData.ShopIds))
            {
                string[] arrShopId = modelData.ShopIds.SplitRemoveEmpty(",");
                if (arrShopId != null && arrShopId.Any())
                {
                    foreach (var item in arrShopId)
                    {
                        // Each id costs one GetByID call, and ids that resolve to null are skipped
                        // without any error.
                        var shop = new ShopInfoService(_WorkContext).GetByID(item);
                        if (shop != null)
                        {
                            ShopList.Add(new ShopSortByMap()
                            {
                                Id = shop.Id,
                                ShopName = shop.ShopName,
                                ShopProvince = shop.ShopProvince,
                                ShopCity = shop.ShopCity,
                                ShopArea = shop.ShopArea,
                                Address = shop.Address,
                                LinkMobile = shop.LinkMobile,
                                DoorPhoto = shop.DoorPhoto,
                                Lng = shop.Lng,
                                Lat = shop.Lat,
                                LinkMan = shop.LinkMan,
                                Remark = shop.Remark
                            });
                        }
                    }
                }
            }
            else
            {
                var shoplist = new ShopInfoService(_WorkContext).GetAll();
                if (shoplist != null && shoplist.Any())
                {
                    foreach (var item in shoplist)
                    {
                        ShopList.Add(new ShopSortByMap()
                        {
                            Id = item.Id,
                            ShopName = item.ShopName,
                            ShopProvince = item.ShopProvince,
                            ShopCity = item.ShopCity,
                            ShopArea = item.ShopArea,
                            Address = item.Address,
                            LinkMobile = item.LinkMobile,
                            DoorPhoto = item.DoorPhoto,
                            Lng = item.Lng,
                            Lat = item.Lat,
                            LinkMan = item.LinkMan,
                            Remark = item.Remark
                        });
                    }
                }
            }

            //　重新排序
            if (memLat != 0 && memLong != 0 && ShopList != null && ShopList.Any())
            {
                if (ShopList != null && ShopList.Any())
                {
                    foreach (var m in ShopList)
                    {
                        //比较距离
                        m.idx = getDistanceNone(memLat, memLong, Convert.ToDouble(m.Lat), Convert.ToDouble(m.Lng));
                        m.Distance = getDistance(memLat, memLong, Convert.ToDouble(m.Lat), Convert.ToDouble(m.Lng));
                    }
                    // Nearest first; OrderBy is stable, so shops at equal distance keep their
                    // earlier order.
                    ShopList = ShopList.OrderBy(m => m.idx).ToList();
                }
            }

            // The ImageDomain app setting, "" when absent, is sent alongside the shop list.
            var result = new { shopList = ShopList, ImageDomain = Core.Configs.AppSettingsValue("ImageDomain", "") };

            return new ToResultJson
            {
                status = 1,
                code = "000000",
                data = result
            };
        }
        /// <summary>
        /// getDistanceNone returns kilometres times 10000, so dividing by 10000 gives kilometres.
        /// For example, a raw 4567 becomes 0.4567, which is under 1, so the result is "457m"; a raw
        /// 25678 becomes 2.5678 and then "2.57km".
        /// </summary>
        private string getDistance(double lat1, double lng1, double lat2, double lng2)
        {
            string Distance = "";
            double getDist = getDistanceNone(lat1, lng1, lat2, lng2) / 10000;
            if (getDist < 1)
            {
                getDist = Math.Round(getDist * 1000);
                Distance = getDist + "m";
            }
            else
            {
                getDist = Math.Round(getDist, 2);
                Distance = getDist + "km";
            }
            return Distance;
        }
        /// <summary>
        /// Haversine great-circle distance on a sphere of radius 6378.137 km, scaled by 10000 and
        /// rounded. For example, two points 0.01 degree of latitude apart on the same longitude
        /// give 0.00017453 rad × 6378.137 ≈ 1.1132 km, which returns 11132.
        /// </summary>
        private double getDistanceNone(double lat1, double lng1, double lat2, double lng2)
        {
            double EARTH_RADIUS = 6378.137;//地球半径
            double radLat1 = rad(lat1);
            double radLat2 = rad(lat2);
            double a = radLat1 - radLat2;
            double b = rad(lng1) - rad(lng2);
            double result = 2 * Math.Asin(Math.Sqrt(Math.Pow(Math.Sin(a / 2), 2) + Math.Cos(radLat1) * Math.Cos(radLat2) * Math.Pow(Math.Sin(b / 2), 2))) * EARTH_RADIUS * 10000;
            return Math.Round(result);
        }
        private double rad(double d)
        {
            // Degrees to radians with π written to 13 decimals.
            return d * 3.1415926535898 / 180.0;
        }

        /// <summary>
        /// 查询礼品券快递邮费
        /// </summary>
        public ToResultJson GetGiftCardWriteOffFreight(string AreaCode)
        {
            //查询邮费设置
            var FreightType = new MarketingGiftcardSettingService(_WorkContext).GetOneModel().IsLogisticsFreight;
            //兑换到门店 没有邮费
            if (FreightType == (int)EnumWhetherState.WhetherFalse)
            {
                // When the setting's IsLogisticsFreight equals WhetherFalse, the fee is 0 and the
                // freight template is never read.
                return new ToResultJson(1, "000000", "", new { Freight = 0 });
            }
            // Without a template, or with a template whose Id is blank, the area cannot be priced
            // and an error is returned.
            var modelData = new MarketingGiftcardSettingService(_WorkContext).FindGiftCardFreightTemplateInfo();
            if (modelData == null || string.IsNullOrWhiteSpace(modelData.Id))
            {
                return new ToResultJson(0, "009905", "很抱歉，商品未设置配送地区，请联系商家");
            }
            // ServiceArea is JSON in which City and freight are parallel lists: City[i] is a group
            // of area entries and freight[i] holds that group's prices.
            var filterJson = JsonConvert.DeserializeObject<MPFreightRulesServiceAreaDto>(modelData.ServiceArea);
            decimal Freight = 0;
            // The caller's area codes are comma separated, and a group matches when any of its
            // entry ids equals any one of these codes.
            string[] arrAreaCode = AreaCode.Split(',').ToArray();
            bool IsError = true;
            // The first matching group wins and its FirstPrice is the fee. For example, AreaCode
            // "A,B" with no match in City[0] and an entry id "B" in City[1] yields
            // freight[1].FirstPrice.
            for (int i = 0; i < filterJson.City.Count; i++)
            {
                var isCity = filterJson.City[i].Where(p => arrAreaCode.Contains(p.id)).ToList();
                if (isCity != null && isCity.Any())
                {
                    IsError = false;
                    Freight = (decimal)filterJson.freight[i].FirstPrice;
                    break;
                }
            }
            // No group contained any of the codes, so delivery to this area is refused.
            if (IsError == true)
            {
                return new ToResultJson(0, "009905", "此地区不支持快递配送");
            }
            return new ToResultJson(1, "000000", "", new { Freight = Freight });
        }

        /// <summary>
        /// 微信端礼品券核销列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="memId"></param>
        /// <param name="total"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public List<MarketingWriteOffGiftCardLogDto> WriteOffGiftCardLogPage(int page, int rows, string memId, out int total, long startDate = 0, long endDate = 0)
        {
            // memId is bound as a parameter, while CompID and the date bounds are numeric values
            // formatted directly into the SQL.
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append(" select wol.Id GiftCardLogID,wol.GiftCardCode,wol.WriteOffTime,gc.GiftCardName,gc.GiftCardAmount ");
            sbSql.Append(" from tbl_marketing_giftcard_writeoff_log wol LEFT JOIN tbl_marketing_giftcard gc ON wol.CompID=gc.CompID and wol.GiftCardID=gc.Id  ");
            sbSql.AppendFormat(" where wol.WriteOffMemID=@memId and wol.CompID={0}  ", _WorkContext.CompID);
            // A bound of 0 means "no limit", and both bounds are inclusive.
            if (startDate > 0)
            {
                sbSql.AppendFormat(" and wol.WriteOffTime>={0} ", startDate);
            }
            if (endDate > 0)
            {
                sbSql.AppendFormat(" and wol.WriteOffTime<={0} ", endDate);
            }
            sbSql.Append(" order by wol.WriteOffTime desc ");

            // Page 0 and page 1 both start at offset 0; page 3 with 10 rows gives "LIMIT 20,10".
            string limit = string.Format(" LIMIT {0},{1}  ", page == 0 ? 0 : (page - 1) * rows, rows);

            // SQL_CALC_FOUND_ROWS with the following SELECT FOUND_ROWS() returns the page rows and
            // then the row count without the LIMIT, and GetPaged hands that count back through
            // total.
            var sql = "SELECT SQL_CALC_FOUND_ROWS *  FROM  (" + sbSql.ToString() + ") tbl " + limit + " ; SELECT FOUND_ROWS() as total;";

            total = 0;
            // A null memId is bound as "".
            return new Luck.Common.Core.MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<MarketingWriteOffGiftCardLogDto>(sql, out total, new { memId = memId ?? "" });
        }

        /// <summary>
        /// 微信端礼品券核销详情
        /// </summary>
        /// <param name="GiftCardLogID"></param>
        /// <returns></returns>
        public MarketingWriteOffGiftCardLogDetailDto WriteOffGiftCardLogDetail(string GiftCardLogID)
        {
            // LEFT JOINs keep the write-off row even when the card, card log or shop row is
            // missing; those columns then come back null.
            StringBuilder sbSql = new StringBuilder();
            sbSql.Append(" select wol.Id WriteOffID,wol.GiftCardCode,wol.WriteOffTime,gc.GiftCardName,gc.GiftCardAmount,gc.GiftCardType,gc.GetQuanity,gcl.GiftNo,gcl.GiftNoNew,");
            sbSql.Append(" wol.ConsigneeName,wol.ConsigneeMobile,wol.Province,wol.City,wol.Area,wol.ConsigneeAddress,");
            sbSql.Append(" wol.GiftCardState,wol.ExpressNo,wol.ExpressName,wol.ExpressCode,shop.ShopName,shop.Address as ShopAddress");
            sbSql.Append(" from tbl_marketing_giftcard_writeoff_log wol LEFT JOIN tbl_marketing_giftcard gc ON wol.CompID=gc.CompID and wol.GiftCardID=gc.Id ");
            sbSql.Append(" LEFT JOIN tbl_marketing_giftcard_log gcl ON wol.CompID=gcl.CompID and wol.GiftCardLogID=gcl.Id ");
            sbSql.Append(" LEFT JOIN tbl_shop shop ON wol.CompID=shop.CompID and wol.ShopID=shop.Id ");
            // The id is escaped and quoted as a string literal, and the company filter is applied
            // as well.
            sbSql.AppendFormat(" where wol.Id='{0}' and wol.CompID={1} ", MySql.Data.MySqlClient.MySqlHelper.EscapeString(GiftCardLogID ?? ""), _WorkContext.CompID);

            MarketingWriteOffGiftCardLogDetailDto entity = new Luck.Common.Core.MySqlDapperRepository(_WorkContext.ReadConnectString).Single<MarketingWriteOffGiftCardLogDetailDto>(sbSql.ToString());
            // GiftList starts empty so that the Sum below is 0 rather than failing when there are
            // no detail rows.
            entity.GiftList = new List<GiftCardWriteOffDetailGiftOutDto>();
            //查换购商品集合
            long wid = long.Parse(entity.WriteOffID);
            // Detail rows are keyed by the numeric write-off id, which is why WriteOffID is parsed
            // to long just above.
            var WriteOffList = _MarketingGiftCardWriteOffDetailRepository.Get(p => p.CompID == _WorkContext.CompID
                  && p.GiftCardWriteOffLogID == wid);
            if (WriteOffList != null && WriteOffList.Any())
            {
                entity.GiftList = WriteOffList.Select(p => new GiftCardWriteOffDetailGiftOutDto()
                {
                    GoodsID = p.GoodsID,
                    GoodsName = p.GoodsName,
                    GoodsCode = p.GoodsCode,
                    GoodsType = p.GoodsType,
                    Quanity = p.Quanity
                }).ToList();
            }

            // This overwrites the GetQuanity read from the card with the total quantity of the
            // exchanged goods, and it is 0 when there are none.
            entity.GetQuanity = entity.GiftList.Sum(p => p.Quanity);


            //快递信息
            var ExpressList = _MarketingGiftCardExpressRepository.Filter(it => it.CompID == _WorkContext.CompID && it.GiftCardWriteoffID == GiftCardLogID).ToList();
            // When no separate express rows exist, the express fields stored on the log itself
            // become a single entry, but only if ExpressNo is non-blank; otherwise the list stays
            // as returned.
            if (ExpressList == null || !ExpressList.Any())
            {
                if (!string.IsNullOrWhiteSpace(entity.ExpressNo))
                {
                    ExpressList = new List<MarketingGiftCardExpress>();
                    ExpressList.Add(new MarketingGiftCardExpress()
                    {
                        ExpressCode = entity.ExpressCode,
                        ExpressName = entity.ExpressName,
                        ExpressNo = entity.ExpressNo,
                    });
                }
            }

            entity.ExpressList = ExpressList;


            return entity;
        }
    }
}
