using System.Collections.Generic;

namespace Luck.Garvetra.WindowsService
{
    /// <summary>
    /// 口味信息
    /// </summary>
    public class GoodsFlavorJsonDto
    {
        /// <summary>
        /// 口味名称
        /// </summary>
        public string FlavorName { get; set; }

        /// <summary>
        /// 口味选择类型，1：多选，2：单选
        /// </summary>
		public int SelectType { get; set; }

        /// <summary>
        /// 选择类型为多选才有效，是否必选，1：必选，0：非必选
        /// </summary>
        public int IsMustBeSelected { get; set; }

        /// <summary>
        /// 最少可选项数，该选项对应多选和单选，当选择类型为多选时且是否必选==必选，值必须大于0，且该值必须小于或等于口味选选项数；当选择类型为多选时且是否必选==非必选，值必须等于0，最多可选项必须大于0，且该值必须小于或等于最多可选项数；当选择类型为单选时，值必须大于0，且该值必须小于或等于口味选选项数
        /// </summary>
        public int MinSelectedItems { get; set; }

        /// <summary>
        /// 最多可选项数，该选项对应多选和单选，当选择类型为多选时且是否必选==非必选，值必须大于0，且该值必须大于或等于最少可选项的值选项数，此时生产客户端会屏蔽最少可选项；当选择类型为单选时，值为-1，此时生产客户端会屏蔽最少可选项
        /// </summary>
        public int MaxSelectedItems { get; set; }

        /// <summary>
        /// 口味详细信息
        /// </summary>
        public List<GoodsFlavorValuesJsonDto> Items { get; set; }
    }

    /// <summary>
    /// 口味值信息
    /// </summary>
    public class GoodsFlavorValuesJsonDto
    {
        /// <summary>
        /// 值名称
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 默认是否选中，1：选中，0：不选中
        /// </summary>
        public int IsSelected { get; set; }
    }
}
