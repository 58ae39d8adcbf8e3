/*
 * Manages a mini-program member's shopping cart within the work context's company, and turns one
 * goods purchase into a mall order. GetShoppingCartList joins cart rows with goods, spec and shelf
 * records, then prices each line with the member level's discount. UpdateShoppingCart and
 * DelShoppingCart change rows and commit the unit of work, then call GetShoppingCartList again so
 * the returned count and money reflect the new cart. ClearShoppingCartList deletes with raw SQL
 * outside the unit of work. CreateOrder prices a single item with the same discount rule as the
 * cart and hands the bill to OrderLogService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.DTO;
using System.Data.Entity;
using System.Linq.Expressions;
using Luck.Garvetra.Domain.Entities;
using Luck.Common.Core;
using Luck.Common.Log4Net;
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Common.Redis;
using Luck.Common.Pay;
using Luck.Garvetra.SMS;
using Luck.Server.Application;
using Luck.Utils.Printer;
using Luck.Garvetra.CacheStrategy.Redis;
using System.Transactions;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 会员商城接口服务
    /// </summary>
    public partial class MPShoppingMallService : BusinessService
    {
        /// <summary>
        /// 获取购物车列表
        /// </summary>
        public List<MPShoppingCartDto> GetShoppingCartList(string openId, string appId)
        {
            // Rows are scoped to the current company and the given openId. An empty cart returns
            // an empty list before any goods, spec or member-level lookups run.
            var shoppingCartList = this._MPShoppingCartRepository.Get(p => p.CompID == this._WorkContext.CompID && p.OpenID == openId);
            if (shoppingCartList == null || !shoppingCartList.Any())
            {
                return new List<MPShoppingCartDto>();
            }
            // Ids are collected once so goods, specs and shelf images load in three batched
            // queries instead of one query per cart row.
            string[] scgoodsIds = shoppingCartList.Select(p => p.GoodsID).ToArray();
            // Deleted goods are filtered out here, so any cart row that points at them is skipped
            // in the loop below.
            var goodsInfoList = this._GoodsInfoRepository.Get(p => p.CompID == this._WorkContext.CompID && p.IsDelete == 0 && scgoodsIds.Contains(p.Id));
            string[] specsIds = shoppingCartList.Where(p => !string.IsNullOrWhiteSpace(p.SpecsID)).Select(p => p.SpecsID).ToArray();
            var goodsSpecsList = this._GoodsSpecsRepository.Get(p => p.CompID == this._WorkContext.CompID && p.IsDelete == 0 && specsIds.Contains(p.Id));
            var mPMallShelvesGoodsInfoList = this._MPMallShelvesGoodsInfoRepository.Get(p => p.CompID == this._WorkContext.CompID && scgoodsIds.Contains(p.GoodsID));
            var wechatMemberService = new WxMemberService(this._WorkContext);
            // A null level means the member has no level record; each line then gets Specials
            // equal to Price further down.
            WeChatMemCardLevelDto wcmcl = wechatMemberService.GetMPMemberLevel(openId, appId);

            //获取分类折扣
            List<ClassDiscountRulesModel> classDiscountRules = new List<ClassDiscountRulesModel>();
            // The literal text "null" is treated the same as an empty rules string, so the
            // classDiscountRules list stays empty.
            if (wcmcl != null && !string.IsNullOrWhiteSpace(wcmcl.ClassDiscountRules) && wcmcl.ClassDiscountRules != "null")
            {
                classDiscountRules = wcmcl.ClassDiscountRules.ToList<ClassDiscountRulesModel>();
            }

            List<MPShoppingCartDto> resultDto = new List<MPShoppingCartDto>();
            foreach (var item in shoppingCartList)
            {
                GoodsSpecs specDetail = null;
                var goodsInfo = goodsInfoList.FirstOrDefault(p => p.Id == item.GoodsID);
                // Rows whose goods are missing or deleted are dropped silently, which also removes
                // them from the totals in UpdateShoppingCart and DelShoppingCart.
                if (goodsInfo == null)
                {
                    continue;
                }
                if (!string.IsNullOrWhiteSpace(item.SpecsID))
                {
                    // If the spec id has no live spec record, specDetail stays null and the
                    // goods-level price and specs name are used.
                    specDetail = goodsSpecsList.FirstOrDefault(s => s.Id == item.SpecsID);
                }
                var mPMallShelvesGoodsInfo = mPMallShelvesGoodsInfoList.FirstOrDefault(p => p.GoodsID == item.GoodsID);
                MPShoppingCartDto dto = new MPShoppingCartDto();

                dto.Id = item.Id;
                dto.CompID = this._WorkContext.CompID;
                dto.CompName = this._WorkContext.CompName;
                dto.GoodsName = goodsInfo.GoodsName;
                dto.GoodsID = goodsInfo.Id;
                dto.Price = goodsInfo.Price;
                dto.Specials = goodsInfo.Specials;
                dto.Number = item.Number;
                dto.SpecsName = string.IsNullOrWhiteSpace(goodsInfo.SpecsName) ? "" : goodsInfo.SpecsName;
                dto.Image = mPMallShelvesGoodsInfo != null ? mPMallShelvesGoodsInfo.GoodImage1 : "";
                if (specDetail != null)
                {
                    // A matched spec overrides the goods price, special price and specs name, so
                    // spec pricing wins over goods pricing.
                    dto.Price = specDetail.Price;
                    dto.Specials = specDetail.Specials;
                    dto.SpecsName = new GoodsSpecsService(this._WorkContext).GetSpecsDetailStr(specDetail.SpecsDetail);
                }
                if (wcmcl != null)
                {
                    // A nonzero Specials is kept as the line's price; only a zero Specials asks
                    // the member service for a level discount price, using Price as the base.
                    if (dto.Specials == 0)
                    {
                        dto.Specials = wechatMemberService.GetMemDiscountPrice(classDiscountRules, wcmcl, goodsInfo.GoodsClass, dto.Price, goodsInfo.IsDiscount, dto.Specials, goodsInfo.MinDiscount);
                    }
                }
                else
                {
                    // Without a member level no discount applies, so Specials is set to Price and
                    // totals use full price.
                    dto.Specials = dto.Price;
                }
                resultDto.Add(dto);
            }
            return resultDto;
        }

        /// <summary>
        /// 清空购物车
        /// </summary>
        public ToResultJson ClearShoppingCartList(string openId)
        {
            ToResultJson toResultJson = new ToResultJson();
            // The openId is escaped and a null becomes an empty string, while CompID is formatted
            // in directly. The delete runs at once through Dapper, not through the unit of work.
            string cSql = string.Format(@"DELETE FROM mp_shopping_cart WHERE CompID={0} and OpenID='{1}' ", this._WorkContext.CompID, MySql.Data.MySqlClient.MySqlHelper.EscapeString(openId ?? string.Empty));
            // Status is 1 only when at least one row was deleted, so clearing an already empty
            // cart reports the failure code 009902.
            toResultJson.status = new MySqlDapperRepository(this._WorkContext.ConnectString).Delete(cSql) > 0 ? 1 : 0;

            if (toResultJson.status == 1)
            {
                toResultJson.code = "000000";
                toResultJson.msg = "清空购物车成功";
            }
            else
            {
                toResultJson.code = "009902";
                toResultJson.msg = "清空购物车失败";
            }
            return toResultJson;
        }

        /// <summary>
        /// 修改购物车商品数量
        /// </summary>
        public ToResultJson UpdateShoppingCart(MPShoppingCartFilterDto inputDto)
        {
            ToResultJson toResultJson = new ToResultJson();

            // The row must match company, openId and cart id together, so a cart id that belongs
            // to another member yields 009905.
            var shoppingCart = this._MPShoppingCartRepository.Single(p => p.CompID == this._WorkContext.CompID && p.OpenID == inputDto.OpenID && p.Id == inputDto.ShoppingCartID, true);
            if (shoppingCart == null || string.IsNullOrWhiteSpace(shoppingCart.Id))
            {
                return new ToResultJson(0, "009905", "购物车商品信息不存在");
            }
            // A quantity of zero or less removes the row instead of storing that number.
            if (inputDto.Number <= 0)
            {
                this._MPShoppingCartRepository.Delete(shoppingCart);
            }
            else
            {
                shoppingCart.Number = inputDto.Number;
                this._MPShoppingCartRepository.Update(shoppingCart);
            }

            // The totals below are computed whether or not the commit succeeded; only the code and
            // message depend on status.
            toResultJson.status = this._UnitOfWork.Commit() ? 1 : 0;

            var goodsList = GetShoppingCartList(inputDto.OpenID, inputDto.AppID);
            int number = goodsList.Sum(p => p.Number);
            decimal money = goodsList.Sum(p => p.Number * p.Specials);
            // If the discounted total is zero or negative, the total falls back to Number times
            // Price for every line.
            if (money <= 0)
            {
                money = goodsList.Sum(p => p.Number * p.Price);
            }
            toResultJson.data = new { number, money };
            if (toResultJson.status == 1)
            {
                toResultJson.code = "000000";
                toResultJson.msg = "修改购物车商品数量成功";
            }
            else
            {
                toResultJson.code = "009902";
                toResultJson.msg = "修改购物车商品数量失败";
            }
            return toResultJson;
        }

        /// <summary>
        /// 删除购物车商品
        /// </summary>
        public ToResultJson DelShoppingCart(string openId, string appId, string shoppingCartId)
        {
            ToResultJson toResultJson = new ToResultJson();
            // Ids are separated by semicolons, so "a;b" deletes two rows. The openId and company
            // filter ignores ids that belong to other members.
            string[] ids = shoppingCartId.Split(';').ToArray();
            this._MPShoppingCartRepository.Delete(p => p.CompID == this._WorkContext.CompID && p.OpenID == openId && ids.Contains(p.Id));
            toResultJson.status = this._UnitOfWork.Commit() ? 1 : 0;

            // The totals are recomputed from the fresh cart with the same fallback rule as
            // UpdateShoppingCart.
            var goodsList = GetShoppingCartList(openId, appId);
            int number = goodsList.Sum(p => p.Number);
            decimal money = goodsList.Sum(p => p.Number * p.Specials);
            if (money <= 0)
            {
                money = goodsList.Sum(p => p.Number * p.Price);
            }
            toResultJson.data = new { number, money };
            if (toResultJson.status == 1)
            {
                toResultJson.code = "000000";
                toResultJson.msg = "删除购物车商品成功";
            }
            else
            {
                toResultJson.code = "009902";
                toResultJson.msg = "删除购物车商品失败";
            }
            return toResultJson;
        }

        /// <summary>
        /// 生成订单
        /// </summary>
        public ToResultJson CreateOrder(MPCreateOrderLogDto inputDto)
        {
            ToResultJson toResultJson = new ToResultJson();

            // A missing member is replaced by an empty DTO so the order is still built, with MemID
            // taken from that empty object.
            var member = new WxMemberService(_WorkContext).GetPersonalInfo(inputDto.OpenID, inputDto.AppID);
            if (member == null)
            {
                member = new WeChatMemCardDto();
            }
            var goodsInfo = _GoodsInfoRepository.Single(p => p.CompID == _WorkContext.CompID && p.Id == inputDto.GoodsID && p.IsDelete == 0, true);
            if (goodsInfo == null || string.IsNullOrWhiteSpace(goodsInfo.Id))
            {
                return new ToResultJson(0, "009905", "商品信息不存在");
            }
            // The goods must also be on a shelf with ShelvesStatus 1; otherwise the call answers
            // that the item is off the shelf.
            var shelvesGoods = this._MPMallShelvesGoodsRepository.Single(p => p.CompID == this._WorkContext.CompID && p.GoodsID == goodsInfo.Id && p.ShelvesStatus == 1, true);
            if (shelvesGoods == null || string.IsNullOrWhiteSpace(shelvesGoods.Id))
            {
                return new ToResultJson(0, "009905", "商品已下架");
            }
            MPGoodsConsumeBillDto billDto = new MPGoodsConsumeBillDto();
            MPGoodsConsumeOrderInputDto consumeOrderInput = new MPGoodsConsumeOrderInputDto();
            consumeOrderInput.BillCode = string.Empty;
            consumeOrderInput.OrderType = 16; //商城订单
            consumeOrderInput.MemID = member.Id;
            decimal unitPrice = goodsInfo.Price;
            decimal unitSpecials = goodsInfo.Specials;
            // Spec pricing applies only when SpecsType is 1 and a SpecsID is given. Otherwise
            // goods pricing is used, though SpecsID is still copied onto the detail line.
            if (goodsInfo.SpecsType == 1 && !string.IsNullOrWhiteSpace(inputDto.SpecsID))
            {
                var goodsSpecs = _GoodsSpecsRepository.Single(p => p.CompID == _WorkContext.CompID && p.IsDelete == 0 && p.Id == inputDto.SpecsID, true);
                if (goodsSpecs != null && !string.IsNullOrWhiteSpace(goodsSpecs.Id))
                {
                    unitPrice = goodsSpecs.Price;
                    unitSpecials = goodsSpecs.Specials;
                    // TotalMoney is the undiscounted list amount, unit price times quantity; the
                    // amount actually charged goes into DiscountMoney further down.
                    consumeOrderInput.TotalMoney = goodsSpecs.Price * inputDto.GoodsNumber;
                }
                else
                {
                    return new ToResultJson(0, "009905", "商品规格信息不存在");
                }
            }
            else
            {
                consumeOrderInput.TotalMoney = goodsInfo.Price * inputDto.GoodsNumber;
            }
            var wechatMemberService = new WxMemberService(_WorkContext);
            WeChatMemCardLevelDto wcmcl = wechatMemberService.GetMPMemberLevel(inputDto.OpenID, inputDto.AppID);
            decimal discountPrice = unitSpecials;
            if (wcmcl != null)
            {
                // This is the same rule as in the cart: a nonzero special price is kept, and only
                // a zero one triggers the level discount calculation.
                if (discountPrice == 0)
                {
                    List<ClassDiscountRulesModel> classDiscountRules = new List<ClassDiscountRulesModel>();
                    if (!string.IsNullOrWhiteSpace(wcmcl.ClassDiscountRules) && wcmcl.ClassDiscountRules != "null")
                    {
                        classDiscountRules = wcmcl.ClassDiscountRules.ToList<ClassDiscountRulesModel>();
                    }
                    discountPrice = wechatMemberService.GetMemDiscountPrice(classDiscountRules, wcmcl, goodsInfo.GoodsClass, unitPrice, goodsInfo.IsDiscount, discountPrice, goodsInfo.MinDiscount);
                }
            }
            else
            {
                discountPrice = unitPrice;
            }
            // A zero or negative result falls back to the unit price. For example, a Price of 80
            // with a computed 0 becomes 80, so no line is ever priced at zero or below.
            if (discountPrice <= 0)
            {
                discountPrice = unitPrice;
            }
            // Example: a Price of 60, a discount price of 45 and 3 units give TotalMoney 180 and
            // DiscountMoney 135.
            consumeOrderInput.DiscountMoney = discountPrice * inputDto.GoodsNumber;
            consumeOrderInput.Source = 5;
            consumeOrderInput.Status = 0;
            consumeOrderInput.LogisticsWay = 1;
            consumeOrderInput.OpenID = inputDto.OpenID;
            List<ConsumeOrderDetailInputDto> details = new List<ConsumeOrderDetailInputDto>();
            var detailConsumerOrderInput = new ConsumeOrderDetailInputDto();
            detailConsumerOrderInput.GoodsID = goodsInfo.Id;
            detailConsumerOrderInput.GoodsCode = goodsInfo.GoodsCode;
            detailConsumerOrderInput.GoodsName = goodsInfo.GoodsName;
            detailConsumerOrderInput.GoodsType = goodsInfo.GoodsType;
            detailConsumerOrderInput.DiscountPrice = discountPrice;
            detailConsumerOrderInput.Number = inputDto.GoodsNumber;
            detailConsumerOrderInput.TotalMoney = discountPrice * inputDto.GoodsNumber;
            detailConsumerOrderInput.SpecsId = inputDto.SpecsID;
            // An empty staff list means the order detail carries no staff commission entries.
            detailConsumerOrderInput.Staffs = new List<OrderStaffCommissionDto>();
            details.Add(detailConsumerOrderInput);
            billDto.Order = consumeOrderInput;
            billDto.Details = details;
            // The save result is returned as-is. This method does not remove anything from the
            // shopping cart.
            return new OrderLogService(_WorkContext).SaveMPMallConsumeOrder(billDto, null);
        }
    }
}
