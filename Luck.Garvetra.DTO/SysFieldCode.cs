namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 查询表中字段信息
    /// </summary>
    public class SysFieldCode
    {
        /// <summary>
        /// 编号
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 表头名称
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// 表头编码 例如 明细名称:Text,唯一性code
        /// </summary>
        public string FieldCode { get; set; }
    }
}
