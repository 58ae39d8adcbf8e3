namespace Luck.Garvetra.Data.Enums.Server
{
    /// <summary>
    /// Member names are lower case and repeat the mass-message type strings such as mpnews and
    /// wxcard. If a name is sent as text, recasing it changes the text sent.
    /// </summary>
    public enum MassMessageTypeEnum
    {
        /// <summary>
        /// 图文
        /// </summary>
        mpnews,
        /// <summary>
        /// 文本
        /// </summary>
        text,
        /// <summary>
        /// 语音
        /// </summary>
        voice,
        /// <summary>
        /// 音乐
        /// </summary>
        music,
        /// <summary>
        /// 图片
        /// </summary>
        image,
        /// <summary>
        /// 视频
        /// </summary>
        mpvideo,
        /// <summary>
        /// 卡券
        /// </summary>
        wxcard,
        Mpnews = mpnews

    }
}
