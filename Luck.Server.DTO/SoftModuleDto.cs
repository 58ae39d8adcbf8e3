using System.Collections.Generic;

namespace Luck.Server.DTO
{
    /// <summary>
    /// 软件采购级别模块
    /// </summary>
    public class SoftModuleDto
    {
        /// <summary>
        /// 组件ID
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 模块名称
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 模块权限标记
        /// </summary>
        public string Permissions { get; set; }
        /// <summary>
        /// 父组件ID
        /// </summary>
        public int ParentId { get; set; }
        /// <summary>
        /// 客户端类型
        /// 0是手机端
        /// 1是PC端
        /// </summary>
        public int ClientType { get; set; }
        /// <summary>
        /// 模块子模块对象
        /// </summary>
        public List<SoftModuleDto> ChildSoftModule { get; set; }

    }
}
