/*
 * Holds the token fields that GetToyaIoTAccessToken reads from cached JSON.
 */
namespace Luck.TuyaIoT
{
    public class TuyaIoTTokenInfo
    {
        public string uid { get; set; }
        public string access_token { get; set; }
        public string refresh_token { get; set; }
        public int expire { get; set; }
    }
}
