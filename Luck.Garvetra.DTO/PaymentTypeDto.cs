/*
 * A payment type row and a wrapper that holds a list of them under the lower-case name list. IsSys
 * is a byte while IsEnable is an int.
 */
using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    public class PaymentTypeDto
    {
        public string Id { get; set; }
        public string PaymentCode { get; set; }
        public string PaymentName { get; set; }
        public string Icon { get; set; }
        public byte IsSys { get; set; }
        public int IsEnable { get; set; }
    }

    public class PaymentTypeListData
    {
        public List<PaymentTypeDto> list { get; set; }
    }
}
