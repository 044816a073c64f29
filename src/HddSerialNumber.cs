/*
 * Reads the serial number of each disk drive listed by the WMI Win32_DiskDrive class into a list
 * of strings; on an exception it logs it and returns the serials gathered up to that point.
 */
using System;
using System.Collections.Generic;
using System.Management;

namespace Enable_Tool_NG
{

    internal static class HddSerialNumber
    {
        class HardDrive
        {
            internal string SerialNo { get; set; }
        }

        internal static List<string> getHarddrive_IDs()
        {
            List<string> HDDs = new List<string>();
            // One HardDrive object is reused for every drive, but only its string is added to the
            // list, so earlier entries are not overwritten.
            HardDrive hd = new HardDrive();
            try
            {
                WriteDebug.DeveloperMessage("Trying to HDD_ID");
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
                foreach (ManagementObject wmi_HD in searcher.Get())
                {
                    // A drive whose SerialNumber is null makes ToString throw, which ends the loop
                    // at that drive.
                    hd.SerialNo = wmi_HD.GetPropertyValue("SerialNumber").ToString();

                    HDDs.Add(hd.SerialNo);
                }
                return HDDs;
            }
            catch (Exception ex)
            {
                WriteDebug.DeveloperMessage("Catching to HDD_ID -->" + ex);
                return HDDs;
            }
        }
    }
}
