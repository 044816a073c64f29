/*
 * Wraps the STDFUPRT, STDFUFiles and STDFU native libraries to write firmware to a device in USB
 * DFU mode. loadDFUFile and WriteDFUFileToController both open a .dfu file, fill the shared Vid,
 * Pid and Bcd fields from its header, and pick the first image whose alternate setting is 0. The
 * first method keeps only that image's name. The second maps the device memory, filters the image
 * against that map and starts an asynchronous write whose handle is stored in opCode. leaveDFUMode
 * builds an image from the device's own map and launches another operation into the same opCode.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Enable_Tool_NG.DFU
{
    internal class DFU
    {
        /// <summary>
        /// Mirrors the 18-byte standard USB device descriptor; the fields stay in wire order, so
        /// sequential marshalling matches what STDFU_GetDeviceDescriptor fills.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal struct USB_Device_Descriptor
        {
            internal Byte bLength;
            internal Byte bDescriptorType;
            internal UInt16 bcdUSB;
            internal Byte bDeviceClass;
            internal Byte bDeviceSubClass;
            internal Byte bDeviceProtocol;
            internal Byte bMaxPacketSize0;
            internal UInt16 idVendor;
            internal UInt16 idProduct;
            internal UInt16 bcdDevice;
            internal Byte iManufacturer;
            internal Byte iProduct;
            internal Byte iSerialNumber;
            internal Byte bNumConfigurations;
        }

        /// <summary>
        /// Mirrors the 9-byte standard USB interface descriptor; all fields are single bytes, so no
        /// padding is inserted.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal struct USB_Interface_Descriptor
        {
            internal Byte bLength;
            internal Byte bDescriptorType;
            internal Byte bInterfaceNumber;
            internal Byte bAlternateSetting;
            internal Byte bNumEndpoints;
            internal Byte bInterfaceClass;
            internal Byte bInterfaceSubClass;
            internal Byte bInterfaceProtocol;
            internal Byte iInterface;
        }

        /// <summary>
        /// Filled by STDFU_GetDFUDescriptor with the DFU functional descriptor: attribute bits,
        /// detach timeout, transfer size and DFU version.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal struct DFU_FUNCTIONAL_DESCRIPTOR
        {
            internal Byte bLength;
            internal Byte bDescriptorType;
            internal Byte bmAttributes;
            internal UInt16 wDetachTimeOut;
            internal UInt16 wTransfertSize;
            internal UInt16 bcdDFUVersion;
        }

        /// <summary>
        /// The explicit offsets follow the native mapping record. One byte holds the alternate,
        /// then a 260-byte name begins at Name (offset 1, so NbSectors sits at 1 + 260 = 261), then
        /// the sector count, and 4 bytes later the pointer to the sector array. Only the first byte
        /// of the name area is declared.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Auto)]
        internal unsafe struct UmMAPPING
        {
            [FieldOffset(0)]
            internal Byte nAlternate;
            [FieldOffset(1)]
            internal Byte Name;
            [FieldOffset(261)]
            internal UInt32 NbSectors;
            [FieldOffset(265)]
            internal MAPPINGSECTOR* pSectors;
        }

        /// <summary>
        /// One entry of the sector array that UmMAPPING.pSectors points to; NbSectors gives the
        /// number of entries.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal struct MAPPINGSECTOR
        {
            internal UInt32 dwStartAddress;
            internal UInt32 dwAliasedAddress;
            internal UInt32 dwSectorIndex;
            internal UInt32 dwSectorSize;
            internal Byte bSectorType;
            internal bool UseForOperation;
        }

        /// <summary>
        /// Context passed to STDFUPRT_LaunchOperation and the status and stop calls. szDevLink is
        /// the first byte of a 260-byte path buffer at offset 44, so the next field sits at 44 +
        /// 260 = 304. LastDFUStatus occupies 6 bytes from 311, which puts CurrentRequest at 317.
        /// Callers write the device path byte by byte starting at &amp;szDevLink.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Auto)]
        internal struct DFUThreadContext
        {
            [FieldOffset(0)]
            internal Guid DfuGUID;
            [FieldOffset(16)]
            internal Guid AppGUID;
            [FieldOffset(32)]
            internal UInt32 Operation;
            [FieldOffset(36)]
            internal Byte bDontSendFFTransfersForUpgrade;
            [FieldOffset(40)]
            internal IntPtr hImage;
            [FieldOffset(44)]
            internal Byte szDevLink;	// sizeof 260
            [FieldOffset(304)]
            internal UInt32 dwTag;
            [FieldOffset(308)]
            internal Byte Percent;
            [FieldOffset(309)]
            internal UInt16 wTransferSize;
            [FieldOffset(311)]
            internal DFU_Status LastDFUStatus;
            [FieldOffset(317)]
            internal Int32 CurrentRequest;
            [FieldOffset(321)]
            internal UInt32 CurrentNBlock;
            [FieldOffset(325)]
            internal UInt32 CurrentLength;
            [FieldOffset(329)]
            internal UInt32 CurrentAddress;
            [FieldOffset(333)]
            internal UInt32 CurrentImageElement;
            [FieldOffset(337)]
            internal UInt32 ErrorCode;
            [FieldOffset(341)]
            internal IntPtr hDevice;
        }

        /// <summary>
        /// Status block from the DFU GETSTATUS exchange. bwPollTimeout starts a 3-byte timeout, so
        /// bState falls at offset 4 and holds one of the STATE_ values below; the whole block spans
        /// 6 bytes inside DFUThreadContext.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Auto)]
        internal struct DFU_Status
        {
            [FieldOffset(0)]
            internal Byte bStatus;
            [FieldOffset(1)]
            internal Byte bwPollTimeout;
            [FieldOffset(4)]
            internal Byte bState;
            [FieldOffset(5)]
            internal Byte iString;
        }

        #region STDFUPRT.dll Imports
        [DllImport("STDFUPRT.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 STDFUPRT_LaunchOperation(ref DFUThreadContext pContext, ref UInt32 pOperationCode);

        [DllImport("STDFUPRT.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal unsafe static extern UInt32 STDFUPRT_CreateMappingFromDevice(byte* szDevLink, UmMAPPING** pUmMapping, ref UInt32 pNbAlternates);

        [DllImport("STDFUPRT.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 STDFUPRT_GetOperationStatus(UInt32 OperationCode, ref DFUThreadContext pContext);

        [DllImport("STDFUPRT.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 STDFUPRT_StopOperation(UInt32 OperationCode, ref DFUThreadContext pContext);


        #endregion

        #region STDFUFiles.dll Imports

        [DllImport("STDFUFiles.dll", CharSet = CharSet.Ansi)]
        internal static extern UInt32 STDFUFILES_OpenExistingDFUFile([MarshalAs(UnmanagedType.LPStr)] string pPathFile, ref IntPtr phFile, ref UInt16 pvid, ref UInt16 pPid, ref UInt16 pBcd, ref Byte pNbImages);

        [DllImport("STDFUFiles.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern UInt32 STDFUFILES_CreateImageFromMapping(ref IntPtr pHandle, ref UmMAPPING pMapping);

        [DllImport("STDFUFiles.dll", CharSet = CharSet.Auto, SetLastError = true)]
        unsafe private static extern UInt32 STDFUFILES_SetImageName(IntPtr Handle, byte* Name);

        [DllImport("STDFUFiles.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern UInt32 STDFUFILES_FilterImageForOperation(IntPtr Handle, ref UmMAPPING pMapping, UInt32 Operation, bool bTruncateLeadFFForUpgrade);

        [DllImport("STDFUFiles.dll", CharSet = CharSet.Ansi)]
        internal static extern UInt32 STDFUFILES_CloseDFUFile(IntPtr hfile);

        [DllImport("STDFUFiles.dll", CharSet = CharSet.Ansi)]
        internal static extern UInt32 STDFUFILES_DuplicateImage(IntPtr hSource, ref IntPtr pDest);

        [DllImport("STDFUFiles.dll", CharSet = CharSet.Ansi)]
        internal static extern UInt32 STDFUFILES_GetImageName(IntPtr Image, StringBuilder Name);

        [DllImport("STDFUFiles.dll", CharSet = CharSet.Ansi)]
        internal static extern UInt32 STDFUFILES_ReadImageFromDFUFile(IntPtr hFile, int Rank, ref IntPtr pImage);

        [DllImport("STDFUFiles.dll", CharSet = CharSet.Ansi)]
        internal static extern UInt32 STDFUFILES_GetImageAlternate(IntPtr Image, ref Byte pAlternate);

        [DllImport("STDFUFiles.dll", CharSet = CharSet.Ansi)]
        internal static extern UInt32 STDFUFILES_DestroyImage(ref IntPtr Image);
        #endregion

        #region Kernel32 Dll Imports
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr lstrcpy([Out] string lpstring1, string lpstring2);
        #endregion

        #region STDFU.dll Imports
        [DllImport("STDFU.dll", CharSet = CharSet.Ansi)]
        internal static extern UInt32 STDFU_Open([MarshalAs(UnmanagedType.LPStr)] string devicePath, out IntPtr handle);

        [DllImport("STDFU.dll", CharSet = CharSet.Auto)]
        internal static extern UInt32 STDFU_GetDeviceDescriptor(ref IntPtr handle, ref USB_Device_Descriptor descriptor);

        [DllImport("STDFU.dll", CharSet = CharSet.Auto)]
        internal static extern UInt32 STDFU_GetDFUDescriptor(ref IntPtr handle, ref UInt32 DFUInterfaceNum, ref UInt32 NBOfAlternates, ref DFU_FUNCTIONAL_DESCRIPTOR dfuDescriptor);

        [DllImport("STDFU.dll", CharSet = CharSet.Ansi)]
        internal static extern UInt32 STDFU_SelectCurrentConfiguration(ref IntPtr hDevice, UInt32 ConfigIndex, UInt32 InterfaceIndex, UInt32 AlternateSetIndex);

        [DllImport("STDFU.dll", CharSet = CharSet.Auto)]
        internal static extern UInt32 STDFU_GetInterfaceDescriptor(ref IntPtr handle, UInt32 ConfigIndex, UInt32 InterfaceIndex, UInt32 AlternateIndex, ref USB_Interface_Descriptor usbDescriptor);

        [DllImport("STDFU.dll", CharSet = CharSet.Auto)]
        internal static extern UInt32 STDFU_Abort(ref IntPtr handle);

        [DllImport("STDFU.dll", CharSet = CharSet.Auto)]
        internal static extern UInt32 STDFU_Getstatus(ref IntPtr phDevice, ref DFU_Status DfuStatus);

        [DllImport("STDFU.dll", CharSet = CharSet.Auto)]
        internal static extern UInt32 STDFU_Clrstatus(ref IntPtr phDevice);

        #endregion

        /// <summary>
        /// Success is reported as the base value itself rather than zero, so every native result in
        /// this class is compared with STDFU_NOERROR.
        /// </summary>
        internal const UInt32 STDFU_ERROR_OFFSET = 0x12340000;

        internal const UInt32 STDFU_NOERROR = 0x12340000;

        /// <summary>
        /// Codes 0 to 10 follow the DFU class bState numbering; the two upload states below set the
        /// high bit, which places them outside that range.
        /// </summary>
        private const Byte STATE_IDLE = 0;
        private const Byte STATE_DETACH = 1;
        private const Byte STATE_DFU_IDLE = 2;
        private const Byte STATE_DFU_DOWNLOAD_SYNC = 3;
        private const Byte STATE_DFU_DOWNLOAD_BUS = 4;
        private const Byte STATE_DFU_DOWNLOAD_IDLE = 5;
        private const Byte STATE_DFU_MANIFEST_SYNC = 6;
        private const Byte STATE_DFU_MANIFEST = 7;
        private const Byte STATE_DFU_MANIFEST_WAIT_RESET = 8;
        private const Byte STATE_DFU_UPLOAD_IDLE = 9;
        private const Byte STATE_DFU_ERROR = 10;
        private const Byte STATE_DFU_UPLOAD_SYNC = 0x91; /* highest bit set */
        private const Byte STATE_DFU_UPLOAD_BUSY = 0x92; /* highest bit set */

        /// <summary>
        /// These go into DfuGUID and AppGUID of every context this class launches;
        /// GetDevicesInDFUMode holds the same DFU value for its device scan.
        /// </summary>
        private static Guid GUID_DFU = new Guid(0x3FE809AB, 0xFB91, 0x4CB5, 0xA6, 0x43, 0x69, 0x67, 0x0D, 0x52, 0x36, 0x6E);
        private static Guid GUID_APP = new Guid(0xCB979912, 0x5029, 0x420A, 0xAE, 0xB1, 0x34, 0xFC, 0x0A, 0x7D, 0x57, 0x26);

        /// <summary>
        /// Shared across calls. WriteDFUFileToController stores two filtered copies of the chosen
        /// image here, and opCode receives the handle of the most recently launched operation,
        /// which the status and stop imports take.
        /// </summary>
        internal static IntPtr m_BufferedImage = IntPtr.Zero;
        internal static IntPtr hImage = IntPtr.Zero;
        internal static IntPtr returnImage = IntPtr.Zero;
        internal static uint opCode = 0;

        /// <summary>
        /// Filled from the header of the last .dfu file opened by either loader. TargetName is set
        /// only by loadDFUFile and stays unchanged when the file has no alternate-0 image.
        /// </summary>
        internal static ushort Vid = 0;
        internal static ushort Pid = 0;
        internal static ushort Bcd = 0;
        internal static string TargetName = "";

        private const ushort HID_VID = 0x1234;
        private const ushort HID_PID = 0x5678;
        private const byte HID_DETACH_REPORT_ID = 0x80;
        private const byte USAGE_DETACH = 0x55;


        IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
        internal DFU()
        {
        }

        /// <summary>
        /// Reads metadata only. The header fields go into Vid, Pid and Bcd through ref arguments,
        /// and the name of the first alternate-0 image goes into TargetName. Images with another
        /// alternate are destroyed as the loop passes them, and the loop stops at the first match.
        /// </summary>
        internal static void loadDFUFile(string dfuFilePath)
        {
            Byte nbImages = 0;
            IntPtr handle = IntPtr.Zero;
            IntPtr pImageToWrite = IntPtr.Zero;

            if (STDFUFILES_OpenExistingDFUFile(dfuFilePath, ref handle, ref DFU.Vid, ref DFU.Pid, ref DFU.Bcd, ref nbImages) == STDFU_NOERROR)
            {
                for (int index = 0; index < nbImages; ++index)
                {
                    IntPtr pImagePart = IntPtr.Zero;
                    Byte alternate = 0;


                    if (STDFUFILES_ReadImageFromDFUFile(handle, index, ref pImagePart) == STDFU_NOERROR)
                    {
                        if (STDFUFILES_GetImageAlternate(pImagePart, ref alternate) == STDFU_NOERROR)
                        {
                            if (alternate == 0)
                            {
                                // Room for the longest image name, as the 260-byte name in UmMAPPING
                                var sb = new System.Text.StringBuilder(260);
                                STDFUFILES_GetImageName(pImagePart, sb);
                                DFU.TargetName = sb.ToString();

                                pImageToWrite = pImagePart;
                                break;
                            }
                        }
                        // Reached for images of another alternate and for images whose alternate
                        // could not be read; a match breaks out before this line, so its handle
                        // survives the loop.
                        STDFUFILES_DestroyImage(ref pImagePart);
                    }
                }
            }
            // Only the name of the alternate-0 image is kept, not the image itself
            if (pImageToWrite != IntPtr.Zero)
            {
                STDFUFILES_DestroyImage(ref pImageToWrite);
            }
            STDFUFILES_CloseDFUFile(handle);
        }

        /// <summary>
        /// Writes the first alternate-0 image in the file to the device at devicePath. The
        /// operation starts asynchronously, its code is stored in opCode, and the method returns
        /// true only when the operation was launched.
        /// </summary>
        internal unsafe static bool WriteDFUFileToController(string dfuFilePath, string devicePath)
        {
            Byte nbImages = 0;
            IntPtr handle = IntPtr.Zero;
            bool found = false;
            bool launched = false;
            IntPtr pImageToWrite = IntPtr.Zero;

            DFU.DFUThreadContext ctx = new DFUThreadContext();
            if (STDFUFILES_OpenExistingDFUFile(dfuFilePath, ref handle, ref DFU.Vid, ref DFU.Pid, ref DFU.Bcd, ref nbImages) == STDFU_NOERROR)
            {
                for (int index = 0; index < nbImages; ++index)
                {
                    IntPtr pImagePart = IntPtr.Zero;
                    Byte alternate = 0;


                    if (STDFUFILES_ReadImageFromDFUFile(handle, index, ref pImagePart) == STDFU_NOERROR)
                    {
                        if (STDFUFILES_GetImageAlternate(pImagePart, ref alternate) == STDFU_NOERROR)
                        {
                            if (alternate == 0)
                            {
                                pImageToWrite = pImagePart;
                                found = true;
                                break;
                            }
                        }
                        STDFUFILES_DestroyImage(ref pImagePart);
                    }
                }
            }

            // The chosen image handle stays in use below after the file is closed here.
            STDFUFILES_CloseDFUFile(handle);

            if (found)
            {
                // Copies the path into the 260-byte szDevLink buffer one byte per char, keeping
                // only the low 8 bits of each char. The context was zeroed by new, so a path
                // shorter than 260 chars ends at a zero byte. For example, a 120-char path fills
                // bytes 44 to 163 of the context, and byte 164 stays 0.
                byte* p = null;
                p = &ctx.szDevLink;
                for (int i = 0; i < devicePath.Length; i++)
                {
                    *(p++) = (byte)devicePath[i];
                }

                ctx.DfuGUID = DFU.GUID_DFU;
                ctx.AppGUID = DFU.GUID_APP;

                ctx.Operation = 3;

                // Two more copies of the image go into the shared statics, and each is filtered
                // below against the device map with its own operation code; the original image
                // becomes ctx.hImage for the launch.
                STDFUFILES_DuplicateImage(pImageToWrite, ref DFU.m_BufferedImage);
                STDFUFILES_DuplicateImage(pImageToWrite, ref DFU.returnImage);

                DFU.UmMAPPING* pFirmwareMapping = null;
                UInt32 nFirmwareAlternates = 0;

                // The native call returns the address of a mapping through pFirmwareMapping. The
                // mapping is copied into a local so it can be passed by ref to each filter call.
                if (STDFUPRT_CreateMappingFromDevice(&ctx.szDevLink, &pFirmwareMapping, ref nFirmwareAlternates) == STDFU_NOERROR)
                {
                    DFU.UmMAPPING firmwareMapping = *pFirmwareMapping;
                    DFU.MAPPINGSECTOR firstSector = *(firmwareMapping.pSectors);
                    ctx.hImage = pImageToWrite;

                    STDFUFILES_FilterImageForOperation(DFU.m_BufferedImage, ref firmwareMapping, 4, false);
                    STDFUFILES_FilterImageForOperation(pImageToWrite, ref firmwareMapping, 3, false);
                    STDFUFILES_FilterImageForOperation(DFU.returnImage, ref firmwareMapping, 1, false);

                    // Only the launch result decides the return value; the duplicate and filter
                    // results are not checked. The write then runs on its own, with its handle
                    // kept in opCode.
                    launched = DFU.STDFUPRT_LaunchOperation(ref ctx, ref DFU.opCode) == STDFU_NOERROR;
                }
            }

            return launched;
        }
        /// <summary>
        /// Builds a context for the device path with operation code 1, creates an image directly
        /// from the device's memory map, filters it with that code and launches it, storing the
        /// handle in opCode. The method returns true whether or not the mapping or the launch
        /// succeeded.
        /// </summary>
        internal unsafe static bool leaveDFUMode(string devicePath)
        {
            IntPtr pImageToWrite = IntPtr.Zero;

            
            DFU.DFUThreadContext ctx = new DFUThreadContext();
            byte* p = null;
            p = &ctx.szDevLink;
            for (int i = 0; i < devicePath.Length; i++)
            {
                *(p++) = (byte)devicePath[i];
            }

            ctx.DfuGUID = DFU.GUID_DFU;
            ctx.AppGUID = DFU.GUID_APP;

            ctx.Operation = 1;

            DFU.UmMAPPING* pFirmwareMapping = null;
            UInt32 nFirmwareAlternates = 0;

            if (DFU.STDFUPRT_CreateMappingFromDevice(&ctx.szDevLink, &pFirmwareMapping, ref nFirmwareAlternates) == DFU.STDFU_NOERROR)
            {
                DFU.UmMAPPING firmwareMapping = *pFirmwareMapping;
                DFU.MAPPINGSECTOR firstSector = *(firmwareMapping.pSectors);

                STDFUFILES_CreateImageFromMapping(ref pImageToWrite, ref firmwareMapping);

                STDFUFILES_FilterImageForOperation(pImageToWrite, ref firmwareMapping, 1, false);

                ctx.hImage = pImageToWrite;

                DFU.STDFUPRT_LaunchOperation(ref ctx, ref DFU.opCode);
            }
            return true;
        }


        /// <summary>
        /// Produces "0x" followed by eight lowercase hex digits, zero-padded on the left: 255 gives
        /// "0x000000ff" and STDFU_NOERROR gives "0x12340000".
        /// </summary>
        internal static string ConvertToHexString(UInt32 value)
        {
            StringBuilder sb = new StringBuilder("0x");
            sb.Append(Convert.ToString(value, 16).PadLeft(8, '0'));
            return sb.ToString();
        }
    }
}
