/*
 * The SaleMoney of a member card level, kept as text rather than a number.
 */
namespace Luck.Weixin.DTO
{
    /// <summary>
    /// 会员卡的等级信息
    /// </summary>
    public class WxMemberVerificationDto
    {
        public string SaleMoney { get; set; }
    }
}
