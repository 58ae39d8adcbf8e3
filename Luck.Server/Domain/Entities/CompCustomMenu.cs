/*
 * Each EntityBase row pairs one CompID with one MenuId, so a company's menu list is many rows.
 */
namespace Luck.Server.Domain.Entities
{
    using Luck.Common.Core;

    /// <summary>
    /// 商家自定义更多列表
    /// </summary>
    public class CompCustomMenu : EntityBase
    {
        public int CompID { get; set; }


        public int MenuId { get; set; }

    }
}
