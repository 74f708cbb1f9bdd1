namespace Zalvetia.FFmpeg
{
    /// <summary>
    /// What a transcode or crop callback reports, one name per meaning.
    /// </summary>
    public enum VideoStateEnum
    {
        // a transcode starts
        Prepare,
        // a transcode starts (single device page); during a crop, the progress of its transcode phase
        Transcoding,
        // the progress of a transcode
        InProgress,
        // one tile of a crop; with Progress 100 and CropResult Success it is done
        Cropping,
        Success,
        Fail,
        // the transcode output is ready to be zipped and uploaded
        VIDEO_UPLOADING
    }
}
