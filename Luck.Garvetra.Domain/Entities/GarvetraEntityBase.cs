namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 所有的实体基类 -- 目前应 用在内存数据:是soft delete 数据的，需要创建，修改，删除记录。
    /// 需要多租户的 
    /// </summary>
    public abstract class GarvetraEntityBase : GarvetraCreateEntityBase,
                                      Luck.Common.Core.IModifyAudited, Luck.Common.Core.IHasModifyTime,
                                      Luck.Common.Core.IDeleteAudited, Luck.Common.Core.IHasDeleteTime, Luck.Common.Core.ISoftDelete
    {
        /// <summary>
        /// 逻辑删除状态 0:未删除  1 已删除
        /// </summary>
        public int IsDelete { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public long? ModifyTime { get; set; }

        /// <summary>
        ///修改员工ID
        /// </summary>
        public string ModifyUid { get; set; }

        /// <summary>
        /// 删除时间
        /// </summary>
        public long? DeleteTime { get; set; }

        /// <summary>
        /// 删除人编号
        /// </summary>
        public string DeleteUid { get; set; }
    }
    /// <summary>
    /// Base for entities that record who created and last modified them but have no soft delete.
    /// </summary>
    public abstract class GarvetraModifyEntityBase : GarvetraCreateEntityBase,
                                 
                                                 Luck.Common.Core.IModifyAudited, Luck.Common.Core.IHasModifyTime
    {
   

        /// <summary>
        /// 修改时间
        /// </summary>
        public long? ModifyTime { get; set; }

        /// <summary>
        ///修改员工ID
        /// </summary>
        public string ModifyUid { get; set; }

    }
    /// <summary>
    /// Base for revocable documents; RevokeTime and RevokeUid stay null until RevokeState becomes
    /// 1.
    /// </summary>
    public abstract class GarvetraRevokeEntityBase : GarvetraCreateEntityBase,
                                                 Luck.Common.Core.IRevokeAudited, Luck.Common.Core.IHasRevokeTime
    {
        /// <summary>
        /// 次卡撤销状态 0:未撤销 1 已撤销
        /// </summary>
        public int RevokeState { get; set; }

        /// <summary>
        /// 撤销时间
        /// </summary>
        public long? RevokeTime { get; set; }

        /// <summary>
        ///  撤销员工ID
        /// </summary>
        public string RevokeUid { get; set; }
    }

    /// <summary>
    /// 只考虑创建的3个字段:商户ID，创建员工ID，创建时间
    /// </summary>
    public abstract class GarvetraCreateEntityBase : Luck.Common.Core.EntityBase<string>,
        Luck.Common.Core.ICreateAudited, Luck.Common.Core.IHasCreateTime, Luck.Common.Core.IMustHaveTenant
    {
        /// <summary>
        /// 创建员工ID
        /// </summary>
        public string CreateUid { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }

        /// <summary>
        /// 商户ID
        /// </summary>
        public int CompID { get; set; }
    }
}
