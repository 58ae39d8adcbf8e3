using System;
using System.Data.Entity.ModelConfiguration;

namespace Luck.Common.Core
{
    /// <summary>
    /// 目的是枚举entityfamework类型映射基类,支持扩展
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class BaseDomainMapping<T> : EntityTypeConfiguration<T> where T : class, new()
    {
        /// <summary>
        /// The constructor can't be overridden from sub-classes. So, this constructor calls the init function.
        /// </summary>
        public BaseDomainMapping()
        {
            // Init is virtual, so an override runs from here before the subclass constructor body,
            // and state that body sets is not yet available.
            Init();
        }
        /// <summary>
        /// This function is called from the constructor of the base class and can be overridden from the sub-classes.
        /// </summary>
        public virtual void Init()
        {
            Console.WriteLine("Init");
        }
    }
}
