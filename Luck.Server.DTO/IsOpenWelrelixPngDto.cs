/*
 * An integer switch and an agent account; the DefaultValue attributes are metadata only and assign
 * neither property.
 */
namespace Luck.Server.DTO
{
    public class IsOpenWelrelixPngDto
    {
        [System.ComponentModel.DefaultValue(0)]
        public int IsOpenWelrelixPng { get; set; }
        [System.ComponentModel.DefaultValue(0)]
        public string AgentAccount { get; set; }
    }
}
