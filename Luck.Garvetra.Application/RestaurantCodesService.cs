/*
 * Manages a shop's table QR codes in two stores: RestaurantCodes entities go through the
 * repository and unit of work, while v8 code rows in tbl_v8_restaurant_code are handled with
 * Dapper helpers. For the v8 table, reads go through DapperHelper and writes through
 * _ServerWriteDapperHelper. Add, Update and Del commit the unit of work and write a log entry
 * whatever the outcome. Only after a successful commit do they drop the shop's cached list, so the
 * next GetAllList reloads it from the repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Redis;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.DTO.Restaurant;
using System.Linq.Expressions;
using Repository = Luck.Garvetra.Domain.Repository;
namespace Luck.Garvetra.Application
{
    public class RestaurantCodesService : BusinessService
    {
        /// <summary>
        /// Built in the constructor over the unit of work's write and read contexts, so changes
        /// made through it are saved by _UnitOfWork.Commit.
        /// </summary>
        private readonly IRestaurantCodesRepository _IRestaurantCodesRepository;
        public RestaurantCodesService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {
            _IRestaurantCodesRepository = new Repository.RestaurantCodesRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
        }
        /// <summary>
        /// The name check covers only the current shop. With a blank id every code counts;
        /// otherwise the code with that id is left out, so saving code "A" under its own name "T1"
        /// is not a clash.
        /// </summary>
        public bool ExistsName(string name, string id)
        {
            if (string.IsNullOrWhiteSpace(id))
                return _IRestaurantCodesRepository.Contains(it => it.Name == name && it.ShopId == _WorkContext.ShopID);
            return _IRestaurantCodesRepository.Contains(it => it.Name == name && it.ShopId == _WorkContext.ShopID && it.Id != id);
        }
        /// <summary>
        /// 新增或修改v8二维码
        /// </summary>
        /// <param name="param"></param>
        public void OptV8RestaurantCodes(V8RestaurantCodesDto param)
        {
            // The id is placed in the SQL text after SqlQuote. An existing row only has its DeskNo
            // changed, while a new row is inserted from the whole dto.
            var exists = DapperHelper.Instance.Contains("tbl_v8_restaurant_code", $" Id='{SqlQuote(param.Id)}' ");
            if (exists)
            {
                string sql = "update tbl_v8_restaurant_code set DeskNo=@DeskNo where Id=@Id";
                _ServerWriteDapperHelper.Instance.Update(sql, new { param.DeskNo, param.Id });
            }
            else
            {
                _ServerWriteDapperHelper.Instance.Add(param, "tbl_v8_restaurant_code");
            }
        }
        /// <summary>
        /// 获取v8二维码对象
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public V8RestaurantCodesDto GetV8RestaurantCodes(string id)
        {
            // Returns whatever Single yields for the quoted id; DelV8RestaurantCodes checks that
            // result for null before acting.
            return DapperHelper.Instance.Single<V8RestaurantCodesDto>($"select * from tbl_v8_restaurant_code where Id='{SqlQuote(id)}'");
        }
        /// <summary>
        /// 删除v8二维码
        /// </summary>
        /// <param name="id"></param>
        public void DelV8RestaurantCodes(string id)
        {
            var obj = GetV8RestaurantCodes(id);
            if (obj != null)
            {
                // Classify 0 keeps the row and blanks its company, shop and desk so it is no
                // longer bound. Otherwise the delete matches only when the row's Classify is 1.
                if (obj.Classify == 0)
                {
                    obj.CompCode = "";
                    obj.ShopId = "";
                    obj.DeskNo = "";
                    string sql = "update tbl_v8_restaurant_code set CompCode=@CompCode,ShopId=@ShopId,DeskNo=@DeskNo where Id=@Id";
                    _ServerWriteDapperHelper.Instance.Update(sql, new { obj.CompCode, obj.ShopId, obj.DeskNo, Id = id });
                }
                else
                {
                    _ServerWriteDapperHelper.Instance.Update("delete from tbl_v8_restaurant_code where Classify=1 and Id=@Id", new { Id = id });
                }
            }
        }
        /// <summary>
        /// Doubles each backslash and each single quote before the value is put inside '...' in SQL
        /// text, e.g. O'K becomes O''K; a null value gives null.
        /// </summary>
        private static string SqlQuote(string value)
        {
            return value?.Replace("\\", "\\\\").Replace("'", "''");
        }
        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public ToResultJson Add(RestaurantCodesDto param)
        {
            // The new Id comes from IdWorker, and company, shop and creator come from the work
            // context rather than from the dto.
            var entity = new RestaurantCodes()
            {
                Id = IdWorker.Current.nextId(false),
                CompID = _WorkContext.CompID,
                CreateTime = System.DateTime.Now.ToLongValue(),
                CreateUid = _WorkContext.UID,
                Name = param.Name,
                Number = param.Number,
                ShopId = _WorkContext.ShopID,
                Qrcode = param.Qrcode,
                Pattern = param.Pattern,
                Classify = param.Classify,
            };
            _IRestaurantCodesRepository.Create(entity);

            var result = new ToResultJson();
            // Commit's result decides the status. The log entry below is written in both cases,
            // with that status passed as a byte.
            result.status = _UnitOfWork.Commit() ? Status.Success : Status.Failure;
            CreateLog(entity, null, ActionsType.Add, I18n.T("餐桌二维码设置"), "", (byte)result.status);
            if (result.status == Status.Success)
            {
                this.RemoveCacheList();
                // errcode 000000 marks success and 009902 a failed commit, the same pair that
                // Update and Del return.
                return new ToResultJson { status = Status.Success, errcode = "000000" };
            }
            else
            {
                return new ToResultJson { status = Status.Failure, errcode = "009902" };
            }
        }

        /// <summary>
        /// 编辑
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public ToResultJson Update(RestaurantCodesDto param, out bool isCreate)
        {
            // The lookup is limited to the current company, so an id belonging to another company
            // is reported as not found.
            var entity = _IRestaurantCodesRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == param.Id);
            if (entity == null)
            {
                isCreate = false;
                return new ToResultJson { status = Status.Failure, errcode = "000001", msg = @"二维码不存在" };
            }
            // isCreate tells the caller whether the name changed. Only Name and Classify are
            // copied from the dto.
            isCreate = entity.Name != param.Name;
            entity.Name = param.Name;
            entity.Classify = param.Classify;
            _IRestaurantCodesRepository.Update(entity);
            var result = _UnitOfWork.Commit() ? new ToResultJson { status = Status.Success, errcode = "000000" } : new ToResultJson { status = Status.Failure, errcode = "009902" };
            CreateLog(null, entity, ActionsType.Update, I18n.T("餐桌二维码设置"), I18n.T("修改餐桌二维码设置"), (byte)result.status);
            if (result.status == Status.Success)
            {
                this.RemoveCacheList();
            }
            return result;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <returns></returns>
        public ToResultJson Del(string id, out string number)
        {
            var entity = _IRestaurantCodesRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == id);
            var result = new ToResultJson();
            if (entity != null)
            {
                // Number is handed back through the out parameter; it is "" when no code was
                // found.
                number = entity.Number;
                _IRestaurantCodesRepository.Delete(entity);
                result = _UnitOfWork.Commit() ? new ToResultJson { status = Status.Success, errcode = "000000" } : new ToResultJson { status = Status.Failure, errcode = "009902" };

                CreateLog(null, entity, ActionsType.Update, I18n.T("餐桌二维码设置"), I18n.T("删除餐桌二维码设置"), (byte)result.status);
                if (result.status == Status.Success)
                {
                    this.RemoveCacheList();
                }

            }
            else
            {
                number = "";
                return result = new ToResultJson { status = Status.Failure, errcode = "000001", msg = @"二维码不存在" };
            }

            return result;
        }
        /// <summary>
        /// includeDelete is not read, and the result is always the cached list for the current
        /// shop.
        /// </summary>
        public List<RestaurantCodes> GetAllList(bool includeDelete = false)
        {
            return this.GetCacheList();
        }
        public void RemoveCacheList()
        {
            // Must match the key GetCacheList uses, or a change would leave the old list in place.
            LuckCache.CacheInstance.Remove($@"{_WorkContext.ShopID}:RestaurantCodes:All");
        }
        private List<RestaurantCodes> GetCacheList()
        {
            // The key holds only ShopID, while the loader also filters by CompID. Get is given the
            // repository query that fills the list.
            return LuckCache.CacheInstance.Get<List<RestaurantCodes>>($@"{_WorkContext.ShopID}:RestaurantCodes:All", () =>
            {
                return _IRestaurantCodesRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopId == _WorkContext.ShopID);
            });
        }
    }
}
