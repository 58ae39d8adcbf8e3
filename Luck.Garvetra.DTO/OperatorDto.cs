/*
 * Supplier record with DataAnnotations validation rules, plus an id-and-name pair.
 */
using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.DTO
{

    public class SupplierDto
    {
        public string Id { get; set; }

        [Required, RegularExpression("^[a-zA-Z0-9_\\u4E00-\\u9FFF]{1,20}", ErrorMessage = "必须是字母,数字,汉字,下划线")]
        public string Name { get; set; }

        [StringLength(100)]
        public string Address { get; set; }

        [RegularExpression("^[a-zA-Z0-9_\\u4E00-\\u9FFF]{1,20}", ErrorMessage = "必须是字母,数字,汉字,下划线")]
        public string Link { get; set; }

        /// <summary>
        /// Accepts 2 to 4 digits, a hyphen and 5 to 8 digits (010-12345678), or 11 digits starting
        /// with 1 and a second digit of 3 to 9; null or empty values pass this attribute.
        /// </summary>
        [RegularExpression("^(([0-9]{2,4}-[0-9]{5,8})|(1[3456789]\\d{9}))$", ErrorMessage = "请填写手机或座机号,如 010-12345678")]
        public string Telephone { get; set; }

        [StringLength(255)]
        public string Remark { get; set; }

        public string ShopID { get; set; }

        public long CreateTime { get; set; }
    }

    public class SupplierInfoSelDto
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
