/*
 * Builds an oils-rules repository over the unit of work's write and read contexts when the service
 * is constructed. The class keeps that repository in a private field and defines no other members.
 */
using Luck.Common.Core;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain.Entities;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;

namespace Luck.Garvetra.Application
{
	public class OilsRulesService : ServiceBase
	{
		private readonly IOilsRulesRepository _OilsRulesRepository;
		public OilsRulesService(ChainWorkContext _WorkContext) : base(_WorkContext)
		{
			_OilsRulesRepository = new OilsRulesRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
		}
	}
}
