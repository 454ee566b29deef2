/*
 * Builds machine identifiers for authentication. GetWMIC reads processor, baseboard, video, memory
 * and disk values through WMI, joins them and hashes them with UtilityUC.Utility.CalculateHash,
 * then stores the result in WMIC. MacGet joins the MAC addresses of active Ethernet-type adapters.
 * If none qualify it uses the host's IPv4 addresses instead, and it caps the text at 104
 * characters. IdProc returns a ProcessorId. Failures are logged through MyLog.AddLog.Insert and
 * replaced by fallback values, so none of the public methods throw to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;

namespace WCF;

public class AuthData
{
    /// <summary>
    /// Stays null until GetWMIC runs, which sets it to the hash or to "0" and returns the same
    /// value.
    /// </summary>
    public static string WMIC { get; set; } 
    
    #region WMIС

    private static string GetProcessor_ID()// ProcessorId процессора
    {
        // The five WMI readers share one pattern. Each returns an empty string when its query
        // fails, and the failure is logged by the outer catch.
        var str = string.Empty;
        try
        {
            using var objSearcher = new ManagementObjectSearcher(new SelectQuery("Win32_processor"));
            using var collection = objSearcher.Get();
            foreach (ManagementObject mo in collection)
            {
                try
                {
                    // Each processor adds its trimmed id plus a trailing comma, so two processors
                    // give "A,B,". A missing property makes ToString throw, and the inner catch
                    // skips only that item.
                    str += mo["processorId"].ToString().Trim() + ",";
                }
                catch
                {
                }
            }
        }
        catch (Exception ex)
        {
            MyLog.AddLog.Insert(ex.Message, "GetProcessor_ID");
        }
        return str;
    }

    private static string GetMotherBoard_ID()// серийный номер и модель материнской платы
    {
        var str = string.Empty;
        try
        {
            using var objSearcher = new ManagementObjectSearcher(new SelectQuery("Win32_BaseBoard"));
            using var collection = objSearcher.Get();
            foreach (ManagementObject mo in collection)
            {
                try
                {
                    // Product and serial are joined by a space, and each board ends with a comma.
                    str += mo["Product"].ToString().Trim() + " " + mo["SerialNumber"].ToString().Trim() + ",";
                }
                catch
                {
                }
            }
        }
        catch (Exception ex)
        {
            MyLog.AddLog.Insert(ex.Message, "GetMotherBoard_ID");
        }
        return str;
    }

    private static string GetVideoAdapter_ID()//Процессор и память видеокарты
    {
        var str = string.Empty;
        try
        {
            using var objSearcher = new ManagementObjectSearcher(new SelectQuery("Win32_VideoController"));
            using var collection = objSearcher.Get();
            foreach (ManagementObject mo in collection)
            {
                try
                {
                    // AdapterRAM is taken as its string form, so the adapter's memory size becomes
                    // part of the identifier text.
                    str += mo["VideoProcessor"].ToString().Trim() + " " + mo["AdapterRAM"].ToString().Trim() + ",";
                }
                catch
                {
                }
            }
        }
        catch (Exception ex)
        {
            MyLog.AddLog.Insert(ex.Message, "GetVideoAdapter_ID");
        }
        return str;
    }

    private static string GetPhysicalMemory()
    {//PartNumber и SerialNumber плат памяти
        var str = string.Empty;
        try
        {
            using var objSearcher = new ManagementObjectSearcher(new SelectQuery("Win32_PhysicalMemory"));
            using var collection = objSearcher.Get();
            foreach (ManagementObject mo in collection)
            {
                try
                {
                    str += mo["PartNumber"].ToString().Trim() + " " + mo["SerialNumber"].ToString().Trim() + ",";
                }
                catch
                {
                }
            }
        }
        catch (Exception ex)
        {
            MyLog.AddLog.Insert(ex.Message, "GetPhysicalMemory");
        }
        return str;
    }

    private static string GetPhysicalMedia()
    {//Серийные номера накопителей
        var str = string.Empty;
        try
        {
            using var objSearcher = new ManagementObjectSearcher(new SelectQuery("Win32_PhysicalMedia"));
            using var collection = objSearcher.Get();
            foreach (ManagementObject mo in collection)
            {
                try
                {
                    // Only the serial number is used per drive. Drives without one are skipped by
                    // the inner catch.
                    str += mo["SerialNumber"].ToString().Trim() + ",";
                }
                catch
                {
                }
            }
        }
        catch (Exception ex)
        {
            MyLog.AddLog.Insert(ex.Message, "GetPhysicalMedia");
        }
        return str;
    }

    public static string GetWMIC()
    {
        // Stays "0" only if an exception escapes the readers or the hash call, because the readers
        // catch their own errors.
        var hw = "0";
        try
        {
            var proc = GetProcessor_ID();//ProcessorId процессора
            var board = GetMotherBoard_ID();// серийный номер и модель материнской платы
            var video = GetVideoAdapter_ID();//Процессор и память видеокарты
            var mem = GetPhysicalMemory();//PartNumber и SerialNumber плат памяти
            var id = GetPhysicalMedia();//Серийные номера накопителей
            // The groups are joined without separators in a fixed order. Reordering them or
            // changing any field changes the hash, and a failed group adds nothing.
            hw = UtilityUC.Utility.CalculateHash(proc + board + video + mem + id);
        }
        catch (Exception ex)
        {
            MyLog.AddLog.Insert(ex.Message, "GetWMIC");
        }
        WMIC = hw;
        return hw;
    }

    #endregion /WMIС

    public static string MacGet()
    {
        var result = String.Empty;
        try
        {
            List<string> MacList = new List<string>();
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface adapter in nics)
            {
                // Only adapters that are up and have one of these five Ethernet types count. Types
                // outside this list, such as wireless or loopback, are ignored.
                if (adapter.OperationalStatus == OperationalStatus.Up &&
                    ((adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet
                      || (adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet3Megabit)
                      || (adapter.NetworkInterfaceType == NetworkInterfaceType.FastEthernetFx)
                      || (adapter.NetworkInterfaceType == NetworkInterfaceType.FastEthernetT)
                      || (adapter.NetworkInterfaceType == NetworkInterfaceType.GigabitEthernet))))

                {
                    try
                    {
                        IPInterfaceProperties properties = adapter.GetIPProperties();
                        // PhysicalAddress.ToString gives bare hex digits, for example
                        // "001122AABBCC", with no separators.
                        MacList.Add(adapter.GetPhysicalAddress().ToString());
                    }
                    catch (Exception ex)
                    {
                        MyLog.AddLog.Insert(ex.Message, "MacGet");
                    }
                }
            }
            if (MacList.Count > 0) result = string.Join(",", MacList);

            // When no adapter qualifies, the IPv4 addresses of the host name are joined instead;
            // "0123456789" stays only when there are none.
            if (result == String.Empty)//Определение по IP адресу
            {
                result = "0123456789";
                // Resolving the host name can throw. The outer catch then turns the result into
                // "0123456789".
                System.Net.IPAddress[] localIPs = System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName());
                foreach (System.Net.IPAddress adr in localIPs)
                {
                    if (adr.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        try
                        {
                            MacList.Add(adr.ToString());
                        }
                        catch (Exception ex)
                        {
                            MyLog.AddLog.Insert(ex.Message, "MacGet");
                        }
                    }
                }
                if (MacList.Count > 0) result = string.Join(",", MacList);
            }
            // Count() here counts characters, so this is the string length. Eight 12-digit MACs
            // joined by commas take 103 characters and fit, while nine take 116 and are cut off
            // partway through the ninth address.
            if (result.Count() > 104)
            {
                result = result.Substring(0, 104);
            }
        }
        catch (Exception ex)
        {
            result = "0123456789";
            MyLog.AddLog.Insert(ex.Message, "MacGet");
        }
        return result;
    }

    public static string IdProc()
    {
        // This value is returned unchanged when no processor is reported or the query fails.
        var result = "0123456789";
        try
        {
            const string query = "Select ProcessorId FROM Win32_Processor";
            using ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
            using ManagementObjectCollection moCollection = searcher.Get();

            foreach (ManagementObject mo in moCollection)
            {
                // Each processor overwrites the result, so on a multi-processor system the last
                // one enumerated wins. A null ProcessorId throws, and the catch keeps whatever was
                // assigned before.
                result = mo.GetPropertyValue("ProcessorId").ToString();
            }
        }
        catch (Exception ex)
        {
            MyLog.AddLog.Insert(ex.Message, "IdProc");
        }
        return result;
    }
}
