/*
 * Declares setupapi entry points and structs for listing present USB device interfaces of one
 * interface class and reading each one's device path. Every import is protected, so only derived
 * classes can call them.
 */
using System;
using System.Runtime.InteropServices;

namespace Enable_Tool_NG.DFU
{
    /// <summary>
    /// Declarations of the Windows setup API used to find USB devices by their interface class
    /// </summary>
    internal class Win32Usb
    {
        /// <summary>
        /// Only devices that are present in the system
        /// </summary>
        internal const int DIGCF_PRESENT = 0x02;

        /// <summary>
        /// The class guid is a device interface class
        /// </summary>
        internal const int DIGCF_DEVICEINTERFACE = 0x10;

        /// <summary>
        /// Field order must match the native layout, and Size must hold this struct's byte size
        /// before enumeration.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct DeviceInterfaceData
        {
            internal int Size;
            internal Guid InterfaceClassGuid;
            internal int Flags;
            internal IntPtr Reserved;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal struct DeviceInterfaceDetailData
        {
            internal int Size;
            /// <summary>
            /// The path is held inline in a fixed buffer of 256 characters.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            internal string DevicePath;
        }

        /// <summary>
        /// Passing DIGCF_PRESENT | DIGCF_DEVICEINTERFACE (0x12) returns a list handle, which has to
        /// be released with SetupDiDestroyDeviceInfoList.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true)]
        protected static extern IntPtr SetupDiGetClassDevs(ref Guid _classGuid, string _enumerator, IntPtr _hwndParent, int _flags);

        /// <summary>
        /// Callers count memberIndex up from 0 until the call returns false.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true)]
        protected static extern bool SetupDiEnumDeviceInterfaces(IntPtr _deviceInfoSet, uint _deviceInfoData, ref Guid _interfaceClassGuid, uint _memberIndex, ref DeviceInterfaceData _deviceInterfaceData);

        /// <summary>
        /// This overload lets a caller pass IntPtr.Zero and size 0 to learn the required buffer
        /// size.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true)]
        protected static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr _deviceInfoSet, ref DeviceInterfaceData _deviceInterfaceData, IntPtr _deviceInterfaceDetailData, uint _deviceInterfaceDetailDataSize, ref uint _requiredSize, IntPtr _deviceInfoData);

        /// <summary>
        /// This overload fills the struct, including its device path.
        /// </summary>
        [DllImport("setupapi.dll", SetLastError = true, CharSet = CharSet.Auto)]
        protected static extern bool SetupDiGetDeviceInterfaceDetail(IntPtr _deviceInfoSet, ref DeviceInterfaceData _deviceInterfaceData, ref DeviceInterfaceDetailData _deviceInterfaceDetailData, uint _deviceInterfaceDetailDataSize, ref uint _requiredSize, IntPtr _deviceInfoData);

        [DllImport("setupapi.dll", SetLastError = true)]
        protected static extern bool SetupDiDestroyDeviceInfoList(IntPtr _deviceInfoSet);
    }
}
