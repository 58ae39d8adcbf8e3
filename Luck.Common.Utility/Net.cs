using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace Luck.Common.Utility
{
    /// <summary>
    /// Calls to the map service that the mall and address services make.
    /// </summary>
    public static class Net
    {
        /// <summary>
        /// The point of an address from the map geocoder; null when the service cannot be reached
        /// or does not answer with JSON.
        /// </summary>
        public static AddressGeocoder GetAddressLocation(string address)
        {
            string key = "YOUR_MAP_API_KEY";
            try
            {
                using (HttpWebResponse response = HttpWebResponseUtility.CreateGetHttpResponse($"https://apis.map.qq.com/ws/geocoder/v1/?address={Uri.EscapeDataString(address ?? string.Empty)}&key={key}"))
                using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    return JsonConvert.DeserializeObject<AddressGeocoder>(reader.ReadToEnd());
                }
            }
            catch (WebException)
            {
                return null;
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
