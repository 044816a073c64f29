using System;
using System.Management;

namespace Enable_Tool_NG
{
    /// <summary>
    /// Finds the serial number of the USB drive behind a drive letter (e.g. a USB dongle)
    /// </summary>
    internal class UsbSerialNumber
    {
        /// <summary>
        /// Follows drive letter -> partition -> disk drive. The serial number is the last part of
        /// the PNP device id of a USB disk drive, e.g. "USBSTOR\DISK&amp;VEN_X\0123456789&amp;0" gives
        /// "0123456789". Returns "" when the drive is no USB drive or cannot be read.
        /// </summary>
        internal string GetSerialNumberFromDriveLetter(string _driveLetter)
        {
            try
            {
                using (ManagementObjectSearcher partitions = new ManagementObjectSearcher("ASSOCIATORS OF {Win32_LogicalDisk.DeviceID='" + _driveLetter + ":'} WHERE AssocClass = Win32_LogicalDiskToPartition"))
                {
                    foreach (ManagementObject partition in partitions.Get())
                    {
                        using (ManagementObjectSearcher drives = new ManagementObjectSearcher("ASSOCIATORS OF {Win32_DiskPartition.DeviceID='" + partition["DeviceID"] + "'} WHERE AssocClass = Win32_DiskDriveToDiskPartition"))
                        {
                            foreach (ManagementObject drive in drives.Get())
                            {
                                if (!"USB".Equals(drive["InterfaceType"]))
                                {
                                    continue;
                                }

                                string pnpDeviceId = drive["PNPDeviceID"].ToString();
                                string serialNumber = pnpDeviceId.Substring(pnpDeviceId.LastIndexOf('\\') + 1);
                                return serialNumber.Split('&')[0];
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WriteDebug.DeveloperMessage("Catching in GetSerialNumberFromDriveLetter(): " + e);
            }

            return "";
        }
    }
}
