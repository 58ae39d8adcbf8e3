using Luck.Common.Core;
using Luck.Garvetra.Core;

namespace Luck.Garvetra.Application
{
    public partial class GoodsInfoService
    {
        /// <summary>
        /// 删除货品档案: one goods deleted (IsDelete 1), under the checks of the batch delete: it
        /// must exist, belong to this shop (or be deleted from the main shop) and be used by no
        /// combo, resting order, reservation item, gift card or level (GoodsIsAllowDeleteForBatch).
        /// </summary>
        public ToResultJson Delete(string id)
        {
            var model = FindByID(id);
            if (model == null)
            {
                return new ToResultJson(0, "220205");
            }
            if (_WorkContext.ShopID != model.ShopID && _WorkContext.ShopID != _WorkContext.MShopID)
            {
                return new ToResultJson(0, "220301");
            }
            var allowed = GoodsIsAllowDeleteForBatch(model);
            if (allowed.status != 1)
            {
                return allowed;
            }
            model.IsDelete = 1;
            _GoodsInfoRepository.Update(model);
            byte status = (byte)(_UnitOfWork.Commit() ? 1 : 0);
            CreateLog(null, model, ActionsType.Delete, I18n.T("商品管理"), $"商品删除:{model.GoodsName} : (编码) {model.GoodsCode}", status);
            if (status == 0)
            {
                return new ToResultJson(0, "009902");
            }
            return new ToResultJson(1, "000000");
        }
    }
}
