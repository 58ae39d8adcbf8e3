/*
 * Checks a member's card number, mobile, plate number, identity code and card face number for
 * duplicates in the current company. It also lists members whose birthday month and day fall
 * within the next few days, and ties WeChat OpenIDs to member cards by writing WxMember records
 * and the card's IsBindWeChat flag. Finally, it assembles a dynamic print message for a
 * card-selling order. Every query is scoped by _WorkContext.CompID. The binding methods queue
 * repository changes and then call _UnitOfWork.Commit, whose result becomes the returned status.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Common.Extensions;
using System.Data;
using Luck.Garvetra.Data;
using Omu.ValueInjecter;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 会员应用服务实现
    /// </summary>
    public partial class MemCardService : ServiceBase
    {

        #region 通用事务中的会员逻辑

        /// <summary>
        /// 会员基础信息验证
        /// </summary>
        /// <param name="">会员信息</param>
        /// <param name="isEdit">是否修改，即验证是否在新增会员之查询手机号是否重复,创建时传入false,修改时传入true</param>
        /// <returns></returns>
        private ToResultJson MemberBaseIsExist(string cardId, string mobile,string plateNumber,string identityCode,string outCardID,string memberId, bool isEdit = true)
        {
            // Checks run in a fixed order and return at the first conflict. A card number clashes
            // with another member's CardID, with another member's OutCardID, or with any
            // non-deleted daughter card's DauCardID. Matches on memberId are excluded so an edited
            // member does not clash with itself.
            if (!string.IsNullOrEmpty(cardId))//验证卡号是否重复
            {
                if (_MemCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.CardID == cardId && p.Id!=memberId && p.IsDelete == 0))
                {
                    return new ToResultJson(0, "210001");
                }
                if (_MemCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.OutCardID == cardId && p.Id != memberId && p.IsDelete == 0))
                {
                    return new ToResultJson(0, "210001", "此卡号与系统已有会员卡面号重复");
                }
                // Daughter-card checks do not exclude memberId, so any live daughter card with
                // this number is a conflict.
                if (_MemberDaughterCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.DauCardID == cardId))
                {
                    return new ToResultJson(0, "210001", "此卡号已经在系统子卡信息中存在");
                }
            }
            if (!string.IsNullOrEmpty(mobile))//验证手机号码是否重复
            {
                // The settings are loaded whenever a mobile is given, but they are only read in
                // the edit branch.
                var sysArgumentInfo = new SysArgumentService(_WorkContext).GetCacheByCompID(false);
                // On create (isEdit false), mobile uniqueness is enforced unconditionally. On
                // edit, it is enforced only when IsAllowPhoneRepeat is 0, so a company allowing
                // repeats can save a shared mobile.
                if (!isEdit)
                {
                    if (_MemCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.Mobile == mobile && p.Id != memberId && p.IsDelete == 0))
                    {
                        return new ToResultJson(0, "210002");
                    }
                    if (_MemberDaughterCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.DauMobile == mobile))
                    {
                        return new ToResultJson(0, "210002", "此手机号已经在系统子卡信息中存在");
                    }

                }
                else//如果是通过设置传过来的编辑请求则不更加系统设置字段校验
                {
                    if (sysArgumentInfo.IsAllowPhoneRepeat == 0)
                    {
                        if (_MemCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.Mobile == mobile && p.Id != memberId && p.IsDelete == 0))
                        {
                            return new ToResultJson(0, "210002");
                        }
                        if (_MemberDaughterCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.DauMobile == mobile))
                        {
                            return new ToResultJson(0, "210002", "此手机号已经在系统子卡信息中存在");
                        }
                    }
                }
            }
            if (!string.IsNullOrEmpty(plateNumber))//验证车牌号是否重复
            {
                if (_MemCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.PlateNumber == plateNumber && p.Id != memberId && p.IsDelete == 0))
                {
                    return new ToResultJson(0, "210003");
                }
                if (_MemberDaughterCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.PlateNumber == plateNumber && p.IsDelete == 0))
                {
                    return new ToResultJson(0, "210003", "此车牌号已经在系统子卡信息中存在");
                }
            }
            // The identity code is compared with main member cards only, not with daughter cards.
            if (!string.IsNullOrEmpty(identityCode))//验证身份证是否重复
            {
                if (_MemCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.IdentityCode == identityCode && p.Id != memberId && p.IsDelete == 0))
                {
                    return new ToResultJson(0, "210004");
                }
            }
            // The face number gets the mirror of the card-number checks. It is compared with other
            // members' OutCardID, then their CardID, then daughter DauCardID, so the two numbering
            // spaces cannot overlap.
            if (!string.IsNullOrEmpty(outCardID))//验证会员卡实体卡卡号是否重复
            {
                if (_MemCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.OutCardID == outCardID && p.Id != memberId && p.IsDelete == 0))
                {
                    return new ToResultJson(0, "210006");
                }
                if (_MemCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.CardID == outCardID && p.Id != memberId && p.IsDelete == 0))
                {
                    return new ToResultJson(0, "210001", "此卡面号与系统已有会员卡号重复");
                }
                if (_MemberDaughterCardRepository.Contains(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.DauCardID == outCardID))
                {
                    return new ToResultJson(0, "210006", "此卡面号已经在系统子卡信息中存在");
                }
            }
            // Status 1 with code "000000" means no field conflicted; fields left empty are skipped
            // entirely.
            return new ToResultJson(1, "000000");
        }



        #endregion 通用事务中的会员逻辑

     

       

        #region 生日管理相关


        
        /// <summary>
        /// 查询出生日提醒会员列表
        /// </summary>
        /// <param name="page">页码</param>
        /// <param name="rows">行数</param>
        /// <param name="total">总记录数返回</param>
        /// <returns>会员列表</returns>
        public List<BirthDto> GetBirthList(int page, int rows, out int total,int type)
        {
            var dateTime = DateTime.Now;
            // The window length is picked from type: 1 gives 3 days, 2 gives 7 days, and any other
            // value gives 1 day (today only).
            var dayNum = 1;
            if (type == 1)
            {
                dayNum = 3;
            }
            else if (type == 2)
            {
                dayNum = 7;
            }
            // Arrays of length 7 fit the largest window, and only the first dayNum slots are
            // filled and read.
            DateTime[] dayArry = new DateTime[7];
            for (int i = 0; i < dayNum; i++)
            {
                dayArry[i] = dateTime.AddDays(i);
            }
            ChineseLunisolarCalendar chineseclendar = new ChineseLunisolarCalendar();
            int[] birthDayMonthArry = new int[7];
            int[] birthDayDayArry = new int[7];
            //声明一个StringBuilder类对象
            StringBuilder sb = new StringBuilder();
            //添加条件表达式 使用 "or" 连接条件表达式
            for (var i = 0; i < dayNum; i++)
            {
                birthDayMonthArry[i] = dayArry[i].Month;
                birthDayDayArry[i] = dayArry[i].Day;
                // The first condition has no leading "or", so a window of today plus tomorrow from
                // 31 December yields "(BirthdayMonth = 12 and BirthdayDay = 31) or (BirthdayMonth
                // = 1 and BirthdayDay = 1)". AddDays handles month and year rollover.
                if (i == 0)
                {
                    sb.AppendFormat(" (BirthdayMonth = {0} and BirthdayDay = {1}) ", birthDayMonthArry[i], birthDayDayArry[i]);
                }
                else
                {
                    sb.AppendFormat(" or (BirthdayMonth = {0} and BirthdayDay = {1}) ", birthDayMonthArry[i], birthDayDayArry[i]);
                }
            }
            var whereShopCodeSql = ""; //会员限制门店
            // When the current shop differs from MShopID, results are narrowed to members of that
            // shop; otherwise all shops in the company are listed.
            if (_WorkContext.ShopID != _WorkContext.MShopID) whereShopCodeSql = " AND ShopId=@ShopID"; //会员限制门店
            // Page 0 and page 1 both start at offset 0. Page 3 with 20 rows gives "LIMIT 40, 20".
            var limitsql = string.Format("  LIMIT {0}, {1}  ", page == 0 ? 0 : (page - 1) * rows, rows);
            // SQL_CALC_FOUND_ROWS lets the following FOUND_ROWS() statement report the full match
            // count ignoring LIMIT, which comes back through total. Members with a zero birthday
            // month or day are left out.
            var sql = string.Format(@"SELECT SQL_CALC_FOUND_ROWS * FROM tbl_member_card
            WHERE ({0}) AND BirthdayMonth<>0 AND BirthdayDay<>0 AND CompID=@CompID {2} AND IsDelete=0 and CardID!='0000'  {1};  SELECT FOUND_ROWS() as total;", sb, limitsql, whereShopCodeSql);
            // Only the identity, contact and birthday fields of each card are copied into
            // BirthDto.
            return _GarvetraDapperHelper.Instance.GetPaged<MemCard>(sql, out total, new { ShopID = _WorkContext.ShopID, CompID = _WorkContext.CompID }).Select(m => new BirthDto()
            {
                Id = m.Id,
                CardName = m.CardName,
                Mobile = m.Mobile,
                Sex = m.Sex,
                BirthdayType = m.BirthdayType,
                BirthdayYear = m.BirthdayYear,
                BirthdayMonth = m.BirthdayMonth,
                BirthdayDay = m.BirthdayDay
            }).ToList();
        }
        #endregion

        #region 微信关注和取关事件

        /// <summary>
        /// 绑定公众号和小程序OpenID
        /// </summary>
        /// <param name="inputDto"></param>
        /// <returns></returns>
        public ToResultJson BindMpMemCardOpenID(MemCardInputDto inputDto,int Register=0)
        {
            // The result starts at status 0 with an empty code; only status is changed afterwards.
            var memCardResult = new ToResultJson(0, "");
            // The input's Mobile value is compared with both CardID and Mobile, so either a card
            // number or a phone number finds the member.
            var memInfo = _MemCardRepository.Single(p => p.CompID == _WorkContext.CompID && (p.CardID == inputDto.Mobile || p.Mobile == inputDto.Mobile) && p.IsDelete == 0, true);
            if (memInfo != null)
            {
                // For AppType 1, when Register is 0, any existing record for this AppID and OpenID
                // is removed before the new one is added. This leaves the OpenID tied to a single
                // member in that app.
                if(inputDto.AppType == 1 && Register == 0)
                {
                    var oldwxmember = _Wx_memberRepository.Single(p => p.AppID == inputDto.AppID && p.CompID == _WorkContext.CompID && p.OpenID == inputDto.OpenID && p.AppType == inputDto.AppType, true);
                    if (oldwxmember != null)//查询有无存在微信关注记录
                    {
                        //取消原关注会员解除绑定
                        var memInfo2 = _MemCardRepository.Single(p => p.Id == oldwxmember.MemID, true);
                        // The previous owner's flag is cleared only when it is a different member.
                        // If it is the same member, the flag is set back to 1 just below.
                        if (memInfo2 != null && memInfo.Id != memInfo2.Id)
                        {
                            _GarvetraDapperHelperWrite.Instance.Update("update tbl_member_card set IsBindWeChat=0 where Id=@Id", new { Id = memInfo2.Id });
                        }
                        //解除绑定
                        _Wx_memberRepository.Delete(oldwxmember);
                    }
                }
               
                //绑定关注
                var wemember = new WxMember();
                // A new WxMember is created on every call with a found member. For other AppTypes,
                // or when Register is non-zero, no earlier record is removed first.
                wemember.Id = IdWorker.Current.nextId();
                wemember.AppType = inputDto.AppType;
                wemember.AppID = inputDto.AppID;
                wemember.OpenID = inputDto.OpenID;
                wemember.MemID = memInfo.Id;
                wemember.CreateTime = DateTime.Now.ToLongValue();
                wemember.CompID = _WorkContext.CompID;
                _Wx_memberRepository.Create(wemember);
                 // The flag updates go through the write Dapper helper rather than through
                 // _MemCardRepository.
                 _GarvetraDapperHelperWrite.Instance.Update("update tbl_member_card set IsBindWeChat=1 where Id=@Id", new { Id = memInfo.Id });        
            }
            // Commit is called even when no member matched, and status is 1 whenever it succeeds,
            // including that case.
            memCardResult.status = _UnitOfWork.Commit() ? 1 : 0;
            return memCardResult;
        }
        /// <summary>
        /// 解除绑定会员公众号和小程序OpenID
        /// </summary>
        /// <param name="inputDto">绑定信息</param>
        /// <param name="memInfo">原会员</param>
        /// <param name="newMemCard">新绑定会员</param>
        /// <returns></returns>
        public ToResultJson UnBindMpMemCardOpenID(MemCardInputDto inputDto,MemCard memInfo, MemCard newMemCard)
        {
            var memCardResult = new ToResultJson(0, "");
            if (memInfo != null)
            {
                // For AppType 1, every record in this app that matches either the OpenID or the
                // old member's Id is deleted. This clears both sides of any earlier binding.
                if(inputDto.AppType == 1)
                {
                    if (_Wx_memberRepository.Contains(p => p.AppID == inputDto.AppID && p.CompID == _WorkContext.CompID && (p.OpenID == inputDto.OpenID || p.MemID==memInfo.Id) && p.AppType == 1))
                    {
                        //解除绑定
                        _Wx_memberRepository.Delete(p => p.AppID == inputDto.AppID && p.CompID == _WorkContext.CompID && (p.OpenID == inputDto.OpenID || p.MemID==memInfo.Id) && p.AppType == 1);
                    }
                }
            

                // The old member's flag is reset only when it is not the new member. Otherwise the
                // new member's flag is set to 1 below.
                if (memInfo.Id != newMemCard.Id)
                {
                    memInfo.IsBindWeChat = 0;
                    _MemCardRepository.Update(memInfo);
                }
               
                //绑定关注
                var wemember = new WxMember();
                wemember.Id = IdWorker.Current.nextId();
                wemember.AppType = inputDto.AppType;
                wemember.AppID = inputDto.AppID;
                wemember.OpenID = inputDto.OpenID;
                // newMemCard is read without a null check, so it is expected to be non-null
                // whenever memInfo is non-null.
                wemember.MemID = newMemCard.Id;
                wemember.CreateTime = DateTime.Now.ToLongValue();
                wemember.CompID = _WorkContext.CompID;
                _Wx_memberRepository.Create(wemember);
                newMemCard.IsBindWeChat = 1;
                _MemCardRepository.Update(newMemCard);
            }
            // Unlike BindMpMemCardOpenID, this method also fills msg from the commit outcome.
            memCardResult.status = _UnitOfWork.Commit() ? 1 : 0;
            memCardResult.msg = memCardResult.status == 1 ? "操作成功" : "操作失败";
            return memCardResult;
        }


        /// <summary>
        /// The single argument is compared with both CardID and Mobile among the company's
        /// non-deleted members.
        /// </summary>
        public MemCard GetByCardIdOrMobile(string mobile)
        {
            return _MemCardRepository.Find(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && (p.CardID == mobile || p.Mobile == mobile));
        }

        /// <summary>
        /// The result is 1 if at least one AppType 1 binding exists for the member in the given app
        /// and 0 otherwise; it is not a count of records.
        /// </summary>
        public int GetwxMemberCount(string MemId,string AppID)
        {
            if (_Wx_memberRepository.Contains(p => p.CompID == _WorkContext.CompID && p.MemID == MemId && p.AppType == 1 && p.AppID == AppID))
            {
                return 1;
            }
            return 0;
        }

        #endregion 微信关注事件



        #region 动态创建
        /// <summary>
        /// 动态创建会员办卡订单票据消息
        /// </summary>
        /// <param name="memInfo">会员信息</param>
        /// <param name="cardOrder">会员办卡订单</param>
        /// <returns></returns>
        public dynamic CreateSellingCardTicketMsg(MemCard memInfo, SellingCardOrder cardOrder, bool IsRest = false)
        {
            // ExpandoObject lets callers read order, template, memId, memCardId, OrderID and
            // OrderType as dynamic members.
            dynamic msgMap = new System.Dynamic.ExpandoObject();
            //订单数据
            var order = new MemCardOrderPrintOutputDto();
            if (cardOrder!=null)
            {
                // InjectFrom copies the order's properties into the print DTO where the names
                // match.
                order.InjectFrom(cardOrder);
            }
            // The order's payment rows are fetched by the order Id within the current company.
            var paylist = _OrderPaymentRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderID == cardOrder.Id);//订单支付方式
            var allPaymentList = new CustomPaymentTypeService(_WorkContext).AllPaymentList();
            var paymentPrintOutputDtoList = new List<OrderPaymentPrintOutputDto>();
            foreach (var item in paylist)
            {
                // Each payment code is resolved to its display name through the full custom
                // payment list. Payments whose code is not in that list are dropped from the
                // printout, and amounts pass through RemoveZeroNum.
                var pay = allPaymentList.FirstOrDefault(p => p.PaymentCode == item.PaymentCode);
                if (pay != null)
                {
                    paymentPrintOutputDtoList.Add(new OrderPaymentPrintOutputDto()
                    {
                        PaymentName = pay.PaymentName,
                        PayAmount = item.PayAmount.RemoveZeroNum(),
                        PayContent = item.PayContent
                    });
                }
            }
            order.Payments = paymentPrintOutputDtoList;
            //模板数据
            msgMap.order = order;
            // The template text is built separately from the same member and order, with IsRest
            // passed through unchanged.
            msgMap.template = GetSellingCardTicketTemplateMsg(memInfo, cardOrder, IsRest);
            msgMap.memId = memInfo.Id;
            msgMap.memCardId = memInfo.CardID;
            msgMap.OrderID = cardOrder.Id;//订单Id
            msgMap.OrderType = cardOrder.OrderType;//订单类型
            return msgMap;
        }
        #endregion
    }
}
