namespace Luck.Server.Domain.Entities.BraneTia
{
    /*
1	会员注册	    	
2	储值卡充值	     B      A2    
3	按方案充值	    	
4	积分卡充值	   	
5       快捷消费           B        A1
6	商品消费           B        A3
7	员工提成                                              
8       储值提成                                              
9	积分提成	       
10	提成审核        B    	
11	    	
12	礼品兑换	      B     A4	
13	积分转移充值（转入）  		
14	积分转移充值（转出）  	
15	    	
16	卡互转	      B   A5
17	卡合并	     B    A6
18	销售退货	    B    A7
19	    	    	
20	积分退款	   B    	
21	储值退款	   B    	
22	    	
23	    	
24	等级升级变更	   	
25	积分兑换	   	
26	短信使用	     	
27	积分清零	    	
28	余额转现金	    	
29	进销存商品入库	       B   A10
30	进销存商品出库	      B    A11
31	进销存商品盘点	      B    A12
32       卡延期收费         B    A13
33	储值卡开户	   	
    */
    public class BraneTia_BillRule : BraneTiaEntityBase
    {
        /// <summary>
        /// There is one rule row per company and BillKey. Bill codes come from BillStart plus a
        /// running number kept in BillMax. BillDate can reset the sequence per day, so two rows
        /// with the same CompID and BillKey would hand out duplicate codes.
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 单据类型
        /// </summary>
        public byte BillKey { get; set; }
        /// <summary>
        /// 单据前缀
        /// </summary>
        public string BillStart { get; set; }
        /// <summary>
        /// 单据最大值
        /// </summary>
        public long BillMax { get; set; }
        /// <summary>
        /// 表
        /// </summary>
        public string BillTable { get; set; }
        /// <summary>
        /// 日期
        /// </summary>
        public long BillDate { get; set; }
    }
}
