/*
 * Venue device records, per-region lists of venue state, device settings, and requests to add a
 * device or change a venue's device state. Status and state values are ints throughout, and no
 * names are given for their values.
 */
using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    public class VenueDeviceInfoDto
    {
        public string Id { get; set; }
        public string VenueID { get; set; }
        public string DeviceID { get; set; }
        public string DeviceName { get; set; }
        public int DeviceStatus { get; set; }
        public int DeviceOnline { get; set; }
    }

    /// <summary>
    /// Groups the venues of one region under its name, each venue with its id, name and int device
    /// state.
    /// </summary>
    public class VenueDeviceStateDto
    {
        public string RegionName { get; set; }
        public List<VenueInfoStateDto> VenueList { get; set; }
    }

    public class VenueInfoStateDto
    {
        public string Id { get; set; }
        public string VenueName { get; set; }
        public int VenueDeviceState { get; set; }
    }

    public class UpdateVenueDeviceSettingDto
    {
        public int IsAutoOpen { get; set; }
        public int IsAutoClose { get; set; }
        public int CloseDelayTime { get; set; }
    }

    public class AddVenueDeviceDto
    {
        public string VenueID { get; set; }
        public string DeviceID { get; set; }
    }
    public class ConsumeVenueDeviceStateDto
    {
        public string VenueID { get; set; }
        public int Type { get; set; }
    }
}
