/*
 * Computes even pixel sizes from a tile resolution and grid counts, and runs the ffprobe and
 * ffmpeg executables to read media details and grab a thumbnail. Every external call goes through
 * one of three private runners. Each runner starts the executable whose path FFmpegOptions holds,
 * so FFmpegOptions.init must run first. File paths are put inside double quotes after EscapeArg
 * rewrites their backslashes and quotes. ffprobe results come back as raw text, which callers
 * split or parse, or as a JSON object; ffmpeg reports only whether it exited with code 0.
 */
using Cs.Common;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Zalvetia.FFmpeg
{
    public class FFmpegHelper
    {



        /// <summary>
        /// 获取 !非交叉像素的尺寸!
        /// </summary>
        /// <param name="resolution">裁剪的素材尺寸</param>
        /// <returns>整个矩阵（全屏、拉伸、自适应）的像素尺寸</returns>
        public static MeasureOption GetMeasure(double videoW, double videoH, int gw, int gh, int resolution)
        {

            // resolution / 2 is integer division, so resolution 101 uses 50. CalcOffset then gives
            // about 14.64 for resolution 100.
            double centerH = CalcOffset(resolution / 2);
            double centerW = CalcOffset(resolution / 2);

            // Each of the gw - 1 inner seams removes two offsets from gw whole tiles; with
            // resolution 100 and gw 3, tW = 300 - 2·2·14.64 ≈ 241.42.
            double tW = resolution * gw - (gw - 1) * 2 * centerW;
            double tH = resolution * gh - (gh - 1) * 2 * centerH;

            // One more offset comes off each outer edge: 241.42 - 29.29 ≈ 212.13.
            double oW = tW - 2 * centerW;
            double oH = tH - 2 * centerH;

            // The video's aspect ratio is compared with the grid's gw/gh ratio to choose which
            // stretch side the adaptive size keeps.
            double whrO = videoW / videoH;
            double whrG = (gw * 1.0) / gh;

            double adaptiveW = oW;
            double adaptiveH = oH;

            // A relatively wider video keeps the stretch width and truncates the height, so
            // 1920x1080 on a 3x3 grid gives (int)(212.13 / 1.778) = 119. With equal ratios both
            // stretch sides are kept.
            if (whrO > whrG)
            {
                adaptiveH = (int)(adaptiveW / whrO);
            }
            else if (whrO < whrG)
            {
                adaptiveW = (int)(adaptiveH * whrO);
            }

            // Rounding up before the int casts keeps fractional sizes from being cut short, e.g.
            // 212.13 becomes 213.
            tW = Math.Ceiling(tW);
            tH = Math.Ceiling(tH);
            oW = Math.Ceiling(oW);
            oH = Math.Ceiling(oH);
            adaptiveW = Math.Ceiling(adaptiveW);
            adaptiveH = Math.Ceiling(adaptiveH);

            // Odd sizes are raised by one so every returned dimension is even: 242 stays, 213
            // becomes 214, 119 becomes 120.
            int w1 = (int)tW % 2 == 0 ? (int)tW : (int)tW + 1;
            int h1 = (int)tH % 2 == 0 ? (int)tH : (int)tH + 1;
            int w2 = (int)oW % 2 == 0 ? (int)oW : (int)oW + 1;
            int h2 = (int)oH % 2 == 0 ? (int)oH : (int)oH + 1;
            int w3 = (int)adaptiveW % 2 == 0 ? (int)adaptiveW : (int)adaptiveW + 1;
            int h3 = (int)adaptiveH % 2 == 0 ? (int)adaptiveH : (int)adaptiveH + 1;

            return new MeasureOption() { FullW = w1, FullH = h1, StretchW = w2, StretchH = h2, AdaptionW = w3, AdaptionH = h3 };
        }

        /// <param name="videoW"> 裁剪素材尺寸 宽</param>
        /// <param name="videoH"> 裁剪素材尺寸 高</param>
        /// <param name="resolution">裁剪的素材尺寸</param>
        public static MeasureOption GetMeasure(double videoW, double videoH, int resolution)
        {
            // For a single tile, the full size is the resolution itself and the stretch size is
            // √2·r, the side of a square whose diagonal is 2r; resolution 100 gives 70.71, later
            // returned as 72.
            int r = resolution / 2;

            double tW = resolution;
            double tH = resolution;

            double oW = Math.Sqrt(2) * r;
            double oH = Math.Sqrt(2) * r;


            double whrO = videoW / videoH;

            //默认宽边
            double adaptiveW = oW;//自适应宽
            double adaptiveH = oH;//自适应高
            // A ratio of 1 or more keeps the stretch width and truncates the height; otherwise the
            // height is kept. 1920x1080 at resolution 100 gives (int)(70.71 / 1.778) = 39,
            // returned as 40.
            if (whrO >= 1)
            {
                //较宽
                adaptiveH = (int)(adaptiveW / whrO);
            }
            else
            {
                //较长
                adaptiveW = (int)(adaptiveH * whrO);
            }


            tW = Math.Ceiling(tW);
            tH = Math.Ceiling(tH);
            oW = Math.Ceiling(oW);
            oH = Math.Ceiling(oH);
            adaptiveW = Math.Ceiling(adaptiveW);
            adaptiveH = Math.Ceiling(adaptiveH);

            // Same round-up-to-even step as the grid overload.
            int w1 = (int)tW % 2 == 0 ? (int)tW : (int)tW + 1;
            int h1 = (int)tH % 2 == 0 ? (int)tH : (int)tH + 1;
            int w2 = (int)oW % 2 == 0 ? (int)oW : (int)oW + 1;
            int h2 = (int)oH % 2 == 0 ? (int)oH : (int)oH + 1;
            int w3 = (int)adaptiveW % 2 == 0 ? (int)adaptiveW : (int)adaptiveW + 1;
            int h3 = (int)adaptiveH % 2 == 0 ? (int)adaptiveH : (int)adaptiveH + 1;

            return new MeasureOption() { FullW = w1, FullH = h1, StretchW = w2, StretchH = h2, AdaptionW = w3, AdaptionH = h3 };
        }
        //获取视频的宽高
        public static (int, int) GetVideoResolution(string input)
        {
            // With csv=p=0, ffprobe prints the first video stream as "width,height". int.Parse
            // accepts the trailing newline, but empty output makes it throw FormatException.
            var wh = ffProbeExeWithString($"-v error -select_streams v:0 -show_entries stream=width,height -of csv=p=0 \"{EscapeArg(input)}\"")?.Split(',');
            return (int.Parse(wh[0]), int.Parse(wh[1]));
        }

        /// <summary>
        /// (2 - √2)·r/2 is half the gap between the diameter 2r and √2·r, the side of the square
        /// inscribed in that circle; r = 50 gives about 14.64.
        /// </summary>
        public static double CalcOffset(int r)
        {
            return (2 - Math.Sqrt(2)) * r / 2.0;

        }

        /// <summary>
        /// -v quiet keeps log text out of the stdout that gets parsed as JSON.
        /// </summary>
        public static JsonObject GetMediaInformation(string path) => ffProbeExe($"-v quiet -show_format -show_streams -print_format json \"{EscapeArg(path)}\"");

        private static int GetVideoDurationSecond(string path)
        {
            var msg = GetMediaInformation(path);
            // This reads the first stream's duration string. Math.Round's default to-even rule
            // turns 12.5 into 12 and 13.5 into 14. A missing duration makes double.Parse throw.
            return (int)Math.Round(double.Parse((string)msg["streams"][0]["duration"], CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// 获取视频时长
        /// </summary>
        public static long GetVideoDurationMilliSecond(string path)
        {
            // ffprobe prints the container duration in seconds, e.g. "12.345678", which the
            // truncating cast turns into 12345 ms.
            var info = ffProbeExeWithString($"-i \"{EscapeArg(path)}\" -show_entries format=duration -v quiet -of csv=\"p=0\"");
            // Output that cannot be parsed, such as an empty string, yields 0. Failures to run
            // ffprobe are raised before this try and are not caught.
            try
            {
                return (long)(double.Parse(info, CultureInfo.InvariantCulture) * 1000);
            }
            catch (Exception)
            {
                return 0;
            }
        }


        /// <summary>
        /// 判断视频是否有音频流
        /// </summary>
        public static bool HasAudio(string input)
        {
            // ffprobe prints the first audio stream's codec_type; with no audio stream the output
            // is empty and the result is false. Errors go to stderr, which is not captured.
            return !string.IsNullOrEmpty(ffProbeExeWithString($"-v error -select_streams a:0 -show_entries stream=codec_type -of default=nokey=1:noprint_wrappers=1 \"{EscapeArg(input)}\""));
        }



        //ffmpeg -ss 3 -skip_frame nokey -i .\Files\video\source\1638794172313.mp4 -vf "select='eq(pict_type,I)',random" -frames:v 1 .\Files\video\thumb\thumb.png -y 
        public static bool thumbnail(string srcPath, string thumbnailPath)
        {
            string args;

            // Clips longer than 3000 ms seek 0.75*4 = 3 s in before grabbing; shorter clips start
            // at the beginning, so the seek cannot pass their end.
            if (GetVideoDurationMilliSecond(srcPath) > 3000)
            {
                // -skip_frame nokey decodes only keyframes and select keeps I-frames. random picks
                // one of the buffered frames, -frames:v 1 writes that single image, and -y
                // overwrites any existing file.
                args = $"-ss {0.75*4} -skip_frame nokey -i \"{EscapeArg(srcPath)}\" -vf \"select='eq(pict_type,I)',random\" -frames:v 1 -y \"{EscapeArg(thumbnailPath)}\"";
            }
            else
            {
                args = $"-skip_frame nokey -i \"{EscapeArg(srcPath)}\" -vf \"select='eq(pict_type,I)',random\" -frames:v 1 -y \"{EscapeArg(thumbnailPath)}\"";
            }
            // True only when ffmpeg exits with code 0.
            return FFmpegExe(args);
        }

        /// <summary>
        /// 转义放入双引号内的参数。
        /// </summary>
        private static string EscapeArg(string value)
        {
            // Null is returned as is, which interpolates as an empty string.
            if (value == null) return value;
            var sb = new StringBuilder();
            int slashes = 0;
            foreach (char c in value)
            {
                // Backslashes are held back because, under the Windows quoted-argument rules, they
                // matter only before a quote. A run of n before a quote becomes 2n+1 plus the
                // quote, e.g. a\"b becomes a\\\"b; elsewhere the run is kept unchanged.
                if (c == '\\') { slashes++; continue; }
                sb.Append('\\', c == '"' ? slashes * 2 + 1 : slashes);
                slashes = 0;
                sb.Append(c);
            }
            // Trailing backslashes are doubled so they cannot escape the closing quote the caller
            // adds, e.g. C:\dir\ becomes C:\dir\\.
            sb.Append('\\', slashes * 2);
            return sb.ToString();
        }

        /// <summary>
        /// 调用ffprobe。
        /// </summary>
        /// <param name="args">参数。</param>
        /// <returns>调用结果。</returns>
        private static JsonObject ffProbeExe(string args)
        {
            using (Process p = new())
            {
                try
                {
                    // FFmpegOptions.init must have set ffprobePath; with no file name
                    // Process.Start throws.
                    p.StartInfo.FileName = FFmpegOptions.ffprobePath;
                    p.StartInfo.Arguments = args;
                    p.StartInfo.UseShellExecute = false;
                    p.StartInfo.CreateNoWindow = true;
                    p.StartInfo.RedirectStandardOutput = true;
                    p.StartInfo.StandardOutputEncoding = Encoding.UTF8;
                    p.Start();
                    // Stdout is read to the end before WaitForExit, so a full output pipe cannot
                    // leave both processes waiting on each other.
                    string result = p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                    p.Close();
                    // Empty output or output that is not a JSON object makes Parse or AsObject
                    // throw.
                    return JsonNode.Parse(result).AsObject();
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// 调用ffprobe。
        /// </summary>
        /// <param name="args">参数。</param>
        /// <returns>调用结果。</returns>
        private static string ffProbeExeWithString(string args)
        {
            using (Process p = new())
            {
                try
                {
                    p.StartInfo.FileName = FFmpegOptions.ffprobePath;
                    p.StartInfo.Arguments = args;
                    p.StartInfo.UseShellExecute = false;
                    p.StartInfo.CreateNoWindow = true;
                    p.StartInfo.RedirectStandardOutput = true;
                    p.StartInfo.StandardOutputEncoding = Encoding.UTF8;
                    p.Start();
                    string result = p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                    p.Close();
                    // The raw text is returned with its trailing newline; callers split or parse
                    // it.
                    return result;
                }
                catch (Exception ex)
                {
                    // Failures to start the process or read its output are logged, then rethrown
                    // to the caller.
                    LogHelper.WriteLog(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// 调用ffmpeg。
        /// </summary>
        /// <param name="args">参数。</param>
        /// <returns>调用结果。</returns>
        private static bool FFmpegExe(string args)
        {
            using (Process p = new())
            {
                try
                {
                    // Output is not redirected, so no pipe has to be drained before WaitForExit.
                    p.StartInfo.FileName = FFmpegOptions.ffmpegPath;
                    p.StartInfo.Arguments = args;
                    p.StartInfo.UseShellExecute = false;
                    p.StartInfo.CreateNoWindow = true;
                    p.Start();
                    p.WaitForExit();
                    // The exit code is read before Close, which frees the process information.
                    int exitval = p.ExitCode;
                    p.Close();
                    return exitval == 0;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

    }

}
