/*
 * Fetches a document list from an HTTP API, sending an access token in the X-Auth-Token header,
 * and returns the deserialized items. The token and API path come from app settings, with a second
 * pair used for one agent tag. Before returning, each item's created_at is overwritten with the
 * start of its title. A non-OK status yields an empty list.
 */
using Luck.Common.Extensions;
using Luck.Common.Utility;
using Luck.Server.Domain.Entities;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.SMS;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace Luck.Server.Application
{
    public class SoftNoticeService
    {
        public List<YuqueDocDto> GetList(string agentTag)
        {
            string token = Configs.AppSettingsValue("YuqueToken", "");
            string api = Configs.AppSettingsValue("YuqueApiPath", "");
            // Only the exact tag "welrelix" switches to the second token and API path; any other
            // value, including null, uses the default pair.
            if (agentTag == "welrelix")
            {
                token = Configs.AppSettingsValue("YuqueWelrelixToken", "");
                api = Configs.AppSettingsValue("YuqueWelrelixApiPath", "");
            }
            Dictionary<string, string> myDic = new Dictionary<string, string>();
            myDic.Add("X-Auth-Token", token);
            var responses = HttpWebResponseUtility.CreateGetHttpResponse(api, null, "", null, myDic);
            if (responses.StatusCode == HttpStatusCode.OK)
            {
                var response = responses.GetResponseStream();
                var data = new StreamReader(response, Encoding.UTF8).ReadToEnd().ToObject<YuqueDocsOutputDto>();
                foreach (var item in data.data)
                {
                    // The title's first ten characters replace created_at. For example,
                    // "ABCDEFGHIJKL" becomes "ABCDEFGHIJ", while a title of ten characters or
                    // fewer is copied whole.
                    item.created_at = item.title.Length > 10 ? item.title.Substring(0, 10) : item.title;
                }
                return data.data;
            }
            else
            {
                // An empty list rather than null means callers can iterate the result without a
                // check.
                return new List<YuqueDocDto>();
            }
        }
    }
}
