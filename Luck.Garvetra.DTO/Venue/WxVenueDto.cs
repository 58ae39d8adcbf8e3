/*
 * Venue data shapes passed between the venue service and its callers. VenueInfoDto and
 * VenueMemInfoDto describe a member card's use of a venue, with start and end times held as long
 * values; every one of their properties is a DataMember, so DataContractSerializer writes them
 * all. The remaining classes are plain input, filter, selection, price/combo and region models
 * with no serialization attributes. Money is decimal throughout, while TotalMinutes is a double
 * and BillingTime a long count of minutes.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Luck.Garvetra.Core.ExcelExport.Config;
using Luck.Garvetra.Core.PageExcelOutput.DataSourceParame;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.DTO.Venue
{
    /// <summary>
    ///     会员订单场馆
    /// </summary>
    [DataContract]
    public class VenueInfoDto
    {
        /// <summary>
        ///     主键Id
        /// </summary>
        [DataMember]
        public string Id { set; get; }

        /// <summary>
        ///     场馆名
        /// </summary>
        [DataMember]
        public string VenueName { set; get; }

        /// <summary>
        ///     场馆状态
        /// </summary>
        [DataMember]
        public int VenueStatus { set; get; }

        /// <summary>
        ///     卡名
        /// </summary>
        [DataMember]
        public string CardName { set; get; }

        /// <summary>
        ///     卡号
        /// </summary>
        [DataMember]
        public string CardID { set; get; }

        /// <summary>
        ///     开始时间
        /// </summary>
        [DataMember]
        public long StartTime { set; get; }

        /// <summary>
        ///     结束时间
        /// </summary>
        [DataMember]
        public long EndTime { set; get; }

        /// <summary>
        ///     金额
        /// </summary>
        [DataMember]
        public decimal Price { set; get; }

        /// <summary>
        ///     特价
        /// </summary>
        [DataMember]
        public decimal Specials { set; get; }

        /// <summary>
        ///     总钟数
        /// </summary>
        [DataMember]
        public double TotalMinutes { set; get; }

        /// <summary>
        /// Charging type as a plain int; nothing in this class limits its range, and it is 0 when
        /// never set.
        /// </summary>
        [DataMember]
        public int ChargesType { set; get; }
    }

    /// <summary>
    ///     会员订单场馆
    /// </summary>
    [DataContract]
    public class VenueMemInfoDto
    {
        /// <summary>
        ///     主键Id
        /// </summary>
        [DataMember]
        public string VenueID { set; get; }


        /// <summary>
        ///     卡名
        /// </summary>
        [DataMember]
        public string CardName { set; get; }

        /// <summary>
        ///     卡号
        /// </summary>
        [DataMember]
        public string CardID { set; get; }

        /// <summary>
        ///     开始时间
        /// </summary>
        [DataMember]
        public long StartTime { set; get; }

        /// <summary>
        ///     结束时间
        /// </summary>
        [DataMember]
        public long EndTime { set; get; }

        /// <summary>
        /// Same name and int type as VenueInfoDto.ChargesType, so the value moves between the two
        /// models without conversion.
        /// </summary>
        [DataMember] public int ChargesType { set; get; }

        /// <summary>
        ///     计费时长 单位：分钟
        /// </summary>
        [DataMember]
        public long BillingTime { get; set; }

        /// <summary>
        /// 场馆订单Id
        /// </summary>
        [DataMember]
        public string OrderVenueId { get; set; }
    }

    /// <summary>
    /// Venue input model; unlike VenueInfoDto it carries RegionID, RuleID and Cost, and it has no
    /// card or time fields.
    /// </summary>
    public class VenueInfoInputDto
    {
        public string Id { set; get; }

        public string RegionID { set; get; }

        public string VenueName { set; get; }

        public int VenueStatus { set; get; }

        public string RuleID { set; get; }

        /// <summary>
        /// Decimal, like Price and Specials on the output models, so amounts keep exact base-10
        /// values.
        /// </summary>
        public decimal Cost { set; get; }
    }

    /// <summary>
    /// All three filter fields are strings, so any field left unset is null rather than a default
    /// value.
    /// </summary>
    public class VenueInfoFilterDto
    {
        public string RegionID { set; get; }

        public string VenueName { set; get; }

        public string VenueID { set; get; }
    }

    /// <summary>
    /// Pairs a venue id with an int Type; this class does not fix what each Type value means.
    /// </summary>
    public class ModifyVenueStateDto
    {
        public string VenueID { set; get; }

        public int Type { set; get; }
    }

    /// <summary>
    /// Region id plus an int Type, which is 0 when the caller omits it.
    /// </summary>
    public class VenueInfoSelFilterDto
    {
        public string RegionID { set; get; }

        public int Type { set; get; }
    }

    /// <summary>
    /// Minimal id and name pair, using the same Id and VenueName fields as VenueInfoDto.
    /// </summary>
    public class VenueInfoSelDto
    {
        public string Id { set; get; }

        public string VenueName { set; get; }
    }

    /// <summary>
    /// Combines the venue's Price and Specials with its combos and settings, which are domain
    /// entities rather than DTOs.
    /// </summary>
    public class VenueTimeAndComboDto
    {
        public decimal Price { set; get; }

        public decimal Specials { set; get; }

        /// <summary>
        /// Null when unset, so code reading it has to check before iterating.
        /// </summary>
        public List<VenueCombo> comboList { set; get; }

        public VenueSetting Setting { set; get; }
    }

    /// <summary>
    /// Region id and display name only.
    /// </summary>
    public class VenueRegionDto
    {
        public string Id { set; get; }

        public string RegionName { set; get; }
    }
}
