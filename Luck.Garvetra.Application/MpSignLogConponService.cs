/*
 * Holds a repository for the coupons given with sign-ins, built on the unit of work's write and
 * read contexts, and defines no operations on it.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.CacheStrategy.Redis;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Garvetra.SMS;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 签到赠送优惠券
    /// </summary>
    public class MpSignLogConponService : ServiceBase
    {
        private readonly IMpSignLogConponRepository _MpSignLogConponRepository;

        public MpSignLogConponService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _MpSignLogConponRepository = new MpSignLogConponRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }
    }
}
