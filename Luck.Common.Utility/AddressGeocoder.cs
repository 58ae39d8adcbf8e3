namespace Luck.Common.Utility
{
    /// <summary>
    /// The map geocoder's answer to an address (apis.map.qq.com/ws/geocoder/v1): status 0 is found,
    /// and result.location holds the point.
    /// </summary>
    public class AddressGeocoder
    {
        public int status { get; set; }
        public string message { get; set; }
        public AddressGeocoderResult result { get; set; }
    }

    public class AddressGeocoderResult
    {
        public AddressGeocoderLocation location { get; set; }
    }

    public class AddressGeocoderLocation
    {
        public decimal lat { get; set; }
        public decimal lng { get; set; }
    }
}
