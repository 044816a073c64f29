namespace Enable_Tool_NG
{
    /// <summary>
    /// Hardware types as numbered in the VARIABLES_CONFIG attribute "ConnectToHardwareType"
    /// </summary>
    internal enum HardwareReleaseDataType
    {
        MotorController = 1,
        BMS = 2,
        RegenControl = 3
    }
}
