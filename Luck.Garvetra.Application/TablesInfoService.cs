/*
 * Sets up a service for table information whose only state is a repository built over the unit of
 * work's write and read contexts, taken from the work context passed to the constructor.
 */
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using Luck.Server.Application;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// 桌台信息服务类
    /// </summary>
    public class TablesInfoService : ServiceBase
    {
        private readonly ITablesInfoRepository _TablesInfoRepository;

        public TablesInfoService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _TablesInfoRepository = new TablesInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }
    }
}
