namespace Luck.Server.Domain.Entities.BraneTia
{
    /// <summary>
    /// 系统模板
    /// </summary>
    public class BraneTia_SysTemp:BraneTiaEntityBase
    {
        /// <summary>
        /// A message template. TempCode is what BraneTia_SysKey and BraneTia_SmsCondition point
        /// to. IsAble switches the template on or off.
        /// </summary>
        public string TempName { get; set; }
        public string TempKey { get; set; }
        public int TempCode { get; set; }
        public byte TempType { get; set; }
        public string TempContent { get; set; }
        public byte IsAble { get; set; }
        public int CompCode { get; set; }
        public int Systag { get; set; }
        /// <summary>
        /// Holds an id carried over from another record.
        /// </summary>
        public string OldId { get; set; }
    }
}
