using Luck.Common.Extensions;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Luck.Common.Core
{
    /// <summary>
    /// 定义是否创建实体，用于实体关系的创建
    /// </summary>
    public interface ICreateAudited:IHasCreateTime,IMustHaveTenant
    {
        /// <summary>
        /// 创建人ID
        /// </summary>
        string CreateUid { get; set; }
       

    }
}
