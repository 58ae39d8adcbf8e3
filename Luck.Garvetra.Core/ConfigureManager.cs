/*
 * Loads the application's XML configuration files into public static fields that the rest of the
 * program reads. Init builds each path from the application base directory plus a Configs folder
 * and checks that the file exists. It then parses the file with XmlDocument and hands the document
 * to the matching config type's constructor, which reads the nodes for that field. Nothing is
 * loaded until Init runs, so every field is null before that call and stays null for any file that
 * is absent. The fields are shared, unsynchronized state, and a later Init call replaces only the
 * objects whose files it finds.
 */
using System.IO;
using System.Xml;
using Luck.Garvetra.Data;
using Luck.Garvetra.Data.SMS;

namespace Luck.Garvetra.Core
{
    public static class ConfigureManager
    {
        /// <summary>
        /// 自定义短信模板
        /// </summary>
        public static SMSCustomTemplateConfig CustomTemplateConfig;
        /// <summary>
        /// 短信模板
        /// </summary>
        public static SMSTemplateConfig TemplateConfig;
        /// <summary>
        /// 短信模板通配符
        /// </summary>
        public static SMSWildcardConfig WildcardConfig;
        /// <summary>
        /// 支付配置文件
        /// </summary>
        public static SoftPaymentConfig PaymentConfig;
        /// <summary>
        /// 小票模板
        /// </summary>
        public static TicketTemplateConfig TicketConfig;
        /// <summary>
        /// 三联单模板
        /// </summary>
        public static TriplicateTemplateConfig TriplicateConfig;
        /// <summary>
        /// 云端打印模板
        /// </summary>
        public static TicketCloudTemplateConfig TicketCloudConfig;

        /// <summary>
        /// Loaded from Configs\TicketBackKitchenTemplate.config; stays null when that file is
        /// absent.
        /// </summary>
        public static TicketBackKitchenTemplateConfig TicketBackKitchenConfig;
        /// <summary>
        /// 模块字段管理
        /// </summary>
        public static MenuModuleConfig MenuModule;
        /// <summary>
        /// 模块自定义字
        /// </summary>
        public static CustomFieldsConfig SystemFields;
        /// <summary>
        /// Loaded from Configs\VolumeSmsTemplare.config; the field shares its type's name, so in
        /// Init the left side of the assignment is this field and the constructor call names the
        /// type.
        /// </summary>
        public static VolumeSmsTemplareConfig VolumeSmsTemplareConfig;
        /// <summary>
        /// 退款原因
        /// </summary>
        public static RefundReasonConfig RefundReasonConfig;
        /// <summary>
        /// 微信推送消息模板配置
        /// </summary>
        public static WxPushMsgTemplateConfig WxPushMsgTemplateConfig;
        /// <summary>
        /// 节日问候模板
        /// </summary>
        public static SMSFestivalTemplateConfig SMSFestivalTemplateConfig;
        /// <summary>
        /// Loaded from Configs\mpdesignicon.config; stays null when that file is absent.
        /// </summary>
        public static MPDesignIconConfig MPDesignIconConfig;
        /// <summary>
        /// Loaded from Configs\mpdesignlink.config; stays null when that file is absent.
        /// </summary>
        public static MPDesignLinkConfig MPDesignLinkConfig;
        /// <summary>
        /// Loaded from Configs\SMSProduct.config; stays null when that file is absent.
        /// </summary>
        public static SmsProductConfig SmsProductConfig;
        /// <summary>
        /// Loaded from Configs\wechaticon.config; stays null when that file is absent.
        /// </summary>
        public static WechatIconConfig WechatIconConfig;

        /// <summary>
        /// 加载配置文件
        /// </summary>
        public static void Init()
        {
            // The format inserts a backslash after BaseDirectory, so these are Windows-style
            // paths; every block below repeats the same exists-then-load pattern for one file.
            string config_CustomTemplate = string.Format("{0}\\Configs\\SMSCustomTemplate.config", System.AppDomain.CurrentDomain.BaseDirectory); 
            // A missing file is skipped without error and the field keeps whatever value it had,
            // which is null on the first run.
            if (File.Exists(config_CustomTemplate))
            {
                XmlDocument doc = new XmlDocument();
                // XmlDocument.Load throws on malformed XML or a read error, and nothing here
                // catches it, so one bad file stops Init and leaves every later field in the
                // sequence unset.
                doc.Load(config_CustomTemplate);
                // The field is assigned only after the constructor returns, so a constructor that
                // throws leaves the previous value in place.
                CustomTemplateConfig = new SMSCustomTemplateConfig(doc);
            }

            string config_Template = string.Format("{0}\\Configs\\SMSTemplate.config", System.AppDomain.CurrentDomain.BaseDirectory); 
            if (File.Exists(config_Template))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(config_Template);
                TemplateConfig = new SMSTemplateConfig(doc);
            }

            string config_Wildcard = string.Format("{0}\\Configs\\SMSWildcard.config", System.AppDomain.CurrentDomain.BaseDirectory); 
            if (File.Exists(config_Wildcard))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(config_Wildcard);
                WildcardConfig = new SMSWildcardConfig(doc);
            }

            string config_payment = string.Format("{0}\\Configs\\SoftPaymentConfig.config", System.AppDomain.CurrentDomain.BaseDirectory); 
            if (File.Exists(config_payment))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(config_payment);
                PaymentConfig = new SoftPaymentConfig(doc);
            }

            string config_ticket = string.Format("{0}\\Configs\\TicketTemplate.config", System.AppDomain.CurrentDomain.BaseDirectory); 
            if (File.Exists(config_ticket))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(config_ticket);
                TicketConfig = new TicketTemplateConfig(doc);
            }
            
            string config_ticketcloud = string.Format("{0}\\Configs\\TicketCloudTemplate.config", System.AppDomain.CurrentDomain.BaseDirectory);
            if (File.Exists(config_ticketcloud))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(config_ticketcloud);
                TicketCloudConfig = new TicketCloudTemplateConfig(doc);
            }
            // Block order matters when a load fails: a throw here on a first run leaves
            // TriplicateConfig and every field loaded after it still null.
            string config_TicketBackKitchenTemplate = string.Format("{0}\\Configs\\TicketBackKitchenTemplate.config", System.AppDomain.CurrentDomain.BaseDirectory);
            if (File.Exists(config_TicketBackKitchenTemplate))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(config_TicketBackKitchenTemplate);
                TicketBackKitchenConfig = new TicketBackKitchenTemplateConfig(doc);
            }

            string config_triplicate = string.Format("{0}\\Configs\\TriplicateTemplate.config", System.AppDomain.CurrentDomain.BaseDirectory);
            if (File.Exists(config_triplicate))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(config_triplicate);
                TriplicateConfig = new TriplicateTemplateConfig(doc);
            }
            // SystemMenu.config feeds MenuModule and SystemFields.config feeds SystemFields; the
            // file names differ from the field names, so search by file name when tracing where a
            // value comes from.
            string config_menumodule = string.Format("{0}\\Configs\\SystemMenu.config", System.AppDomain.CurrentDomain.BaseDirectory);
            if (File.Exists(config_menumodule))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(config_menumodule);
                MenuModule = new MenuModuleConfig(doc);
            }
            string config_systemfields = string.Format("{0}\\Configs\\SystemFields.config", System.AppDomain.CurrentDomain.BaseDirectory);
            if (File.Exists(config_systemfields))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(config_systemfields);
                SystemFields = new CustomFieldsConfig(doc);
            }

            string config_volumesmstemplare = string.Format("{0}\\Configs\\VolumeSmsTemplare.config", System.AppDomain.CurrentDomain.BaseDirectory);
            if (File.Exists(config_volumesmstemplare))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(config_volumesmstemplare);
                VolumeSmsTemplareConfig = new VolumeSmsTemplareConfig(doc);
            }

            string config_RefundReason = string.Format("{0}\\Configs\\refundreason.config", System.AppDomain.CurrentDomain.BaseDirectory);
            if (File.Exists(config_RefundReason))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(config_RefundReason);
                RefundReasonConfig = new RefundReasonConfig(doc);
            }

            string config_WxPushMsgTemplate = string.Format("{0}\\Configs\\WxPushMsgTemplate.config", System.AppDomain.CurrentDomain.BaseDirectory);
            if (File.Exists(config_WxPushMsgTemplate))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(config_WxPushMsgTemplate);
                WxPushMsgTemplateConfig = new WxPushMsgTemplateConfig(doc);
            }

            string config_smsfestivaltemplate = string.Format("{0}\\Configs\\SMSFestivalTemplate.config", System.AppDomain.CurrentDomain.BaseDirectory);
            if (File.Exists(config_smsfestivaltemplate))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(config_smsfestivaltemplate);
                SMSFestivalTemplateConfig = new SMSFestivalTemplateConfig(doc);
            }

            string config_mpdesignicon = string.Format("{0}\\Configs\\mpdesignicon.config", System.AppDomain.CurrentDomain.BaseDirectory);
            if (File.Exists(config_mpdesignicon))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(config_mpdesignicon);
                MPDesignIconConfig = new MPDesignIconConfig(doc);
            }
            string config_mpdesignlink = string.Format("{0}\\Configs\\mpdesignlink.config", System.AppDomain.CurrentDomain.BaseDirectory);
            if (File.Exists(config_mpdesignlink))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(config_mpdesignlink);
                MPDesignLinkConfig = new MPDesignLinkConfig(doc);
            }
            string config_SmsProduct = string.Format("{0}\\Configs\\SMSProduct.config", System.AppDomain.CurrentDomain.BaseDirectory);
            if (File.Exists(config_SmsProduct))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(config_SmsProduct);
                SmsProductConfig = new SmsProductConfig(doc);
            }


            // This is the last file read, so reaching the end of Init means every file that was
            // present parsed without throwing.
            string config_wechaticon = string.Format("{0}\\Configs\\wechaticon.config", System.AppDomain.CurrentDomain.BaseDirectory);
            if (File.Exists(config_wechaticon))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(config_wechaticon);
                WechatIconConfig = new WechatIconConfig(doc);
            }
        }
    }
}
