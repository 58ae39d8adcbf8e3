/*
 * Defines the request and response shapes for reply messages and for category templates.
 * ReplyMsgOutputDto and ReplyMsgInputDto share most of their fields, and the output side adds
 * CreateTime and NewId. Category templates nest a list of TemplateContentDto entries, and
 * CategoryTemplateDetail extends CategoryTemplateContentDto with identifying fields.
 * SendCategoryTemplateDto is a flat set of values, one for each field a template may fill.
 */
using Luck.Server.DTO;

using System.Collections.Generic;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 回复信息输出对像
    /// </summary>
    public class ReplyMsgOutputDto
    {
        public string Id { get; set; }
        public string keywords { get; set; }
        public int type { get; set; }
        public int matchModel { get; set; }
        public string replyMsg { get; set; }
        public string SId { get; set; }
        public int ShowCoverPic { get; set; }
        public string JumpAddress { get; set; }
        /// <summary>
        /// Coordinates are kept as strings, so parsing and any range checks fall to whoever reads
        /// them.
        /// </summary>
        public string longitude { get; set; }
        public string latitude { get; set; }
        public int ViewNumber { get; set; }
        /// <summary>
        /// CreateTime and NewId are the two fields that ReplyMsgInputDto lacks, so an incoming
        /// input object cannot supply them.
        /// </summary>
        public long CreateTime { get; set; }
        public string NewId { get;  set; }
        public int IsAttention { get; set; }
        /// <summary>
        /// ViewTime is text, unlike the numeric CreateTime, so the two cannot be compared without
        /// converting one of them.
        /// </summary>
        public string ViewTime { get; set; }
    }

     
    /// <summary>
    /// 回复信息传输对像
    /// </summary>
    public class ReplyMsgInputDto
    {
        /// <summary>
        /// Mirrors ReplyMsgOutputDto field for field except CreateTime and NewId; when a field
        /// travels both ways, keep both shapes in step.
        /// </summary>
        public string Id { get; set; }
        public string keywords { get; set; }
        public int type { get; set; }
        public int matchModel { get; set; }
        public string replyMsg { get; set; }
        public string SId { get; set; }
        public int ShowCoverPic { get; set; }
        public string JumpAddress { get; set; }
        public string longitude { get; set; }
        public string latitude { get; set; }
        public int ViewNumber { get; set; }
        public int IsAttention { get; set; }
        public string ViewTime { get; set; }
    }
    
    /// <summary>
    /// 回复信息过滤对像
    /// </summary>
    public class ReplyMsgFilterDto
    {
        /// <summary>
        /// Nullable, so an unset type can be told apart from type 0.
        /// </summary>
        public int? type { get; set; }
    }
    
    /// <summary>
    /// Has the same fields as CategoryTemplateContentDto plus an Id, but is declared separately, so
    /// a change to one does not reach the other through inheritance.
    /// </summary>
    public class SaveCategoryTemplateDto
    {
        public string Id { get; set; }
        public string template_id { get; set; }
        public int State { get; set; }
        public string title { get; set; }
        public string content { get; set; }
        public string JumpUrl { get; set; }
        /// <summary>
        /// Each entry is a TemplateContentDto; the list is null until set, since nothing here
        /// initialises it.
        /// </summary>
        public List<TemplateContentDto> TemplateContentList { get; set; }
    }


    public class CategoryTemplateContentDto
    {
        public string template_id { get; set; }
        public string title { get; set; }
        public string content { get; set; }
        public string JumpUrl { get; set; }
        public int State { get; set; }
        public List<TemplateContentDto> TemplateContentList { get; set; }
    }

    /// <summary>
    /// All four members are strings, so keyType arrives as text, not as a number or an enum.
    /// </summary>
    public class TemplateContentDto
    {
        public string title { get; set; }
        public string key { get; set; }
        public string keyType { get; set; }
        public string mateContent { get; set; }
    }

    /// <summary>
    /// Inherits template_id, title, content, JumpUrl, State and TemplateContentList and adds Id,
    /// TempKey and TempName, so a detail can be passed wherever CategoryTemplateContentDto is
    /// expected.
    /// </summary>
    public class CategoryTemplateDetail: CategoryTemplateContentDto
    {
        public string TempKey { get; set; }
        public string TempName { get; set; }
        public string Id { get; set; }

    }

    /// <summary>
    /// A flat bag of values for filling a template: money, points and several counts are decimal,
    /// times are long, and the rest, including ResidueCount and TopCount, are strings.
    /// </summary>
    public class SendCategoryTemplateDto
    {
        public string Id { get; set; }
        public string CardName { get; set; }
        public string Sex { get; set; }
        public string CardID { get; set; }
        public string EndCardID { get; set; }
        public string PlateNumber { get; set; }
        public string LevelName { get; set; }
        public decimal Money { get; set; }
        public decimal Point { get; set; }
        public string ShopName { get; set; }
        public long CreateTime { get; set; }
        public string PayInfo { get; set; }
        public decimal GetPoint { get; set; }
        public decimal ConsumptionPoint { get; set; }
        public decimal ConsumptionTotalMoney { get; set; }
        public decimal ConsumptionRealMoney { get; set; }
        public decimal PreferentialMoney { get; set; }
        public string AccountType { get; set; }
        public decimal TotalMoney { get; set; }
        public decimal RealMoney { get; set; }
        public decimal GiveMoney { get; set; }
        public string GoodsInfos { get; set; }
        public string OilsInfos { get; set; }
        public decimal OilNum { get; set; }
        public decimal OilAccount { get; set; }
        public string SonCardName { get; set; }
        public string SonCardID { get; set; }
        public string SonPlateNumber { get; set; }
        public string MoneyAccout { get; set; }
        public string SonLimit { get; set; }
        public string ConsumptionProject { get; set; }
        public string ProjectLifespan { get; set; }
        public string ResidueCount { get; set; }
        /// <summary>
        /// ConsumptionCount and ExchangeCount are decimal, while ResidueCount and TopCount are
        /// strings, so count fields need different formatting depending on which one is used.
        /// </summary>
        public decimal ConsumptionCount { get; set; }
        public string ConsumptionProjectAndCount { get; set; }
        public string TopProject { get; set; }
        public string TopProjectAndCount { get; set; }
        public string TopCount { get; set; }
        public string ChangType { get; set; }
        public decimal ChangeNum { get; set; }
        public string ExchangeGift { get; set; }
        public string ExchangeGiftAndCount { get; set; }
        public decimal ExchangeCount { get; set; }
        public string ConponName { get; set; }
        public string ConponCode { get; set; }
        public string ConponContent { get; set; }
        public string BecomeDueTime { get; set; }
        public string PrizeName { get; set; }
        public string Subtitle { get; set; }
        public string PlugContent { get; set; }
        public string content { get; set; }
        public string State { get; set; }
        public string OrderCode { get; set; }
        public string Phone { get; set; }
        public string BusinessParameter { get; set; }
        public string GiftCardName { get; set; }
        public string GiftCardCode { get; set; }
        public string GiftCardWriteOffCode { get; set; }
        public string LogisticsName { get; set; }
        public string LogisticsCode { get; set; }
        /// <summary>
        /// WaitingTime and the three time fields after it are long values; no unit is fixed here.
        /// </summary>
        public long WaitingTime { get; set; }
        public string LineupCode { get; set; }
        public string WaitingNumber { get; set; }
        public long NumberRetrievalTime { get; set; }
        public long AppointmentArrivalTime { get; set; }
        public long AppointmentApplicationTime { get; set; }
        public string AppointmentProject { get; set; }
    }
}
