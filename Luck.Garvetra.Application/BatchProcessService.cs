/*
 * Supports batch imports in three steps: it builds downloadable Excel templates, checks an
 * uploaded sheet row by row, and records an accepted batch as a pending task.
 * DownBatchTemplateExcel gathers column headers, help text and an optional lookup list for one
 * file type, then hands them to NpoiHelper. It stores the resulting bytes through object storage
 * and returns a URL. BatchOperationDataValidationByExcel reads the uploaded file from the
 * configured domain plus a path and returns a success count with either the error list or the
 * path. SaveBatchTaskLog derives a task name, requires a file path for file-driven task types,
 * writes an action log and adds a DoTaskLog row in the Pending state.
 */
using Luck.Common.Core;
using Luck.Common.Extensions;
using Luck.Server.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.DTO;
using Luck.Garvetra.Domain;
using Luck.Garvetra.Domain.Entities;
using Luck.Garvetra.NPOI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Luck.Garvetra.Application
{
    /// <summary>
    /// Each instance is bound to one ChainWorkContext, and every nested service it creates receives
    /// that same context.
    /// </summary>
    public class BatchProcessService : ServiceBase
    {
        /// <summary>
        /// Built once per service instance against MySql, using the context's read connection
        /// string.
        /// </summary>
        private GarvetraDapperHelper _GarvetraDapperHelper;

        /// <summary>
        /// The base class receives the context first; the helper is then created from its
        /// ReadConnectString.
        /// </summary>
        public BatchProcessService(ChainWorkContext _WorkContext)
            : base(_WorkContext)
        {
            _GarvetraDapperHelper = new GarvetraDapperHelper(DatabaseType.MySql, _WorkContext.ReadConnectString);
        }

        /// <summary>
        ///  记录批量任务日志
        /// </summary>
        /// <param name="model">过滤模型</param>
        /// <returns></returns>
        public ToResultJson SaveBatchTaskLog(TaskWorkFilterHandleDto model)
        {
            // Stays empty for task types the switch does not list, and such tasks are still logged
            // and saved with an empty name.
            string TaskName = "";
            // A non-blank Path replaces whatever Classify the caller sent. For example, TaskType
            // BatchPoint with Path "x.xls" yields the name "批量积分变动信息导入"; with a blank Path, the
            // caller's Classify is appended instead.
            model.Classify = string.IsNullOrWhiteSpace(model.Path) ? model.Classify : "信息导入";
            switch (model.TaskType)
            {
                case (int)Core.TaskType.BatchPoint://积分变动
                    TaskName = "批量积分变动" + model.Classify;
                    break;
                case (int)Core.TaskType.BatchMoney://余额变动
                    TaskName = "批量余额变动" + model.Classify;
                    break;
                case (int)Core.TaskType.BatchFrequency://次卡变动
                    TaskName = "批量计次变动" + model.Classify;
                    break;
                // Uses a fixed name that ignores Classify, and no file path is required.
                case (int)Core.TaskType.BatchUpgradeMember://批量开卡
                    TaskName = "批量开卡";
                    break;
                case (int)Core.TaskType.BatchInventory://批量库存变动
                    TaskName = "批量库存变动" + model.Classify;
                    break;
                case (int)Core.TaskType.BatchStorage://批量进货
                    TaskName = "批量进货" + model.Classify;
                    // From here down, each file-driven type returns error 009904 before any log is
                    // written when Path is blank, so nothing is saved for that request.
                    if (string.IsNullOrWhiteSpace(model.Path))
                    { return new ToResultJson { status = 0, code = "009904", msg = "请上传文件或者检查文件数据正确性后重试" }; }
                    break;
                case (int)Core.TaskType.BatchAllocation://批量调拨
                    TaskName = "批量调拨" + model.Classify;
                    if (string.IsNullOrWhiteSpace(model.Path))
                    { return new ToResultJson { status = 0, code = "009904", msg = "请上传文件或者检查文件数据正确性后重试" }; }
                    break;
                case (int)Core.TaskType.BatchGoods:
                    TaskName = "批量商品" + model.Classify;
                    if (string.IsNullOrWhiteSpace(model.Path))
                    { return new ToResultJson { status = 0, code = "009904", msg = "请上传文件或者检查文件数据正确性后重试" }; }
                    break;
                case (int)Core.TaskType.BatchGift:
                    TaskName = "批量礼品" + model.Classify;
                    if (string.IsNullOrWhiteSpace(model.Path))
                    { return new ToResultJson { status = 0, code = "009904", msg = "请上传文件或者检查文件数据正确性后重试" }; }
                    break;
                case (int)Core.TaskType.BatchGiftCard:
                    TaskName = "礼品卡核销码" + model.Classify;
                    if (string.IsNullOrWhiteSpace(model.Path))
                    { return new ToResultJson { status = 0, code = "009904", msg = "请上传文件或者检查文件数据正确性后重试" }; }
                    break;
                case (int)Core.TaskType.BatchMember:
                    TaskName = "批量会员" + model.Classify;
                    if (string.IsNullOrWhiteSpace(model.Path))
                    { return new ToResultJson { status = 0, code = "009904", msg = "请上传文件或者检查文件数据正确性后重试" }; }
                    break;
                default:
                    break;
            }

            // The action log is written before the task row is added, and it records the same JSON
            // that becomes OperationScript.
            CreateLog(null, model.ToJson(), Core.ActionsType.Add, "批量处理".T(), TaskName);
            // The task is stored as Pending with the whole model serialized, and the result of Add
            // is returned to the caller unchanged.
            return new DoTaskLogService(_WorkContext).Add(new Luck.Garvetra.Domain.Entities.DoTaskLog
            {
                OperationScript = model.ToJson(),
                ErrorInfo = "",
                TaskType = model.TaskType,
                TaskState = (int)DoTaskLogState.Pending,
                TaskName = TaskName
            });
        }

        /// <summary>
        /// 下载批量操作模板
        /// </summary>
        /// <param name="type">类型：1、进货模板；2、调拨模板；3、积分变动模板；4、余额变动模板；5、次数变动模板；6、盘点模板</param>
        /// <returns></returns>
        public string DownBatchTemplateExcel(int type)
        {
            // If type matches no case, these all stay empty or null and are still passed to the
            // Excel builder, so the sheet has an empty name.
            string sheetName = "";
            // Header name to flag. In the cases below, 1 marks the columns that the validator
            // treats as required and 0 marks the optional ones, such as member name or unit price.
            // Dictionary.Add throws on a repeated key, so the names within one case must be
            // distinct.
            Dictionary<string, int> tableHead = new Dictionary<string, int>();
            // Help-text keys do not have to match the header names; for example, "商品编码/货号" covers
            // both the code and item-number columns.
            Dictionary<string, string> explain = new Dictionary<string, string>();
            // Lookup rows for the side table. This stays null for stocktaking, and also when no
            // suppliers or shops are returned.
            List<IDNameModelDto> idNameModelDto = null;
            switch (type)
            {
                case (int)BatchOperationFileType.PurchaseInformationImport://批量进货
                    sheetName = "批量进货模板";
                    tableHead.Add("商品编码", 0);
                    tableHead.Add("商品货号", 0);
                    tableHead.Add("供应商编号", 1);
                    tableHead.Add("进货单价", 0);
                    tableHead.Add("进货数量", 1);
                    explain.Add("商品编码/货号", "商品列表中商品对应的编码，多规格商品则需要填写货号（相同货号的商品，不能进行批量进货）");
                    explain.Add("供应商编号", "请查看左侧供应商表,请填写对应编号");
                    explain.Add("进货单价", "只能填写数字，不能填写负数，不填则默认为商品资料中的参考进价");
                    explain.Add("进货数量", "大于0的数字");

                    // Supplier ids and names fill the lookup table that the "供应商编号" column refers
                    // to.
                    var supplier_List = new SupplierInfoService(_WorkContext).GetSupplierInfoList();
                    if (supplier_List != null && supplier_List.Any())
                    {
                        idNameModelDto = new List<IDNameModelDto>();
                        idNameModelDto = supplier_List.Select(p => new IDNameModelDto { id = p.Id, name = p.Name }).ToList();
                    }
                    break;
                case (int)BatchOperationFileType.StockAdjust://批量调拨
                    sheetName = "批量调拨模板";
                    tableHead.Add("商品编码", 0);
                    tableHead.Add("商品货号", 0);
                    tableHead.Add("调出门店编号", 1);
                    tableHead.Add("调入门店编号", 1);
                    tableHead.Add("调拨数量", 1);
                    explain.Add("商品编码/货号", "商品列表中商品对应的编码，多规格商品则需要填写货号（存在相同货号的多规格商品时，则该商品无法批量调拨）");
                    explain.Add("调出门店编号", "请查看左侧供门店表,请填写对应编号");
                    explain.Add("调入门店编号", "请查看左侧供门店表,请填写对应编号");
                    explain.Add("调拨数量", "大于0的数字");

                    // Every shop is listed, because both the outgoing and incoming shop columns
                    // refer to this table.
                    var shopInfo_List = new ShopInfoService(_WorkContext).GetAll();
                    if (shopInfo_List != null && shopInfo_List.Any())
                    {
                        idNameModelDto = new List<IDNameModelDto>();
                        idNameModelDto = shopInfo_List.Select(p => new IDNameModelDto { id = p.Id, name = p.ShopName }).ToList();
                    }
                    break;
                case (int)BatchOperationFileType.PointChange://批量积分变动
                    sheetName = "批量积分变动模板";
                    tableHead.Add("会员卡号", 1);
                    tableHead.Add("会员姓名", 0);
                    tableHead.Add("操作类型", 1);
                    tableHead.Add("变动数量", 1);
                    explain.Add("会员卡号", "字母、数字,不能输入符号和文字");
                    explain.Add("会员姓名", "汉字、字母、数字、下划线组合的字符");
                    explain.Add("操作类型", "只能填写0、1、2、3");
                    explain.Add("变动数量", "只能填写数字，如果操作类型填写0，变动数量默认为0");
                    // The fixed operation codes 0–3 here match the values the BatchPoint validator
                    // accepts.
                    idNameModelDto = new List<IDNameModelDto>();
                    idNameModelDto.Add(new IDNameModelDto { id = "0", name = "清零" });
                    idNameModelDto.Add(new IDNameModelDto { id = "1", name = "增加" });
                    idNameModelDto.Add(new IDNameModelDto { id = "2", name = "减少" });
                    idNameModelDto.Add(new IDNameModelDto { id = "3", name = "定值" });
                    break;
                case (int)BatchOperationFileType.BalanceChange://批量余额变动
                    sheetName = "批量余额变动模板";
                    tableHead.Add("会员卡号", 1);
                    tableHead.Add("会员姓名", 0);
                    tableHead.Add("操作类型", 1);
                    tableHead.Add("变动金额", 1);
                    explain.Add("会员卡号", "字母、数字,不能输入符号和文字");
                    explain.Add("会员姓名", "汉字、字母、数字、下划线组合的字符");
                    explain.Add("操作类型", "只能填写0、1、2、3");
                    explain.Add("变动金额", "只能填写数字，如果操作类型填写0，变动金额默认为0");
                    // Same four operation codes as the point template; the validator has no
                    // separate balance-change branch.
                    idNameModelDto = new List<IDNameModelDto>();
                    idNameModelDto.Add(new IDNameModelDto { id = "0", name = "清零" });
                    idNameModelDto.Add(new IDNameModelDto { id = "1", name = "增加" });
                    idNameModelDto.Add(new IDNameModelDto { id = "2", name = "减少" });
                    idNameModelDto.Add(new IDNameModelDto { id = "3", name = "定值" });
                    break;
                case (int)BatchOperationFileType.FrequencyChange://批量次数变动
                    sheetName = "批量次数变动模板";
                    tableHead.Add("会员卡号", 1);
                    tableHead.Add("会员姓名", 0);
                    tableHead.Add("商品编号", 0);
                    tableHead.Add("操作类型", 1);
                    tableHead.Add("变动数量", 1);
                    // The validity-days column is marked required in the template. The validator
                    // below reads only columns 0, 2, 3 and 4 for this task type.
                    tableHead.Add("有效期(天)", 1);
                    explain.Add("会员卡号", "字母、数字,不能输入符号和文字");
                    explain.Add("会员姓名", "汉字、字母、数字、下划线组合的字符");
                    explain.Add("商品编号", "商品列表中商品对应的编码");
                    explain.Add("操作类型", "只能填写0、1、2");
                    explain.Add("变动数量", "只能填写数字，如果操作类型填写0，变动数量默认为0");
                    explain.Add("有效期", "只能填写正整数");
                    // The count-change template offers only 0–2, while the validator for
                    // BatchFrequency accepts 0, 1, 2 and 3.
                    idNameModelDto = new List<IDNameModelDto>();
                    idNameModelDto.Add(new IDNameModelDto { id = "0", name = "清零" });
                    idNameModelDto.Add(new IDNameModelDto { id = "1", name = "增加" });
                    idNameModelDto.Add(new IDNameModelDto { id = "2", name = "减少" });
                    break;
                case (int)BatchOperationFileType.Stocktaking://批量盘点
                    sheetName = "批量盘点模板";
                    // Stocktaking has no lookup list, so idNameModelDto stays null for this type.
                    tableHead.Add("商品编号", 0);
                    tableHead.Add("商品货号", 0);
                    tableHead.Add("盘点数量", 1);
                    explain.Add("商品编号", "商品列表中商品对应的编码;商品编码/商品货号:两个字段必填其一,如果都填写了,以货号为主");
                    explain.Add("商品货号", "商品编码/商品货号:两个字段必填其一,如果都填写了,以货号为主。多规格商品进货需要使用货号字段、其他商品进货使用商品编码字段");
                    explain.Add("盘点数量", "只能填写正整数");
                    break;
            }
            string fillInInstructions = "*号为必填项,请进入数据表左下角第二个选项卡(导入说明)阅读上传数据填写规则。";
            // The type is passed along with the built pieces, so the builder receives the same
            // selector the switch used.
            var content = NpoiHelper.BatchTemplateToExcel(tableHead, sheetName, explain, fillInInstructions, idNameModelDto, type);
            // The file name is the sheet name followed by a 14-digit local timestamp and ".xls",
            // which keeps repeated downloads apart.
            var fileName = $"{sheetName}{DateTime.Now.ToString("yyyyMMddHHmmss")}.xls";
            // The ImageDomain setting, which defaults to empty, is prefixed to whatever URL the
            // object storage returns for this company and file name.
            return Configs.AppSettingsValue("ImageDomain", "") + LuckObjectStorage.ObjectStorageInstance.GetReportExcelUrl(_WorkContext.CompID, fileName, content);
        }

        /// <summary>
        /// Excel模板数据文件验证 
        /// </summary>
        /// <param name="taskType">任务类型 8、积分变动；10、计次变动；14、进货模板；15、调拨模板</param>
        /// <param name="osspath">文件路径</param>
        /// <returns></returns>
        public ToResultJson BatchOperationDataValidationByExcel(int taskType, string osspath, string localname)
        {
            List<string> errlist = new List<string>();
            // The file is read from the same ImageDomain prefix plus the relative osspath that is
            // returned on success.
            var dataTable = new ExcelHelper(Configs.AppSettingsValue("ImageDomain", "") + osspath).ExcelToDataTableByOnline(null, 2);
            // A missing or empty table fails at once with count 0, before any task-type check.
            if (dataTable == null || dataTable.Rows.Count == 0)
            {
                errlist.Add("Excel 单元格数据无法识别(###) 或 未填写的数据项");
                var errData = new { count = 0, filename = localname, errmsglist = errlist, filepath = "" };
                return new ToResultJson
                {
                    status = 0,
                    msg = "Excel 单元格数据无法识别或未填写的数据项",
                    data = errData
                };
            }

            // This is incremented before each row is used, so the first data row is reported as
            // row 4.
            int rowIndex = 3;
            int successCount = 0;
            List<string> repeatCardNos;
            switch (taskType)
            {
                case (int)Core.TaskType.BatchPoint:
                    // Every row's card number goes into this list, including blank ones and those
                    // from rows that failed other checks; duplicates are checked after the loop.
                    List<string> cardNoList = new List<string>();
                    foreach (DataRow row in dataTable.Rows)
                    {
                        string rowError = string.Empty;
                        rowIndex++;
                        string cardNo = row[0].ToString().Trim();
                        string memberName = row[1].ToString().Trim();
                        string operateType = row[2].ToString().Trim();
                        string changeValue = row[3].ToString().Trim();
                        cardNoList.Add(cardNo);
                        if (string.IsNullOrWhiteSpace(cardNo))
                        {
                            rowError += "会员卡号(必填项);";
                        }
                        else if (cardNo == "0000")
                        {
                            rowError += "会员卡号不可为散客;";
                        }

                        if (string.IsNullOrWhiteSpace(operateType))
                        {
                            rowError += "操作类型(必填项);";
                        }
                        else if (!"0,1,2,3".Split(',').Contains(operateType))
                        {
                            rowError += "操作类型数据填写错误(只能填写0、1、2、3);";
                        }

                        if (string.IsNullOrWhiteSpace(changeValue))
                        {
                            // An empty amount is allowed only for operation 0, which the help text
                            // says defaults the amount to 0; an empty operation type also passes
                            // this check.
                            if ("1,2,3".Split(',').Contains(operateType))
                            {
                                rowError += "变动数量(必填项);";
                            }
                        }
                        else
                        {
                            // The order of checks means each row gets at most one amount message.
                            // Text such as "abc" fails parsing, -5 fails the sign check, and 0
                            // fails only for operations 1 and 2. For operation 3, 0 is accepted.
                            decimal changeNumber = 0m;
                            if (!decimal.TryParse(changeValue, out changeNumber))
                            {
                                rowError += "变动数量格式错误（填写大于或等于0的数字）;";
                            }
                            else if (changeNumber < 0m)
                            {
                                rowError += "变动数量格式错误（填写大于0的数字）;";
                            }
                            else if ("1,2".Split(',').Contains(operateType) && changeNumber == 0m)
                            {
                                rowError += "变动数量格式错误（填写大于0的数字）;";
                            }
                        }

                        if (!string.IsNullOrWhiteSpace(rowError))
                        {
                            errlist.Add($"第 {rowIndex.ToString()} 行  {rowError} ");
                        }
                        else
                        {
                            successCount++;
                        }
                    }

                    // Groups identical card numbers, so two rows with card "A100" produce one
                    // "A100" entry in the duplicate message. Two blank card numbers also group
                    // together under an empty key.
                    repeatCardNos = cardNoList.GroupBy((string p) => p).Where((IGrouping<string, string> p) => p.Count() > 1).Select((IGrouping<string, string> p) => p.Key)
                        .ToList();
                    // Duplicate rows are not subtracted from successCount, but the extra message
                    // alone makes the overall result fail.
                    if (repeatCardNos != null && repeatCardNos.Any())
                    {
                        errlist.Add($"以下会员卡号在表格中重复：{repeatCardNos.Join(",")}");
                    }
                    break;
                case (int)Core.TaskType.BatchFrequency:
                    List<string> keyList = new List<string>();
                    foreach (DataRow row in dataTable.Rows)
                    {
                        string rowError = string.Empty;
                        rowIndex++;
                        string cardNo = row[0].ToString().Trim();
                        string goodsCode = row[2].ToString().Trim();
                        string operateType = row[3].ToString().Trim();
                        string changeValue = row[4].ToString().Trim();
                        if (string.IsNullOrWhiteSpace(cardNo))
                        {
                            rowError += "会员卡号(必填项);";
                        }
                        else if (cardNo == "0000")
                        {
                            rowError += "会员卡号不可为散客;";
                        }

                        if (string.IsNullOrWhiteSpace(operateType))
                        {
                            rowError += "操作类型(必填项);";
                        }
                        else if (!"0,1,2,3".Split(',').Contains(operateType))
                        {
                            rowError += "操作类型数据填写错误(只能填写0、1、2、3);";
                        }

                        // The key is the card number joined directly to the goods code, and it
                        // must be unique among the rows.
                        string key = cardNo + goodsCode;
                        // Unlike the point branch, the amount is required here even for operation
                        // 0.
                        if (string.IsNullOrWhiteSpace(changeValue))
                        {
                            rowError += "变动数量(必填项);";
                        }
                        else
                        {
                            decimal changeNumber = 0m;
                            if (!decimal.TryParse(changeValue, out changeNumber))
                            {
                                rowError += "变动数量格式错误（填写大于或等于0的数字）;";
                            }
                            else if (changeNumber < 0m)
                            {
                                rowError += "变动数量格式错误（填写大于0的数字）;";
                            }
                            else if ("1,2".Split(',').Contains(operateType) && changeNumber == 0m)
                            {
                                rowError += "变动数量格式错误（填写大于0的数字）;";
                            }
                        }

                        if (!string.IsNullOrWhiteSpace(rowError))
                        {
                            errlist.Add($"第 {rowIndex.ToString()} 行  {rowError} ");
                        }
                        else if (keyList.Any((string it) => it == key))
                        {
                            errlist.Add($"第 {rowIndex.ToString()} 行  {"同一个会员和商品操作类型只能存在一个"} ");
                        }
                        else
                        {
                            successCount++;
                        }

                        keyList.Add(key);
                    }

                    break;
                // Purchase and transfer sheets share one layout: code, item number, supplier or
                // outgoing shop, then price or incoming shop, then quantity. The taskType chooses
                // which messages and checks apply.
                case (int)Core.TaskType.BatchStorage:
                case (int)Core.TaskType.BatchAllocation:
                    foreach (DataRow row in dataTable.Rows)
                    {
                        string rowError = string.Empty;
                        rowIndex++;
                        string goodsCode = row[0].ToString().Trim();
                        string goodsItemNo = row[1].ToString().Trim();
                        string thirdColumn = row[2].ToString().Trim();
                        string fourthColumn = row[3].ToString().Trim();
                        string quantityValue = row[4].ToString().Trim();
                        // Only one of code and item number has to be filled in; this branch does
                        // not check which one is used.
                        if (string.IsNullOrWhiteSpace(goodsCode) && string.IsNullOrWhiteSpace(goodsItemNo))
                        {
                            rowError += "商品编号与商品货号(至少必填一项);";
                        }

                        if (string.IsNullOrWhiteSpace(thirdColumn))
                        {
                            rowError += ((taskType != (int)Core.TaskType.BatchStorage) ? "调出门店编号(必填);" : "供应商编号(必填);");
                        }

                        if (string.IsNullOrWhiteSpace(fourthColumn) && taskType == (int)Core.TaskType.BatchAllocation)
                        {
                            rowError += "调入门店编号(必填);";
                        }

                        // The price is optional for purchases. When parsing fails, price stays 0,
                        // so a non-numeric price produces one message rather than two.
                        if (!string.IsNullOrWhiteSpace(fourthColumn) && taskType == (int)Core.TaskType.BatchStorage)
                        {
                            decimal price = 0m;
                            if (!decimal.TryParse(fourthColumn, out price))
                            {
                                rowError += "进货单价格式错误（不为负数的数值）;";
                            }

                            if (price < 0m)
                            {
                                rowError += "进货单价格式错误（不为负数的数值）;";
                            }
                        }

                        if (string.IsNullOrWhiteSpace(quantityValue))
                        {
                            rowError += ((taskType == (int)Core.TaskType.BatchStorage) ? "进货数量(必填);" : "调拨数量(必填);");
                        }

                        // A quantity must parse and be strictly positive; both 0 and -1 are
                        // rejected with the same message.
                        if (!string.IsNullOrWhiteSpace(quantityValue))
                        {
                            decimal quantity = 0m;
                            if (!decimal.TryParse(quantityValue, out quantity))
                            {
                                rowError = ((taskType != (int)Core.TaskType.BatchStorage) ? (rowError + "调拨数量格式错误（大于0的数字）;") : (rowError + "进货数量格式错误（大于0的数字）;"));
                            }
                            else if (quantity <= 0m)
                            {
                                rowError = ((taskType != (int)Core.TaskType.BatchStorage) ? (rowError + "调拨数量格式错误（大于0的数字）;") : (rowError + "进货数量格式错误（大于0的数字）;"));
                            }
                        }

                        if (!string.IsNullOrWhiteSpace(rowError))
                        {
                            errlist.Add($"第 {rowIndex.ToString()} 行  {rowError} ");
                        }
                        else
                        {
                            successCount++;
                        }
                    }

                    break;
                // Other task types, such as balance change, get no row checks. They return success
                // with the row count left at 0 and the path passed back.
                default:
                    break;
            }

            // Any message at all, whether a row error or a duplicate notice, turns the result into
            // a failure. The count still reports the rows that passed, and the path is blanked.
            if (errlist != null && errlist.Any())
            {
                var errData = new
                {
                    count = successCount,
                    filename = localname,
                    errmsglist = errlist,
                    filepath = ""
                };
                return new ToResultJson
                {
                    status = 0,
                    data = errData
                };
            }
            else
            {
                // Only a fully clean sheet returns the original osspath, together with the number
                // of rows that passed.
                var successData = new
                {
                    count = successCount,
                    filename = localname,
                    filepath = osspath
                };
                return new ToResultJson
                {
                    status = 1,
                    data = successData
                };
            }
        }
    }
}
