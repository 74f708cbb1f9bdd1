namespace Zalvetia.Gui.Domain
{
    /// <summary>
    /// Upload states as DeviceUploadModel reports them, numbered as DeviceConstants' download codes
    /// (100 done, 101 failed, 102 exists, 103 timeout, 104 in progress, 105 device missing or
    /// offline, 106 device went offline), which the pages switch on.
    /// </summary>
    public enum UploadState
    {
        SUCCEED = 100,
        DOWNLOADFAILED = 101,
        SYNCHRONIZAFAILED = 102,
        TIMEOUT = 103,
        UPLOADING = 104,
        SDCARDMISSING = 105,
        FILETOOLARG = 106
    }

    /// <summary>
    /// The states PageIndex's angle-picture upload names; the first three are UploadState's.
    /// </summary>
    public static class DownloadState
    {
        public const int downloadComplete = (int)UploadState.SUCCEED;
        public const int downloadTimeOut = (int)UploadState.TIMEOUT;
        public const int uploadIng = (int)UploadState.UPLOADING;
        public const int downloadStartSuccess = 110;
        public const int downloading = 111;
        public const int uploadComplete = 112;
    }

    public delegate void DeviceUploadProgressEvent(int? progress, int downloadState, UploadModel uploadModel);
}
