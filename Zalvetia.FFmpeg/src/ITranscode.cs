using Zalvetia.FFmpeg.callback;

namespace Zalvetia.FFmpeg
{
    /// <summary>
    /// Prepares videos for the devices. Each call blocks until it is done, and returns false after
    /// a failure or a cancel.
    /// </summary>
    public interface ITranscode
    {
        event TransCodeCallback transCodeCallback;

        event CropCallback cropCallback;

        /// <summary>
        /// A square resolutionW × resolutionH mp4 at targetPath and a wav at audioPath.
        /// </summary>
        bool transcode(TranscodeOptions options);

        /// <summary>
        /// One R × R mp4 per grid cell, the wav and a thumbnail of the source.
        /// </summary>
        bool Crop(CropOptions options);

        /// <summary>
        /// An mp3 of the input's sound at output.
        /// </summary>
        bool ExtractAudio(string input, string output);

        void CancelTranscode();

        void CancelCrop();
    }
}
