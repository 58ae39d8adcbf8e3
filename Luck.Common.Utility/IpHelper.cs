using System.Net;
using System.Net.Sockets;

namespace Luck.Common.Utility
{
    /// <summary>
    /// IPv4 地址的校验与数值换算（用于按 IP 段查归属地）
    /// </summary>
    public static class IpHelper
    {
        /// <summary>
        /// 是否为点分十进制的 IPv4 地址，如 192.168.1.10
        /// </summary>
        public static bool IPCheck(string ip)
        {
            IPAddress address;
            return ip != null && ip.Split('.').Length == 4 && IPAddress.TryParse(ip, out address) && address.AddressFamily == AddressFamily.InterNetwork;
        }

        /// <summary>
        /// IPv4 地址按网络字节序换成数值，如 1.2.3.4 为 16909060
        /// </summary>
        public static long IpToInt(string ip)
        {
            long value = 0;
            foreach (byte part in IPAddress.Parse(ip).GetAddressBytes())
            {
                value = (value << 8) | part;
            }
            return value;
        }
    }
}
