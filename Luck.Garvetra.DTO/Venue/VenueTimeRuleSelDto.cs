/*
 * A minimal Id and Title pair for a venue time rule.
 */
namespace Luck.Garvetra.DTO.Venue
{
    public class VenueTimeRuleSelDto
    {
        public string Id { get; set; }
        public string Title { get; set; }
    }
}
