/*
 * Handler types for transcode progress and crop messages; each handler is given its job's options.
 */
namespace Zalvetia.FFmpeg.callback
{
    public delegate void TransCodeCallback(VideoStateEnum state, int? progress, TranscodeOptions options);

    public delegate void CropCallback(CropMessage message, CropOptions options);
}
