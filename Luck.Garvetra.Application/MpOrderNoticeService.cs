/*
 * Holds the order-notification flags on user records. Save changes one user's program, SMS and
 * voice switches, and clears the program and SMS switches on the other users of the same shop, all
 * in one commit. The two read methods run raw MySQL through a Dapper helper on the read connection
 * and always filter by the caller's CompID and ShopID.
 */
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.Core;
using Luck.Common.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.DTO;

using Luck.Server.Application;
using System.Collections.Generic;

namespace Luck.Garvetra.Application
{
    public class MpOrderNoticeService : ServiceBase
    {
        private readonly IMasterRepository _IMasterRepository;

        protected readonly GarvetraDapperHelper _GarvetraDapperHelper;

        public MpOrderNoticeService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            _IMasterRepository = new MasterRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);

        }

        #region 增删改查
        public ToResultJson Save(MpOrderNoticeInputDto inputDto)
        {
            var result = new ToResultJson();
            var master = new MasterService(_WorkContext);
            // The user is loaded through a separate MasterService; a missing user, or one from
            // another company, returns "250001" before anything is changed.
            var user = master.GetByID(inputDto.Id);
            if (user == null || user.CompID != _WorkContext.CompID)
            {
                return new ToResultJson(0, "250001");
            }
            user.IsProgram = inputDto.IsProgram;
            user.IsSMS = inputDto.IsSMS;
            user.IsVoice = inputDto.IsVoice;
            this._IMasterRepository.Update(user);

            // Loads the other users of the same company and shop. When SMS or program is switched
            // on here, each of them that has it on is turned off, so the saved user is the only
            // one in the shop with that flag; IsVoice is not exclusive.
            var users = _IMasterRepository.Get(m => m.CompID == _WorkContext.CompID && m.ShopID == user.ShopID && m.Id != user.Id, null, true);
            if (user.IsSMS == 1)
            {
                foreach (var item in users)
                {
                    if (item.IsSMS == 1)
                    {
                        item.IsSMS = 0;
                        this._IMasterRepository.Update(item);
                    }
                }
            }
            if (user.IsProgram == 1)
            {
                foreach (var item in users)
                {
                    if (item.IsProgram == 1)
                    {
                        item.IsProgram = 0;
                        this._IMasterRepository.Update(item);
                    }
                }
            }

            result.status = this._UnitOfWork.Commit() ? 1 : 0;
            CreateLog(null, user, ActionsType.添加, I18n.T("订单提醒"), "", (byte)result.status);
            if (result.status == 1)
            {
                return new ToResultJson(1, "000000");
            }
            else
            {
                return new ToResultJson(0, "009902");
            }
        }

        public List<MpOrderNoticeOutputDto> GetByPaged(int page, int rows, out int total)
        {
            // page 0 and page 1 both start at offset 0; with page 3 and rows 20 this gives LIMIT
            // 40, 20. The numbers are put into the SQL text directly, while CompID and ShopID go
            // in as parameters.
            string page_sql = $" ORDER BY u.CreateTime desc " +
               $" LIMIT {(page == 0 ? 0 : (page - 1) * rows)}, {rows} ";

            // SQL_CALC_FOUND_ROWS makes the second statement's FOUND_ROWS() give the number of
            // matching users ignoring LIMIT, and GetPaged is given the batch to fill total.
            var sql = $@"SELECT SQL_CALC_FOUND_ROWS u.Id,u.UserName,u.IsProgram,u.IsSMS,u.IsVoice,u.CompID,s.ShopName,u.Mobile  
            FROM tbl_user u
            LEFT JOIN tbl_shop s ON s.Id=u.ShopID
            WHERE u.IsDelete=0 AND u.CompID=@CompID and u.ShopID=@ShopID  {page_sql} ;  SELECT FOUND_ROWS() as total;";
            return _GarvetraDapperHelper.Instance.GetPaged<MpOrderNoticeOutputDto>(sql, out total, new { CompID = _WorkContext.CompID, ShopID = _WorkContext.ShopID });
        }

        public MpOrderNoticeOutputDto GetByUser()
        {

            var sql = @"SELECT u.Id,u.UserName,u.IsProgram,u.IsSMS,u.IsVoice,u.CompID,u.Mobile  
FROM tbl_user u
WHERE u.IsDelete=0 AND u.CompID=@CompID AND u.ShopID=@ShopID AND  u.Id=@UID ; ";
            // Reads the calling user's own flags and returns whatever Single yields when that user
            // is deleted or belongs to another shop.
            return _GarvetraDapperHelper.Instance.Single<MpOrderNoticeOutputDto>(sql, new { CompID = _WorkContext.CompID, ShopID = _WorkContext.ShopID, UID = _WorkContext.UID });
        }
        #endregion 增删改查
    }
}
