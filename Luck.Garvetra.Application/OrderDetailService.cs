/*
 * Reads a company's order detail rows and their timed-billing price segments, and maps them to
 * DTOs. Every query is limited to the work context's CompID. GetNewOrderGoodsTimePriceTimeLog
 * builds on GetOrderGoodsTimePriceTimeLog: it takes that method's segments, already sorted by
 * start time, and splits them by the IsClockStop flag into running and stopped lists. Both
 * repositories share the unit of work's write and read contexts.
 */
using Luck.Common.Core;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Order;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Luck.Garvetra.Application
{
	public class OrderDetailService : ServiceBase
	{

		private readonly IOrderGoodsTimePriceTimeRepository _OrderGoodsTimePriceTimeRepository;
		private readonly IOrderDetailRepository _OrderDetailRepository;
		public OrderDetailService(ChainWorkContext _WorkContext) : base(_WorkContext)
		{
			
			_OrderDetailRepository = new OrderDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
			_OrderGoodsTimePriceTimeRepository = new OrderGoodsTimePriceTimeRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
		}
		/// <summary>
		/// 获取会员订单详情
		/// </summary>
		/// <param name="billCode"></param>
		/// <returns></returns>
		public List<MemOrderDetailDto> GetMemOrderDetailList(string billCode)
		{
			// The filter checks CompID as well as the order code, so the same bill code under
			// another company matches nothing.
			var model = _OrderDetailRepository.Get(p => p.CompID == _WorkContext.CompID && p.OrderCode == billCode).ToList();
			// A bill code with no matching rows returns a new empty list instead of null, so
			// callers can enumerate the result directly.
			return model?.Count > 0 ? model.Select(p => new MemOrderDetailDto
			{
				GoodsID = p.GoodsID,
				GoodsType = p.GoodsType,
				GoodsCode = p.GoodsCode,
				GoodsName = p.GoodsName,
				DiscountPrice = p.DiscountPrice,
				Number = p.Number,
				TotalMoney = p.TotalMoney
			}).ToList() : new List<MemOrderDetailDto>();
		}
		/// <summary>
		/// 获取历史订单商品项目计时计费日志
		/// </summary>
		/// <param name="detailId"></param>
		/// <returns></returns>
		public List<OrderGoodsTimePriceTimeDto> GetOrderGoodsTimePriceTimeLog(long detailId)
		{
			List<OrderGoodsTimePriceTimeDto> listModel = new List<OrderGoodsTimePriceTimeDto>();
			// Segments are matched to one timed goods detail line by GoodsTimeDetailID and limited
			// to the current company.
			var detailobj = _OrderGoodsTimePriceTimeRepository.Get(p => p.CompID == _WorkContext.CompID && p.GoodsTimeDetailID == detailId).ToList();
			if (detailobj == null && !detailobj.Any())
				return listModel;
			// Sorting by StartTime ascending puts the segments in time order, and the filtered
			// lists built from this result keep that order.
			listModel = detailobj.OrderBy(p => p.StartTime).Select(p => new OrderGoodsTimePriceTimeDto
			{
				StartTime = p.StartTime,
				EndTime = p.EndTime,
				Price = p.Price,
				TotalPrice = p.TotalPrice,
				IsFirst = p.IsFirst,
				IsClockStop = p.IsClockStop
			}).ToList();
			return listModel;
		}
		/// <summary>
		/// 取最新计时计费订单项目表与停止计时表
		/// </summary>
		/// <param name="detailId"></param>
		/// <returns></returns>
		public GoodsTimeOrderPriceTime GetNewOrderGoodsTimePriceTimeLog(long detailId)
		{
			// The two lists hold only rows whose IsClockStop is exactly 0 or 1, so a row with a
			// value of 2 appears in neither.
			GoodsTimeOrderPriceTime goodsTimeOrderPriceTime = new GoodsTimeOrderPriceTime();
			List<OrderGoodsTimePriceTimeDto> allorderGoodsTimePriceTimeList = new List<OrderGoodsTimePriceTimeDto>();
			//获取历史计时计费订单项目表记录
			allorderGoodsTimePriceTimeList = GetOrderGoodsTimePriceTimeLog(detailId);
			//获取目前计时计费订单项目表所有记录
			goodsTimeOrderPriceTime.AllOrderGoodsTimePriceTimeList = allorderGoodsTimePriceTimeList.Where(s => s.IsClockStop == 0).ToList();
			//获取当前停止计时的项目表记录
			goodsTimeOrderPriceTime.ClockStopGoodsTimePriceTimeList = allorderGoodsTimePriceTimeList.Where(s => s.IsClockStop == 1).ToList();
			return goodsTimeOrderPriceTime;
		}
	}
}
