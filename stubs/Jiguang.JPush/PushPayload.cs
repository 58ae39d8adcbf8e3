// Stand-in for the JPush SDK (not served): the push payload as the code fills it, written in the
// JSON field names of the push API.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Jiguang.JPush.Model
{
    public class PushPayload
    {
        [JsonProperty("platform")]
        public object Platform { get; set; }

        [JsonProperty("audience")]
        public object Audience { get; set; }

        [JsonProperty("message")]
        public Message Message { get; set; }
    }

    public class Audience
    {
        [JsonProperty("alias")]
        public List<string> Alias { get; set; }
    }

    public class Message
    {
        [JsonProperty("msg_content")]
        public string Content { get; set; }

        [JsonProperty("content_type")]
        public string ContentType { get; set; }

        [JsonProperty("extras")]
        public Dictionary<string, object> Extras { get; set; }
    }
}
