/*
 * Exposes the analysis-report endpoints for stores, shops, members, consumption by goods class and
 * recommendations, each taking its inputs from the request properties rather than from the posted
 * body. Every action first reads the ChainWorkContext that was stored in Request.Properties and
 * keeps it in the shared _WorkContext field. It then deserializes the "ApiActionParameters" JSON
 * into a string dictionary. From that it builds a filter DTO with default dates and paging, and
 * hands off to DataAnalysisService, OrderLogService or MemCardService. The paged queries return
 * the records together with the total count. The export actions first ask DoTaskLogService whether
 * a matching task is already running, and otherwise pass the filter and a human-readable date
 * label to the service, whose ToResultJson they return unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using System.Web.Http.Results;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Application.Statistics;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Order;
using Luck.Garvetra.DTO.Statistics;
using Luck.Garvetra.WindowsService;
using Newtonsoft.Json;

namespace Luck.Garvetra.API.Controllers
{
	public partial class StatisticalReportController : ApiController
	{
		/// <summary>
		/// Returns one page of store analysis rows for a date range, shop and data-limit list,
		/// together with the total record count across all pages.
		/// </summary>
		[HttpPost]
		public ToResultJson GetStoreAnalysisDataPage([FromBody] string param_style)
		{
			// The context must be assigned before any service is built, because every service
			// below is constructed from _WorkContext.
			_WorkContext = (ChainWorkContext) this.Request.Properties["ApiWorkContext"];
			if (_WorkContext == null)
			{
				return new ToResultJson(0, "009901");
			}
			// Everything inside this block, including bad dates and service failures, is rethrown
			// as a CustomValidException with code 009901 instead of being returned as a
			// ToResultJson.
			try
			{
				//参数解密
				Dictionary<string, string> parameters =
					JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"]
						.ToString());

				// When a key is absent, TryGetValue sets its out variable to null, so these
				// initial values do not survive as defaults.
				string sTime = string.Empty;
				string eTime = string.Empty;
				string wrSoureId = string.Empty;
				string dataLimitShopIdList = string.Empty;
				//开始时间
				parameters.TryGetValue("sTime", out sTime);
				//结束时间
				parameters.TryGetValue("eTime", out eTime);
				//店铺id
				parameters.TryGetValue("shopId", out wrSoureId);
				//数据范围
				parameters.TryGetValue("dataLimitShopIdList", out dataLimitShopIdList);

				// Default start is midnight seven days before today; for example, a call on day D
				// at 15:30 starts at D-7 00:00:00.
				DateTime MinTime = DateTime.Now.Date.AddDays(-7).Date;

				// Default end is one second before tomorrow's midnight, i.e. D 23:59:59, so the
				// default window covers eight calendar days.
				DateTime MaxTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);

				if (!String.IsNullOrEmpty(sTime))
				{
					// Uses the server culture's date parsing, and a string it cannot read throws,
					// which the catch turns into 009901.
					MinTime = DateTime.Parse(sTime);
				}

				if (!String.IsNullOrEmpty(eTime))
				{
					MaxTime = DateTime.Parse(eTime);
				}
				string page = string.Empty;
				string rows = string.Empty;
				int iPage = 0;
				int iRows = 0;
				// A missing or empty page falls back to 1, and a missing or empty rows value falls
				// back to 20.
				if (!parameters.TryGetValue("page", out page) || String.IsNullOrEmpty(page))
				{
					page = "1";
				}
				if (!parameters.TryGetValue("rows", out rows) || String.IsNullOrEmpty(rows))
				{
					rows = "20";
				}
				// Only the number format is checked here; zero or negative values are passed on to
				// the service as they are.
				if (!int.TryParse(page, out iPage))
				{
					return new ToResultJson(0, "990001");
				}
				if (!int.TryParse(rows, out iRows))
				{
					return new ToResultJson(0, "990002");
				}
				// Carries the resolved range rather than the raw strings, so the service always
				// receives concrete dates.
				AnalysisInputDto model = new AnalysisInputDto();
				model.StartTime = MinTime;
				model.EndTime = MaxTime;
				model.ShopId = wrSoureId;
				model.dataLimitShopIdList = dataLimitShopIdList;

				int RecordsCount = 0;
				// The service fills RecordsCount through the out parameter with the total row
				// count, independent of the page requested.
				List<GetStoreAnalysisDto> googUnitList =
					new DataAnalysisService(_WorkContext).GetStoreAnalysisDataPage(iPage, iRows, model, out RecordsCount);

				
				// The anonymous object serializes as data with the properties RecordsCount and
				// googUnitList, which is the paged response shape that the other list actions here
				// reuse.
				return new ToResultJson(1, "000000", "操作成功", new {RecordsCount, googUnitList});
			}
			catch (Exception ex)
			{
				// Only the inner exception of the caught error is attached, while the message is
				// the fixed format-error text.
				throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
			}
		}

		/// <summary>
		/// Queues a store analysis export using the same filters as the paged query, refusing the
		/// request if a task is already in progress.
		/// </summary>
		[HttpPost]
		public ToResultJson ExportStoreAnalysisRecord_Plan([FromBody] string param_style)
		{
			_WorkContext = (ChainWorkContext) this.Request.Properties["ApiWorkContext"];
			if (_WorkContext == null)
			{
				return new ToResultJson(0, "009901");
			}
			try
			{
				// The running-task check happens before the parameters are parsed, so a busy
				// export is reported even when the input is malformed.
				DoTaskLogService taskLogService = new DoTaskLogService(_WorkContext);
				bool isExists = taskLogService.HasTask(1, 106);
				if (isExists)
				{
					return new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");
				}

				//参数解密
				Dictionary<string, string> parameters =
					JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"]
						.ToString());

				string sTime = string.Empty;
				string eTime = string.Empty;
				string wrSoureId = string.Empty;
				string dataLimitShopIdList = string.Empty;
				//开始时间
				parameters.TryGetValue("sTime", out sTime);
				//结束时间
				parameters.TryGetValue("eTime", out eTime);
				//店铺id
				parameters.TryGetValue("shopId", out wrSoureId);
				//数据范围
				parameters.TryGetValue("dataLimitShopIdList", out dataLimitShopIdList);

				// Same seven-day default window as the paged query; it only affects the data and
				// not the label built below.
				DateTime MinTime = DateTime.Now.Date.AddDays(-7).Date;

				DateTime MaxTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);

				if (!String.IsNullOrEmpty(sTime))
				{
					MinTime = DateTime.Parse(sTime);
				}

				if (!String.IsNullOrEmpty(eTime))
				{
					MaxTime = DateTime.Parse(eTime);
				}
				AnalysisInputDto model = new AnalysisInputDto();
				model.StartTime = MinTime;
				model.EndTime = MaxTime;
				model.ShopId = wrSoureId;
				model.dataLimitShopIdList = dataLimitShopIdList;

				// The label is built from the raw strings, not from MinTime/MaxTime, so a missing
				// date never shows the defaulted range.
				string TimeSpanStr = "";
				if (!string.IsNullOrWhiteSpace(sTime) && !string.IsNullOrWhiteSpace(eTime))
				{
					// With both dates present the label reads as "start - end", each date
					// formatted as year, month and day.
					TimeSpanStr = "时间范围：" + Convert.ToDateTime(sTime).ToString("yyyy年MM月dd日") + " - " + Convert.ToDateTime(eTime).ToString("yyyy年MM月dd日");
				}
				else if (!string.IsNullOrWhiteSpace(sTime))
				{
					// Only a start date is present, so the label shows that single date with no
					// range separator.
					TimeSpanStr = "时间范围：" + Convert.ToDateTime(sTime).ToString("yyyy年MM月dd日");
				}
				else if (!string.IsNullOrWhiteSpace(eTime))
				{
					TimeSpanStr = "时间范围：" + Convert.ToDateTime(eTime).ToString("yyyy年MM月dd日") ;
				}
				else
				{
					// With neither date supplied, the label shows today's export date even though
					// the data covers the default seven-day window.
					TimeSpanStr = "导出时间:"+DateTime.Now.ToString("yyyy年MM月dd日");
				}

				// The service's ToResultJson is returned unchanged as the response.
				ToResultJson resultInfo=new DataAnalysisService(_WorkContext).ExportStoreAnalysisList_Plan(model, TimeSpanStr);

				return resultInfo;


			}
			catch (Exception ex)
			{
				throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
			}

		}

		/// <summary>
		/// Paged shop analysis; it is the same flow as the store query except that no
		/// dataLimitShopIdList is read or passed.
		/// </summary>
		[HttpPost]
		public ToResultJson GetShopAnalysisDataPage([FromBody] string param_style)
		{
			_WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];
			if (_WorkContext == null)
			{
				return new ToResultJson(0, "009901");
			}
			try
			{
				//参数解密
				Dictionary<string, string> parameters =
					JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"]
						.ToString());

				string sTime = string.Empty;
				string eTime = string.Empty;
				string wrSoureId = string.Empty;
				//开始时间
				parameters.TryGetValue("sTime", out sTime);
				//结束时间
				parameters.TryGetValue("eTime", out eTime);
				//店铺id
				parameters.TryGetValue("shopId", out wrSoureId);

				DateTime MinTime = DateTime.Now.Date.AddDays(-7).Date;

				DateTime MaxTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);

				if (!String.IsNullOrEmpty(sTime))
				{
					MinTime = DateTime.Parse(sTime);
				}

				if (!String.IsNullOrEmpty(eTime))
				{
					MaxTime = DateTime.Parse(eTime);
				}
				string page = string.Empty;
				string rows = string.Empty;
				int iPage = 0;
				int iRows = 0;
				if (!parameters.TryGetValue("page", out page) || String.IsNullOrEmpty(page))
				{
					page = "1";
				}
				if (!parameters.TryGetValue("rows", out rows) || String.IsNullOrEmpty(rows))
				{
					rows = "20";
				}
				if (!int.TryParse(page, out iPage))
				{
					return new ToResultJson(0, "990001");
				}
				if (!int.TryParse(rows, out iRows))
				{
					return new ToResultJson(0, "990002");
				}
				// dataLimitShopIdList stays unset here, unlike the store variant.
				AnalysisInputDto model = new AnalysisInputDto();
				model.StartTime = MinTime;
				model.EndTime = MaxTime;
				model.ShopId = wrSoureId;

				int RecordsCount = 0;
				List<GetShopAnalysisDto> googUnitList =
					new DataAnalysisService(_WorkContext).GetShopAnalysisDataPage(iPage, iRows, model, out RecordsCount);


				return new ToResultJson(1, "000000", "操作成功", new { RecordsCount, googUnitList });
			}
			catch (Exception ex)
			{
				throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
			}
		}

		/// <summary>
		/// Exports shop analysis with the shop filters and the same date-label rules as the store
		/// export.
		/// </summary>
		[HttpPost]
		public ToResultJson ExportShopAnalysisRecord_Plan([FromBody] string param_style)
		{
			_WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];
			if (_WorkContext == null)
			{
				return new ToResultJson(0, "009901");
			}
			try
			{
				DoTaskLogService taskLogService = new DoTaskLogService(_WorkContext);
				// Passes the same arguments (1, 106) as the store export, so both exports consult
				// the same running-task check.
				bool isExists = taskLogService.HasTask(1, 106);
				if (isExists)
				{
					return new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");
				}

				//参数解密
				Dictionary<string, string> parameters =
					JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"]
						.ToString());

				string sTime = string.Empty;
				string eTime = string.Empty;
				string wrSoureId = string.Empty;
				//开始时间
				parameters.TryGetValue("sTime", out sTime);
				//结束时间
				parameters.TryGetValue("eTime", out eTime);
				//店铺id
				parameters.TryGetValue("shopId", out wrSoureId);

				DateTime MinTime = DateTime.Now.Date.AddDays(-7).Date;

				DateTime MaxTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);

				if (!String.IsNullOrEmpty(sTime))
				{
					MinTime = DateTime.Parse(sTime);
				}

				if (!String.IsNullOrEmpty(eTime))
				{
					MaxTime = DateTime.Parse(eTime);
				}
				// As in the paged shop query, no data-limit list is placed on the model.
				AnalysisInputDto model = new AnalysisInputDto();
				model.StartTime = MinTime;
				model.EndTime = MaxTime;
				model.ShopId = wrSoureId;

				string TimeSpanStr = "";
				if (!string.IsNullOrWhiteSpace(sTime) && !string.IsNullOrWhiteSpace(eTime))
				{
					TimeSpanStr = "时间范围：" + Convert.ToDateTime(sTime).ToString("yyyy年MM月dd日") + " - " + Convert.ToDateTime(eTime).ToString("yyyy年MM月dd日");
				}
				else if (!string.IsNullOrWhiteSpace(sTime))
				{
					TimeSpanStr = "时间范围：" + Convert.ToDateTime(sTime).ToString("yyyy年MM月dd日");
				}
				else if (!string.IsNullOrWhiteSpace(eTime))
				{
					TimeSpanStr = "时间范围：" + Convert.ToDateTime(eTime).ToString("yyyy年MM月dd日");
				}
				else
				{
					// No dates were given, so the label falls back to today's date, as in the
					// store export.
					TimeSpanStr = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
				}

				ToResultJson resultInfo = new DataAnalysisService(_WorkContext).ExportShopAnalysisList_Plan(model, TimeSpanStr);

				return resultInfo;


			}
			catch (Exception ex)
			{
				throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
			}
		}

		/// <summary>
		/// Returns a page of member analysis rows filtered by name/phone text and shop, plus a
		/// separate summary result.
		/// </summary>
		[HttpPost]
		public ToResultJson GetMemberAnalysisDataPage([FromBody] string param_style)
		{
			_WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];
			if (_WorkContext == null)
			{
				return new ToResultJson(0, "009901");
			}

			try
			{
				//参数解密
				Dictionary<string, string> parameters =
					JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"]
						.ToString());

				string MemMsg = string.Empty;
				string wrSoureId = string.Empty;
				// Unlike the other filters, IsZerolines must be present and numeric, because it is
				// parsed with int.Parse below.
				string IsZerolines = string.Empty;
				//姓名手机号验证
				parameters.TryGetValue("MemMsg", out MemMsg);
				//店铺id
				parameters.TryGetValue("shopId", out wrSoureId);
				//零消费用户是否显示
				parameters.TryGetValue("IsZerolines", out IsZerolines);

				string page = string.Empty;
				string rows = string.Empty;
				int iPage = 0;
				int iRows = 0;
				if (!parameters.TryGetValue("page", out page) || String.IsNullOrEmpty(page))
				{
					page = "1";
				}
				if (!parameters.TryGetValue("rows", out rows) || String.IsNullOrEmpty(rows))
				{
					rows = "20";
				}
				if (!int.TryParse(page, out iPage))
				{
					return new ToResultJson(0, "990001");
				}
				if (!int.TryParse(rows, out iRows))
				{
					return new ToResultJson(0, "990002");
				}

				GetMemberAnalysisWhere model = new GetMemberAnalysisWhere();
				model.MemMsg = MemMsg;
				model.ShopId = wrSoureId;
				// If IsZerolines is null or not an integer, int.Parse throws and the caller
				// receives the 009901 CustomValidException.
				model.IsZerolines = int.Parse(IsZerolines);
				int RecordsCount = 0;
				// One service instance serves both the page query and the summary, so both run
				// against the same model and context.
				DataAnalysisService dataAnalysisService = new DataAnalysisService(_WorkContext);

				List<GetMemberAnalysisDto> googUnitList = dataAnalysisService.GetMemberAnalysisDataPage(iPage, iRows, model, out RecordsCount);
				
				// The summary is computed over the whole filter, not just the current page, and is
				// embedded as a nested ToResultJson inside data.
				ToResultJson SummaryData = dataAnalysisService.SumMemberAnalysis(model);
				// Built with an object initializer, so unlike the other success responses this one
				// carries no message text.
				return new ToResultJson() { status = 1, code = "000000", data = new { RecordsCount, googUnitList, SummaryData } };
			}
			catch (Exception ex)
			{
				throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
			}
		}

		/// <summary>
		/// Exports member analysis filtered only by name/phone text and shop; no dates or paging
		/// apply.
		/// </summary>
		[HttpPost]
		public ToResultJson ExportMemberAnalysisRecord_Plan([FromBody] string param_style)
		{
			_WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];
			if (_WorkContext == null)
			{
				return new ToResultJson(0, "009901");
			}

			try
			{

				DoTaskLogService taskLogService = new DoTaskLogService(_WorkContext);
				// This export checks the task pair (1, 151) instead of the (1, 106) used by the
				// store and shop exports.
				bool isExists = taskLogService.HasTask(1, 151);
				if (isExists)
				{
					return new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");
				}
				//参数解密
				Dictionary<string, string> parameters =
					JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"]
						.ToString());

				string MemMsg = string.Empty;
				string wrSoureId = string.Empty;
				//姓名手机号验证
				parameters.TryGetValue("MemMsg", out MemMsg);
				//店铺id
				parameters.TryGetValue("shopId", out wrSoureId);

				// IsZerolines is not read for the export, so the model keeps that property's
				// default value.
				GetMemberAnalysisWhere model = new GetMemberAnalysisWhere();
				model.MemMsg = MemMsg;
				model.ShopId = wrSoureId;
				// The label is always the export date, because this report takes no date range.
				string TimeSpanStr = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
				ToResultJson toResultJson=new DataAnalysisService(_WorkContext).ExportMemberAnalysisList_Plan(model, TimeSpanStr);

				return toResultJson;
			}
			catch (Exception ex)
			{
				throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
			}
		}

		#region 消费分析
		
		/// <summary>
		/// Returns chart data grouped by goods type for the range, shop, goods class and data-limit
		/// list, with no paging and no count.
		/// </summary>
		[HttpPost]
		public ToResultJson GetConsumeAnalysisData([FromBody] string param_style)
		{
			_WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];
			if (_WorkContext == null)
			{
				return new ToResultJson(0, "009901");
			}
			try
			{
				//参数解密
				Dictionary<string, string> parameters =
					JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"]
						.ToString());

				string sTime = string.Empty;
				string eTime = string.Empty;
				string goodsClassId = string.Empty;
				string wrSoureId = string.Empty;
				string dataLimitShopIdList = string.Empty;

				//开始时间
				parameters.TryGetValue("sTime", out sTime);
				//结束时间
				parameters.TryGetValue("eTime", out eTime);
				//商品分类ID
				parameters.TryGetValue("goodsClassId", out goodsClassId);
				//适用店铺
				parameters.TryGetValue("shopId", out wrSoureId);
				//数据权限
				parameters.TryGetValue("dataLimitShopIdList", out dataLimitShopIdList);

				DateTime MinTime = DateTime.Now.Date.AddDays(-7).Date;

				DateTime MaxTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);

				if (!String.IsNullOrEmpty(sTime))
				{
					MinTime = DateTime.Parse(sTime);
				}

				if (!String.IsNullOrEmpty(eTime))
				{
					MaxTime = DateTime.Parse(eTime);
				}

				// GoodsAnalysisInputDto adds GoodsClassId to the fields used by the store and shop
				// filters.
				GoodsAnalysisInputDto model = new GoodsAnalysisInputDto();
				model.StartTime = MinTime;
				model.EndTime = MaxTime;
				model.ShopId = wrSoureId;
				model.GoodsClassId = goodsClassId;
				model.dataLimitShopIdList = dataLimitShopIdList;
				
				List<GoodsTypeAnalysDataChartDto> googUnitList =
					new DataAnalysisService(_WorkContext).GetConsumeAnalysisData(model);

				// The list itself is the data payload, not wrapped in a RecordsCount object.
				return new ToResultJson(1, "000000", "操作成功", googUnitList);
			}
			catch (Exception ex)
			{
				throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
			}
		}

		/// <summary>
		/// Paged table version of the consumption analysis, using the same filters as the chart
		/// query and returning the total count as well.
		/// </summary>
		[HttpPost]
		public ToResultJson GetConsumeAnalysisDataPage([FromBody] string param_style)
		{
			_WorkContext = (ChainWorkContext)this.Request.Properties["ApiWorkContext"];
			if (_WorkContext == null)
			{
				return new ToResultJson(0, "009901");
			}
			try
			{
				//参数解密
				Dictionary<string, string> parameters =
					JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"]
						.ToString());

				string sTime = string.Empty;
				string eTime = string.Empty;
				string goodsClassId = string.Empty;
				string wrSoureId = string.Empty;
				string dataLimitShopIdList = string.Empty;

				//开始时间
				parameters.TryGetValue("sTime", out sTime);
				//结束时间
				parameters.TryGetValue("eTime", out eTime);
				//商品分类ID
				parameters.TryGetValue("goodsClassId", out goodsClassId);
				//适用店铺
				parameters.TryGetValue("shopId", out wrSoureId);

				//数据权限
				parameters.TryGetValue("dataLimitShopIdList", out dataLimitShopIdList);

				DateTime MinTime = DateTime.Now.Date.AddDays(-7).Date;

				DateTime MaxTime = DateTime.Now.Date.AddDays(1).AddSeconds(-1);

				if (!String.IsNullOrEmpty(sTime))
				{
					MinTime = DateTime.Parse(sTime);
				}

				if (!String.IsNullOrEmpty(eTime))
				{
					MaxTime = DateTime.Parse(eTime);
				}
				string page = string.Empty;
				string rows = string.Empty;
				int iPage = 0;
				int iRows = 0;
				if (!parameters.TryGetValue("page", out page) || String.IsNullOrEmpty(page))
				{
					page = "1";
				}
				if (!parameters.TryGetValue("rows", out rows) || String.IsNullOrEmpty(rows))
				{
					rows = "20";
				}
				if (!int.TryParse(page, out iPage))
				{
					return new ToResultJson(0, "990001");
				}
				if (!int.TryParse(rows, out iRows))
				{
					return new ToResultJson(0, "990002");
				}
				GoodsAnalysisInputDto model = new GoodsAnalysisInputDto();
				model.StartTime = MinTime;
				model.EndTime = MaxTime;
				model.ShopId = wrSoureId;
				model.GoodsClassId = goodsClassId;
				model.dataLimitShopIdList = dataLimitShopIdList;
				int RecordsCount = 0;
				// The row type differs from the chart query: GoodsTypeAnalysDataDto here versus
				// GoodsTypeAnalysDataChartDto there.
				List<GoodsTypeAnalysDataDto> googUnitList =
					new DataAnalysisService(_WorkContext).GetConsumeAnalysisDataPage(iPage, iRows, model,
						out RecordsCount);


				return new ToResultJson(1, "000000", "操作成功", new { RecordsCount, googUnitList });
			}
			catch (Exception ex)
			{
				throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
			}
		}

		#endregion
		
		/// <summary>
		/// Returns a page of members matching a MemberFilterDto that is built from all the request
		/// parameters.
		/// </summary>
		[HttpPost]
		public ToResultJson GetAnalysisRefMemList([FromBody] string param_style)
		{
			_WorkContext = (ChainWorkContext) this.Request.Properties["ApiWorkContext"];
			if (_WorkContext == null)
			{
				return new ToResultJson(0, "009901");
			}

			//参数解密
			Dictionary<string, string> parameters =
				JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"]
					.ToString());

			string page = string.Empty;
			string rows = string.Empty;
			int iPage = 0;
			int iRows = 0;
			int RecordsCount = 0;
			// Reads capitalized "Page" and "Rows"; because the deserialized dictionary uses the
			// default case-sensitive comparer, lowercase "page"/"rows" are ignored here.
			if (!parameters.TryGetValue("Page", out page) || String.IsNullOrEmpty(page))
			{
				page = "1";
			}
			if (!parameters.TryGetValue("Rows", out rows) || String.IsNullOrEmpty(rows))
			{
				rows = "20";
			}
			if (!int.TryParse(page, out iPage))
			{
				return new ToResultJson(0, "990001");
			}
			if (!int.TryParse(rows, out iRows))
			{
				return new ToResultJson(0, "990002");
			}
			// The whole parameter dictionary, paging keys included, is mapped onto the filter; a
			// null result is answered with 009901.
			MemberFilterDto memberFilterDto = parameters.ConvertToEntity<MemberFilterDto>();
			if (memberFilterDto == null)
			{
				return new ToResultJson(0, "009901");
			}
			// The rows are returned as plain objects, so their serialized shape is decided by
			// MemCardService.
			List<object> list = new MemCardService(_WorkContext).GetMemberListByAll(iPage, iRows, 
				memberFilterDto, out RecordsCount);
			return new ToResultJson(1, "000000", "操作成功", new {RecordsCount, list});
		}

		#region 推荐分析报表

		/// <summary>
		/// Returns a page of recommendation report rows for an epoch-style STime/ETime range held
		/// in a RecomSearchDto.
		/// </summary>
		[HttpPost]
		public ToResultJson GetRecommendReportList([FromBody] string param_style)
		{
			_WorkContext = (ChainWorkContext) this.Request.Properties["ApiWorkContext"];
			if (_WorkContext == null)
			{
				return new ToResultJson(0, "009901");
			}

			try
			{
				//参数解密
				Dictionary<string, string> parameters =
					JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"].ToString());
				// Only the presence of both keys is required; their values are not validated at
				// this point.
				if (!parameters.Keys.Contains("STime") || !parameters.Keys.Contains("ETime"))
				{
					return new ToResultJson(0, "009901", "缺少必要的参数");
				}
				string page = string.Empty;
				string rows = string.Empty;
				int iPage = 0;
				int iRows = 0;
				if (!parameters.TryGetValue("page", out page) || String.IsNullOrEmpty(page))
				{
					page = "1";
				}
				if (!parameters.TryGetValue("rows", out rows) || String.IsNullOrEmpty(rows))
				{
					rows = "20";
				}
				if (!int.TryParse(page, out iPage))
				{
					return new ToResultJson(0, "990001");
				}
				if (!int.TryParse(rows, out iRows))
				{
					return new ToResultJson(0, "990002");
				}
				int RecordsCount = 0;
				// STime and ETime are typed on RecomSearchDto and reach the service through this
				// conversion, not through DateTime.Parse.
				RecomSearchDto search = parameters.ConvertToEntity<RecomSearchDto>();
				List<RecomDto> list = new OrderLogService(_WorkContext).GetRecommendReportList(iPage, iRows, out RecordsCount, search);
				return new ToResultJson(1, "000000", "操作成功", new {RecordsCount, list});
			}
			catch (Exception ex)
			{
				// Unlike the other actions, the caught exception's own message is kept as the
				// error text.
				throw new CustomValidException(ex.Message, ex.InnerException, "009901");
			}
		}

		/// <summary>
		/// Queues a recommendation report export, guarded by its own running-task check and by the
		/// same required-key check as the list.
		/// </summary>
		[HttpPost]
		public ToResultJson ExportRecommendAnalysisRecord_Plan([FromBody] string param_style)
		{
			_WorkContext = (ChainWorkContext) this.Request.Properties["ApiWorkContext"];
			if (_WorkContext == null)
			{
				return new ToResultJson(0, "009901");
			}
			try
			{
				DoTaskLogService taskLogService = new DoTaskLogService(_WorkContext);
				// The recommendation export checks the pair (1, 132).
				bool isExists = taskLogService.HasTask(1, 132);
				if (isExists)
				{
					return new ToResultJson(0, "009901", "已存在进行中的任务，请等待完成");
				}

				//参数解密
				Dictionary<string, string> parameters =
					JsonConvert.DeserializeObject<Dictionary<string, string>>(Request.Properties["ApiActionParameters"]
						.ToString());

				// The key check runs after the task check, so a busy export is reported even when
				// the keys are missing.
				if (!parameters.Keys.Contains("STime") || !parameters.Keys.Contains("ETime"))
				{
					return new ToResultJson(0, "009901", "缺少必要的参数");
				}
				RecomSearchDto search = parameters.ConvertToEntity<RecomSearchDto>();

				string TimeSpanStr = "";
				// A key may be present with a value of 0 or less; such a value counts as absent
				// when choosing the label.
				if (search.STime > 0 && search.ETime > 0)
				{
					TimeSpanStr = "时间范围：" + search.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日") + " - " +
					              search.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
				}
				else if (search.STime > 0)
				{
					// Only the start is positive, so a single formatted date is shown.
					TimeSpanStr = "时间范围：" + search.STime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
				}
				else if (search.ETime > 0)
				{
					TimeSpanStr = "时间范围：" + search.ETime.ToDateTimeByLong().ToString("yyyy年MM月dd日");
				}
				else
				{
					// Neither time is positive, so the label falls back to today's date.
					TimeSpanStr = "导出时间:" + DateTime.Now.ToString("yyyy年MM月dd日");
				}

				// Filtering uses the whole search object, so the label does not change which rows
				// are exported.
				ToResultJson resultInfo = new OrderLogService(_WorkContext).ExportRecommendReportList_Plan(search, TimeSpanStr);

				return resultInfo;
			}
			catch (Exception ex)
			{
				throw new CustomValidException("参数的数据格式不正确", ex.InnerException, "009901");
			}
		}

		#endregion
	}
}
