/*
 * Declares the repositories for member data: accounts, count cards and their change logs, daughter
 * cards, delay logs, levels and upgrades, swing card logs and settings, tags and tag deletions,
 * MemCard, and money and point logs. Each one closes the read/write generic base over its entity,
 * implements the same-named interface and forwards a write context and a read context to the base.
 * No class adds behaviour, so balances, counts and levels get no rules from these types.
 */
using Luck.Common.Core.EntityFramework;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.Repository
{
    /// <summary>
    /// The account repository is a plain pass-through like the rest. Nothing here ties it to the
    /// money or point log repositories at the end of the file.
    /// </summary>
    public class MemberAccountRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MemberAccount>,IMemberAccountRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MemberAccountRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    /// <summary>
    /// The count card and its change log are stored through two repositories. Keeping a card's
    /// count in step with its log entries is not handled by anything declared in this file.
    /// </summary>
    public class MemberCountCardRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MemberCountCard>,IMemberCountCardRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MemberCountCardRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    public class MemberCountChangeLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MemberCountChangeLog>,IMemberCountChangeLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MemberCountChangeLogRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    public class MemberDaughterCardRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MemberDaughterCard>,IMemberDaughterCardRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MemberDaughterCardRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    public class MemberDelayLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MemberDelayLog>,IMemberDelayLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MemberDelayLogRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    /// <summary>
    /// The level and level upgrade entities have separate repositories. Nothing here makes an
    /// upgrade row change a level row.
    /// </summary>
    public class MemberLevelRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MemberLevel>,IMemberLevelRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MemberLevelRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    public class MemberLevelUpgradeRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MemberLevelUpgrade>,IMemberLevelUpgradeRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MemberLevelUpgradeRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }

    public class MemberSwingCardLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MemberSwingCardLog>,IMemberSwingCardLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MemberSwingCardLogRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    public class MemberSwingCardSettingRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MemberSwingCardSetting>,IMemberSwingCardSettingRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MemberSwingCardSettingRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    /// <summary>
    /// MemberTagDel and MemberTag are separate entities with separate repositories. Saving through
    /// one leaves the other's data untouched as far as this code goes.
    /// </summary>
    public class MemberTagDelRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MemberTagDel>,IMemberTagDelRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MemberTagDelRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    public class MemberTagRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MemberTag>,IMemberTagRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MemberTagRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }

    /// <summary>
    /// MemCard keeps that short name in its class, entity and interface. It follows the same
    /// two-context constructor pattern as the Member-prefixed types.
    /// </summary>
    public class MemCardRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MemCard>, IMemCardRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public MemCardRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }

    public class MoneyLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, MoneyLog>,IMoneyLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        /// <summary>
        /// The write context goes first and the read context second, matching the base
        /// constructor's positions. Both have type TContext, so only the argument order tells them
        /// apart.
        /// </summary>
        public MoneyLogRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
    
    /// <summary>
    /// Point log entities are reached only through inherited members, since this class declares
    /// nothing beyond its constructor.
    /// </summary>
    public class PointLogRepository<TContext> : GenericRepositoryOfAllowRW<TContext, PointLog>,IPointLogRepository
        where TContext : System.Data.Entity.DbContext, new()
    {
        public PointLogRepository(TContext context, TContext readContext)
             : base(context, readContext)
        {
        }
    }
}
