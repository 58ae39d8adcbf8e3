/*
 * Defines a search filter and a row type for a member delay log report. The filter holds an Int64
 * time range, a card, a shop and one string of viewable shop IDs. Each row holds display-ready
 * strings whose Description attributes give the column labels, while MemDelStatus is marked with
 * Ignore.
 */
using Luck.Common.Extensions;
using System;
using System.ComponentModel;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// STime and ETime are Int64 values, while the row type holds its times as strings.
    /// dataLimitShopIdList is one string, not a collection.
    /// </summary>
    public class MemberDelayLogSearchReportDto
    {
        #region 筛选条件

        /// <summary>
        /// 开始时间
        /// </summary>
        public Int64 STime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public Int64 ETime { get; set; }

        /// <summary>
        /// 会员ID
        /// </summary>
        public string CardId { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopId { get; set; }

        /// <summary>
        /// 可查看门店
        /// </summary>
        public String dataLimitShopIdList { get; set; }
        #endregion


    }

    /// <summary>
    /// Every value here, dates and Money included, is a string, so numbers and times must already
    /// be formatted when a row is filled.
    /// </summary>
    public class MemberDelayLogReportDto
    {

        /// <summary>
        /// Id has no Description label, unlike the other columns.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 会员卡号
        /// </summary>
        [System.ComponentModel.Description("会员卡号")]
        public string CardID { get; set; }
        /// <summary>
        /// 会员卡名
        /// </summary>
        [System.ComponentModel.Description("会员姓名")]
        public string CardName { get; set; }
        /// <summary>
        /// 原过期时间
        /// </summary>
        [System.ComponentModel.Description("原过期时间")]
        public string PassDate { get; set; }
        /// <summary>
        /// 延期时间
        /// </summary>
        [System.ComponentModel.Description("延期时间")]
        public string DelayTime { get; set; }
        /// <summary>
        /// 收费金额
        /// </summary>
        [System.ComponentModel.Description("收费金额")]
        public string Money { get; set; }

        /// <summary>
        /// 收费方式
        /// </summary>
        [System.ComponentModel.Description("收费方式")]
        public string MoneyType { get; set; }


        /// <summary>
        /// 操作员
        /// </summary>
        [System.ComponentModel.Description("操作员")]
        public string UserName { get; set; }

        /// <summary>
        /// 门店名称
        /// </summary>
        [System.ComponentModel.Description("门店")]
        public string ShopName { get; set; }

        /// <summary>
        /// 操作时间
        /// </summary>
        [System.ComponentModel.Description("操作时间")]
        public string CreateTime { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [System.ComponentModel.Description("备注")]
        public string Remark { get; set; }

        /// <summary>
        /// MemDelStatus is an int flag and the only property here with the Ignore attribute from
        /// Luck.Common.Core. The same attribute marks ExtTree in the member card export type.
        /// </summary>
        [System.ComponentModel.Description("会员删除状态")]
        [Luck.Common.Core.Ignore()]
        public int MemDelStatus { get; set; }
    }
}
