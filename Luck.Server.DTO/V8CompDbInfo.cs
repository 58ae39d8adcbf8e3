/*
 * Pairs a record ID with read database connection text in outside and inside forms.
 */
namespace Luck.Server.DTO
{
    public class V8CompDbInfo
    {
        public int Id { get; set; }
        public string ReadDbInfoOutside { get; set; }
        public string ReadDbInfo { get; set; }
    }
}
