namespace Luck.Server.Domain.Entities
{
    /// <summary>
    /// 推送设置
    /// </summary>
    public class PushDataSetting
    {
        /// <summary>
        /// Id is a string here, not the int key used elsewhere.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// APP包名
        /// </summary>
        public string PackageName { get; set; }

        /// <summary>
        /// 应用名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// appKey
        /// </summary>
        public string AppKey { get; set; }

        /// <summary>
        /// MasterSecret
        /// </summary>
        public string MasterSecret { get; set; }

        /// <summary>
        /// 商家ID
        /// </summary>
        public string CompID { get; set; }

        /// <summary>
        /// 客户端是否自定义(1:自定义 2:通用)
        /// </summary>
        public string IsCustomized { get; set; }

        /// <summary>
        /// 推送类型 1:Android激光  2:IOS激光 3:RxSwift
        /// </summary>
        public int PushType { get; set; }
    }
}
