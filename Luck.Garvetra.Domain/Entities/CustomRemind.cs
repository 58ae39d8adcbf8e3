using System;
using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 客户提醒表
    /// </summary>	
    public class CustomRemind : GarvetraEntityBase
    {
        /// <summary>
        /// 提醒类型|0:会员生日 1:会员节日提醒 2:开卡日期 3:开卡周年 4:未进店 5:提前Ｎ天折扣到期 6:提前Ｎ天坐标到期 7:提前Ｎ天余额到期 8:消费无进店 9:非会员消费
        /// </summary>
        public int RemindType { get; set; }
        /// <summary>
        /// 提醒标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 提醒方式|按位与取值{0010（短信|0001（电话提醒)}
        /// </summary>
        public long RemindMode { get; set; }
        /// <summary>
        /// 筛选条件|JSON数据结构组装|如|Type：1，Value：2表示全部会员|Type：2，Value：0:全部充次服务|1：指定充次服务|Data：[]|Type：3，:Value：0:全部充次规则|1:指定充次规则|Data:[]
        /// </summary>
        public string Conditions { get; set; }
        /// <summary>
        /// 提醒的值|慎用JSON|props、red_price_auto，isMemberCensus，condition
        /// </summary>
        public string RemindValue { get; set; }
        /// <summary>
        /// 门店ID
        /// </summary>
        public string ShopID { get; set; }
    }
}
