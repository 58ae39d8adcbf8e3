/*
 * Flat view joining a member id with WeChat UnionID, OpenID, nickname and avatar URL, plus company
 * id, code and name.
 */
namespace Luck.Server.Domain.Entities
{
    public class WxMemberElteVo
    {
        public string Id { get; set; }
        public string MemID { get; set; }
        public string UnionID { get; set; }
        public string OpenID { get; set; }
        public string NickName { get; set; }
        public string HeadImgUrl { get; set; }
        public int CompID { get; set; }
        public string CompCode { get; set; }
        public string CompName { get; set; }
    }
}
