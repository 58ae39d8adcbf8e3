/*
 * A flat record linking a tag's field code, name and value to a shop and its creator. Unlike
 * TagPrintDetail, it has no layout or sort columns.
 */
namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 用来更改排序
    /// </summary>
  public   class TagPrintDetailUser
    {
        public string id { get; set; }//防止覆盖接口，全部小写
        public string tagid { get; set; }
        public string field_code { get; set; }
        public string field_name { get; set; }
        public string field_value { get; set; }
        public int compId { get; set; }//防止覆盖接口，全部小写
        public string shop_id { get; set; }
        public string create_uid { get; set; }
        public long create_time { get; set; }
    }
}
