/*
 * Maps a Yuque document list response: a wrapper whose data holds a list, and one class per
 * document whose snake_case names match the response keys so a serializer can bind them by name.
 */
using System.Collections.Generic;

namespace Luck.Server.DTO
{
    /// <summary>
    /// 语雀文档
    /// </summary>
    public class YuqueDocsOutputDto
    {
        public List<YuqueDocDto> data { get; set; }

    }
    /// <summary>
    /// 语雀文档
    /// </summary>
    public class YuqueDocDto
    {
        /// <summary>
        /// Only id is an int; counts, user and book IDs and timestamps such as likes_count and
        /// created_at are strings, so numeric or date use needs parsing.
        /// </summary>
        public int id { get; set; }
        public string slug { get; set; }
        public string title { get; set; }
        public string description { get; set; }
        public string user_id { get; set; }
        public string book_id { get; set; }
        public string format { get; set; }
        /// <summary>
        /// The @ escapes the C# keyword, so the property is named public and matches the response
        /// key.
        /// </summary>
        public string @public { get; set; }
        public string status { get; set; }
        public string view_status { get; set; }
        public string read_status { get; set; }
        public string likes_count { get; set; }
        public string comments_count { get; set; }
        public string content_updated_at { get; set; }
        public string created_at { get; set; }
        public string updated_at { get; set; }
        public string published_at { get; set; }
        public string first_published_at { get; set; }
        public string draft_version { get; set; }
        public string last_editor_id { get; set; }
        public string word_count { get; set; }
        public string cover { get; set; }
        public string custom_description { get; set; }
    }



}
