namespace Luck.Garvetra.Data.Enums.Server
{
    /// <summary>
    /// 多媒体素材类型
    /// </summary>
    public enum MultiMediaTypeEnum
    {
        /// <summary>
        /// 图片
        /// </summary>
        image,
        /// <summary>
        /// 语音
        /// </summary>
        voice,
        /// <summary>
        /// 视频
        /// </summary>
        video,
        /// <summary>
        /// 缩略图
        /// </summary>
        thumb,
        /// <summary>
        /// 图文
        /// </summary>
        news,
        Image = image,
        Thumb = thumb
    }

}
