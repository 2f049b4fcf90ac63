/*
 * Defines three enums with no explicit values, so each member's number is its position, starting
 * at 0. Inserting or reordering members shifts the numbers of later members wherever they are
 * stored or cast.
 */
namespace DeviceConnections
{
    /// <summary>
    /// Names a failure for each device operation.
    /// </summary>
    public enum LastError
    {
        OpeningGate,
        UnablePlayingSound,
        UnableToBeep,
        UnableToCanceOperation,
        UnableToClearAdmin,
        UnableToClearData,
        UnableToClearEnrollData,
        UnableToClearLcd,
        UnableToClearLog,
        UnableToConnect,
        UnableToDisconnect,
        UnableToGetAllUserInfo,
        UnableToGetDeviceInfo,
        UnableToGetDeviceStatus,
        UnableToGetEnrollData,
        UnableToGetFirmwareVersion,
        UnableToGetLogData,
        UnableToGetProductCode,
        UnableToGetUserInfo,
        UnableToReleaseData,
        UnableToRestart,
        UnableToSetAccessPeriodOfTime,
        UnableToSetCardNumber,
        UnableToSetDeviceTime,
        UnableToSetEnabledState,
        UnableToSetEnrollData,
        UnableToSetUserInfo,
        UnableToSetUserTZInC3,
        UnableToStartEnroll,
        UnableToStartIdentifyMode,
        UnableToUploadEnrollData,
        UnableToWriteLcd
    }

    /// <summary>
    /// Separate from TimeTrackDevicesType, so casting does not map by name: ZKInBioC3 is 1 but
    /// InbioC3 is 0.
    /// </summary>
    public enum DevicesType
    {
        ZKInBio,
        ZKInBioC3
    }

    public enum TimeTrackDevicesType
    {
        InbioC3,
        InbioC4
    }
}
