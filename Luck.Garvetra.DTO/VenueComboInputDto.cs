/*
 * A venue combo as sent in and, with RegionName and VenueNames added, as sent back.
 */
namespace Luck.Garvetra.DTO
{
    public class VenueComboInputDto
    {
        public string Id { get; set; }
        public string ActName { get; set; }
        public int ValidType { get; set; }
        public long ValidStartTime { get; set; }
        public long ValidEndTime { get; set; }
        /// <summary>
        /// ValidDays and VenueIds are single strings, not lists, while the validity window uses the
        /// longs ValidStartTime and ValidEndTime.
        /// </summary>
        public string ValidDays { get; set; }
        public string RegionId { get; set; }
        public string VenueIds { get; set; }
        public decimal Price { get; set; }
        public decimal MemPrice { get; set; }
        public int UseTime { get; set; }
    }

    public class VenueComboOutputDto : VenueComboInputDto
    {
        public string RegionName { get; set; }
        public string VenueNames { get; set; }
    }
}
