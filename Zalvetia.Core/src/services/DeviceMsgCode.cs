namespace Zalvetia.Core.services
{
    /// <summary>
    /// What a Device message reports, one name per event.
    /// </summary>
    public enum DeviceMsgCode
    {
        // 0x00 / 0x1E playlist reply
        PlayListChange,
        // 0x0C settings reply
        SettingChange,
        // 0x23 motor speed reply
        Speed,
        // 0x3E colour tone reply
        Color,
        // the TCP link was lost
        DeviceOffline,
        // 0x0D current song reply
        CurrentPlaySong,
        // 0x50 set-position acknowledgement
        SetMatixPosition,
        // 0x51 matrix position reply
        GetMatrixPosition
    }
}
