namespace Luck.Garvetra.Data.Enums.Garvetra
{
    /// <summary>
    /// 商品自编码类型枚举
    /// </summary>
    public enum EWSCodeTypeEnum
    {
        /// <summary>
        /// 1+F2+W6(1开头，商品编码6位随重量随便定义)
        /// </summary>
        ECT1F6WC = 1,

        /// <summary>
        /// 1+F2+W5+E(1开头，商品编码5位随重量随便定义，E为校验码)
        /// </summary>
        ECT1F6W5ENC = 2,

        /// <summary>
        /// 1+F2+W5+E(1开头，商品编码5位随重量随便定义，E为校验码)
        /// </summary>
        ECT1F6W5E5NC = 3,

        /// <summary>
        /// 1+F2+W5+E
        /// </summary>
        ECT1F6W5E5NO = 4,

        /// <summary>
        /// 2+F5+W5+E 固定商品编码
        /// </summary>
        ECT2F5W5ENC = 5,

        /// <summary>
        /// 12位半码，后6位为重量
        /// </summary>
        ECT12DC = 6,

        /// <summary>
        /// Explicit values start at 1, so default(EWSCodeTypeEnum) is 0, which matches no member.
        /// Check for 0 before use.
        /// </summary>
        ECT2F5W5E5NC = 7,

        /// <summary>
        /// New layouts continue from 9 so that existing stored codes keep their meaning.
        /// </summary>
        ECT2F5W5E5NO = 8
    }
}
