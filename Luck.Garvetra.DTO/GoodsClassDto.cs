using Luck.Common.Core;
using System;
using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 商品类别树节点Dto
    /// </summary>
    public class GoodsClassTreeDto
    {
        /// <summary>
        /// 类别ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 类别名称
        /// </summary>
        public string ClassName { get; set; }

        /// <summary>
        /// 父ID（父类）
        /// </summary>
        public string ParentID { get; set; }

        /// <summary>
        /// 父ID链
        /// </summary>
        public string ParentList { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 子节点
        /// </summary>
        public List<GoodsClassDto> Item { get; set; }
        /// <summary>
        /// 排序号
        /// </summary>
        public int Sort { get; set; }
        /// <summary>
        /// 0：下架 1：上架
        /// </summary>
        public int IsShelf { get; set; }
        /// <summary>
        /// 0未设置 1自动下架 2自动上架
        /// </summary>
        public int ShelvesStatus { get; set; }
    }

    /// <summary>
    /// 商品类别树节点Dto
    /// </summary>
    public class GoodsClassDto
    {
        /// <summary>
        /// 初始化
        /// </summary>
        public GoodsClassDto()
        {
            // New categories start on the shelf.
            this.IsShelf = (int)Luck.Garvetra.Domain.Enum.GoodsClass.IsShelfEnum.是;
            // Auto shelving starts unset, so nothing moves the category on or off the shelf until
            // it is set.
            this.ShelvesStatus = (int)Luck.Garvetra.Domain.Enum.GoodsClass.ShelvesStatusEnum.未设置;
        }

        /// <summary>
        /// 类别ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 类别名称
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "必须填写分类名"), System.ComponentModel.DataAnnotations.RegularExpression(@"^[a-zA-Z0-9_\u4E00-\u9FA5\@\.]{0,20}$", ErrorMessage = "只能输入20个字，包含中文、字母、数字、下划线、@、.符号")]
        public string ClassName { get; set; }

        /// <summary>
        /// 父ID（父类）
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "必须选择一个父类类别")]
        public string ParentID { get; set; }

        /// <summary>
        /// 父ID链
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(ErrorMessage = "必须选择父类列表")]
        public string ParentList { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 排序号
        /// </summary>
        public int Sort { get; set; }

        /// <summary>
        /// 0：下架 1：上架
        /// </summary>
        public int IsShelf { get; set; }

        /// <summary>
        /// 上下架状态
        /// </summary>
        public int ShelvesStatus { get; set; }
    }

    /// <summary>
    /// 商品类型-商品类别 暂停营业标识
    /// </summary>
    public class ShelvesDto
    {
        /// <summary>
        /// 获取或设置 ID
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 0：商品，1：商品类型
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 获取或设置 0：下架 1：上架
        /// </summary>
        public int IsShelf { get; set; }

        /// <summary>
        /// 获取或设置 0未设置 1自动下架 2自动上架
        /// </summary>
        public int ShelvesStatus { get; set; }
    }

    /// <summary>
    /// Category with its child categories, for a two-level picker.
    /// </summary>
    public class GoodsClsDto
    {

        /// <summary>
        /// 类别Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 类别名称
        /// </summary>
        public string ClassName { get; set; }

        /// <summary>
        /// 类别下的商品列表
        /// </summary>
        public List<ChildClsDto> ChildItem { get; set; }

    }

    /// <summary>
    /// Child category entry in the picker.
    /// </summary>
    public class ChildClsDto
    {


        /// <summary>
        /// 类别Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 类别名称
        /// </summary>
        public string ClassName { get; set; }
    }

    /// <summary>
    /// Parent category option.
    /// </summary>
    public class ParentGoodsClassDto
    {
        /// <summary>
        /// 类别Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// 类别名称
        /// </summary>
        public string ClassName { get; set; }
    }

    /// <summary>
    /// 下拉框结构实体类
    /// </summary>
    public class SelDataDto
    {
        /// <summary>
        /// 下数据行数据文本
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 下拉数据行数据值
        /// </summary>
        public string value { get; set; }
        /// <summary>
        /// 是否选中（0：否，1：是）
        /// </summary>
        public string selected { get; set; }
        /// <summary>
        /// 是否失效（0：否，1：是）
        /// </summary>
        public string disabled { get; set; }
        /// <summary>
        /// 下级树列表
        /// </summary>
        public List<SelDataDto> children { get; set; }
    }

    /// <summary>
    /// 仅基础信息商品Dto
    /// </summary>
    public class BaseComboGoodsInfoDto
    {
        /// <summary>
        /// 套餐ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 套餐条码
        /// </summary>
        public string ComboCode { get; set; }
        /// <summary>
        /// 套餐名称
        /// </summary>
        public string ComboName { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopId { get; set; }
    }
}
