/*
 * A key and value pair, grouped by template code and scoped by company code.
 */
namespace Luck.Server.Domain.Entities.BraneTia
{
    public class BraneTia_SysKey :BraneTiaEntityBase
    {
        public int TempCode { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
        public int CompCode { get; set; }
    }
}
