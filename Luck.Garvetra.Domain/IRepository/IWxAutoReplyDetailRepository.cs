using Luck.Common.Core;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.Domain.IRepository
{
    /// <summary>
    /// Repository of WxAutoReplyDetail records, read and written through the generic read/write repository.
    /// </summary>
    public interface IWxAutoReplyDetailRepository : IGenericRepositoryOfAllowRW<WxAutoReplyDetail>
    {
    }
}
