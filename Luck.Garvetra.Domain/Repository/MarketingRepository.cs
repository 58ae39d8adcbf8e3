/*
 * Declares one repository per marketing entity: activities and their logs, Conpon records,
 * marketing games, gift cards with their sections, settings, write-offs, freight and express data,
 * member tags, reminders and self-pay. Every class follows one shape. It closes the read/write
 * generic base over a single entity, implements the interface of the same name, and passes a write
 * context and a read context through its constructor. Because no class adds members, a change to
 * query or save behaviour belongs in the base rather than here.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// Activity log entities get their own repository, apart from the Activity repository that
    /// follows. Reads and writes on one do not touch the other through anything declared here.
    /// </summary>
    public class ActivityLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, ActivityLog>,IActivityLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public ActivityLogRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    public class ActivityRepository<TContext> : GenericRepositoryOfAllowRW<TContext, Activity>,IActivityRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        /// <summary>
        /// The two TContext arguments share a type, so the compiler cannot catch a swap. Passing
        /// readContext first would send writes to what the caller meant as the read side.
        /// </summary>
        public ActivityRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    public class ActivityRewardLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, ActivityRewardLog>,IActivityRewardLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public ActivityRewardLogRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    /// <summary>
    /// The Conpon spelling runs through the class, entity and interface names alike. Any reference
    /// or lookup by name must use it as written.
    /// </summary>
    public class ConponInfoRepository<TContext> : GenericRepositoryOfAllowRW<TContext, ConponInfo>,IConponInfoRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public ConponInfoRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    /// <summary>
    /// The send, transfer and use logs below each have a separate repository with an identical
    /// constructor. Nothing here groups them, so a caller touching several of them works with
    /// several repository instances.
    /// </summary>
    public class ConponSendLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, ConponSendLog>,IConponSendLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public ConponSendLogRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    public class ConponTransferLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, ConponTransferLog>,IConponTransferLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public ConponTransferLogRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    public class ConponUseLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, ConponUseLog>,IConponUseLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public ConponUseLogRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    /// <summary>
    /// The game family (game, detail, log, member number, prize) is split into five repositories.
    /// Any relation between those entities lives in the entity classes or the calling code, not in
    /// these types.
    /// </summary>
    public class MarketingGameDetailRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MarketingGameDetail>,IMarketingGameDetailRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MarketingGameDetailRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    public class MarketingGameLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MarketingGameLog>,IMarketingGameLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MarketingGameLogRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    /// <summary>
    /// This class has no body beyond the constructor. The entity type MarketingGameMemNum alone
    /// decides which set the inherited members work on.
    /// </summary>
    public class MarketingGameMemNumRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MarketingGameMemNum>,IMarketingGameMemNumRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MarketingGameMemNumRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    public class MarketingGamePrizeRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MarketingGamePrize>,IMarketingGamePrizeRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MarketingGamePrizeRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    public class MarketingGameRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MarketingGame>,IMarketingGameRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MarketingGameRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    /// <summary>
    /// Gift card names mix casing: some types use GiftCard and others Giftcard. The class, entity
    /// and interface for each one agree with each other, so a new reference has to copy the exact
    /// form.
    /// </summary>
    public class MarketingGiftCardFreightTemplateRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MarketingGiftCardFreightTemplate>,IMarketingGiftCardFreightTemplateRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MarketingGiftCardFreightTemplateRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    public class MarketingGiftCardGiftRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MarketingGiftCardGift>,IMarketingGiftCardGiftRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MarketingGiftCardGiftRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    public class MarketingGiftCardLogDetailRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MarketingGiftCardLogDetail>,IMarketingGiftCardLogDetailRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MarketingGiftCardLogDetailRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    /// <summary>
    /// This is the lowercase-c variant. MarketingGiftcardLog is a different entity from
    /// MarketingGiftCardLogDetail above, and the two repositories are unrelated types.
    /// </summary>
    public class MarketingGiftcardLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MarketingGiftcardLog>,IMarketingGiftcardLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MarketingGiftcardLogRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    public class MarketingGiftcardRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MarketingGiftcard>,IMarketingGiftcardRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        /// <summary>
        /// The constructor only forwards the two contexts. Anything the base does with them, such
        /// as keeping or disposing them, is not decided here.
        /// </summary>
        public MarketingGiftcardRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    public class MarketingGiftcardSectionRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MarketingGiftcardSection>,IMarketingGiftcardSectionRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MarketingGiftcardSectionRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    /// <summary>
    /// A settings entity is stored through the same generic read/write path as the log entities. No
    /// single-row or singleton rule is enforced by this class.
    /// </summary>
    public class MarketingGiftcardSettingRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MarketingGiftcardSetting>,IMarketingGiftcardSettingRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MarketingGiftcardSettingRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    public class MarketingGiftCardWriteOffDetailRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MarketingGiftCardWriteOffDetail>,IMarketingGiftCardWriteOffDetailRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MarketingGiftCardWriteOffDetailRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    /// <summary>
    /// The write-off detail, freight log and log repositories are three separate types. Recording
    /// one write-off across them means calling each repository on its own.
    /// </summary>
    public class MarketingGiftCardWriteOffFreightLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MarketingGiftCardWriteOffFreightLog>,IMarketingGiftCardWriteOffFreightLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MarketingGiftCardWriteOffFreightLogRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }

    /// <summary>
    /// The express repository has the same shape as the others and adds no methods. Its interface
    /// can only be satisfied through inherited members.
    /// </summary>
    public class MarketingGiftCardExpressRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MarketingGiftCardExpress>,IMarketingGiftCardExpressRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MarketingGiftCardExpressRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }

    public class MarketingGiftCardWriteOffLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MarketingGiftCardWriteOffLog>,IMarketingGiftCardWriteOffLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MarketingGiftCardWriteOffLogRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    public class MarketingMemTagRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MarketingMemTag>,IMarketingMemTagRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MarketingMemTagRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    /// <summary>
    /// The reminder repository and the reward log repository that follows are independent. Nothing
    /// here writes a reward log when a reminder changes.
    /// </summary>
    public class MarketingRemindRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MarketingRemind>,IMarketingRemindRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MarketingRemindRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    public class MarketingRemindRewardLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MarketingRemindRewardLog>,IMarketingRemindRewardLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MarketingRemindRewardLogRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    /// <summary>
    /// SelfPay and SelfPaySetting each get a repository, and both must be built with the same
    /// TContext type argument the caller chooses. The two instances are constructed independently.
    /// </summary>
    public class SelfPayRepository<TContext> : GenericRepositoryOfAllowRW<TContext, SelfPay>,ISelfPayRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public SelfPayRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    public class SelfPaySettingRepository<TContext> : GenericRepositoryOfAllowRW<TContext, SelfPaySetting>,ISelfPaySettingRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public SelfPaySettingRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
}
