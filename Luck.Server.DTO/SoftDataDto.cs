/*
 * One named data entry: an integer ID with a name and value pair kept as text.
 */
namespace Luck.Server.DTO
{
  public  class SoftDataDto
    {
        public int Id { get; set; }

        public string DataName { get; set; }

        public string DataValue { get; set; }
    }
}
