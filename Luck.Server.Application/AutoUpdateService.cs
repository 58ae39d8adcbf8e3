/*
 * Tells a POS client whether newer builds of its main program and of its updater exist.
 * GetUpdateInfo picks an update URL from app settings by the first character of the client
 * version. It downloads updatelist.xml from that URL and keeps only entries that CompareVersions
 * finds newer than the versions passed in. It returns those entries as a JSON string together with
 * the text of update.txt. Any download, parse or version-format failure yields the result object
 * as first constructed.
 */
using System;
using System.Net;
using System.Xml;
using System.Linq;
using System.Collections.Generic;
using Luck.Common.Extensions;

using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Common.Core;
using Newtonsoft.Json;

namespace Luck.Server.Application
{
    public class AutoUpdateService
    {
        public ToResultJson GetUpdateInfo(string versionExe, string versionAutoExe)
        {
            ToResultJson resultJson = new ToResultJson();
            // The default URL applies when the version starts with neither "2" nor "3". Only the
            // first character is tested, so "20.1" also takes the Net4 branch.
            string updateUrl = Configs.AppSettingsValue("PosCashierUpdateUrl", "");
            //判断version版本
            if (versionExe.StartsWith("2"))
            {
                //net 4.0
                updateUrl = Configs.AppSettingsValue("PosCashierUpdateUrlByNet4", "");
            }
            if (versionExe.StartsWith("3"))
            {
                updateUrl = Configs.AppSettingsValue("CefUpdateUrlByNet452", "");
            }
            try
            {
                WebClient webClient = new WebClient();
                string updatMxl = webClient.DownloadString(updateUrl + "/updatelist.xml");
                XmlDocument doc = new XmlDocument();
                // Clearing the resolver stops the loader from fetching any DTD or external entity
                // that the downloaded XML refers to.
                doc.XmlResolver = null;
                doc.LoadXml(updatMxl);
                Dictionary<string, string> updateList = new Dictionary<string, string>();
                // Each child of the root is one update entry, and its own children carry Verson,
                // DownLoad, VersonUpdate and DownLoadUpdateExe. resultJson is rewritten once per
                // entry, so with several entries the last one processed sets the answer.
                foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                {
                    foreach (XmlNode updateNode in node.ChildNodes)
                    {
                        switch (updateNode.Name)
                        {
                            case "Verson":
                                // Versions are compared segment by segment as numbers, for example
                                // 3.1.10 is older than 3.2.0, and missing segments count as 0.
                                if (CompareVersions(versionExe, updateNode.InnerText) >= 0)
                                {
                                    // continue moves on to the next child node, so an entry that
                                    // is not newer than versionExe leaves no Verson key.
                                    continue;
                                }
                                updateList.Add(updateNode.Name, updateNode.InnerText);
                                break;
                            case "DownLoad":
                                // A download link is kept only when a newer Verson was recorded
                                // earlier in this loop, so it depends on Verson coming before
                                // DownLoad in the XML.
                                if (!updateList.ContainsKey("Verson") || string.IsNullOrEmpty(updateList["Verson"]))
                                {
                                    continue;
                                }
                                updateList.Add(updateNode.Name, updateNode.InnerText);
                                break;
                            case "VersonUpdate":
                                // The updater is versioned separately against versionAutoExe. For
                                // example, installed 1.0.3 against listed 1.0.5 gives -1, so 1.0.5
                                // is recorded.
                                if (CompareVersions(versionAutoExe, updateNode.InnerText) >= 0)
                                {
                                    continue;
                                }
                                updateList.Add(updateNode.Name, updateNode.InnerText);
                                break;
                            case "DownLoadUpdateExe":
                                if (!updateList.ContainsKey("VersonUpdate") || string.IsNullOrEmpty(updateList["VersonUpdate"]))
                                {
                                    continue;
                                }
                                updateList.Add(updateNode.Name, updateNode.InnerText);
                                break;
                            default:
                                break;

                        }
                    }
                    string isUpdate = string.Empty;
                    string updateExplain = string.Empty;
                    // isUpdate stays an empty string unless the main program has a newer version;
                    // a newer updater alone does not fill it.
                    if (updateList.Count > 0 && updateList.Keys.Contains("Verson"))
                    {
                        isUpdate = JsonConvert.SerializeObject(updateList);
                    }
                    try
                    {
                        // The notes are fetched as bytes and decoded as UTF-8 regardless of
                        // WebClient's Encoding property. Any failure swaps in a fixed message
                        // instead of failing the whole check.
                        updateExplain = System.Text.Encoding.UTF8.GetString(webClient.DownloadData(updateUrl + "/update.txt"));
                    }
                    catch
                    {
                        updateExplain = "本次更新，暂无说明。";
                    }
                    resultJson.code = "000000";
                    resultJson.msg = "检查完成";
                    resultJson.data = new { updateUrl = updateUrl, isUpdate = isUpdate, updateExplain = updateExplain };
                    resultJson.status = 1;
                }
            }
            catch
            {
                //不作处理。
            }
            // When the outer catch is reached, resultJson is returned with whatever the
            // parameterless ToResultJson constructor set.
            return resultJson;
        }

        /// <summary>
        /// Returns negative, zero or positive like CompareTo, comparing dot-separated segments as
        /// numbers. For example, "10" against "9" gives 1 where string order would give -1, and
        /// "2.5" against "2.5.0" gives 0. A non-numeric segment makes long.Parse throw.
        /// </summary>
        public static int CompareVersions(string left, string right)
        {
            string[] leftParts = left.Split('.');
            string[] rightParts = right.Split('.');
            for (int i = 0; i < Math.Max(leftParts.Length, rightParts.Length); i++)
            {
                long l = i < leftParts.Length ? long.Parse(leftParts[i]) : 0;
                long r = i < rightParts.Length ? long.Parse(rightParts[i]) : 0;
                if (l != r)
                {
                    return l.CompareTo(r);
                }
            }
            return 0;
        }
    }
}
