/*
 * A member life-cycle SMS rule for one card. It holds the planned send date, the allowed member
 * levels, the template code and the operator. A member qualifies by money, points and purchase
 * count, each paired with a comparison code. Per the column comments, 1 means greater than and 2
 * means less than. For points and purchase count, 0 means no limit. The constructor sets only the
 * three comparison codes and State to -1. The thresholds Money, Point and TotalBuy keep their
 * default of 0. TempCode matches the field of that name on BraneTia_SysTemp.
 */
using System;

namespace Luck.Server.Domain.Entities.BraneTia
{   
    /// <summary>
    /// 会员生命周期提醒
    /// 
	/// 创建指南:数据库引擎必须为MyISAM,种子必须为1,1
	/// 如何查询最大主键：SELECT MAX(要查的主键字段) FROM (TableName) WITH (TABLOCKX)
	/// 如果存在int在实体对应建的属性修改为nullable：int是对应实体类中的int属性修改为int?
    /// 如果存在bit在实体对应建的属性修改为nullable：bit是对应实体类中的bool属性修改为bool?
    /// 如果存在numeric在实体对应建的属性修改为nullable：numeric是对应实体类中的decimal属性修改为decimal?
	/// </summary>
    
    public class BraneTia_SmsCondition
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public BraneTia_SmsCondition()
        {
            // -1 leaves the money comparison unset, apart from 1 (greater) and 2 (less). Without
            // this line a new object would hold the int default 0.
            logicMoney = -1;//应为数据库默认值(条件金额)
            // For points, 0 already means no limit, so -1 keeps an unset value apart from an
            // explicit no-limit. For example, a caller that sets only logicPoint = 1 and Point =
            // 100 asks for more than 100 points. Meanwhile logicMoney and logicTotalBuy stay at
            // -1.
            logicPoint = -1;//应为数据库默认值(条件积分)
            // The same rule applies to purchase count: -1 is unset, 0 is no limit, and 1 or 2
            // compare against TotalBuy.
            logicTotalBuy = -1;//应为数据库默认值(消费次数)
            // State also starts at -1, so an object read before any assignment shows no send
            // status instead of 0.
            State = -1;//应为数据库默认值(状态)
            
        }
        
        ///<summary>
        ///自动编号[column(是否为数据库列:Y,数据库字段名:Id,数据库字段类型:int,长度:4,精度:10,Identity:Y,键:Y,默认值:null,允许空:N)]
        ///</summary> 
        public int Id { get; set; }
        
        ///<summary>
        ///会员卡号[column(是否为数据库列:Y,数据库字段名:CardID,数据库字段类型:Varchar,长度:30,精度:0,Identity:N,键:N,默认值:null,允许空:N)]
        ///</summary> 
        public string CardID { get; set; }
        
        ///<summary>
        ///会员姓名[column(是否为数据库列:Y,数据库字段名:CardName,数据库字段类型:nvarchar,长度:20,精度:0,Identity:N,键:N,默认值:null,允许空:N)]
        ///</summary> 
        public string CardName { get; set; }
        
        ///<summary>
        ///发送日期[column(是否为数据库列:Y,数据库字段名:CreateTime,数据库字段类型:datetime,长度:8,精度:0,Identity:N,键:N,默认值:null,允许空:N)]
        ///</summary> 
        public DateTime? CreateTime { get; set; }
        
        ///<summary>
        ///发送条件[column(是否为数据库列:Y,数据库字段名:Cuto,数据库字段类型:nvarchar,长度:4000,精度:0,Identity:N,默认值:null,允许空:N)]
        ///</summary> 
        public string Cuto { get; set; }
        
        ///<summary>
        ///发送会员等级[column(是否为数据库列:Y,数据库字段名:Level,数据库字段类型:Varchar,长度:4000,精度:0,Identity:N,默认值:null,允许空:N)]
        ///</summary> 
        public string Level { get; set; }
        
        ///<summary>
        ///操作人员[column(是否为数据库列:Y,数据库字段名:MasterID,数据库字段类型:Varchar,长度:30,精度:0,Identity:N,默认值:null,允许空:N)]
        ///</summary> 
        public string MasterID { get; set; }
        
        ///<summary>
        ///条件金额[column(是否为数据库列:Y,数据库字段名:Money,数据库字段类型:numeric,长度:9,精度:2,Identity:N,默认值:null,允许空:N)]
        ///</summary> 
        public decimal Money { get; set; }
        
        ///<summary>
        ///计划发送日期[column(是否为数据库列:Y,数据库字段名:PassDate,数据库字段类型:datetime,长度:8,精度:0,Identity:N,默认值:null,允许空:N)]
        ///</summary> 
        public DateTime? PassDate { get; set; }
        
        ///<summary>
        ///条件积分[column(是否为数据库列:Y,数据库字段名:Point,数据库字段类型:numeric,长度:9,精度:2,Identity:N,默认值:((0)),允许空:N)]
        ///</summary> 
        public decimal Point { get; set; }
        
        ///<summary>
        ///门店编号[column(是否为数据库列:Y,数据库字段名:ShopId,数据库字段类型:Varchar,长度:30,精度:0,Identity:N,默认值:null,允许空:N)]
        ///</summary> 
        public string ShopId { get; set; }
        
        ///<summary>
        ///发送状态[column(是否为数据库列:Y,数据库字段名:State,数据库字段类型:Int,长度:4,精度:10,Identity:N,默认值:null,允许空:N)]
        ///</summary> 
        public int State { get; set; }
        
        ///<summary>
        ///条件消费次数[column(是否为数据库列:Y,数据库字段名:TotalBuy,数据库字段类型:Int,长度:4,精度:10,Identity:N,键:N,默认值:((0)),允许空:N)]
        ///</summary> 
        public int TotalBuy { get; set; }
        
        ///<summary>
        ///Money限制符号：大于、小于(1，2)-1应为数据库默认值[column(是否为数据库列:Y,数据库字段名:logicMoney,数据库字段类型:Int,长度:4,精度:10,Identity:N,键:N,默认值:((0)),允许空:N)]
        ///</summary> 
        public int logicMoney { get; set; }        
        
        ///<summary>
        ///point限制符号：大于、小于(1，2)积分条件的限制:等于0时不限制-1应为数据库默认值[column(是否为数据库列:Y,数据库字段名:logicPoint,数据库字段类型:Int,长度:4,精度:10,Identity:N,键:N,默认值:((0)),允许空:N)]
        ///</summary> 
        public int logicPoint { get; set; }       
        
        ///<summary>
        ///totalbuy限制符号：大于、小于(1，2)消费次数的限制:等于0时不限制-1应为数据库默认值[column(是否为数据库列:Y,数据库字段名:logicTotalBuy,数据库字段类型:Int,长度:4,精度:10,Identity:N,键:N,默认值:((0)),允许空:N)]
        ///</summary> 
        public int logicTotalBuy { get; set; }
        
        ///<summary>
        ///模板编码[column(是否为数据库列:Y,数据库字段名:TempCode,数据库字段类型:Int,长度:4,精度:10,Identity:N,默认值:null,允许空:N)]
        ///</summary> 
        public int TempCode { get; set; }
        
        ///<summary>
        ///ID[column(是否为数据库列:Y,数据库字段名:delID,数据库字段类型:Varchar,长度:200,精度:0,Identity:N,默认值:null,允许空:N)]
        ///</summary> 
        public string delID { get; set; }
        
        ///<summary>
        ///职位ID[column(是否为数据库列:Y,数据库字段名:RoleId,数据库字段类型:Varchar,长度:30,精度:0,Identity:N,默认值:null,允许空:N)]
        ///</summary> 
        public string RoleId { get; set; }
        
        ///<summary>
        ///操作人员姓名[column(是否为数据库列:Y,数据库字段名:MasterName,数据库字段类型:Varchar,长度:50,精度:0,Identity:N,默认值:null,允许空:N)]
        ///</summary> 
        public string MasterName { get; set; }
    }
    

}
