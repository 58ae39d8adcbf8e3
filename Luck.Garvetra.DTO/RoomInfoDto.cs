namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 查询餐台信息
    /// </summary>
    public class RoomInfoDto
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 房间名称
        /// </summary>
        public string RoomName { get; set; }
        /// <summary>
        /// 区域ID
        /// </summary>
        public string RegionID { get; set; }
        /// <summary>
        /// 餐台状态(0.开台 1.清台中 2.隐藏)
        /// </summary>
        public int RoomStatus { get; set; }
    }

    /// <summary>
    /// Table row plus its QR code data. RestaurantCode holds the code path, RestaurantCodePath the
    /// virtual file path, and QRCodeUrl the address the code is generated for.
    /// </summary>
    public class RoomInfoQRCodeDto : RoomInfoDto
    {
        /// <summary>
        /// 二维码类型
        /// </summary>
        public int RestaurantCodeType { get; set; }
        /// <summary>
        /// 二维码路径
        /// </summary>
        public string RestaurantCode { get; set; }
        /// <summary>
        /// 二维码文件路径(virtual path)
        /// </summary>
        public string RestaurantCodePath { get; set; }

        /// <summary>
        /// 二维码生成地址
        /// </summary>
        public string QRCodeUrl { get; set; }
    }

    /// <summary>
    /// 餐台输入对象
    /// </summary>
    public class RoomInfoInputDto
    {
        /// <summary>
        /// 房间ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 房间名称
        /// </summary>
        public string RoomName { get; set; }
        /// <summary>
        /// 区域ID
        /// </summary>
        public string RegionID { get; set; }
        /// <summary>
        /// 二维码的类型
        /// </summary>
        public int RestaurantCodeType { get; set; }
        /// <summary>
        /// 二维码
        /// </summary>
        public string RestaurantCode { get; set; }
    }
    /// <summary>
    /// 批量创建餐台输入对象
    /// </summary>
    public class RoomInfoInputsDto
    {
        /// <summary>
        /// 房间名
        /// </summary>
        public string RoomName { get; set; }
        /// <summary>
        /// 区域ID
        /// </summary>
        public string RegionID { get; set; }
        /// <summary>
        /// 餐台范围,例如1,2,3(从1开始)
        /// </summary>
        public int StartNo { get; set; }
        /// <summary>
        /// 餐台范围,例如1,2,3(到3结束)
        /// </summary>
        public int EndNo { get; set; }
        /// <summary>
        /// 不生成带有4的编号 例如14
        /// </summary>
        public int IsNot4 { get; set; }
        /// <summary>
        /// 不生成带有7的编号 例如17
        /// </summary>
        public int IsNot7 { get; set; }
        /// <summary>
        /// 不生成带有13的编号 例如113
        /// </summary>
        public int IsNot13 { get; set; }
        /// <summary>
        /// 二维码的类型
        /// </summary>
        public int RestaurantCodeType { get; set; }
        /// <summary>
        /// 二维码
        /// </summary>
        public string RestaurantCode { get; set; }
    }

    /// <summary>
    /// 查询区域信息对象
    /// </summary>
    public class RoomRegionDto
    {
        /// <summary>
        /// 房间区域ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 房间区域名
        /// </summary>
        public string RegionName { get; set; }
    }
}
