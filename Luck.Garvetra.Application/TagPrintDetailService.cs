/*
 * Builds the tag print template and detail repositories over the unit of work's write and read
 * contexts, plus a MySql Dapper helper on the read connection string. The constructor only assigns
 * these fields, and nothing here reads them afterwards.
 */
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.DTO;
using System.Security.Cryptography;

namespace Luck.Garvetra.Application
{
    public class TagPrintDetailService : ServiceBase
    {
        #region 属性
        private readonly ITagPrintRepository TagPrintRepository = null;//默认仓储基类
        private readonly ITagPrintDetailRepository TagPrintDetailRepository = null;//默认仓储基类
       
        #endregion

        #region 构造函数和依赖注入

        private GarvetraDapperHelper _GarvetraDapperHelper;

        /// <summary>
        /// 默认的构造函数,仅用于依赖注入
        /// </summary>
        public TagPrintDetailService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            TagPrintRepository = new TagPrintReoisitory<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            TagPrintDetailRepository = new TagPrintDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GarvetraDapperHelper = new GarvetraDapperHelper(Common.Core.DatabaseType.MySql,_WorkContext.ReadConnectString);
        }
        #endregion

    }
}
