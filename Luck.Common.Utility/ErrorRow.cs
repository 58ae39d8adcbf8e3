using System.Collections.Generic;

namespace Luck.Common.Utility
{
    /// <summary>
    /// excel导入的错误行数据
    /// </summary>
    public class ErrorRow
    {
        /// <summary>
        /// Row number of the failing row in the imported sheet, as the importer numbers it.
        /// </summary>
        public int row { get; set; }

        /// <summary>
        /// May be null until the importer assigns a list.
        /// </summary>
        public List<ErrorCol> cols { get; set; }

    }

    /// <summary>
    /// 导入的错误行列信息
    /// </summary>
    public class ErrorCol
    {
        /// <summary>
        /// 类型: error warning 
        /// </summary>
        public string tp { get; set; }
        /// <summary>
        /// 列号 
        /// </summary>
        public int c { get; set; }     

        /// <summary>
        /// 提示内容
        /// </summary>
        public string v { get; set; }
    }
}
