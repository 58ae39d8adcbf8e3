/*
 * Declares the repositories for the Mp- and MP-prefixed entities: delay-delivery logs, delivery
 * info, group-buying group logs and settings, home notices and business hours. Each type closes
 * the read/write generic base over one entity and forwards its two contexts unchanged, so every
 * operation is inherited.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// The prefix casing differs across this file (Mp versus MP). Within each repository the class,
    /// entity and interface keep the same casing, so references must match it exactly.
    /// </summary>
    public class MpDelayDeliveryLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MpDelayDeliveryLog>,IMpDelayDeliveryLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MpDelayDeliveryLogRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    public class MPDeliveryInfoRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MPDeliveryInfo>,IMPDeliveryInfoRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MPDeliveryInfoRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    public class MpGroupBuyingGroupLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MpGroupBuyingGroupLog>,IMpGroupBuyingGroupLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MpGroupBuyingGroupLogRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    public class MpGroupBuyingSettingRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MpGroupBuyingSetting>,IMpGroupBuyingSettingRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        /// <summary>
        /// Like every constructor here, it forwards the contexts as (context, readContext) in that
        /// order. It creates, caches and checks nothing itself.
        /// </summary>
        public MpGroupBuyingSettingRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    public class MpHomeSettingNoticeRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MpHomeSettingNotice>,IMpHomeSettingNoticeRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MpHomeSettingNoticeRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    /// <summary>
    /// This repository is tied to the EF6 context type chosen for TContext. Two closed types over
    /// different contexts are distinct classes and share no state of their own.
    /// </summary>
    public class MPMallBusinessHoursRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MPMallBusinessHours>,IMPMallBusinessHoursRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MPMallBusinessHoursRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
}
