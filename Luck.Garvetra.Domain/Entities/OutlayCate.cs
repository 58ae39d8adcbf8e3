/*
 * Carries one outlay category of a shop as public get/set properties with no logic of its own; its
 * other columns come from GarvetraEntityBase.
 */
namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 支出类目 (tbl_outlay_cate).
    /// </summary>
    public class OutlayCate : GarvetraEntityBase
    {
        public int Default { get; set; }
        public string Icon { get; set; }
        public string MasterAccount { get; set; }
        public string Name { get; set; }
        public string ParentId { get; set; }
        public string ShopID { get; set; }
        public int Sort { get; set; }
    }
}
