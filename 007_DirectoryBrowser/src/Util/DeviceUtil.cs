using System;
using System.Collections.Generic;

namespace DirectoryBrowser.Util
{
    /// <summary>
    /// STAND-IN for device discovery (no devices can be searched for here). The devices are read
    /// from the setting FTP_STANDIN_DEVICES, the same list the FTPClientSDK stand-in serves:
    /// ';'-separated "address(id)" entries. An address with a dot is a network device and id its
    /// serial number; any other address is a board, id its device ID, and Index its place among
    /// the boards (the index FTP_ConnectPCIE takes).
    /// </summary>
    public static class DeviceUtil
    {
        public static List<DeviceInfo> GetDeviceList()
        {
            var list = new List<DeviceInfo>();
            int boards = 0;
            string setting = Environment.GetEnvironmentVariable("FTP_STANDIN_DEVICES") ?? string.Empty;
            foreach (string entry in setting.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = entry.Trim().TrimEnd(')').Split('(');
                string id = parts.Length > 1 ? parts[1] : null;
                if (parts[0].Contains("."))
                    list.Add(new DeviceInfo { CurrentIP = parts[0], SerialNumber = id });
                else
                    list.Add(new DeviceInfo { CurrentIP = parts[0], SerialNumber = id, DeviceID = id, Index = boards++ });
            }
            return list;
        }
    }
}
