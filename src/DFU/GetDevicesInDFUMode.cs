/*
 * Looks for present devices that expose the DFU device interface GUID, using SetupDi functions
 * inherited from Win32Usb, and publishes the path of the device in DFU_DevicePath. A scan runs at
 * most once a second. A path is set only when exactly one device is found; finding none or several
 * leaves the field empty. The device info set is released on every way out of a scan, including
 * both thrown exceptions.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Windows;
using Enable_Tool_NG.xDialog;
using Enable_Tool_NG.Properties;
using System.Windows.Forms;

namespace Enable_Tool_NG.DFU
{
    class GetDevicesInDFUMode : Win32Usb
    {
        /// <summary>
        /// Volatile so that a reading thread sees the latest path written by a scan; the field
        /// holds the upper-cased path, or "" when no single device was found.
        /// </summary>
        internal volatile static string DFU_DevicePath = @"";
        
        internal static Guid GUID_DFU = new Guid(0x3FE809AB, 0xFB91, 0x4CB5, 0xA6, 0x43, 0x69, 0x67, 0x0D, 0x52, 0x36, 0x6E);
        internal static Guid GUID_APP = new Guid(0xCB979912, 0x5029, 0x420A, 0xAE, 0xB1, 0x34, 0xFC, 0x0A, 0x7D, 0x57, 0x26);

        /// <summary>
        /// Drives the throttle. The first call only starts it and returns without scanning, calls
        /// within 1000 ms return at once, and a later call restarts it and scans. For calls at 0,
        /// 400 and 1200 ms, only the 1200 ms call scans.
        /// </summary>
        static Stopwatch stopwatchgetAttachedDfuDevices = new Stopwatch();
        internal static void getAttachedDfuDevices()
        {
            if (!stopwatchgetAttachedDfuDevices.IsRunning)
            {
                stopwatchgetAttachedDfuDevices.Restart();
            }
            else
            {
                if (stopwatchgetAttachedDfuDevices.ElapsedMilliseconds < 1000)
                {
                    return;
                }
                else
                {
                    stopwatchgetAttachedDfuDevices.Restart();
                    String myDevicePathDFU = "";
                    Guid gClassGuidDFU = GUID_DFU;
                    IntPtr hInfoSetDFU;
                    hInfoSetDFU = SetupDiGetClassDevs(ref gClassGuidDFU, null, IntPtr.Zero, DIGCF_PRESENT | DIGCF_DEVICEINTERFACE);
                    DeviceInterfaceData ifdDFU = new DeviceInterfaceData();
                    ifdDFU.Size = Marshal.SizeOf(ifdDFU);
                    DeviceInterfaceDetailData ifDetailDFU = new DeviceInterfaceDetailData();
                    uint lpRequiredSizeDFU = 0;
                    uint DeviceCountDFU = 0;
                    // Counts interfaces by enumerating indices from 0 until the call fails,
                    // repeating the count up to 10 times while it is still 0.
                    for (int i = 0; i < 10; ++i)
                    {
                        DeviceCountDFU = 0;
                        while (SetupDiEnumDeviceInterfaces(hInfoSetDFU, 0, ref gClassGuidDFU, DeviceCountDFU, ref ifdDFU))
                            DeviceCountDFU++;

                        if (DeviceCountDFU != 0)
                            break;
                    }

                    if (DeviceCountDFU == 1)//DeviceCount dois égal à 1 pour choisir le périphérique 
                    {
                        SetupDiEnumDeviceInterfaces(hInfoSetDFU, 0, ref gClassGuidDFU, 0, ref ifdDFU);
                        // This first detail call passes no buffer and only reports the required
                        // size into lpRequiredSizeDFU.
                        SetupDiGetDeviceInterfaceDetail(hInfoSetDFU, ref ifdDFU, IntPtr.Zero, 0, ref lpRequiredSizeDFU, IntPtr.Zero);

                        // cbSize must be the size Windows expects for the native detail header,
                        // not the size of the managed struct, and that size differs between 64-bit
                        // and 32-bit processes; IntPtr.Size reflects the running process's pointer
                        // width.
                        if (IntPtr.Size == 8)//Si l'OS est 64Bits
                        {
                            ifDetailDFU.Size = 8;
                        }
                        else
                            if (IntPtr.Size == 4)//Si l'OS est 32Bits
                            {
                                ifDetailDFU.Size = 5;
                            }
                            else
                            {
                                SetupDiDestroyDeviceInfoList(hInfoSetDFU);
                                throw new Exception("Operating system is neither 32 nor 64 bits!");
                            }

                        //if ifDetail too small then an exception is thrown
                        if (Marshal.SizeOf(ifDetailDFU) < lpRequiredSizeDFU)
                        {
                            SetupDiDestroyDeviceInfoList(hInfoSetDFU);
                            throw new Exception("ifDetail too small");
                        }

                        // With the required size known, this second call fills in the device path,
                        // which is stored upper-cased.
                        if (SetupDiGetDeviceInterfaceDetail(hInfoSetDFU, ref ifdDFU, ref ifDetailDFU, lpRequiredSizeDFU, ref lpRequiredSizeDFU, IntPtr.Zero))
                        {
                            myDevicePathDFU = ifDetailDFU.DevicePath.ToUpper();
                        }
                    }
                    // Written on every scan, so a device that disappears clears the path at the
                    // next scan.
                    GetDevicesInDFUMode.DFU_DevicePath = myDevicePathDFU;
                    SetupDiDestroyDeviceInfoList(hInfoSetDFU);
                }
            }
        }


        System.Timers.Timer timerData = new System.Timers.Timer();


        public GetDevicesInDFUMode()
        {
        }
    }
}
