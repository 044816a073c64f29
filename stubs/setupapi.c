/*
 * Stand-in for the Windows setup API (setupapi.dll), which does not exist on Linux.
 * Mono loads this library (libsetupapi.so beside the exe) for "setupapi.dll".
 * It answers as a machine where the drivers are installed and no device in DFU mode is attached.
 */

/* Driver packages count as present */
int SetupCopyOEMInf(const void *source, const void *media, int mediaType, int copyStyle,
                    void *destination, int destinationSize, int requiredSize, void *component)
{
    return 1;
}

/* An (empty) device information set */
void *SetupDiGetClassDevs(const void *classGuid, const char *enumerator, void *hwndParent, int flags)
{
    static int emptySet;
    return &emptySet;
}

/* No device interface in the set */
int SetupDiEnumDeviceInterfaces(void *deviceInfoSet, unsigned int deviceInfoData, const void *classGuid,
                                unsigned int memberIndex, void *deviceInterfaceData)
{
    return 0;
}

/* No device interface, so no details */
int SetupDiGetDeviceInterfaceDetail(void *deviceInfoSet, void *deviceInterfaceData, void *detailData,
                                    unsigned int detailDataSize, unsigned int *requiredSize, void *deviceInfoData)
{
    return 0;
}

/* The set is static, nothing to free */
int SetupDiDestroyDeviceInfoList(void *deviceInfoSet)
{
    return 1;
}
