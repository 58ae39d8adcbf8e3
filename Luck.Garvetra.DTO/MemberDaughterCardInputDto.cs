using Newtonsoft.Json;
using System;



namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Sub-card data shared by input and output. The output type extends it with the main card's
    /// number and name.
    /// </summary>
    public class MemberDaughterCardInputDto
    {
        #region
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 会员ID
        /// </summary>
        public string MemId { get; set; }

        /// <summary>
        /// 子卡卡号
        /// </summary>
        public string DauCardID { get; set; }

        /// <summary>
        ///子卡名称
        /// </summary>
        public string DauCardName { get; set; }

        /// <summary>
        ///子卡手机号
        /// </summary>
        public string DauMobile { get; set; }

        /// <summary>
        /// 子卡车牌号
        /// </summary>
        public string PlateNumber { get; set; }

        /// <summary>
        /// 子卡单次额度
        /// </summary>
        public decimal SingleQuota { get; set; }

        /// <summary>
        /// 子卡剩余额度
        /// </summary>
        public decimal SurplusQuota { get; set; }

        /// <summary>
        /// 已用额度
        /// </summary>
        public decimal UseQuota { get; set; }

        /// <summary>
        /// 过期时间
        /// </summary>
        public Int64 PassDate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 卡片状态[1正常0注销]
        /// </summary>
        public int State { get; set; }

        /// <summary>
        /// 会员卡密码
        /// </summary>
        public string PassWord { get; set; }

        /// <summary>
        /// 子卡是否启用密码[1开启0未开启]
        /// </summary>
        public int IsOpenPwd { get; set; }

        /// <summary>
        /// 子卡是否限制额度[1是0否]
        /// </summary>
        public int IsLimitQuota { get; set; }

        #endregion
    }

    /// <summary>
    /// Adds the owning main card's number and name so list views need no second lookup.
    /// </summary>
    public class MemberDaughterCardOutputDto : MemberDaughterCardInputDto
    {
        /// <summary>
        /// 会员卡号
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 会员名称
        /// </summary>
        public string CardName { get; set; }
    }

    /// <summary>
    /// Both filters are optional strings. A null or empty value presumably means no filter on that
    /// column.
    /// </summary>
    public class MemberDaughterCardSearchDto
    {
        /// <summary>
        /// 会员名称
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 子卡名称
        /// </summary>
        public string DauCardName { get; set; }
    }

    /// <summary>
    /// Index selects direction: 1 adds and 2 subtracts. Money is the amount and carries no sign of
    /// its own.
    /// </summary>
    public class MemberDaughterCardAdjustInputDto
    {
        /// <summary>
        /// 子卡ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 1增加；2减少
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// 调整金额
        /// </summary>
        public decimal Money { get; set; }
    }


    /// <summary>
    /// Filters for the sub-card change report. STime and ETime are numeric timestamps in the same
    /// unit as the stored log times.
    /// </summary>
    public class MemberDaughterCardSearchReportDto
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
        /// 子卡ID
        /// </summary>
        public string DauCardID { get; set; }
        /// <summary>
        /// 会员卡ID
        /// </summary>
        public string CardId { get; set; }

        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopId { get; set; }

        /// <summary>
        /// 所属公司ID
        /// </summary>
        public string MasterId { get; set; }

        /// <summary>
        /// 操作类型；1充值；2消费退款；3调整
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 可查看门店
        /// </summary>
        public String dataLimitShopIdList { get; set; }
        #endregion


    }

    /// <summary>
    /// Export row. Each Description text becomes a spreadsheet column header, so renaming one
    /// changes the exported file.
    /// </summary>
    public class MemberDaughterCardReportDto
    {
        /// <summary>
        /// Has no Description, so it is not labelled as a report column.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 子卡卡号
        /// </summary>
        [System.ComponentModel.Description("子卡卡号")]
        public string DauCardID { get; set; }

        /// <summary>
        /// 子卡名称
        /// </summary>
        [System.ComponentModel.Description("子卡姓名")]
        public string DauCardName { get; set; }

        /// <summary>
        /// 主卡卡号
        /// </summary>
        [System.ComponentModel.Description("所属主卡号")]
        public string CardID { get; set; }


        /// <summary>
        /// 变动类型
        /// </summary>
        [System.ComponentModel.Description("变动类型")]
        public string ChangeType { get; set; }

        /// <summary>
        /// 变动前金额
        /// </summary>
        [System.ComponentModel.Description("变动前金额")]
        public string StartQuota { get; set; }

        /// <summary>
        /// 变动金额
        /// </summary>
        [System.ComponentModel.Description("变动金额")]
        public string ChangeQuota { get; set; }

        /// <summary>
        /// 变动后金额
        /// </summary>
        [System.ComponentModel.Description("变动后金额")]
        public string EndQuota { get; set; }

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
    }


}
