using System;

namespace Luck.Server.Filter
{
    /// <summary>
    /// 筛选属性的值转换：按 ModelType 转换，BIsEndTime 为 true 时取当天结束时间
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ModelConvertAttribute : Attribute
    {
        public ModelConvertAttribute(ModelType modelType)
        {
            ModelType = modelType;
        }

        /// <summary>
        /// 转换类型
        /// </summary>
        public ModelType ModelType { get; }

        /// <summary>
        /// 是否结束时间
        /// </summary>
        public bool BIsEndTime { get; set; }
    }
}
