/*
 * Holds five independent image strings for one EntityBase row; they are separate properties, not a
 * list, so a sixth slot needs a new property.
 */
namespace Luck.Server.Domain.Entities
{
    using Luck.Common.Core;

    /// <summary>
    /// 陆伴App 设置
    /// </summary>
    public class AppImage : EntityBase
    {
        public string Image { get; set; }

        public string ImageTwo { get; set; }

        public string ImageThree { get; set; }

        public string ImageFour{ get; set; }

        public string ImageFive { get; set; }
    }
}
