/*
 * Builds the member-card service. Its constructor first runs the base constructor with the
 * request's ChainWorkContext, then creates two MySQL Dapper helpers: one on the read connection
 * string and one on the write connection string. It then creates every repository field declared
 * here, passing each the same _UnitOfWork.Context and _UnitOfWork.ReadContext pair. The
 * member-card operations that use these fields therefore share one write context and one read
 * context per service instance. Nothing here reads data, so building the service has no database
 * side effects in the shown code.
 */
using Luck.Common.Core;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain;
using Luck.Garvetra.NPOI;
using Luck.Weixin.Application;
using Microsoft.JScript;
using Omu.ValueInjecter;
using QRCoder;
using StackExchange.Redis;
using System.Data.SqlTypes;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 会员领域服务
    /// </summary>
    public partial class MemCardService : ServiceBase
    {
        /// <summary>
        /// Raw-SQL helper bound to the read connection string. Results from it may not reflect rows
        /// written through the write context or the write helper in the same request.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;
        /// <summary>
        /// Raw-SQL helper bound to the main connection string. Use it when a query must observe, or
        /// itself perform, a write. These two helper fields are not readonly, but they are assigned
        /// only in the constructor.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelperWrite;
        //会员卡接口
        private readonly IMemCardRepository _MemCardRepository;

        //员工提成接口
        private readonly IStaffCommissionLogRepository _StaffCommissionLogRepository;

        //充值订单记录接口
        private readonly ITopUpOrderRepository _TopUpOrderRepository;

        //资金日志接口
        private readonly IMoneyLogRepository _MoneyLogRepository;

        // 充次订单接口
        private readonly IRechargeCountOrderRepository _RechargeCountOrderRepository;

        // 充次明细接口
        private readonly IRechargeCountDetailRepository _RechargeCountDetailRepository;

        // 会员次卡接口
        private readonly IMemberCountCardRepository _MemberCountCardRepository;

        // 会员次数变动日志接口
        private readonly IMemberCountChangeLogRepository _MemberCountChangeLogRepository;

        // 自定义字段值接口
        private readonly ICustomFieldValueRepository _CustomFieldValueRepository;

        // 订单日志接口
        private readonly IOrderLogRepository _OrderLogRepository;

        // 会员积分账户接口
        private readonly IMemberAccountRepository _MemberAccountRepository;

        // 会员积分日志接口
        private readonly IPointLogRepository _PointLogRepository;

        // 会员卡有效期延期日志接口
        private readonly IMemberDelayLogRepository _MemberDelayLogRepository;

        // 活动日志接口
        private readonly IActivityLogRepository _ActivityLogRepository;

        // 优惠券接口
        private readonly IConponInfoRepository _ConponInfoRepository;

        // 优惠券发送记录接口
        private readonly IConponSendLogRepository _ConponSendLogRepository;

        /// <summary>
        /// WeChat member repository. Like the commented fields around it, it is built with the same
        /// write and read contexts in the constructor.
        /// </summary>
        private readonly IWxMemberRepository _Wx_memberRepository;

        // 客户标签接口
        private readonly IMarketingMemTagRepository _MarketingMemTagRepository;

        // 客户与标签关系接口
        private readonly IMemberTagRepository _MemberTagRepository;

        // 组织基因表接口
        private readonly IMasterRepository _MasterRepository;

        // 客户等级体系模式接口
        private readonly IMemberLevelRepository _MemberLevelRepository;

        // 订单支付记录接口
        private readonly IOrderPaymentRepository _OrderPaymentRepository;

        // 代客售卡订单接口
        private readonly ISellingCardOrderRepository _SellingCardOrderRepository;

        // 活动奖励接口
        private readonly IActivityRewardLogRepository _ActivityRewardLogRepository;

        //自定义字段
        private readonly ICustomFieldsRepository _CustomFieldsRepository;

        // 亲子卡接口
        private readonly IMemberDaughterCardRepository _MemberDaughterCardRepository;

        // 时光卡可用次数计算设置
        private readonly IMemberSwingCardSettingRepository _MemberSwingCardSettingRepository;

        // 时光卡可用次数变动日志
        private readonly IMemberSwingCardLogRepository _MemberSwingCardLogRepository;

        // 订单业绩提成记录表接口
        private readonly IOrderCommissionLogRepository _OrderCommissionLogRepository;
        /// <summary>
        /// C# runs the base constructor before this body, so _UnitOfWork is already usable on the
        /// following lines. The repositories below depend on that order. Constructing one before
        /// the unit of work existed would hand it null contexts.
        /// </summary>
        public MemCardService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            // Dapper queries made through this helper run on the read connection string and so
            // reach the read database. Anything that must see a row written in the same request
            // should go through _GarvetraDapperHelperWrite instead.
            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);
            // This helper uses ConnectString rather than ReadConnectString, which is the only
            // difference between the two helpers. Both target DatabaseType.MySql, so any SQL
            // written for either must be MySQL syntax.
            _GarvetraDapperHelperWrite = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ConnectString);
            // Every repository from here down receives the identical pair of context objects
            // rather than contexts of its own. Entities loaded or changed through one repository
            // are therefore tracked by the same write context that the others use. Giving one
            // repository a separate context would split its changes from the rest of the unit of
            // work.
            _MemCardRepository = new Domain.Repository.MemCardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _StaffCommissionLogRepository = new Domain.Repository.StaffCommissionLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _TopUpOrderRepository = new Domain.Repository.TopUpOrderRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MoneyLogRepository = new Domain.Repository.MoneyLogRepository<GarvetraDbContext>( _UnitOfWork.Context, _UnitOfWork.ReadContext);
            _RechargeCountOrderRepository = new Domain.Repository.RechargeCountOrderRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _RechargeCountDetailRepository = new Domain.Repository.RechargeCountDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberCountCardRepository = new Domain.Repository.MemberCountCardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberCountChangeLogRepository = new Domain.Repository.MemberCountChangeLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // Custom field values are wired here. The CustomFields definitions repository is
            // assigned further down, so the assignment order does not follow the field declaration
            // order. Each assignment is independent, so reordering them changes nothing.
            _CustomFieldValueRepository = new Domain.Repository.CustomFieldValueRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderLogRepository = new Domain.Repository.OrderLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberAccountRepository = new Domain.Repository.MemberAccountRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _PointLogRepository = new Domain.Repository.PointLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberDelayLogRepository = new Domain.Repository.MemberDelayLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ActivityLogRepository = new Domain.Repository.ActivityLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ConponInfoRepository = new Domain.Repository.ConponInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ConponSendLogRepository = new Domain.Repository.ConponSendLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The concrete type is WxMemberRepository while the field is named
            // _Wx_memberRepository. Search by the field name when tracing its uses in other parts
            // of this partial class.
            _Wx_memberRepository = new Domain.Repository.WxMemberRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _CustomFieldsRepository = new Domain.Repository.CustomFieldsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MarketingMemTagRepository = new Domain.Repository.MarketingMemTagRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberTagRepository = new Domain.Repository.MemberTagRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MasterRepository = new Domain.Repository.MasterRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberLevelRepository = new Domain.Repository.MemberLevelRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderPaymentRepository = new Domain.Repository.OrderPaymentRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _SellingCardOrderRepository = new Domain.Repository.SellingCardOrderRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // The daughter-card repository is assigned before the activity-reward one even though
            // the fields are declared in the opposite order. Either order works because no
            // repository here depends on another.
            _MemberDaughterCardRepository = new Domain.Repository.MemberDaughterCardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ActivityRewardLogRepository = new Domain.Repository.ActivityRewardLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberSwingCardSettingRepository = new Domain.Repository.MemberSwingCardSettingRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemberSwingCardLogRepository = new Domain.Repository.MemberSwingCardLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // This is the last of the 29 repository assignments, and each declared repository
            // field gets exactly one. A new repository field must be added here with the same
            // context pair, or it stays null when used.
            _OrderCommissionLogRepository = new Domain.Repository.OrderCommissionLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }
    }
}
