/*
 * Groups several AddAdvanceChargeDto payment entries into one list-carrying object.
 */
using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    public class AddAdvanceChargeListDto
    {
        public  List<AddAdvanceChargeDto> AddAdvanceChargeList { get; set; }

    }
}
