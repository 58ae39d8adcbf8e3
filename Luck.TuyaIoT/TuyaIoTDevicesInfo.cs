/*
 * Plain property bags for a device record and its status entries, with no behaviour of their own.
 * Each device holds a list of TuyaIoTDevicesStateDto entries, each pairing a code with a value and
 * type.
 */
namespace Luck.TuyaIoT
{
    using System.Collections.Generic;

    public class TuyaIoTDevicesInfo
    {
        public string id { get; set; }
        public string name { get; set; }
        public string uid { get; set; }
        public string local_key { get; set; }
        public string category { get; set; }
        public string product_id { get; set; }
        public string product_name { get; set; }
        public bool sub { get; set; }
        public string uuid { get; set; }
        public string owner_id { get; set; }
        public bool online { get; set; }
        /// <summary>
        /// Each status value is kept as a string, so callers convert it themselves.
        /// </summary>
        public List<TuyaIoTDevicesStateDto> status { get; set; }
        public long active_time { get; set; }
        public long  biz_type { get; set; }
        public string icon { get; set; }
        public string ip { get; set; }
    }

    public class TuyaIoTDevicesStateDto
    {
        public string code { get; set; }
        public string value { get; set;}
        public string type { get; set; }
    }
}
