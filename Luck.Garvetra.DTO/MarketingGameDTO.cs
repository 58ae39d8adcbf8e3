using System;
using System.Collections.Generic;
using Luck.Garvetra.Domain.Entities;

namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// Campaign with its prize list. MarketingGamePrizeList may be null when unset, so callers
    /// should test it before iterating.
    /// </summary>
    public class MarketingGameDto
    {
        /// <summary>
        /// 活动ID
        /// </summary>
        public string GameID { get; set; }
        /// <summary>
        /// 活动状态
        /// </summary>
        public byte GameState { get; set; }
        /// <summary>
        /// 活动名称
        /// </summary>
        public string GameName { get; set; }
        /// <summary>
        /// 活动类型
        /// </summary>
        public byte GameType { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public long StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public long EndTime { get; set; }
        /// <summary>
        /// 活动说明
        /// </summary>
        public string SponsorExplain { get; set; }
        /// <summary>
        /// 规则说明
        /// </summary>
        public string RuleExplain { get; set; }
        /// <summary>
        /// 抽奖类型
        /// </summary>
        public byte LuckDrawType { get; set; }
        /// <summary>
        /// 抽奖消费金额
        /// </summary>
        public decimal LuckDrawLimit { get; set; }
        /// <summary>
        /// 抽奖次数
        /// </summary>
        public int LuckDrawNum { get; set; }
        /// <summary>
        /// 活动数量
        /// </summary>
        public int Qty { get; set; }
        /// <summary>
        /// 奖品列表
        /// </summary>
        public List<MarketingGamePrizeDto> MarketingGamePrizeList { get; set; }
    }

    public class MarketingGamePrizeDto
    {
        /// <summary>
        /// 奖品设置ID
        /// </summary>
        public string GamePrizeID { get; set; }
        /// <summary>
        /// 奖品类型
        /// </summary>
        public byte PrizeType { get; set; }
        /// <summary>
        /// 奖品名称
        /// </summary>
        public string PrizeName { get; set; }
    }

    public class GameLuckDrawPrizeDto
    {
        /// <summary>
        /// 活动ID
        /// </summary>
        public string guid { get; set; }
        /// <summary>
        /// 奖品设置ID
        /// </summary>
        public string GamePrizeID { get; set; }

    }
    public class GameLuckDrawGiveDto
    {
        public string Id { get; set; }
        public int Qty { get; set; }
        public string Name { get; set; }

    }

    /// <summary>
    /// PrizeList uses the MarketingGamePrize entity, not a DTO, so entity changes reach this input
    /// shape directly.
    /// </summary>
    public class MarketingGameInputDto
    {
        public string Id { get; set; }

        /// <summary>
        /// 活动名称
        /// </summary>
        public String GameName { get; set; }
        /// <summary>
        /// 活动状态
        /// </summary>
        public byte GameState { get; set; }
        /// <summary>
        /// 活动类型
        /// </summary>
        public byte GameType { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public long StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public long EndTime { get; set; }
        /// <summary>
        /// 活动说明
        /// </summary>
        public string SponsorExplain { get; set; }
        /// <summary>
        /// 规则说明
        /// </summary>
        public string RuleExplain { get; set; }
        /// <summary>
        /// 抽奖类型 1 不限制  2 消费金额波盘    
        /// </summary>
        public byte LuckDrawType { get; set; }
        /// <summary>
        /// 消费金额
        /// </summary>
        public decimal LuckDrawLimit { get; set; }
        /// <summary>
        /// 抽奖次数
        /// </summary>
        public Int32 LuckDrawNum { get; set; }
        /// <summary>
        /// 奖品设置
        /// </summary>
        public List<MarketingGamePrize> PrizeList { get; set; }


        //中奖名单显示
        public byte IsDouble { get; set; } //1 否  2 是
        //领奖名单显示设置
        public byte IsWinningNum { get; set; }  //是否自定义显示领奖名单人数 1 否  2 是
        /// <summary>
        /// Flag values 1 and 2, not 0 and 1; WinningNum and LuckyDrawNum apply only when the
        /// matching flag is 2.
        /// </summary>
        public byte IsLuckyDrawNum { get; set; }  //是否自定义显示中奖名单人数 1 否  2 是
        public int WinningNum { get; set; }//开启自定义则显示固定人数
        public int LuckyDrawNum { get; set; } //开启自定义则显示固定人数
    }

    public class MarketingGameStateDto
    {
        public string Id { get; set; }

        public byte GameState { get; set; }
    }

    /// <summary>
    /// LuckyDrawNum is paired with the IsLuckyDrawNum flag, as in the input DTO.
    /// </summary>
    public class MarketingGameOutputDto
    {
        public string Id { get; set; }

        /// <summary>
        /// 活动名称
        /// </summary>
        public string GameName { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public long StartTime { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public long EndTime { get; set; }

        /// <summary>
        /// 活动数量
        /// </summary>
        public int LuckyDrawNum { get; set; }

        public byte IsLuckyDrawNum { get; set; }

        /// <summary>
        /// 活动状态
        /// </summary>
        public int GameState { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public long CreateTime { get; set; }

        
    }

    public class MarketingGameLogDto
    {
        /// <summary>
        /// 活动参与日志ID
        /// </summary>
        public string GameLogID { get; set; }
        /// <summary>
        /// 活动类型
        /// </summary>
        public byte GameType { get; set; }
        /// <summary>
        /// 活动名称
        /// </summary>
        public string GameName { get; set; }
        /// <summary>
        /// 奖品名称
        /// </summary>
        public string PrizeName { get; set; }
        /// <summary>
        /// 参与时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 是否中奖 1 未中奖 0 中奖
        /// </summary>
        public byte IsWinning { get; set; }
    }

    /// <summary>
    /// Adds the per-item prize delivery list to the base log entry.
    /// </summary>
    public class MarketingGameLogDetailDto:MarketingGameLogDto
    {
        /// <summary>
        /// 奖品发放详情
        /// </summary>
        public List<MarketingGameDetailDto> GameDetailList { get; set; }
    }

    public class MarketingGameDetailDto
    {
        public string Id { get; set; }
        /// <summary>
        /// 赠送金额
        /// </summary>
        public decimal GiveMoney { get; set; }
        /// <summary>
        /// 赠送积分
        /// </summary>
        public decimal GivePoint { get; set; }
        /// <summary>
        /// 优惠券名称
        /// </summary>
        public string GiveConponName { get; set; }
        /// <summary>
        /// 优惠券数量
        /// </summary>
        public int GiveConponQty { get; set; }
        /// <summary>
        /// 礼品名称
        /// </summary>
        public string GiveGiftName { get; set; }
        /// <summary>
        /// 礼品数量
        /// </summary>
        public int GiveGiftQty { get; set; }
        /// <summary>
        /// 核销状态
        /// </summary>
        public byte WriteOffState { get; set; }
        /// <summary>
        /// 奖品类型
        /// </summary>
        public byte GiveType { get; set; }
        /// <summary>
        /// 核销时间
        /// </summary>
        public long WriteOffTime { get; set; }
    }

    /// <summary>
    /// Sort is labelled as the prize level.
    /// </summary>
    public class MarketingGamePrizeOutputDto
    {
        public string Id { get; set; }
        /// <summary>
        /// 奖品等级
        /// </summary>
        public Int32 Sort { get; set; }

        /// <summary>
        /// 奖品名称
        /// </summary>
        public string PrizeName { get; set; }
        /// <summary>
        /// 奖品数量
        /// </summary>
        public Int32 PrizeNum { get; set; }

        /// <summary> 
        /// 中奖率
        /// </summary>
        public Decimal Probability { get; set; }
    }

    /// <summary>
    /// Times arrive as strings here, unlike the long timestamps in the other types.
    /// </summary>
    public class MarketingGameLogSearchDto
    {
        public string GameName { get; set; }

        public string Member { get; set; }

        public string StartTime { get; set; }

        public string EndTime { get; set; }

        public int GameType { get; set; }

        public string GameId { get; set; }

    }

    public class MarketingGameLogStateDto
    {
        public string Id { get; set; }
        /// <summary>
        /// 活动日志状态 0 未处理 1已处理 
        /// </summary>
        public int GameLogState { get; set; }
    }

    public class MarketingGameLogPageOutputDto
    {
        public string Id { get; set; }

        public string GameName { get; set; }
        /// <summary>
        /// 日志生成时间
        /// </summary>
        public long CreateTime { get; set; }
        /// <summary>
        /// 卡号
        /// </summary>
        public string CardID { get; set; }
        /// <summary>
        /// 会员名称
        /// </summary>
        public string CardName { get; set; }
        /// <summary>
        /// 中奖内容
        /// </summary>
        public string PrizeName { get; set; }
        /// <summary>
        /// 处理状态
        /// </summary>
        public int GameLogState { get; set; }
        /// <summary>
        /// 活动ID
        /// </summary>
        public string GameID { get; set; }

        /// <summary>
        /// Holds MarketingGameDetail entities directly.
        /// </summary>
        public List<MarketingGameDetail> detailList { get; set; }
    }

    /// <summary>
    /// Each IsGive* flag pairs with the Give* value that follows it.
    /// </summary>
    public class MarketingGamePrizeDetailDto
    {
        /// <summary>
        /// 唯一ID
        /// </summary>
        public string Id { get; set; }

        public string GameID { get; set; }

        public byte PrizeType { get; set; }

        public string PrizeName { get; set; }

        public int PrizeNum { get; set; }

        public decimal Probability { get; set; }

        public int Sort { get; set; }

        public int IsGiveMoney { get; set; }

        public decimal GiveMoney { get; set; }

        public int IsGivePoint { get; set; }

        public decimal GivePoint { get; set; }

        public int IsGiveConpon { get; set; }

        public string GiveConpon { get; set; }

        public int IsGiveGift { get; set; }

        public string GiveGift { get; set; }

        public int IsGiveRedPackage { get; set; }

        public decimal GiveRedPackage { get; set; }

        /// <summary>
        /// 平台的公司ID
        /// </summary>
        public int CompID { get; set; }
        /// <summary>
        /// 赠送次数
        /// </summary>
        public int GiveNumber { get; set; }

    }
}
