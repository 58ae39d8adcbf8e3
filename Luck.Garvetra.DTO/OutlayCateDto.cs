/*
 * Carries expense categories, expense records, and a paged expense listing, along with the search
 * filter for that listing. The listing has three parts: one overall total with a record count,
 * per-date subtotal rows, and one row per expense item. Categories and items hold both their own
 * category id and a parent category id. The two DateCh properties derive their text from the
 * integer Date on every read and keep no cached copy.
 */
using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 支出类别
    /// </summary>
    public class OutlayCateDto
    {
        public string Id { get; set; }

        public int Default { get; set; }

        public string Name { get; set; }

        public string Icon { get; set; }

        public int Sort { get; set; }
        /// <summary>
        /// Holds another category's id as a plain string. No link to a loaded object is kept.
        /// </summary>
        public string ParentId { get; set; }
    }


    /// <summary>
    /// 支出类目
    /// </summary>
    public class OutlayLogDto
    {
        public string Id { get; set; }

        public string CateId { get; set; }
        public string ParentCateId { get; set; }
        /// <summary>
        /// Integer date that travels with the record. Unlike the page classes, this class has no
        /// DateCh to format it.
        /// </summary>
        public int Date { get; set; }

        public string Remark { get; set; }

        public decimal Money { get; set; }

        public string ShopID { get; set; }

        public string MasterId { get; set; }
    }

    /// <summary>
    /// 支出记录
    /// </summary>
    public class OutlayLogPageDto
    {
        /// <summary>
        /// 总数据
        /// </summary>
        public OutlayLogPageTotalDto TotalObj { get; set; }
        /// <summary>
        /// 时间数据
        /// </summary>
        public List<OutlayLogTimePageDto> TimeObj { get; set; }
        /// <summary>
        /// 详情数据
        /// </summary>
        public List<OutlayLogPageItemDto> ItemObj { get; set; }
    }

    /// <summary>
    /// Listing-wide summary of the summed expense amount and the number of records.
    /// </summary>
    public class OutlayLogPageTotalDto
    {
        /// <summary>
        /// 总支出
        /// </summary>
        public decimal Total { get; set; }

        /// <summary>
        /// 记录总数
        /// </summary>
        public int Quanity { get; set; }
    }

    /// <summary>
    /// Subtotal for one Date value within the paged listing.
    /// </summary>
    public class OutlayLogTimePageDto
    {
        /// <summary>
        /// 时间日期
        /// </summary>
        public int Date { get; set; }
        /// <summary>
        /// 时间日期中文
        /// </summary>
        public string DateCh {
            // Splits the decimal digits of Date into year, month and day parts.
            get {
                var result = "";
                // Zero yields an empty string, so rows without a date show blank text.
                if (Date != 0)
                {
                    // Slices the digit string at 0–4, 4–6 and 6–8. For example, 12345678 becomes
                    // 1234年56月78日. Digits past the eighth are dropped. A non-zero value with fewer
                    // than eight characters makes Substring throw ArgumentOutOfRangeException.
                    result= Date.ToString().Substring(0, 4) + "年" + Date.ToString().Substring(4, 2) + "月" + Date.ToString().Substring(6, 2) + "日";
                }
                return result;
            }
        }
        /// <summary>
        /// 总金额
        /// </summary>
        public decimal Total { get; set; }
    }

    /// <summary>
    /// One expense row in the listing. It carries both category ids together with their display
    /// names and the category Icon.
    /// </summary>
    public class OutlayLogPageItemDto
    {
        public string Id { get; set; }

        public string CateId { get; set; }

        public string CateName { get; set; }

        public string ParentCateId { get; set; }

        public string ParentCateName { get; set; }

        public string Icon { get; set; }
        public int Date { get; set; }

        public string DateCh
        {
            get
            {
                var result = "";
                if (Date != 0)
                {
                    // Uses the same slicing as the per-date row: 0–4, 4–6 and 6–8 of the digit
                    // string. A zero Date is skipped by the check above, but any other value
                    // shorter than eight characters throws.
                    result = Date.ToString().Substring(0, 4) + "年" + Date.ToString().Substring(4, 2) + "月" + Date.ToString().Substring(6, 2) + "日";
                }
                return result;
            }
        }

        public string Remark { get; set; }

        public decimal Money { get; set; }

        public string ShopID { get; set; }
        /// <summary>
        /// 公司ID
        /// </summary>
        public int CompID { get; set; }

        /// <summary>
        /// 账号
        /// </summary>
        public string MasterAccount { get; set; }

       
    }

    /// <summary>
    /// Filter for the paged listing: a range of integer times, the page size, and the requested
    /// page.
    /// </summary>
    public class SearchOutlayLogPageDto {
        /// <summary>
        /// 账单开始时间
        /// </summary>
        public int STime { get; set; }

        /// <summary>
        /// 账单结束时间
        /// </summary>
        public int ETime { get; set; }

        /// <summary>
        /// 一页大小
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        /// 第几页
        /// </summary>
        public int Page { get; set; }
    }
}
