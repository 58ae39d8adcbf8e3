/*
 * Manages a shop's restaurant ordering QR codes (and hand tags) and its back-kitchen
 * configuration, scoped to the company and shop in the work context. Each QR code lives in two
 * stores: a config row written through the unit of work, and a row in tbl_v8_restaurant_code
 * reached through separate MySQL Dapper helpers. CheckV8RestaurantCodes decides whether a code
 * number may be used, and SaveV8RestaurantQRCode inserts, updates or deletes the matching
 * code-table row. In the save and delete paths the local commit runs first, and the code-table
 * write only follows a successful commit. QR images encode an ordering URL and are uploaded to
 * object storage, which returns the stored path.
 */
using Dapper;
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Common.Log4Net;
using Luck.Common.Pay;
using Luck.Common.Redis;
using Luck.Server.Application;
using Luck.Server.Domain;
using Luck.Server.Domain.Entities;
using Luck.Server.DTO;
using Luck.Garvetra.Core;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.Domain.Repository;
using Luck.Garvetra.Domain.Repository.Restaurant;
using Luck.Garvetra.DTO;
using Luck.Garvetra.DTO.Restaurant;
using Luck.Weixin.Application;
using Luck.Weixin.DTO;
using Newtonsoft.Json;
using Omu.ValueInjecter;
using QRCoder;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace Luck.Garvetra.Application
{
    public partial class RestaurantService : ServiceBase
    {
        /// <summary>
        /// All repositories share the unit of work's contexts, so Create and Delete calls on them
        /// take effect only when _UnitOfWork.Commit runs.
        /// </summary>
        private readonly IRestaurantQRCodeConfigRepository _RestaurantQRCodeConfigRepository;
        private readonly IRestaurantBackKitchenConfigRepository _RestaurantBackKitchenConfigRepository;
        private readonly IRestaurantBackKitchenPrintConfigRepository _RestaurantBackKitchenPrintConfigRepository;
        private readonly IRestaurantEquipmentRepository _RestaurantEquipmentRepository;
        private readonly IRestaurantOrderLogRepository _RestaurantOrderLogRepository;
        private readonly IRestaurantOrderDetailRepository _RestaurantOrderDetailRepository;
        private readonly IOrderLogRepository _OrderLogRepository;
        private readonly IOrderDetailRepository _OrderDetailRepository;
        private readonly IMemCardRepository _MemCardRepository;
        private readonly IPointLogRepository _PointLogRepository;
        private readonly IMoneyLogRepository _MoneyLogRepository;
        private readonly IActivityRepository _ActivityRepository;
        private readonly IActivityLogRepository _ActivityLogRepository;
        private readonly IConponSendLogRepository _ConponSendLogRepository;
        private readonly IOrderGoodsTimeDetailRepository _OrderGoodsTimeDetailRepository;
        private readonly IGoodsInfoRepository _GoodsInfoRepository;
        private readonly IGoodsSpecsRepository _GoodsSpecsRepository;
        private readonly IOrderDetailGoodsFlavorRepository _OrderDetailGoodsFlavorRepository;
        private readonly IRoomInfoRepository _RoomInfoRepository;
        private readonly IRestaurantBackKitchenPrintLogRepository _RestaurantBackKitchenPrintLogRepository;
        private readonly ServerDapperHelper _ServerDapperHelper;
        private readonly ServerDapperHelper _ServerWriteDapperHelper;
        #region constructor
        /// <summary>
        /// Builds every repository over the same write and read contexts, so one _UnitOfWork.Commit
        /// saves the pending changes of all of them together.
        /// </summary>
        public RestaurantService(ChainWorkContext _WorkContext) : base(_WorkContext)
        {

            _RestaurantQRCodeConfigRepository = new RestaurantQRCodeConfigRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext); ;
            _RestaurantBackKitchenConfigRepository = new RestaurantBackKitchenConfigRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext); ;
            _RestaurantBackKitchenPrintConfigRepository = new RestaurantBackKitchenPrintConfigRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext); ;
            _RestaurantEquipmentRepository = new RestaurantEquipmentRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _RestaurantOrderLogRepository = new RestaurantOrderLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _RestaurantOrderDetailRepository = new RestaurantOrderDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderLogRepository = new OrderLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderDetailRepository = new OrderDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MemCardRepository = new MemCardRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _PointLogRepository = new PointLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _MoneyLogRepository = new MoneyLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ActivityRepository = new ActivityRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ActivityLogRepository = new ActivityLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _ConponSendLogRepository = new ConponSendLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderGoodsTimeDetailRepository = new OrderGoodsTimeDetailRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsInfoRepository = new GoodsInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _GoodsSpecsRepository = new GoodsSpecsRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _OrderDetailGoodsFlavorRepository = new OrderDetailGoodsFlavorRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _RoomInfoRepository = new RoomInfoRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            _RestaurantBackKitchenPrintLogRepository = new RestaurantBackKitchenPrintLogRepository<GarvetraDbContext>(_UnitOfWork.Context, _UnitOfWork.ReadContext);
            // Lookups in the code table go through the read connection string, and inserts,
            // updates and deletes go through the write connection on the next line.
            _ServerDapperHelper = new ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterReadConnStr);
            _ServerWriteDapperHelper = new ServerDapperHelper(DatabaseType.MySql, DBConnectionStrings.WelrelixManageCenterConnStr);
        }
        #endregion

        #region 点餐二维码/手牌
        /// <summary>
        /// 点餐二维码/手牌分页列表
        /// </summary>
        /// <param name="page"></param>
        /// <param name="rows"></param>
        /// <param name="searchKey">手牌号或二维码编码</param>
        /// <param name="total"></param>
        /// <returns></returns>
        public List<RestaurantQRCodeDto> GetRestaurantQRCodePage(int page, int rows, string searchKey, out int total)
        {
            // CompID is formatted straight into the SQL text, while ShopID and searchKey are bound
            // as Dapper parameters from the anonymous object passed to GetPaged.
            StringBuilder sql = new StringBuilder();
            sql.Append(@" select Id,QRCodeNumber,QRCodePath,Pattern,RoomID,GenerateType ");
            sql.AppendFormat(@" from tbl_restaurant_qrcode_config where CompID={0} and ShopID=@ShopID and Pattern=0 ", this._WorkContext.CompID);
            // The search is an exact match on QRCodeNumber, not a partial one, and a blank key
            // lists every Pattern 0 row of the shop.
            if (!string.IsNullOrWhiteSpace(searchKey))
            {
                sql.Append(@" and QRCodeNumber=@searchKey ");
            }
            sql.Append(@" ORDER BY CreateTime desc  ");
            // Page 0 and page 1 both give offset 0; for example page 3 with 20 rows gives LIMIT
            // 40, 20.
            string page_sql = string.Format(@" LIMIT {0}, {1}  ", page == 0 ? 0 : (page - 1) * rows, rows);
            // SQL_CALC_FOUND_ROWS makes the following FOUND_ROWS() return the row count before
            // LIMIT, which GetPaged reads into total.
            string total_sql = string.Format(@" SELECT SQL_CALC_FOUND_ROWS * FROM  ({0}) tbl {1}; SELECT FOUND_ROWS() as total; ", sql.ToString(), page_sql);
            var list = new MySqlDapperRepository(_WorkContext.ReadConnectString).GetPaged<RestaurantQRCodeDto>(total_sql, out total, new { ShopID = this._WorkContext.ShopID, searchKey });
            // A null or empty result becomes an empty list, so callers never receive null.
            if (list == null || !list.Any())
            {
                return new List<RestaurantQRCodeDto>();
            }
            return list;
        }

        /// <summary>
        /// 保存点餐二维码配置
        /// </summary>
        /// <param name="GenerateType"></param>
        /// <param name="QRCodeNumber"></param>
        /// <returns></returns>
        public ToResultJson SaveRestaurantQRCode(int GenerateType, string QRCodeNumber)
        {
            // Row for the code table, filled here and written only after the local commit
            // succeeds.
            V8RestaurantCodesDto scaninfo = new V8RestaurantCodesDto();
            // GenerateType 1 means the caller supplies an existing code number. It must already be
            // in the code table with no CompCode, which is the type 2 check; any other
            // GenerateType draws a random number.
            if (GenerateType == 1)
            {
                if (string.IsNullOrWhiteSpace(QRCodeNumber))
                {
                    return new ToResultJson(Status.error, "990201");
                }
                else
                {
                    ToResultJson check = CheckV8RestaurantCodes(QRCodeNumber, 2);
                    if (check.status != Status.ok)
                    {
                        return check;
                    }
                    else
                    {
                        // Classify doubles as the operateType later passed to
                        // SaveV8RestaurantQRCode: 0 updates the existing supplied row, and 1
                        // inserts a row for a generated number.
                        scaninfo.Classify = 0;
                    }
                }
            }
            else
            {
                QRCodeNumber = "";
                // Draws numbers until one has no code-table row, because the type 1 check passes
                // only when the number is absent.
                while (string.IsNullOrWhiteSpace(QRCodeNumber))
                {
                    QRCodeNumber = new BusinessService(_WorkContext).GetRestaurantQRCodeNumber();
                    ToResultJson check = CheckV8RestaurantCodes(QRCodeNumber, 1);
                    if (check.status != Status.ok)
                    {
                        QRCodeNumber = "";
                    }
                }
                scaninfo.Classify = 1;
            }
            // CompCode and ShopId bind the code to this shop, which is what later makes the type 2
            // check reject it as already used.
            scaninfo.Id = QRCodeNumber;
            scaninfo.CompCode = _WorkContext.CompCode;
            scaninfo.ShopId = _WorkContext.ShopID;
            scaninfo.DeskNo = "";

            RestaurantQRCodeConfig qrcodeInfo = new RestaurantQRCodeConfig();
            qrcodeInfo.Id = IdWorker.Current.nextId().ToLong(0);
            qrcodeInfo.QRCodeNumber = QRCodeNumber;
            // The image is generated with an empty roomName, so it has no centre text, and it is
            // uploaded before the row is saved; the returned storage path is what gets stored.
            qrcodeInfo.QRCodePath = this.CreateaRestaurantQrcode("", QRCodeNumber);
            // Pattern 0 is the only pattern GetRestaurantQRCodePage lists.
            qrcodeInfo.Pattern = 0;
            qrcodeInfo.RoomID = string.Empty;
            qrcodeInfo.GenerateType = GenerateType;
            qrcodeInfo.ShopID = this._WorkContext.ShopID;
            qrcodeInfo.CompID = this._WorkContext.CompID;
            qrcodeInfo.CreateUid = this._WorkContext.UID;
            qrcodeInfo.CreateTime = DateTime.Now.ToLongValue();
            _RestaurantQRCodeConfigRepository.Create(qrcodeInfo);

            ToResultJson result = new ToResultJson();
            result.status = _UnitOfWork.Commit() ? Status.ok : Status.error;

            #region 记录日志
            // Logged whether the commit succeeded or failed, with no old value and the new entity,
            // and with the status byte of the outcome.
            CreateLog(null, qrcodeInfo, ActionsType.Insert, I18n.T("保存点餐二维码", "zh_CN"), "", (byte)result.status);
            #endregion
            if (result.status == Status.ok)
            {
                // The code-table write is attempted only after a successful local commit. If it
                // throws, the error is logged and ok is still returned, so the two stores can then
                // differ.
                try
                {
                    SaveV8RestaurantQRCode(scaninfo, scaninfo.Classify);
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error("保存点餐二维码成功，保存授权库绑定二维码信息失败" + ex.Message, ex);
                    return new ToResultJson(Status.ok, "000000");
                }
                return new ToResultJson(Status.ok, "000000");
            }
            else
            {
                return new ToResultJson(Status.error, "009902");
            }
        }

        /// <summary>
        /// 删除点餐二维码
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public ToResultJson DeleteRestaurantQRCode(string Id)
        {
            // long.Parse throws on a null or non-numeric Id before any lookup.
            long rid = long.Parse(Id);
            // The lookup is scoped by CompID only, not ShopID; the delete below uses the same
            // predicate.
            var entity = _RestaurantQRCodeConfigRepository.Find(p => p.CompID == _WorkContext.CompID && p.Id == rid);
            if (entity == null)
            {
                return new ToResultJson(Status.error, "990202");
            }
            _RestaurantQRCodeConfigRepository.Delete(p => p.CompID == _WorkContext.CompID && p.Id == rid);
            ToResultJson result = new ToResultJson();
            result.status = _UnitOfWork.Commit() ? Status.ok : Status.error;
            #region 记录日志
            // The entity found before deletion is logged as the old value.
            CreateLog(entity, null, ActionsType.Del, I18n.T("删除点餐二维码", "zh_CN"), "", (byte)result.status);
            #endregion
            if (result.status == Status.ok)
            {
                try
                {
                    // A generated code (GenerateType 0) has its code-table row deleted
                    // (operateType 2). A supplied code is instead updated with blank CompCode,
                    // ShopId and DeskNo and Classify 0, which releases it so the type 2 check
                    // accepts it again.
                    V8RestaurantCodesDto param = new V8RestaurantCodesDto();
                    param.Id = entity.QRCodeNumber;
                    param.CompCode = "";
                    param.ShopId = "";
                    param.DeskNo = "";
                    if (entity.GenerateType == 0)
                    {
                        param.Classify = 1;
                        SaveV8RestaurantQRCode(param, 2);
                    }
                    else
                    {
                        param.Classify = 0;
                        SaveV8RestaurantQRCode(param, 0);
                    }
                }
                catch (Exception ex)
                {
                    LoggerHelper.Error("删除点餐二维码成功，保存授权库绑定二维码信息失败" + ex.Message, ex);
                    return new ToResultJson(Status.ok, "000000");
                }
                return new ToResultJson(Status.ok, "000000");
            }
            else
            {
                return new ToResultJson(Status.error, "009902");
            }
        }

        /// <summary>
        /// 检查随机码
        /// </summary>
        /// <param name="QRCodeNumber"></param>
        /// <returns></returns>
        public ToResultJson CheckQRCodeNumber(string QRCodeNumber)
        {
            // Runs the same validation as the supplied-number path of SaveRestaurantQRCode, but
            // creates no config row. It only uploads a preview image and returns its path and URL.
            if (string.IsNullOrWhiteSpace(QRCodeNumber))
            {
                return new ToResultJson(Status.error, "990201");
            }
            else
            {
                ToResultJson check = CheckV8RestaurantCodes(QRCodeNumber, 2);
                if (check.status != Status.ok)
                {
                    return check;
                }
            }
            string qrCodePath = CreateaRestaurantQrcode("", QRCodeNumber);
            // Built the same way as in CreateaRestaurantQrcode, so the returned qrcodeurl matches
            // what the image encodes: the WeChatDomain setting by default, or the agent's
            // SProgramURL when the company has an agent account and one is set.
            string url = $"{Configs.AppSettingsValue("WeChatDomain", "")}/mp/restaurant?code=" + QRCodeNumber;
            var comp = new CompService().FindCompInfoByID(_WorkContext.CompID);
            if (comp != null && !string.IsNullOrEmpty(comp.AgentAccount))
            {
                var auth = new CompService().GetAgentAppIdAndSecret(comp.AgentAccount);
                if (auth != null && !string.IsNullOrEmpty(auth.SProgramURL))
                {
                    url = auth.SProgramURL + "?code=" + QRCodeNumber;
                }
            }
            // The returned data carries the stored image path, the ImageDomain setting to prefix
            // it with, and the encoded URL.
            return new ToResultJson(Status.ok, "000000", "", new { qrcode = qrCodePath, imageDomain = Configs.AppSettingsValue("ImageDomain", ""), qrcodeurl = url });
        }

        /// <summary>
        /// 检查授权库中的二维码编号
        /// </summary>
        /// <param name="qrcodeNumber"></param>
        /// <param name="type">1：新生成的随机码；2：已有的二维码编号</param>
        /// <returns></returns>
        public ToResultJson CheckV8RestaurantCodes(string qrcodeNumber, int type)
        {
            // Outcomes: no row gives ok for type 1 and "invalid code" otherwise. An existing row
            // gives "already exists" for type 1. For any other type, an existing row is ok only
            // while its CompCode is blank, and is "already used" once it is set. Types other than
            // 1 all behave like 2.
            ToResultJson result = new ToResultJson();
            // The number is escaped with EscapeSqlValue before being concatenated inside the
            // quoted literal, and the lookup uses the read helper.
            var codeInfo = _ServerDapperHelper.Instance.Single<V8RestaurantCodesDto>("select * from tbl_v8_restaurant_code where Id='" + EscapeSqlValue(qrcodeNumber) + "'");
            if (codeInfo == null)
            {
                if (type == 1)
                {
                    result.status = Status.ok;
                }
                else
                {
                    result.status = Status.error;
                    result.msg = "无效的二维码编号";
                }
            }
            else if (type == 1)
            {
                result.status = Status.error;
                result.msg = "随机码已存在";
            }
            else if (!string.IsNullOrWhiteSpace(codeInfo.CompCode))
            {
                result.status = Status.error;
                result.msg = "该二维码已被使用";
            }
            else
            {
                result.status = Status.ok;
            }
            return result;
        }

        /// <summary>
        /// 保存授权库绑定二维码信息
        /// </summary>
        /// <param name="param"></param>
        /// <param name="operateType">0：修改；1：新增；2：删除</param>
        public void SaveV8RestaurantQRCode(V8RestaurantCodesDto param, int operateType)
        {
            // operateType 0 updates DeskNo, CompCode, ShopId and Classify by Id, 1 inserts the
            // whole DTO, and 2 deletes by Id; any other value writes nothing.
            if (operateType == 0)
            {
                string sql = string.Format("update tbl_v8_restaurant_code set DeskNo='{0}',CompCode='{1}',ShopId='{2}',Classify={3} where Id='{4}'",
                    EscapeSqlValue(param.DeskNo), EscapeSqlValue(param.CompCode), EscapeSqlValue(param.ShopId), param.Classify, EscapeSqlValue(param.Id));
                _ServerWriteDapperHelper.Instance.Update(sql, null);
                return;
            }
            if (operateType == 1)
            {
                _ServerWriteDapperHelper.Instance.Add<V8RestaurantCodesDto>(param, "tbl_v8_restaurant_code", "");
                return;
            }
            if (operateType == 2)
            {
                _ServerWriteDapperHelper.Instance.Delete(string.Format("delete from tbl_v8_restaurant_code where Id='{0}' ", EscapeSqlValue(param.Id)));
            }
        }

        /// <summary>
        /// Null becomes an empty string. Other values are passed through MySqlHelper.EscapeString,
        /// which escapes quotes and special characters for use inside a single-quoted MySQL
        /// literal.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? "" : global::MySql.Data.MySqlClient.MySqlHelper.EscapeString(value);
        }

        /// <summary>
        /// 生成点餐二维码图片
        /// </summary>
        /// <param name="roomName">二维码中间显示的文字</param>
        /// <param name="number">二维码编号</param>
        /// <returns>图片地址</returns>
        public string CreateaRestaurantQrcode(string roomName, string number)
        {
            string url = Configs.AppSettingsValue("WeChatDomain", "") + "/mp/restaurant?code=" + number;
            var comp = new CompService().FindCompInfoByID(_WorkContext.CompID);
            // auth can be replaced with null by GetAgentAppIdAndSecret, hence the null check
            // before SProgramURL is read.
            CollectMoneyAuthorizationInfoDto auth = new CollectMoneyAuthorizationInfoDto();
            if (comp != null && !string.IsNullOrEmpty(comp.AgentAccount))
            {
                auth = new CompService().GetAgentAppIdAndSecret(comp.AgentAccount);
                if (auth != null && !string.IsNullOrEmpty(auth.SProgramURL))
                {
                    url = auth.SProgramURL + "?code=" + number;
                }
            }
            // Error correction level Q lets the code stay readable with part of it covered, which
            // leaves room for the optional centre icon.
            QRCode qrCode = new QRCode(new QRCodeGenerator().CreateQrCode(url, QRCodeGenerator.ECCLevel.Q));
            Bitmap icon = null;
            if (!string.IsNullOrWhiteSpace(roomName))
            {
                // A centre text bitmap is drawn only when roomName is non-blank; otherwise icon
                // stays null and the plain code is rendered.
                icon = StreamExtension.TextToBitmap(roomName);
            }
            // Arguments: 15 pixels per module, black on white, the optional icon at 15 percent of
            // the image with a 6 pixel border, and quiet zones drawn.
            Bitmap image = qrCode.GetGraphic(15, Color.Black, Color.White, icon, 15, 6, true);
            MemoryStream ms = new MemoryStream();
            image.Save(ms, ImageFormat.Jpeg);
            byte[] buffer = new byte[ms.Length];
            // Save leaves the stream position at the end, so it is reset to 0 before reading the
            // JPEG bytes into the buffer.
            ms.Position = 0;
            ms.Read(buffer, 0, (int)ms.Length);
            ms.Close();
            // The stored file is named ShopID_number.jpg under the company, so regenerating the
            // same number for the same shop targets the same name.
            return LuckObjectStorage.ObjectStorageInstance.GetRestaurantQRCodeUrl(_WorkContext.CompID, _WorkContext.ShopID + "_" + number + ".jpg", buffer);
        }

        #endregion

        #region 后厨配置
        public RestaurantBackKitchenConfigDto FindBackKitchenConfigInfo()
        {
            // One config row is expected per company and shop.
            var entity = _RestaurantBackKitchenConfigRepository.Find(p => p.CompID == _WorkContext.CompID && p.ShopID == this._WorkContext.ShopID);
            // A missing config is created with defaults and committed on first read, so this read
            // method can also write.
            if (entity == null || entity.Id == 0)
            {
                entity = new RestaurantBackKitchenConfig();
                entity.Id = IdWorker.Current.nextId().ToLong(0);
                entity.RulesOrderNo = 0;
                entity.RulesOrderNoStart = "";
                entity.EatForPay = 0;
                entity.CallNo = 1;
                entity.AutoReceive = 1;
                entity.DiningMode = 1;
                entity.AutoReceivePrint = 1;
                entity.CreateUid = this._WorkContext.UID;
                entity.CreateTime = DateTime.Now.ToLongValue();
                entity.ShopID = this._WorkContext.ShopID;
                entity.CompID = this._WorkContext.CompID;
                _RestaurantBackKitchenConfigRepository.Create(entity);
                // The commit result is not checked before the cache push or the return.
                this._UnitOfWork.Commit();

                // The initial call-number rules are pushed to the tail of the Redis list
                // RestaurantCallNoRuls:{CompCode}:{CompID}_{ShopID}, only when the config is first
                // created.
                RedisCacheRestaurantCallNoRulsDto param = new RedisCacheRestaurantCallNoRulsDto()
                {
                    RulesType = entity.RulesOrderNo,
                    RulesOrderNoStart = entity.RulesOrderNoStart,
                    CallNo = "",
                    CreateTime = DateTime.Now.ToShortValue(),
                    CallNoList = new List<string>() { }
                };
                //更新缓存
                LuckCache.CacheInstance.ListRightPush(string.Format("RestaurantCallNoRuls:{0}:{1}_{2}", this._WorkContext.CompCode, this._WorkContext.CompID, this._WorkContext.ShopID),
                        JsonConvert.SerializeObject(param));
            }
            RestaurantBackKitchenConfigDto rm = new RestaurantBackKitchenConfigDto();
            // InjectFrom copies same-named properties. Id is then set separately as a string,
            // since its type differs from the entity's long Id.
            rm.InjectFrom(entity);
            rm.Id = entity.Id.ToString();
            rm.BackKitchenPrintList = new List<BackKitchenPrintConfigDto>();
            // This parses the string just built back into the entity Id to filter the print
            // configs.
            var bkId = long.Parse(rm.Id);
            var bkPrint = _RestaurantBackKitchenPrintConfigRepository.Get(p => p.CompID == _WorkContext.CompID && p.ShopID == this._WorkContext.ShopID && p.BackKitchenID == bkId);
            if (bkPrint != null && bkPrint.Any())
            {
                // Equipment is loaded for the whole company. The inner join drops print configs
                // whose EquipmentID matches none of those rows.
                var equipm = _RestaurantEquipmentRepository.Get(p => p.CompID == _WorkContext.CompID);
                rm.BackKitchenPrintList = (from p in bkPrint
                                           join s in equipm on p.EquipmentID equals s.Id
                                           select new BackKitchenPrintConfigDto()
                                           {
                                               // Ids are returned as strings, and a null or empty
                                               // PrinterClassIDs becomes an empty string.
                                               Id = p.Id.ToString(),
                                               EquipmentID = p.EquipmentID,
                                               Quanity = p.Quanity,
                                               PrinterClassIDs = string.IsNullOrEmpty(p.PrinterClassIDs) ? "" : p.PrinterClassIDs,
                                               PrinterMode = p.PrinterMode,
                                           }).ToList();
            }
            return rm;
        }
        #endregion
    }
}
