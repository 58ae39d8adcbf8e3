/*
 * Looks up product data for a barcode through CommonUtil.GetAliCloudApi and wraps it in a
 * ToResultJson. If anything throws, it logs the error and returns the 009902 failure result built
 * at the start.
 */
using System;
using Luck.Common.Log4Net;
using Luck.Common.Utility;
using Luck.Garvetra.Core;
using Newtonsoft.Json;
using Luck.Server.DTO;

namespace Luck.Server.Application
{
    public class BarCodeService
    {
        public static ToResultJson GetBarCode(string barcode)
        {
            var toResultJson = new ToResultJson(0, "009902");
            try
            {
                BarCodeOutPutDto resultJson = new BarCodeOutPutDto();
                int result = 0;
                #region 调用阿里云api
                object alidata = CommonUtil.GetAliCloudApi("3", barcode, string.Empty, string.Empty,ref result);
                // When result is not 1, success is still returned, carrying an empty
                // BarCodeOutPutDto.
                if (result == 1)
                {

                    // Serializing and then deserializing copies the untyped response onto the DTO
                    // by matching JSON property names.
                    resultJson = JsonConvert.DeserializeObject<BarCodeOutPutDto>(JsonConvert.SerializeObject(alidata));

                }
                #endregion
                toResultJson = new ToResultJson(1, "000000") { data = resultJson };
            }
            catch (Exception ex)
            {
                LoggerHelper.Error("GetBarCode错误：" + ex.Message, ex);
            }
            return toResultJson;
        }
    }
}
