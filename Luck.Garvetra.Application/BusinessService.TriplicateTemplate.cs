/*
 * Builds print-ready layouts for two kinds of receipt from the shop's print template.
 * GetTriplicateTemplateMsg keeps only the enabled fields of each section. It writes live values
 * into them from the order log, the member card and level, the operator and the shop, and masks
 * the name and mobile when the template's privacy flag is 1. GetShopTicketTemplateInfo passes the
 * ticket template's sections through. It substitutes a blank logo when the logo is disabled and
 * turns every font size of 8 into 9.
 */
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO;
using System.Linq;

namespace Luck.Garvetra.Application
{
    public partial class BusinessService : ServiceBase
    {
        /// <summary>
        /// 获取三联单打印配置
        /// </summary>
        /// <param name="model">打印数据</param>
        /// <returns>打印模板配置</returns>
        public Luck.Garvetra.Data.TriplicateTemplateConfig GetTriplicateTemplateMsg(OrderLog model)
        {
            var tri = new Luck.Garvetra.Data.TriplicateTemplateConfig();
            var config = this._PrintTemplate.TriplicateTemplate;
            // Only fields whose enable equals 1 reach the result. The ShopName field takes the
            // current shop name from the work context, and other header fields keep their template
            // values.
            var headerList = config.header.Where(p => p.enable == 1);
            foreach (var h in headerList)
            {
                if (h.key == "ShopName")
                {
                    h.value = _WorkContext.ShopName;
                }
            }
            tri.header = headerList.ToList();
            //会员信息
            var memInfo = new MemCardService(_WorkContext).GetByIDHaveDel(model.MemID);
            // If no member is found, even among deleted cards, the whole method returns null, so
            // callers must handle null. The header filled above is then discarded.
            if (memInfo == null)
                return null;
            var topList = config.top.Where(p => p.enable == 1);
            foreach (var t in topList)
            {
                switch (t.key)
                {
                    case "BillCode":
                        {
                            t.value = model.BillCode;
                        }
                        break;
                    case "CreateTime":
                        {
                            // The offsets fit a 14-digit yyyyMMddHHmmss string. Each Insert shifts
                            // later positions, so 4, 7, 10, 14 and 17 fall after the year, month,
                            // day, hour and minute, giving yyyy年MM月dd日 HH:mm:ss.
                            var createtime = model.CreateTime.ToString().Insert(4, "年").Insert(7, "月").Insert(10, "日 ").Insert(14, ":").Insert(17, ":");
                            t.value = createtime;
                        }
                        break;
                    case "CardID":
                        {
                            t.value = memInfo.CardID;
                        }
                        break;
                    case "CardName":
                        {
                            t.value = memInfo.CardName;
                            // When the privacy flag is 1, only the first character of a non-empty
                            // name is kept, followed by two asterisks.
                            if (this.PrintTemplate.IsPrivite == 1)
                            {
                                if (!string.IsNullOrEmpty(memInfo.CardName))
                                    t.value = memInfo.CardName.Substring(0, 1) + "**";
                            }
                        }
                        break;
                    case "LevelName":
                        {
                            var levelInfo = new MemberLevelService(_WorkContext).GetByID(memInfo.LevelID);
                            t.value = levelInfo == null ? string.Empty : levelInfo.LevelName;
                        }
                        break;
                    case "Mobile":
                        {
                            t.value = memInfo.Mobile;
                            if (this.PrintTemplate.IsPrivite == 1)
                            {
                                if (!string.IsNullOrEmpty(memInfo.Mobile))
                                {
                                    // A mobile shorter than 11 characters keeps only its first
                                    // character plus four asterisks. Otherwise characters 0–2 and
                                    // 7–10 are kept, so abcdefghijk becomes abc****hijk, and
                                    // anything past the eleventh character is dropped.
                                    if (memInfo.Mobile.Length < 11)
                                    {
                                        t.value = memInfo.Mobile.Substring(0, 1) + "****";
                                    }
                                    else
                                    {
                                        t.value = memInfo.Mobile.Substring(0, 3) + "****" + memInfo.Mobile.Substring(7, 4);
                                    }
                                }
                            }
                        }
                        break;
                }
            }
            tri.top = topList.ToList();

            // Center fields are filtered but not filled, so they print their template values.
            var centerList = config.center.Where(p => p.enable == 1).ToList();
            tri.center = centerList;
            //底部信息
            var bottomList = config.bottom.Where(p => p.enable == 1).ToList();
            // The operator and the shop are each loaded once before the loop. When either is
            // missing, its fields become empty strings rather than null.
            var userInfo = new MasterService(_WorkContext).GetByID(model.CreateUid);
            var shopInfo = new ShopInfoService(_WorkContext).GetByID(model.ShopID);
            foreach (var b in bottomList)
            {
                switch (b.key)
                {
                    case "UserName":
                        {
                            b.value = userInfo == null ? string.Empty : !string.IsNullOrEmpty(userInfo.UserName) ? userInfo.UserName : "";
                        }
                        break;
                    case "LinkMobile":
                        {
                            b.value = shopInfo == null ? string.Empty : !string.IsNullOrEmpty(shopInfo.LinkMobile) ? shopInfo.LinkMobile : "";
                        }
                        break;
                    case "Address":
                        {
                            b.value = shopInfo == null ? string.Empty : !string.IsNullOrEmpty(shopInfo.Address) ? shopInfo.Address : "";
                        }
                        break;
                    case "Remark":
                        {
                            // The remark is copied as it stands, so the field value may be null.
                            b.value = model.Remark;
                        }
                        break;
                }
            }

            tri.bottom = bottomList;
            // A disabled footer is not copied into the result.
            if (config.footer.enable == 1)
            {
                tri.footer = config.footer;
            }


            return tri;
        }

        /// <summary>
        /// 获取小票打印配置
        /// </summary>
        /// <returns>小票打印模板配置</returns>
        public Luck.Garvetra.Data.TicketTemplateConfig GetShopTicketTemplateInfo()
        {
            var tri = new Luck.Garvetra.Data.TicketTemplateConfig();
            var config = this._PrintTemplate.TicketTemplate;
            // A disabled logo is replaced by a field whose name, key, align and value are all
            // empty strings, so the result always carries a logo object.
            if (config.logo.enable == 1)
            {
                tri.logo = config.logo;
            }
            else
            {
                Luck.Garvetra.Data.TicketField log = new Luck.Garvetra.Data.TicketField() { name = "", key = "", align = "", value = "" };
                tri.logo = log;
            }

            // A disabled QR code is not copied. The sections below are copied without any enable
            // check.
            if (config.qrcode.enable == 1)
            {
                tri.qrcode = config.qrcode;
            }
            tri.header = config.header;
            tri.top = config.top;
            tri.bottom = config.bottom;
            tri.footer = config.footer;
            // Each section is null-checked before its fields are adjusted. Only size 8 changes, so
            // 8 becomes 9 while 10 stays 10. Because these are the template's own lists, the new
            // size is set on the template's field objects as well.
            if (tri.header != null)
            {
                foreach (var item in tri.header)
                {
                    item.size = item.size == 8 ? 9 : item.size;
                }
            }

            if (tri.top != null)
            {
                foreach (var item in tri.top)
                {
                    item.size = item.size == 8 ? 9 : item.size;
                }
            }

            if (tri.bottom != null)
            {
                foreach (var item in tri.bottom)
                {
                    item.size = item.size == 8 ? 9 : item.size;
                }
            }

            if (tri.footer != null)
            {
                tri.footer.size = tri.footer.size == 8 ? 9 : tri.footer.size;
            }

            return tri;
        }
    }
}
