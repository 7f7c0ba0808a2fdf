/*
 * Builds an identifier for this machine from the address of the first Ethernet or Wi-Fi adapter,
 * and falls back to the machine name when no such adapter has one.
 */
using System;
using System.Net.NetworkInformation;

namespace DaldaNex
{
    public class LocalMachineInfoHelper
    {
        /// <summary>
        /// 本机标识（XMPP resource）：物理网卡地址，没有网卡时为计算机名
        /// </summary>
        public static string GetResourceKey()
        {
            string mac = GetLocalPhysicalMacAdress();
            return string.IsNullOrEmpty(mac) ? Environment.MachineName : mac;
        }

        /// <summary>
        /// 第一块有线或无线网卡的物理地址（十六进制，无分隔符）；没有时为空
        /// </summary>
        public static string GetLocalPhysicalMacAdress()
        {
            // Adapters are taken in the order the system lists them and are not checked for being
            // up, so a disconnected adapter can still supply the key.
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet
                    || adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                {
                    string mac = adapter.GetPhysicalAddress().ToString();
                    if (!string.IsNullOrEmpty(mac))
                    {
                        return mac;
                    }
                }
            }
            return string.Empty;
        }
    }
}
