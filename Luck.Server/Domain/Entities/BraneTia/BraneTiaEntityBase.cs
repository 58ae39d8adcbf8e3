namespace Luck.Server.Domain.Entities.BraneTia
{
    #region using


    #endregion

    /// <summary>
    /// 实体基类
    /// </summary>
    public class BraneTiaEntityBase
    {
        /// <summary>
        /// 主键
        /// </summary>
        public string Id { get; set; }
    }
}
