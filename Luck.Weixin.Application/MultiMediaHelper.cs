/*
 * Wraps the official account material endpoints. Uploads go through WxApi.Upload as a multipart
 * "media" field, JSON calls go through WxApi.Post, and each call gets its token from the account's
 * original ID. Methods that return a DTO also set errorMessage from the same answer text, so
 * callers check errorMessage before relying on the DTO.
 */
using System.Collections.Generic;
using System.Linq;
using Luck.Garvetra.Data.Enums.Server;
using Luck.Weixin.DTO;
using Newtonsoft.Json;

namespace Luck.Weixin.Application
{
    /// <summary>
    /// 公众号素材接口。公众号由原始 ID 指定，令牌取该公众号所属企业的授权方令牌。
    /// </summary>
    public static class MultiMediaHelper
    {
        /// <summary>
        /// 上传图文消息内的图片（cgi-bin/media/uploadimg），返回微信的应答原文，成功时含 url
        /// </summary>
        public static string UpLoadImg(string originalAppID, string fileName, byte[] data)
        {
            // The raw answer is returned unparsed, so the caller reads url or errcode from it.
            return WxApi.Upload("cgi-bin/media/uploadimg", WxApi.TokenOf(originalAppID), fileName, data);
        }

        /// <summary>
        /// 新增永久素材（图片或缩略图），返回 media_id 与 url
        /// </summary>
        public static ResponseNewsModelDto Add_Media(string originalAppID, MultiMediaTypeEnum type, string fileName, byte[] data, out ErrorMessage errorMessage)
        {
            // The path already holds a query string, so WxApi joins the token with & rather than
            // ?. The type is sent as its lowercase enum name.
            string answer = WxApi.Upload("cgi-bin/material/add_material?type=" + type.ToString().ToLower(), WxApi.TokenOf(originalAppID), fileName, data);
            errorMessage = WxApi.Error(answer);
            // An error answer is still deserialized into the DTO.
            return JsonConvert.DeserializeObject<ResponseNewsModelDto>(answer);
        }

        /// <summary>
        /// 新增永久图文素材，返回其 media_id
        /// </summary>
        public static ResponseNewsModelDto UploadAdd_news(string originalAppID, IEnumerable<MultiMediaArticleDto> articles, ref ErrorMessage errorMessage)
        {
            // Each article is mapped to the endpoint's snake_case field names, and ShowCoverPic is
            // turned into 1 or 0; articles are sent in the order given.
            var body = new
            {
                articles = articles.Select(a => new
                {
                    title = a.Title,
                    thumb_media_id = a.ThumbMediaId,
                    author = a.Author,
                    digest = a.Digest,
                    show_cover_pic = a.ShowCoverPic ? 1 : 0,
                    content = a.Content,
                    content_source_url = a.ContentSourceUrl
                })
            };
            string answer = WxApi.Post("cgi-bin/material/add_news", WxApi.TokenOf(originalAppID), body);
            errorMessage = WxApi.Error(answer);
            return JsonConvert.DeserializeObject<ResponseNewsModelDto>(answer);
        }

        /// <summary>
        /// 删除永久素材
        /// </summary>
        public static ErrorMessage DeleteMaterial(string originalAppID, string mediaId)
        {
            return WxApi.Error(WxApi.Post("cgi-bin/material/del_material", WxApi.TokenOf(originalAppID), new { media_id = mediaId }));
        }

        /// <summary>
        /// 删除草稿
        /// </summary>
        public static ErrorMessage DeleteDraftMaterial(string originalAppID, string mediaId)
        {
            // Posts to the draft endpoint rather than the material one, with the same media_id
            // body.
            return WxApi.Error(WxApi.Post("cgi-bin/draft/delete", WxApi.TokenOf(originalAppID), new { media_id = mediaId }));
        }
    }
}
