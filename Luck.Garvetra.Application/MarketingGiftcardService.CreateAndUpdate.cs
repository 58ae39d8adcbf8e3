/*
 * Manages gift card definitions for the current company: creating, editing, changing their state,
 * deleting, listing them and generating their card codes. Create and Update copy the input onto an
 * entity, reject a name already used by another live card, normalise the encoding and member-level
 * fields, rebuild the attached gift-goods rows from the JSON in GoodsIds, and save everything with
 * one _UnitOfWork.Commit(). CheckCode stops sequential code ranges from overlapping.
 * BatchGiftCardLog works only while a card is in state 3: it writes one log row per code and then
 * moves the card to state 0. UpdateState instead runs raw SQL on the write connection, and Create,
 * Update, UpdateState and Delete each write an operation log carrying the outcome.
 */
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    public partial class MarketingGiftcardService : ServiceBase
    {
        public MarketingGiftcardService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            // Every repository is built on the same unit-of-work write and read contexts, which is
            // why the methods below stage entities across several repositories and then call
            // _UnitOfWork.Commit() only once.
            _MarketingGiftcardRepository = new MarketingGiftcardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MarketingGiftcardLogRepository = new MarketingGiftcardLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MoneyLogRepository = new MoneyLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberAccountRepository = new MemberAccountRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemCardRepository = new MemCardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _SMSMsgTemplateRepository = new SMSMsgTemplateRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _SysConsumeConfigRepository = new SysConsumeConfigRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MarketingGiftcardSectionRepository = new MarketingGiftcardSectionRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsInfoRepository = new GoodsInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsStockRepository = new GoodsStockRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsStockChangeLogRepository = new GoodsStockChangeLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ShopInfoRepository = new ShopInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MarketingGiftCardGiftRepository = new MarketingGiftCardGiftRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MarketingGiftCardLogDetailRepository = new MarketingGiftCardLogDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MarketingGiftCardWriteOffLogRepository = new MarketingGiftCardWriteOffLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MarketingGiftCardWriteOffDetailRepository = new MarketingGiftCardWriteOffDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MarketingGiftCardWriteOffFreightLogRepository = new MarketingGiftCardWriteOffFreightLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MarketingGiftCardExpressRepository = new MarketingGiftCardExpressRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // Two Dapper helpers are kept: this one uses the read connection string and the next
            // one the write connection string, which UpdateState uses for its direct SQL.
            _GarvetraDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ReadConnectString);
            _WriteGarvetraDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql, _WorkContext.ConnectString);
        }
        /// <summary>
        /// 新增礼品卡
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Create(MarketingGiftcardInputDto inputDto)
        {
            var result = new ToResultJson();
            var model = new MarketingGiftcard();
            model.InjectFrom(inputDto);
            // The id is assigned before the gift rows are built, because each gift row stores it
            // as GiftCardID.
            model.Id = IdWorker.Current.nextId();

            // The name must be unique only among cards of the same company that are not flagged
            // deleted, so a deleted card's name can be used again.
            if (_MarketingGiftcardRepository.Contains(m => m.CompID == _WorkContext.CompID && m.IsDelete == 0 && m.GiftCardName == model.GiftCardName))
            {
                return new ToResultJson(0, "009902", "礼品卡名称重复");
            }

            // A new card always starts in state 3. BatchGiftCardLog generates codes only from this
            // state, and CheckCode is run below only in this state.
            model.GiftCardState = 3;
            // EncodingRule 0 means codes are drawn at random by GetGiftCode, so the start code is
            // zeroed. Any other rule uses a numeric range that begins at InitialCodeStr.
            if (model.EncodingRule == 0)
            {
                model.InitialCode = 0;
                model.InitialCodeStr = "0";
            }
            else
            {
                // ToInt(0) falls back to 0 when the text is not numeric, while CheckCode parses
                // the same string with int.Parse.
                model.InitialCode = model.InitialCodeStr.ToInt( 0);

                if (model.GiftCardState == 3)
                {
                    string initialCodeCheck = CheckCode(model);
                    if (!string.IsNullOrWhiteSpace(initialCodeCheck))
                    {
                        return new ToResultJson(0, "009902", initialCodeCheck);
                    }
                }
            }
            // With ActivationLimit 0, no member-level restriction is stored. Otherwise a trailing
            // separator is stripped, so "3,5," is stored as "3,5".
            if (model.ActivationLimit == 0)
            {
                model.MemLevelIDs = "";
            }
            else
            {
                model.MemLevelIDs = model.MemLevelIDs.TrimEnd(',');
            }

            if (!string.IsNullOrWhiteSpace(model.GoodsIds))
            {
                // GoodsIds holds a JSON array of gift goods. Each element becomes one
                // MarketingGiftCardGift row with its own id, linked to this card and the current
                // company.
                List<MarketingGiftCardGiftDto> giftRewards = JsonConvert.DeserializeObject<List<MarketingGiftCardGiftDto>>(model.GoodsIds);
                if (giftRewards != null && giftRewards.Any())
                {
                    List<MarketingGiftCardGift> giftCardGifts = new List<MarketingGiftCardGift>();

                    foreach (var entity in giftRewards)
                    {
                        var reward = new MarketingGiftCardGift
                        {
                            Id = IdWorker.Current.nextId().ToLong(0),
                            GiftCardID = model.Id,
                            GoodsID = entity.GoodsId,
                            GoodsName = entity.GoodsName,
                            GoodsCode = entity.GoodsCode,
                            GoodsType = entity.GoodsType,
                            Quanity = entity.Quanity,
                            IsDelete = 0,
                            CompID = _WorkContext.CompID
                        };
                        giftCardGifts.Add(reward);
                    }
                    // The gift rows are only staged here, so they are saved together with the card
                    // by the single Commit below.
                    _MarketingGiftCardGiftRepository.Create(giftCardGifts);
                }
            }

            model.Create(_WorkContext.User);
            _MarketingGiftcardRepository.Create(model);

            // The log is written whether or not the commit succeeded, and status carries the
            // outcome into it.
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, model, ActionsType.Add, I18n.T("礼品卡", "zh_CN"), $"新增礼品卡【{model.GiftCardName}】", (byte)result.status);

            if (result.status == 1)
            {
                return new ToResultJson(1, Constant.ResultCode_000000);
            }

            return new ToResultJson(0, Constant.ResultCode_009902);
        }

        /// <summary>
        /// Returns an error message when the card's sequential range [InitialCodeStr,
        /// InitialCodeStr + CodeNumber - 1] overlaps the range of another live sequential card of
        /// the company, and an empty string otherwise. int.Parse throws on a non-numeric start
        /// code.
        /// </summary>
        public string CheckCode(MarketingGiftcard model)
        {
            string initialCodeCheck = "";
            var initialCode = int.Parse(model.InitialCodeStr);
            var codeEnding = initialCode + model.CodeNumber - 1;
            // The code length is the longer of the padded start string and the end number. "0098"
            // with CodeNumber 3 ends at 100, and the length is max(3, 4) = 4.
            var codelen = codeEnding.ToString().Length;
            codelen = codelen > model.InitialCodeStr.Length ? codelen : model.InitialCodeStr.Length;
            // The card's own id is excluded, so an updated card is never compared with its stored
            // self.
            var looplist = _MarketingGiftcardRepository.Get(p => p.CompID == _WorkContext.CompID && p.Id != model.Id && p.EncodingRule == 1 && p.IsDelete == 0);
            foreach (var item in looplist)
            {
                if (!string.IsNullOrEmpty(item.InitialCodeStr))
                {
                    var initialCode1 = int.Parse(item.InitialCodeStr);
                    var codeEnding1 = initialCode1 + item.CodeNumber - 1;
                    var codelen1 = codeEnding1.ToString().Length;
                    codelen1 = codelen1 > item.InitialCodeStr.Length ? codelen1 : item.InitialCodeStr.Length;

                    //只有长度相同的时候需要比较
                    if (model.EncodingRule == 1 && codelen1 == codelen)
                    {
                        // This is the closed-interval overlap test. "0098" to 100 against "0100"
                        // to 109 gives 100 >= 100 and 98 <= 109, so it conflicts, and the first
                        // conflict ends the loop.
                        if (codeEnding >= initialCode1 && initialCode <= codeEnding1)
                        {
                            initialCodeCheck = "区间规则已存在";
                            break;
                        }
                    }
                }
            }
            return initialCodeCheck;
        }

        /// <summary>
        /// 修改礼品卡
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson Update(MarketingGiftcardInputDto inputDto)
        {
            ToResultJson result = new ToResultJson();
            MarketingGiftcard model = GetByID(inputDto.Id);
            if (model == null)
            {
                return new ToResultJson(0, Constant.ResultCode_140001);
            }
            // The stored values are deep-copied before the input is injected. The copy supplies
            // the fields that must not change and serves as the "before" side of the operation
            // log.
            var mold = model.DeepCopyByReflect();
            model.InjectFrom(inputDto);
            if (_MarketingGiftcardRepository.Contains(m => m.CompID == _WorkContext.CompID && m.IsDelete == 0 && m.GiftCardName == model.GiftCardName && m.Id != model.Id))
            {
                return new ToResultJson(0, "009902", "礼品卡名称重复");
            }

            // The card type can never be changed by an update.
            model.GiftCardType = mold.GiftCardType;
            // An input state of 4 resets the card to state 3 and lets the new encoding settings
            // from the input take effect. Any other input state is discarded, and the stored
            // state, code settings and count are restored.
            if (model.GiftCardState == 4)
            {
                model.GiftCardState = 3;
            }
            else
            {
                model.GiftCardState = mold.GiftCardState;
                model.GiftNoStr = mold.GiftNoStr;
                model.EncodingRule = mold.EncodingRule;
                model.InitialCode = mold.InitialCode;
                model.InitialCodeStr = mold.InitialCodeStr;
                model.CodeNumber = mold.CodeNumber;
            }
            if (model.EncodingRule == 0)
            {
                model.InitialCode = 0;
            }
            else
            {
                // The range check runs only in state 3, that is, when the code settings were just
                // taken from the input or the card has not yet generated codes.
                if (model.GiftCardState == 3)
                {
                    model.InitialCode = model.InitialCodeStr.ToInt( 0);
                    string initialCodeCheck = CheckCode(model);
                    if (!string.IsNullOrWhiteSpace(initialCodeCheck))
                    {
                        return new ToResultJson(0, "009902", initialCodeCheck);
                    }
                }
            }
            if (model.ActivationLimit == 0)
            {
                model.MemLevelIDs = "";
            }
            else
            {
                model.MemLevelIDs = model.MemLevelIDs.TrimEnd(',');
            }

            // Existing gift rows of the card are removed and recreated from GoodsIds. An empty
            // GoodsIds therefore leaves the card with no gift rows, and removal and recreation are
            // committed together.
            _MarketingGiftCardGiftRepository.Delete(p => p.CompID == _WorkContext.CompID && p.GiftCardID == model.Id);

            if (!string.IsNullOrWhiteSpace(model.GoodsIds))
            {
                List<MarketingGiftCardGiftDto> giftRewards = JsonConvert.DeserializeObject<List<MarketingGiftCardGiftDto>>(model.GoodsIds);
                if (giftRewards != null && giftRewards.Any())
                {
                    List<MarketingGiftCardGift> giftCardGifts = new List<MarketingGiftCardGift>();

                    foreach (var entity in giftRewards)
                    {
                        var reward = new MarketingGiftCardGift
                        {
                            Id = IdWorker.Current.nextId().ToLong(0),
                            GiftCardID = model.Id,
                            GoodsID = entity.GoodsId,
                            GoodsName = entity.GoodsName,
                            GoodsCode = entity.GoodsCode,
                            GoodsType = entity.GoodsType,
                            Quanity = entity.Quanity,
                            IsDelete = 0,
                            CompID = _WorkContext.CompID
                        };
                        giftCardGifts.Add(reward);
                    }
                    _MarketingGiftCardGiftRepository.Create(giftCardGifts);
                }
            }

            model.Modify(_WorkContext.User);
            _MarketingGiftcardRepository.Update(model);

            result.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(mold, model, ActionsType.Modify, I18n.T("礼品卡", "zh_CN"), $"修改礼品卡【{model.GiftCardName}】", (byte)result.status);
            if (result.status == 1)
            {
                return new ToResultJson(1, Constant.ResultCode_000000);
            }

            return new ToResultJson(0, Constant.ResultCode_009902);
        }
        /// <summary>
        /// 修改礼品卡状态
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson UpdateState(MarketingGiftcardStateDto inputDto)
        {
            ToResultJson result = new ToResultJson();
            MarketingGiftcard model = GetByID(inputDto.Id);
            if (model == null)
            {
                return new ToResultJson(0, Constant.ResultCode_140001);
            }
            var mold = model.DeepCopyByReflect();
            // The model is changed in memory only so that the log can compare it with the copy.
            // The SQL below sets the state, modify time and modifying user by itself.
            model.GiftCardState = inputDto.GiftCardState;

            model.Modify(_WorkContext.User);
            List<string> sqlList = new List<string>();
            // String values are escaped with MySqlHelper.EscapeString and null ids become empty
            // strings. The state and company id are numeric values inserted directly.
            string sql = $" update tbl_marketing_giftcard set GiftCardState={inputDto.GiftCardState},ModifyTime={DateTime.Now.ToLongValue()},ModifyUid='{MySqlHelper.EscapeString(_WorkContext.UID ?? "")}' where Id='{MySqlHelper.EscapeString(model.Id ?? "")}' and CompID={_WorkContext.CompID}  ";
            sqlList.Add(sql);
            //如果关闭领取判单，则将自定义卡号改为已完成。
            if (inputDto.GiftCardState == 1 && inputDto.IsOpenGiftCardCode == 2)
            {
                string sql1 = $" update tbl_marketing_giftcard_log set GiftCardState=5 where GiftCardID='{MySqlHelper.EscapeString(model.Id ?? "")}' and CompID={_WorkContext.CompID} ";
                sqlList.Add(sql1);
            }
            // This goes around the unit of work. Status is 1 when Execute returns a positive
            // count.
            result.status = _WriteGarvetraDapperHelper.Instance.Execute(sqlList) > 0 ? 1 : 0;
            CreateLog(mold, model, ActionsType.Modify, I18n.T("礼品卡管理", "zh_CN"), "", (byte)result.status);

            if (result.status == 1)
            {
                return new ToResultJson(1, Constant.ResultCode_000000);
            }

            return new ToResultJson(0, Constant.ResultCode_009902);
        }

        /// <summary>
        /// 删除礼品卡
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ToResultJson Delete(string id)
        {
            ToResultJson result = new ToResultJson();
            MarketingGiftcard model = GetByID(id);
            if (model == null)
            {
                return new ToResultJson(0, Constant.ResultCode_140001);
            }
            // The card itself is handed to Remove and then updated, its gift rows are flagged
            // IsDelete = 1, and its code log rows go through the repository's Delete. All of it is
            // saved by one Commit.
            model.Remove(_WorkContext.User);
            _MarketingGiftcardRepository.Update(model);
            if (_MarketingGiftCardGiftRepository.Contains(p => p.CompID == _WorkContext.CompID && p.GiftCardID == model.Id))
            {
                foreach (var item in _MarketingGiftCardGiftRepository.Get(p => p.CompID == _WorkContext.CompID && p.GiftCardID == model.Id))
                {
                    item.IsDelete = 1;
                    _MarketingGiftCardGiftRepository.Update(item);
                }
            }
            _MarketingGiftcardLogRepository.Delete(p => p.CompID == _WorkContext.CompID && p.GiftCardID == model.Id);
            result.status = _UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, model, ActionsType.Remove, I18n.T("礼品卡管理", "zh_CN"), "", (byte)result.status);

            if (result.status == 1)
            {
                return new ToResultJson(1, Constant.ResultCode_000000);
            }

            return new ToResultJson(0, Constant.ResultCode_009902);
        }

        /// <summary>
        /// 礼品卡分页
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="cardName"></param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<MarketingGiftcardOutputDto> GetByPaged(int page, int rows, string cardName, out int total)
        {
            // After AsEnumerable, the name filter, the count and the paging run in memory on
            // everything that GetAll(false) returns.
            var result = GetAll(false).OrderByDescending(m => m.CreateTime).AsEnumerable();
            if (!string.IsNullOrEmpty(cardName))
            {
                result = result.Where(p => p.GiftCardName.Contains(cardName));
            }
            total = result.Count();
            // Paging is 1-based: page 3 with 20 rows skips 40 and takes 20. Skip treats a negative
            // count as zero, so page 0 returns the first page.
            var results = result.Skip((page - 1) * rows).Take(rows).ToList();
            return results.Select(m => new MarketingGiftcardOutputDto
            {
                Id = m.Id,
                GiftCardName = m.GiftCardName,
                GiftCardType = m.GiftCardType,
                EncodingRule = m.EncodingRule,
                ActivationNum = m.ActivationNum,
                CodeNumber = m.CodeNumber,
                InitialCode = m.InitialCode,
                InitialCodeStr =m.InitialCodeStr,
                GiftCardAmount = m.GiftCardAmount,
                ActivationLimit = m.ActivationLimit,
                MemLevelIDs = m.MemLevelIDs,
                GiftCardRemark = m.GiftCardRemark,
                GiftCardState = m.GiftCardState,
                StartTime =m.StartTime,
                EndTime =m.EndTime,
                CreateTime = m.CreateTime
            }).ToList();
        }

        /// <summary>
        /// Generates CodeNumber code log rows for a card in state 3, moves the card to state 0 and
        /// commits. A missing card, a card in another state, or a code already present in the
        /// company's log rows returns an error.
        /// </summary>
        public ToResultJson BatchGiftCardLog(string giftId)
        {
            var result = new ToResultJson { status = 0 };
            var gift = GetByID(giftId);
            // Every existing code log row of the company is loaded once before the loop, and each
            // new code is checked against this list.
            var loglist = _MarketingGiftcardLogRepository.Get(m => m.CompID == _WorkContext.CompID);
            if (gift != null)
            {
                if (gift.GiftCardState == 3)
                {
                    //生成
                    for (int i = 0; i < gift.CodeNumber; i++)
                    {
                        MarketingGiftcardLog log = new MarketingGiftcardLog();
                        log.GiftCardID = gift.Id;
                        if (gift.EncodingRule == 0)
                        {
                            log.GiftCardCode = GetGiftCode();
                        }
                        else
                        {
                            // Sequential codes come from the integer, padded with leading zeros to
                            // the length of InitialCodeStr. For example, "0098" with CodeNumber 3
                            // gives "0098", "0099" and "0100".
                            log.GiftCardCode = (gift.InitialCode + i).ToString().PadLeft((gift.InitialCodeStr ?? "").Length, '0');
                        }
                       
                        if (loglist.Any(m => m.GiftCardCode == log.GiftCardCode))
                        {
                            // This returns before Commit is reached, so none of the rows staged so
                            // far in this call are saved by this method.
                            return new ToResultJson(0, "009902", $"已存在编码[{log.GiftCardCode}]");
                        }

                        log.GiftCardState = 0;
                        log.CreateUid = _WorkContext.UID;
                        log.CreateTime = DateTime.Now.ToLongValue();
                        log.CompID = _WorkContext.CompID;
                        log.Id = IdWorker.Current.nextId();

                        _MarketingGiftcardLogRepository.Create(log);
                    }
                    // State 0 marks codes as generated, so a second call returns the "state not
                    // supported" error.
                    gift.GiftCardState = 0;
                    _MarketingGiftcardRepository.Update(gift);
                    result.status = (_UnitOfWork.Commit()) ? 1 : 0;
                    if (result.status == 1)
                    {
                        return new ToResultJson(1, Constant.ResultCode_000000);
                    }
                    else
                    {
                        return new ToResultJson(0, Constant.ResultCode_009902);
                    }
                }
                else
                {
                    return new ToResultJson(0, Constant.ResultCode_009902, "礼品卡状态不支持生成卡号");
                }
            }
            return new ToResultJson(0, Constant.ResultCode_009902, "未找到礼品卡");
        }

        public string GetGiftCode()
        {
            string s = "0123456789ABCDEFGHJKLMNPQRSTUVWXYZ";
            string code = "";
            using (var rng = RandomNumberGenerator.Create())
            {
                byte[] buffer = new byte[1];
                // Rejection sampling keeps every symbol equally likely: 256 % 34 = 18, so limit =
                // 238 = 7 × 34, and bytes from 238 to 255 are drawn again instead of wrapping onto
                // the first 18 symbols.
                int limit = 256 - 256 % s.Length;
                for (int j = 0; j < 12; j++)
                {
                    do
                    {
                        rng.GetBytes(buffer);
                    } while (buffer[0] >= limit);
                    code += s[buffer[0] % s.Length];
                }
            }
            return code;
        }
    }

}
