/*
 * Builds the latest card-swipe list for the current company and shop: the 20 newest swipe log
 * entries are loaded, then the member cards and operator users they point to are fetched by their
 * collected ids. Each log entry is matched in memory to its member and user and turned into a DTO.
 */
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain.Entities;
using System.Collections.Generic;
using System.Linq;

namespace Luck.Garvetra.Application
{
    public partial class MemCardService
    {
        public ToResultJson MemberSwingCardTop20()
        {
            ToResultJson re = new ToResultJson();
            List<ShopSwingCardLogDto> shopSwingCardLogDtos = new List<ShopSwingCardLogDto>();
            // Filtering by the work context's company and shop before ordering makes Take(20)
            // return this shop's 20 newest swipes only.
            var top20 = _MemberSwingCardLogRepository.GetAll().Where(p => p.CompID == _WorkContext.CompID && p.ShopID == _WorkContext.ShopID)
                .OrderByDescending(p => p.CreateTime).Take(20).ToList();
            if(top20 != null && top20.Any())
            {
                // Ids may repeat when one member swiped several times; Contains still loads each
                // record once.
                var ids_mem = top20.Select(p => p.MemID).ToList();//会员id
                var ids_user = top20.Select(p => p.CreateUid).ToList();//用户id
                var mem = _MemCardRepository.Get(p => ids_mem.Contains(p.Id));
                var user = _MasterRepository.Get(p => ids_user.Contains(p.Id));
                shopSwingCardLogDtos = new List<ShopSwingCardLogDto>();
                foreach(var item in top20)
                {
                    // An entry whose member or creating user is missing is skipped, so the list
                    // can hold fewer than 20 items, still newest first.
                    var m = mem.Find(p => p.Id == item.MemID);
                    if(m != null && !string.IsNullOrEmpty(m.Id))
                    {
                        var u = user.Find(p => p.Id == item.CreateUid);
                        if(u != null && !string.IsNullOrEmpty(u.Id))
                        {
                            ShopSwingCardLogDto shopSwing = new ShopSwingCardLogDto(); ;
                            shopSwing.CardID = m.CardID;
                            shopSwing.CardName = m.CardName;
                            shopSwing.CreateTime = item.CreateTime.ToString();
                            shopSwing.Mobile = m.Mobile;
                            shopSwing.Point = item.Point;
                            shopSwing.UserName = u.UserName;
                            shopSwingCardLogDtos.Add(shopSwing);
                        }
                    }
                }
            }
            // Reports success even when the list is empty.
            return new ToResultJson(1, "000000", "操作成功", shopSwingCardLogDtos);
        }
    }
}
