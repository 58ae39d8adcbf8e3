namespace Luck.Common.Utility
{
    /// <summary>
    /// How ExcelUtil styles and converts the cells of a column (ColumnField.StyleType).
    /// </summary>
    public enum CellStyleType
    {
        Default,
        /// <summary>标题</summary>
        Header,
        /// <summary>表头</summary>
        TH,
        Date,
        DateTime,
        /// <summary>金额（以分保存）</summary>
        Money,
        /// <summary>积分（以百分之一保存）</summary>
        Point,
        百分比,
        /// <summary>性别 0女 1男</summary>
        Sex,
        /// <summary>会员卡状态</summary>
        MemberState,
        /// <summary>兑换有效期</summary>
        PassDate,
        /// <summary>商品类型</summary>
        GoodsType
    }
}
