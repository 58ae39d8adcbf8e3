namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 查询休息开单DTO
    /// </summary>
    public class SearchRoomRestingDto
    {
        /// <summary>
        /// 区域ID
        /// </summary>
        public string RegionID { get; set; }
        /// <summary>
        /// 查询条件
        /// </summary>
        public string SearchStr { get; set; }
        /// <summary>
        /// 房间ID
        /// </summary>
        public string RoomID { get; set; }

        
    }
}
