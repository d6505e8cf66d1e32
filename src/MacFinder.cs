using System.Collections.Generic;
using System.Net.NetworkInformation;

public class MacFinder
{
    // Direcciones MAC del equipo, en hexadecimal mayuscula, de sus tarjetas de red
    public static string[] GetMacAddress()
    {
        List<string> macs = new List<string>();
        foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
        {
            string mac = nic.GetPhysicalAddress().ToString();
            if (nic.NetworkInterfaceType != NetworkInterfaceType.Loopback && mac != "")
            {
                macs.Add(mac);
            }
        }
        return macs.ToArray();
    }
}
