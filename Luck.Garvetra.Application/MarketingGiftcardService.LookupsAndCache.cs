/*
 * Covers gift card lookups, deletion of a card's number section, list retrieval and shipping SMS
 * for write-off records. Every query is filtered by the current company's CompID from
 * _WorkContext. GetOutDtoById calls GetByID, which calls GetAll, which reads the company's cards
 * through GetCacheList and GetList from the repository. GetByID adds resolved shop names, and
 * GetOutDtoById adds the card's sections and a computed last card number. RemoveCacheList drops
 * this company's "MarketingGiftcard:All" cache key.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using Luck.Weixin.DTO;
using Omu.ValueInjecter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
namespace Luck.Garvetra.Application
{
    public partial class MarketingGiftcardService : ServiceBase
    {
        #region 删除指定礼品卡区间段
        /// <summary>
        /// 删除指定礼品卡区间段
        /// </summary>
        public ToResultJson DelSectionNo(string Id)
        {
            var model = new ToResultJson();
            // Matching on both CompID and Id means a section id that belongs to another company
            // deletes nothing.
            _MarketingGiftcardSectionRepository.Delete(x => x.CompID == _WorkContext.CompID && x.Id == Id);
            // Commit's result gives status 1 or 0, which maps to code "000000" on success or
            // "009902" on failure.
            model.status = _UnitOfWork.Commit() ? 1 : 0;
            if (model.status == 1)
            {
                return new ToResultJson(1, "000000");
            }
            return new ToResultJson(0, "009902");
        }
        #endregion
        #region 根据ID获取礼品卡信息
        /// <summary>
        /// 获取
        /// </summary>
        public MarketingGiftcard GetByID(string id)
        {
            MarketingGiftcard model = this.GetAll().FirstOrDefault(p => p.Id == id);
            if (model == null) return null;

            // A null ShopNames becomes "" so that the Length check and the += below work; any
            // existing text stays as a prefix.
            if (string.IsNullOrEmpty(model.ShopNames)) model.ShopNames = "";
            if (!string.IsNullOrWhiteSpace(model.ShopIds))
            {
                string[] shopIdArr = model.ShopIds.SplitRemoveEmpty(",");
                // All shops are loaded once, and each id is then searched in memory.
                List<ShopInfo> shopList = new ShopInfoService(_WorkContext).GetAll();
                foreach (string shopId in shopIdArr)
                {
                    // The "、" separator goes only between names, so ids "a,b" for shops X and Y
                    // give "X、Y".
                    if (model.ShopNames.Length > 0)
                    {
                        model.ShopNames += "、";
                    }
                    // DefaultIfEmpty yields null for an id with no matching shop, so nothing
                    // follows the separator for that id.
                    model.ShopNames += shopList.Where(it => it.Id == shopId).Select(it => it.ShopName).DefaultIfEmpty().FirstOrDefault();
                }
            }
            return model;
        }
        /// <summary>
        /// 根据ID获取输出DTO
        /// </summary>
        public GiftCardSectionDto GetOutDtoById(string id)
        {
            // GetByID may return null. No DTO is then built and null is returned.
            var model = this.GetByID(id);
            if (model == null) return null;
            var outDto = new GiftCardSectionDto();
            outDto.InjectFrom(model);

            // Sections are fetched by company and card id and sorted by StartNum; when there are
            // none, an empty list is set, so SectionList is never null.
            List<MarketingGiftcardSection> sectionList = this._MarketingGiftcardSectionRepository.Get(x => x.CompID == _WorkContext.CompID && x.GiftCardID == outDto.Id, null, true);
            if (sectionList != null && sectionList.Count > 0)
            {
                outDto.SectionList = sectionList.OrderBy(x => x.StartNum).ToList();
            }
            else
            {
                outDto.SectionList = new List<MarketingGiftcardSection>();
            }
            if (outDto.GiftNoStr.IsNullOrWhiteSpace())
            {
                // A blank starting number is treated as "0".
                outDto.GiftNoStr = "0";
            }
            // maxLen is the longer of the two digit strings; for GiftNoStr "0100" and CodeNumber
            // 50 it is 4.
            var maxLen = outDto.GiftNoStr.Length > model.CodeNumber.ToString().Length ? outDto.GiftNoStr.Length : model.CodeNumber.ToString().Length;
            // Last number = start + count - 1; for that example 100 + 50 - 1 = 149, which PushZero
            // formats to maxLen.
            outDto.GiftNo = (outDto.GiftNoStr.ToInt() + model.CodeNumber - 1).PushZero(maxLen);
            outDto.GiftNoLen = maxLen;
            return outDto;
        }
        #endregion

        #region 获取信息
        /// <summary>
        /// 获取
        /// </summary>
        public List<MarketingGiftcard> GetAll(bool includeDelete = false)
        {
            // With includeDelete, soft-deleted cards (IsDelete != 0) are included; otherwise only
            // cards with IsDelete == 0 are returned.
            if (includeDelete)
            {
                return GetCacheList();
            }
            return GetCacheList().Where(p => p.IsDelete == 0).ToList();
        }
        #endregion
        #region 删除缓存
        /// <summary>
        /// 删除缓存
        /// </summary>
        public void RemoveCacheList()
        {

            // The key uses the lower-cased company code, so CompCode "ABC" gives
            // "abc:MarketingGiftcard:All".
            LuckCache.CacheInstance.Remove(string.Format("{0}:MarketingGiftcard:All", _WorkContext.CompCode.ToLower()));
        }

        #endregion

        #region 获取赠送信息
        /// <summary>
        /// 获取缓存列表
        /// </summary>
        private List<MarketingGiftcard> GetCacheList()
        {
            return GetList();
        }

        /// <summary>
        /// 获取列表
        /// </summary>
        private List<MarketingGiftcard> GetList()
        {
            return _MarketingGiftcardRepository.Get(p => p.CompID == _WorkContext.CompID, null, false);
        }
        #endregion


        /// <summary>
        /// 发送核销短信
        /// </summary>
        /// <param name="newlist"></param>
        public void SenSMS(List<MarketingGiftCardWriteOffLog> newlist)
        {
            // The "FHTX" template and the company's consume config are read once before the loop,
            // not once per record.
            var msgT = new SMSMsgTemplateService(_WorkContext).GetTemplateMsg("FHTX");
            var sysConsume = _SysConsumeConfigRepository.Find(p => p.CompID == _WorkContext.CompID);
            foreach (var s in newlist)
            {
                // An SMS goes out only if the account has SMS state, system SMS is on, the
                // template exists and is enabled, and the record has a consignee mobile; other
                // records are skipped.
                if (_WorkContext.SmsState > 0
                     && sysConsume.IsSystemSMS == 1
                     && msgT != null
                     && msgT.IsAble == 1
                     && !string.IsNullOrEmpty(s.ConsigneeMobile))
                {
                    IDictionary<string, string> keyValuePairs = new Dictionary<string, string>();
                    // These keys fill the named placeholders of the "FHTX" template for each
                    // record.
                    keyValuePairs.Add("收货人姓名", s.ConsigneeName);
                    keyValuePairs.Add("快递公司", s.ExpressName);
                    keyValuePairs.Add("快递单号", s.ExpressNo);
                    new SmsSendHelper(_WorkContext).SendSysSMS("FHTX", keyValuePairs, s.ConsigneeMobile);
                }
            }
        }
    }
}
