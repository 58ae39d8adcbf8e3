/*
 * Request shapes for stock operations: stock-in and inventory requests pair an order header with a
 * typed Details list of StockInGoodListDto, appropriation, profit and return requests carry their
 * goods as one GoodsList string, and transfers carry a typed GoodsList.
 */
using System.Collections.Generic;
namespace Luck.Garvetra.DTO
{
    public class GoodsStockInInputDto
    {
        public StockInDto Order { get; set; }

        public List<StockInGoodListDto> Details { get; set; }
    }

    public class StockInDto
    {
        public string SupplierNo { get; set; }

        public string GoodsList { get;set; }

        public string Remark { get; set; }
    }

    public class AppropriationDto
    {
        public string ShopId { get; set; }

        public string GoodsList { get; set; }

        public string Remark { get; set; }
    }

    public class GoodsInventoryDto
    {
        public ProfitDto Order { get; set; }

        public List<StockInGoodListDto> Details { get; set; }
    }


    public class ProfitDto
    {
        public string GoodsList { get; set; }

        public string Remark { get; set; }
    }

    /// <summary>
    /// Adds nothing to ProfitDto, so a return request has exactly its GoodsList and Remark.
    /// </summary>
    public class ReturnStockDto : ProfitDto
    {

    }

    public class StockTransferDto
    {
        public string ShopId { get; set; }

        public string Remark { get; set; }

        public List<StockInGoodListDto> GoodsList { get; set; }
    }
}
