/*
 * Gives entities a typed Id plus methods that copy audit and tenant data from an OnlineUser onto
 * the entity. Each method casts the entity to one audit interface and writes only when the entity
 * implements it. For entities that don't implement it, the method does nothing. The non-generic
 * EntityBase fixes the key type to int. Each timestamp is DateTime.Now passed through the
 * ToLongValue extension, and each status flag is set to 1.
 */
using Luck.Common.Extensions;
using System;

namespace Luck.Common.Core
{
    [Serializable]
    public abstract class EntityBase : EntityBase<int>, IEntityBase
    {
        protected EntityBase()
        { }
    }

    [Serializable]
    public abstract class EntityBase<TPrimaryKey> : IEntityBase<TPrimaryKey>
    {
        public virtual TPrimaryKey Id { get; set; }
        /// <summary>
        /// 创建时记录审计信息
        /// </summary>
        /// <param name="user"></param>
        public void Create(OnlineUser user)
        {
            // The "as" cast yields null for entities that don't implement ICreateAudited, so
            // nothing is written for them; a null user also skips every write.
            var audited = this as ICreateAudited;
            if (audited != null && user != null)
            {
                audited.CreateUid = user.UID;
                // Only a CreateTime of 0 counts as unset, so a value already set before the entity
                // is saved, or a second call to Create, keeps the existing creation time.
                audited.CreateTime = audited.CreateTime == 0 ? DateTime.Now.ToLongValue() : audited.CreateTime;
                audited.CompID = user.CompID;
            }
        }

        /// <summary>
        /// 修改时记录审计信息
        /// </summary>
        /// <param name="user"></param>
        public void Modify(OnlineUser user)
        {
            var audited = this as IModifyAudited;
            if (audited != null && user != null)
            {
                audited.ModifyUid = user.UID;
                // Unlike CreateTime, ModifyTime is overwritten on every call, so it always holds
                // the latest modification.
                audited.ModifyTime = DateTime.Now.ToLongValue();
            }
        }

        /// <summary>
        /// 删除时记录审计信息
        /// </summary>
        /// <param name="user"></param>
        public void Remove(OnlineUser user)
        {
            var audited = this as IDeleteAudited;
            if (audited != null)
            {
                audited.DeleteUid = user.UID;
                audited.DeleteTime = DateTime.Now.ToLongValue();
                // The row is only flagged with IsDelete = 1 and stamped with who deleted it and
                // when; nothing is removed here.
                audited.IsDelete = 1;//已删除
            }
        }

        /// <summary>
        /// 撤回时记录审计信息
        /// </summary>
        /// <param name="user"></param>
        public void Revoke(OnlineUser user)
        {
            var audited = this as IRevokeAudited;
            if (audited != null)
            {
                audited.RevokeUid = user.UID;
                audited.RevokeTime = DateTime.Now.ToLongValue();
                // RevokeState = 1 marks the entity as revoked, alongside the revoking user and
                // time.
                audited.RevokeState = 1;//已撤回
            }
        }
        /// <summary>
        /// 记录租户信息
        /// </summary>
        /// <param name="user"></param>
        public void SetTenantId(OnlineUser user)
        {
            var audited = this as IMustHaveTenant;
            if (audited != null)
            {
                // Only the company ID is copied, which ties the entity to the user's tenant
                // without recording who made the change.
                audited.CompID = user.CompID;
            }
        }
    }
}
