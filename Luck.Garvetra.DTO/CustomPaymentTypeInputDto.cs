/*
 * Input for a custom payment type. Icon and PaymentName are required, while Id and PaymentCode
 * have no validation.
 */
using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.DTO
{
    public class CustomPaymentTypeInputDto
    {
        public string Id { get; set; }
        public string PaymentCode { get; set; }

        [Required(ErrorMessage = "必须选择一个图标")]
        public string Icon { get; set; }

        /// <summary>
        /// Required rejects null, empty or whitespace-only names. The pattern then allows only
        /// ASCII letters, digits, underscore and CJK ideographs, so "现金_2" passes and "Cash Pay"
        /// fails on the space.
        /// </summary>
        [Required(ErrorMessage = "必须填写名称"),
         RegularExpression(@"^[a-zA-Z0-9_\u4E00-\u9FFF]+$", ErrorMessage = "必须是字母,数字,汉字,下划线")]
        public string PaymentName { get; set; }
    }
}
