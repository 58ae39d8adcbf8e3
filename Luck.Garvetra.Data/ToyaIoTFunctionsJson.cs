/*
 * Looks up a device function code by product id and field type in a JSON file under the
 * application's Configs folder, reading and deserializing the whole file again on every call.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Luck.Garvetra.Data
{
    /// <summary>
    /// 涂鸦功能设置字段
    /// </summary>
    public enum ToyaIoTFunctionsType
    {
        /// <summary>
        /// 开关
        /// </summary>
        Switch = 1,
        /// <summary>
        /// 倒计时
        /// </summary>
        CountdownStart = 2

    }
    public class ToyaIoTFunctionsJson
    {
        private static List<ToyaIoTFunctionsInfo> Readjson()
        {
            // The path joins the base directory and Configs with backslashes and is read with
            // Encoding.Default; a missing file throws instead of yielding an empty result.
            string path = String.Format("{0}\\Configs\\ToyaIoTFunctions.json", AppDomain.CurrentDomain.BaseDirectory);
            using (StreamReader sr = new StreamReader(path, Encoding.Default))
            {
                var obj = sr.ReadToEnd();
                // Regex.Unescape first turns regex-style escape sequences in the text into their
                // characters, then Json.NET parses the result as a list.
                return JsonConvert.DeserializeObject<List<ToyaIoTFunctionsInfo>>(Regex.Unescape(obj));
            }
        }

        /// <summary>
        /// 涂鸦Code获取
        /// </summary>
        /// <param name="product_id"></param>
        /// <returns></returns>
        public string GetToyaIoTFunctionsCode(string product_id, string type)
        {
            // Stays empty when the file yields no entries, no entry has this product_id, or none
            // of its fields has this type; the first match wins at each level.
            string result = "";

            var info = Readjson();
            if (info != null && info.Any())
            {
                var function = info.FirstOrDefault(p => p.id == product_id);
                if (function != null)
                {
                    var field = function.field.FirstOrDefault(p => p.type == type);
                    if (field != null)
                    {
                        result = field.code;
                    }
                }
            }
            return result;
        }
    }
}
