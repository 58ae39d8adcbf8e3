/*
 * Extends the TagPrint entity with its list of detail rows; the user input pairs such a list with
 * a tag id.
 */
using System.Collections.Generic;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.DTO
{
    public class TagPrintDto : TagPrint
    {
        public List<TagPrintDetail> DetailList { get; set; }
    }

    public class UserTagPrintInputDto
    {
        public List<TagPrintDetail> DetailList { get; set; }
        public string TagId { get; set; }
    }
}
