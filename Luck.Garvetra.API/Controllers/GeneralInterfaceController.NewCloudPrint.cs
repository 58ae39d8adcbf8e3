/*
 * Sends a ticket to a cloud printer. The request's work context and its JSON parameter dictionary
 * are taken from Request.Properties, where earlier pipeline code must already have stored them.
 * The ticket content is checked and the target equipment is looked up by id. Request values and
 * equipment settings are then copied into a CloudPrinterDto, and LuckPrinter.CloudPrinter's result
 * is returned as is. A missing context, ticket or equipment returns an error result, and any
 * exception is rethrown as CustomValidException.
 */
using Luck.Common.Utility;
using Luck.Server.Application;
using Luck.Server.Domain;
using Luck.Server.DTO;
using Luck.Garvetra.API.Filters;
using Luck.Garvetra.Application;
using Luck.Garvetra.Core;
using Luck.Garvetra.Data;
using Luck.Garvetra.Domain.Entities;
using log4net;
using Luck.Utils.Printer;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Web.Http;

namespace Luck.Garvetra.API.Controllers
{
    public partial class GeneralInterfaceController : ApiController
    {
        /// <summary>
        /// Set at the start of each NewCloudPrint call and passed to RestaurantEquipmentService; as
        /// an instance field it is visible to the rest of this partial class.
        /// </summary>
        private ChainWorkContext _WorkContext;

        [HttpPost]
        public ToResultJson NewCloudPrint([FromBody]string param_style)
        {
            try
            {
                _WorkContext = (ChainWorkContext)Request.Properties["ApiWorkContext"];
                if (_WorkContext == null)
                {
                    return new ToResultJson(0, "009901");
                }

                //获取参数
                Dictionary<string, object> param = JsonConvert.DeserializeObject<Dictionary<string, object>>(Request.Properties["ApiActionParameters"].ToString());
                // TryGetValue replaces each empty-string default with null when its key is absent.
                dynamic objCopy = string.Empty;
                param.TryGetValue("num", out objCopy);
                dynamic objLine = string.Empty;
                param.TryGetValue("linenum", out objLine);
                dynamic objCut = string.Empty;
                param.TryGetValue("cut", out objCut);
                dynamic objType = string.Empty;
                param.TryGetValue("type", out objType);
                dynamic objTicket = string.Empty;
                param.TryGetValue("ticketMsg", out objTicket);
                dynamic equipmentId = string.Empty;
                param.TryGetValue("equipmentId", out equipmentId);
                ToResultJson resultJson = new ToResultJson(1, "000000");
                // Only a missing or null ticketMsg fails here, because serializing any value gives
                // non-empty JSON text.
                if (objTicket == null || string.IsNullOrEmpty(JsonConvert.SerializeObject(objTicket)))
                {
                    return new ToResultJson(0, "009901", "缺少参数：打印内容");
                }

                //查找设备

                var equipment = new RestaurantEquipmentService(_WorkContext).GetAllList("").Find(it => it.Id == equipmentId);
                if (equipment == null) return new ToResultJson(0, "009905", "缺少参数：设备信息不存在");

                CloudPrinterDto printerDto = new CloudPrinterDto();
                // Convert.ToInt32(null) is 0, so a missing or non-positive num (for example "0")
                // prints 1 copy, while "3" prints 3.
                printerDto.copies = Convert.ToInt32(objCopy) <= 0 ? 1 : Convert.ToInt32(objCopy);
                printerDto.voiceCnt = 1;
                // Convert.ToString(null) is empty, so a missing linenum defaults to 1 and a
                // missing cut to 0.
                printerDto.line = string.IsNullOrEmpty(Convert.ToString((object)objLine)) ? 1 : Convert.ToInt32(objLine);
                printerDto.cut = string.IsNullOrEmpty(Convert.ToString((object)objCut)) ? 0 : Convert.ToInt32(objCut);
                printerDto.ticketType = (TicketTypeEnum)Convert.ToInt32(objType);
                printerDto.ticket = JsonConvert.SerializeObject(objTicket);
                printerDto.VoiceType = equipment.VoiceType;
                printerDto.brand = equipment.Brand;
                printerDto.msn = equipment.Number;
                // A TicketSize of 0 gives a width of 32; any other value gives 46.
                printerDto.pageWidth = (equipment.TicketSize == 0) ? 32 : 46;
                return LuckPrinter.CloudPrinter(printerDto);
            }
            catch (Exception ex)
            {
                // Only the inner exception is kept, and it is null when the caught exception has
                // none.
                throw new CustomValidException("提交的数据格式不正确", ex.InnerException, "009901");
            }
        }
    }
}
