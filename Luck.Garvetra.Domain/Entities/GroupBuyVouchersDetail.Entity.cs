using System;
using System.ComponentModel.DataAnnotations;

namespace Luck.Garvetra.Domain.Entities
{
    /// <summary>
    /// 团购券验券
    /// </summary>
    public class GroupBuyVouchersDetail
    {
        /// <summary>
        /// Primary key of the voucher check record; this class has no EntityBase parent, so the id
        /// is declared here.
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// Order number the voucher was applied against at checkout.
        /// </summary>
        public string use_order_no { get; set; }

        public string order_id { get; set; }

        public string order_detail_id { get; set; }

        /// <summary>
        /// Platform code: 1 and 2 are the review platforms named in the trailing note, 3 and 4 are
        /// kept as their short codes; any other value has no meaning here.
        /// </summary>
        public int auth_plat { get; set; } // 是 数字（1美团点评 2大众点评 3bd 4dy）
     
        /// <summary>
        /// 团购项目ID
        /// </summary>
        public string project_id { get; set; } 

        /// <summary>
        /// Platform-side coupon identifier, kept separate from coupon_code, which is the code shown
        /// to the customer.
        /// </summary>
        public string coupon_id { get; set; }

        public string coupon_title { get; set; } // 否 String
      
        /// <summary>
        /// 券码
        /// </summary>
        public string coupon_code { get; set; } // 是 String

        /// <summary>
        /// Parent order ID, filled only when the platform splits one purchase into child orders.
        /// </summary>
        public string p_order_id { get; set; } // 否 String（父订单ID）



        /// <summary>
        /// 券面值
        /// </summary>
        public decimal coupon_price { get; set; }

        /// <summary>
        /// 团购价
        /// </summary>
        public decimal coupon_group_price { get; set; }

        /// <summary>
        /// 购买价
        /// </summary>
        public decimal coupon_buy_price { get; set; }

        /// <summary>
        /// 总售价
        /// </summary>
        public decimal coupon_group_sale_price { get; set; }


        /// <summary>
        /// 服务价
        /// </summary>
        public decimal service_price { get; set; }

        /// <summary>
        /// 分成金额
        /// </summary>
        public decimal coupon_income { get; set; } // 是 Number（分成金额）

        /// <summary>
        /// Flag for whether coupon_income has been synced; kept as an int, not a bool, to match the
        /// stored column.
        /// </summary>
        public int is_sync_income { get; set; } // 否 Number



        /// <summary>
        /// 是否已实时分账
        /// </summary>
        public int coupon_type { get; set; }

        /// <summary>
        /// 核验状态：1有效 2冻结 3退款
        /// </summary>
        public int check_status { get; set; }

        /// <summary>
        /// Package identifier on the platform side, optional.
        /// </summary>
        public string goods_combo_id { get; set; } // 否 String

        /// <summary>
        /// The four dy_ fields are used only when auth_plat is 4; they hold the ticket, encrypted
        /// string, verify id and certificate id needed to verify or revoke on that platform.
        /// </summary>
        public string dy_verify_token { get; set; } // 否 String（抖音校验票据）

        public string dy_encrypted_code { get; set; } // 否 String（抖音加密串）

        public string dy_verify_id { get; set; } // 否 String（抖音校验唯一标识）

        public string dy_certificate_id { get; set; } // 否 String（抖音核销标识）

        public string remark { get; set; } // 是 String（备注）

        /// <summary>
        /// order_time and pay_time are unix timestamps like the other long time fields in this
        /// record.
        /// </summary>
        public long order_time { get; set; } // 是 Number（订单时间 时间戳）
        public long pay_time { get; set; } // 是 Number（支付时间 时间戳）

        /// <summary>
        /// revoke_by and revoke_time stay empty or zero until the check is revoked.
        /// </summary>
        public string revoke_by { get; set; } // 否 String（撤销人）

        public long revoke_time { get; set; } // 否 Number（撤销时间）

        public string shop_id { get; set; } // 否 String（门店ID）
     
        /// <summary>
        /// 商户ID
        /// </summary>
        public string compId { get; set; }

        /// <summary>
        /// Update version counter; a writer that checks it can detect a concurrent change to the
        /// same record.
        /// </summary>
        public int revision // 否 Number（更新版本）
        { get; set; }

        /// <summary>
        /// Audit fields are declared by hand because this class does not use the shared base
        /// classes.
        /// </summary>
        public string create_uid { get; set; }
        public long create_time { get; set; }
        public string modify_uid { get; set; }
        public long modify_time  { get; set; }
        /// <summary>
        /// Soft delete: 1 marks the row deleted; delete_uid and delete_time record who and when.
        /// </summary>
        public int is_delete  { get; set; } // 是 Number（是否删除  1删除）
        public string delete_uid { get; set; } // 是 String（删除人ID）
        public long delete_time { get; set; } // 是 Number（更新时间）

        /// <summary>
        /// 核销商品/次数
        /// </summary>
        public int verify_qty { get; set; }
    }


}
