/*
 * Defines group message shapes: a stored record with counts and state, a multi-image entry, an
 * input without counts, state or CreateTime, a NickName filter, a test input, and a state update.
 * WxGroupSendMsgUpdateStateInputDto names its key MsgID rather than Id and carries State with both
 * counters together.
 */
using Luck.Server.DTO;


namespace Luck.Garvetra.DTO
{
    /// <summary>
    /// 群发消息记录输出对像
    /// </summary>
    public class WxGroupSendMsgDto 
    {
        public string Id { get; set; }
        public string MassTitle { get; set; }
        public int Type { get; set; }
        /// <summary>
        /// SuccessNumber and LoseNumber are separate ints; nothing here ties their sum to any
        /// total.
        /// </summary>
        public int SuccessNumber { get; set; }
        public int LoseNumber { get; set; }
        public long CreateTime { get; set; }
        public long ReleaseTime { get; set; }
        public string OpenId { get; set; }
        public string ReplymsgId { get; set; }
        public int Publication { get; set; }
        public int State { get; set; }
        public string Replymsg { get; set; }
    }

    /// <summary>
    /// 多图文
    /// </summary>
    public class MoreNewImgDto
    {
        public string Id { get; set; }
        public string JumpAddress { get; set; }
        public string Title { get; set; }
        public string UrlImage { get; set; }
        public string Synopsis { get; set; }
    }

    /// <summary>
    /// 群发消息记录传输对像
    /// </summary>
    public class WxGroupSendMsgInputDto 
    {
        public string Id { get; set; }
        public string MassTitle { get; set; }
        public int Type { get; set; }
        public long ReleaseTime { get; set; }
        public string OpenId { get; set; }
        public string ReplymsgId { get; set; }
        public int Publication { get; set; }
    }

    /// <summary>
    /// 群发消息记录是否已存在过滤对像
    /// </summary>
    public class WxGroupSendMsgIsExistFilterDto 
    {
        public string NickName { get; set; }
    }

    /// <summary>
    /// 群发消息测试传输对像
    /// </summary>
    public class WxGroupSendMsgTestInputDto
    {
        public string Id { get; set; }
        public string NickName { get; set; }
    }

    /// <summary>
    /// 群发消息更新消息状态传输对像
    /// </summary>
    public class WxGroupSendMsgUpdateStateInputDto
    {
        /// <summary>
        /// Carries State, SuccessNumber and LoseNumber together, so each update object supplies all
        /// three.
        /// </summary>
        public string MsgID { get; set; }
        public int State { get; set; }
        public int SuccessNumber { get; set; }
        public int LoseNumber { get; set; }
    }
}
