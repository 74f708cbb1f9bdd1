/*
 * Turns a video or still image into the devices' formats by running the ffmpeg program. It
 * produces a padded H.264 video and a separate wav track. For a matrix it also produces one square
 * tile video per cell and a thumbnail. Each public call resets cancelled, then runs its ffmpeg
 * steps one after another through Run. Run starts each process under gate and records it in
 * running, so Cancel can kill it. A cancel kills the current step and makes every later Run return
 * false at once. Progress comes from ffmpeg's -progress lines and reaches pages through
 * transCodeCallback or cropCallback.
 */
using Cs.Common;
using System.Diagnostics;
using System.Globalization;
using Zalvetia.FFmpeg.callback;

namespace Zalvetia.FFmpeg
{
    /// <summary>
    /// ITranscode with the ffmpeg and ffprobe programs that FFmpegOptions names. One ffmpeg runs at
    /// a time; a cancel kills it.
    /// </summary>
    public class TranscodeWithFFmpegBinary : ITranscode
    {
        /// <summary>
        /// Compared with the lowercased extension. Any other file is treated as a video and probed
        /// for its duration.
        /// </summary>
        private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".bmp", ".gif", ".webp" };

        public event TransCodeCallback transCodeCallback;
        public event CropCallback cropCallback;

        private readonly object gate = new object();
        private Process? running;
        /// <summary>
        /// Volatile because Cancel sets it from another thread while Run reads it. It is cleared at
        /// the start of each public call, so a cancel made before a call starts is forgotten.
        /// </summary>
        private volatile bool cancelled;

        public bool transcode(TranscodeOptions options)
        {
            cancelled = false;
            transCodeCallback?.Invoke(VideoStateEnum.Prepare, 0, options);
            transCodeCallback?.Invoke(VideoStateEnum.Transcoding, 0, options);
            bool done;
            try
            {
                // For an image this is imageToVideoTime in milliseconds, so 5 seconds gives 5000.
                // Run uses it to turn ffmpeg's output time into a percentage.
                long duration = Duration(options.srcPath, options.imageToVideoTime);
                // The video is made first and the audio second. && skips the wav when the video
                // step fails or was cancelled.
                done = Run(duration, p => transCodeCallback?.Invoke(VideoStateEnum.InProgress, p, options),
                        Input(options.srcPath, options.fps, options.imageToVideoTime)
                            .Concat(Picture(options.srcPath, (w, h) => FFmpegHelper.GetMeasure(w, h, options.resolutionW), options.VideoRatio, options.fps, options.targetPath)).ToArray())
                    && Wav(options.srcPath, duration, options.audioPath);
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(e);
                done = false;
            }
            if (!done)
            {
                // A thrown error and a failed or cancelled step all end in a single Fail with no
                // progress.
                transCodeCallback?.Invoke(VideoStateEnum.Fail, null, options);
                return false;
            }
            transCodeCallback?.Invoke(VideoStateEnum.Success, 100, options);
            transCodeCallback?.Invoke(VideoStateEnum.VIDEO_UPLOADING, 100, options);
            return true;
        }

        public bool Crop(CropOptions options)
        {
            cancelled = false;
            bool done;
            try
            {
                // r is the side of each square tile and is also passed to the canvas measure.
                int r = options.resolutionW;
                long duration = Duration(options.srcPath, options.imageToVideoTime);
                // the whole picture on the full canvas, then one R × R tile per cell at the pitch
                // that the round screens overlap by
                done = Run(duration, p => CropMessage(new CropMessage { State = VideoStateEnum.Transcoding, Progress = p }, options),
                    Input(options.srcPath, options.fps, options.imageToVideoTime)
                        .Concat(Picture(options.srcPath, (w, h) => FFmpegHelper.GetMeasure(w, h, options.matrixW, options.matrixH, r),
                            options.VideoRatio, options.fps, options.targetPath)).ToArray());
                // pitch is the step between tile origins: r less twice CalcOffset of half of r.
                // For example, if r were 480 and CalcOffset(240) were 40, pitch would be 400.
                // Column 3 would then start at x = 800, and neighbouring tiles would share 80
                // pixels.
                double pitch = r - 2 * FFmpegHelper.CalcOffset(r / 2);
                // Both loops stop at the first failed tile because done is in their conditions.
                // The numbers are 1-based, and those same numbers name each tile's file.
                for (int row = 1; done && row <= options.matrixH; row++)
                {
                    for (int column = 1; done && column <= options.matrixW; column++)
                    {
                        // Each offset is truncated from its own product, not summed step by step,
                        // so the rounding error stays under one pixel however many tiles there
                        // are.
                        int x = (int)((column - 1) * pitch), y = (int)((row - 1) * pitch);
                        // Each tile is cut from the padded full video just written to targetPath,
                        // not from the source, and carries no sound. Tiles report no progress,
                        // only a Cropping message after each one.
                        done = Run(duration, null, "-i", options.targetPath, "-vf", $"crop={r}:{r}:{x}:{y}", "-c:v", "libx264",
                            "-pix_fmt", "yuv420p", "-an", OptionsBuilder.GetMatrixCropVideoPath(options.baseDire, column, row));
                        if (done)
                        {
                            CropMessage(new CropMessage { State = VideoStateEnum.Cropping, W = column, H = row, Progress = 100, CropResult = VideoStateEnum.Success }, options);
                        }
                    }
                }
                // Audio and thumbnail come last, and only when every tile succeeded.
                done = done && Wav(options.srcPath, duration, options.audioPath) && Thumbnail(options.srcPath, options.thumbnailPath);
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(e);
                done = false;
            }
            if (!done)
            {
                // Failure is reported once at the end, whichever step failed.
                CropMessage(new CropMessage { State = VideoStateEnum.Fail }, options);
            }
            return done;
        }

        public bool ExtractAudio(string input, string output)
        {
            cancelled = false;
            // Duration 0 means no progress is reported. Success needs both a zero exit code and
            // the output file.
            return Run(0, null, "-i", input, "-vn", "-c:a", "libmp3lame", "-q:a", "2", output) && File.Exists(output);
        }

        public void CancelTranscode()
        {
            Cancel();
        }

        public void CancelCrop()
        {
            Cancel();
        }

        private void Cancel()
        {
            // Run checks cancelled and starts its process under the same lock. Either Run sees the
            // flag and never starts, or Cancel finds the running process and kills it along with
            // its child processes.
            lock (gate)
            {
                cancelled = true;
                try
                {
                    running?.Kill(true);
                }
                catch (Exception e)
                {
                    // Killing a process that has just exited can throw. The error is logged and
                    // the flag stays set.
                    LogHelper.WriteLog(e);
                }
            }
        }

        /// <summary>
        /// A page's handler may throw; the crop goes on.
        /// </summary>
        private void CropMessage(CropMessage message, CropOptions options)
        {
            try
            {
                cropCallback?.Invoke(message, options);
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(e);
            }
        }

        private static bool IsImage(string path)
        {
            return ImageExtensions.Contains(Path.GetExtension(path).ToLowerInvariant());
        }

        private static long Duration(string path, int imageToVideoTime)
        {
            return IsImage(path) ? imageToVideoTime * 1000L : FFmpegHelper.GetVideoDurationMilliSecond(path);
        }

        /// <summary>
        /// A still image is looped into a clip of imageToVideoTime seconds.
        /// </summary>
        private static string[] Input(string path, int fps, int imageToVideoTime)
        {
            // -loop 1 repeats the single frame, and -t cuts it to imageToVideoTime seconds at fps.
            // Both must come before -i for ffmpeg to apply them to that input.
            return IsImage(path)
                ? new[] { "-loop", "1", "-framerate", fps.ToString(), "-t", imageToVideoTime.ToString(), "-i", path }
                : new[] { "-i", path };
        }

        /// <summary>
        /// The picture sized by ratio (0 full, 1 adaptive, 2 stretch) and centred on the full canvas
        /// that measure gives for the source's size.
        /// </summary>
        private static string[] Picture(string path, Func<double, double, MeasureOption> measure, int ratio, int fps, string target)
        {
            var (srcW, srcH) = FFmpegHelper.GetVideoResolution(path);
            var m = measure(srcW, srcH);
            // ratio 1 picks the adaptive size and 2 the stretched size. Any other value picks the
            // full canvas size, so no padding is added.
            var (w, h) = ratio == 1 ? (m.AdaptionW, m.AdaptionH) : ratio == 2 ? (m.StretchW, m.StretchH) : (m.FullW, m.FullH);
            // scale sets the picture to w × h, setsar=1 makes its pixels square, and pad centres
            // it in black on the FullW × FullH canvas. For example, 480 × 270 on a 480 × 480
            // canvas gets 105 rows above and below. -an drops the sound, which Wav writes
            // separately.
            return new[] { "-vf", $"scale={w}:{h},setsar=1,pad={m.FullW}:{m.FullH}:(ow-iw)/2:(oh-ih)/2:black", "-r", fps.ToString(),
                "-c:v", "libx264", "-pix_fmt", "yuv420p", "-an", target };
        }

        /// <summary>
        /// The source's sound as a wav, or silence of the same length where it has none.
        /// </summary>
        private bool Wav(string path, long duration, string target)
        {
            var input = FFmpegHelper.HasAudio(path)
                ? new[] { "-i", path, "-vn" }
                : new[] { "-f", "lavfi", "-t", (duration / 1000.0).ToString(CultureInfo.InvariantCulture), "-i", "anullsrc=r=44100:cl=stereo" };
            // Written as 16-bit little-endian PCM.
            return Run(0, null, input.Concat(new[] { "-c:a", "pcm_s16le", target }).ToArray()) && File.Exists(target);
        }

        private bool Thumbnail(string path, string target)
        {
            // Only whether the file exists afterwards decides if this step worked.
            FFmpegHelper.thumbnail(path, target);
            // the keyframe search can find none; the first frame does then
            return File.Exists(target) || Run(0, null, "-i", path, "-frames:v", "1", target) && File.Exists(target);
        }

        /// <summary>
        /// Runs ffmpeg, reporting its progress against duration (ms) as 0 to 100.
        /// </summary>
        private bool Run(long duration, Action<int>? progress, params string[] args)
        {
            // Standard output is redirected to read the progress lines. Standard error is not, and
            // -loglevel error keeps what ffmpeg writes there short.
            var info = new ProcessStartInfo(FFmpegOptions.ffmpegPath)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true
            };
            // -y overwrites outputs. -nostats together with -progress pipe:1 replaces the console
            // statistics with key=value lines on standard output.
            foreach (var arg in new[] { "-y", "-loglevel", "error", "-nostats", "-progress", "pipe:1" }.Concat(args))
            {
                info.ArgumentList.Add(arg);
            }
            using var process = new Process { StartInfo = info };
            lock (gate)
            {
                if (cancelled)
                {
                    return false;
                }
                process.Start();
                running = process;
            }
            string? line;
            // Reading to the end also keeps ffmpeg from blocking on a full pipe. The loop ends
            // when the process exits or is killed.
            while ((line = process.StandardOutput.ReadLine()) != null)
            {
                // out_time_us is in microseconds, so us / 10 / duration is the percentage of a
                // duration in ms. For example, 2,500,000 µs of a 10,000 ms clip gives 250,000 /
                // 10,000 = 25. A value that doesn't parse, such as N/A, is skipped, and Clamp
                // keeps the result between 0 and 100.
                if (progress != null && duration > 0 && line.StartsWith("out_time_us=") && long.TryParse(line.Substring(12), out long us))
                {
                    progress((int)Math.Clamp(us / 10 / duration, 0, 100));
                }
            }
            process.WaitForExit();
            lock (gate)
            {
                running = null;
            }
            // Checking cancelled here also fails a step that finished just as a cancel arrived.
            return process.ExitCode == 0 && !cancelled;
        }
    }
}
