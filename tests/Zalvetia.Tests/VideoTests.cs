/*
 * Exercises the ffmpeg-based video pipeline against real media. A class fixture first points
 * FFmpegOptions at the ffmpeg and ffprobe binaries. It then renders a 320x180 clip with a tone, a
 * silent portrait clip, a two-minute test pattern and a PNG into a temporary folder, once per test
 * class. The tests run transcode, crop, audio extraction, cancellation and probing on those files,
 * and judge the results by probed sizes and durations or by the light area of the first frame.
 * VideoRulesTests checks the size arithmetic and the path layout without running ffmpeg.
 */
using System.Diagnostics;
using Cs.Common;
using Zalvetia.FFmpeg;

namespace Zalvetia.Tests;

/// <summary>
/// Small white clips and a PNG made with ffmpeg's own lavfi sources, once per run.
/// </summary>
public class Media
{
    /// <summary>
    /// A fresh folder is created for each fixture instance, and nothing here deletes it.
    /// </summary>
    public readonly string Dir = Directory.CreateTempSubdirectory("zalvetia").FullName;
    public string Clip => Path.Combine(Dir, "clip.mp4");
    public string Silent => Path.Combine(Dir, "silent.mp4");
    public string Long => Path.Combine(Dir, "long.mp4");
    public string Picture => Path.Combine(Dir, "picture.png");

    public Media()
    {
        // Must run before any FFmpeg call, so the helpers know which binaries to launch.
        FFmpegOptions.init(FileUtils.GetFFmpegPath(), FileUtils.GetFFprobePath());
        Make("-f lavfi -i color=c=white:s=320x180:d=2 -f lavfi -i sine=d=2 -shortest -pix_fmt yuv420p", Clip);
        Make("-f lavfi -i color=c=white:s=180x320:d=2 -pix_fmt yuv420p", Silent);
        Make("-f lavfi -i testsrc=s=1280x720:d=120 -pix_fmt yuv420p", Long);
        Make("-f lavfi -i color=c=white:s=200x100 -frames:v 1", Picture);
    }

    private static void Make(string args, string output)
    {
        // -y overwrites any existing output and -loglevel error keeps the console quiet. A nonzero
        // exit fails the fixture, and with it every test that uses it.
        Assert.Equal(0, Ffmpeg($"-y -loglevel error {args} \"{output}\"").exit);
    }

    public static (int exit, byte[] output) Ffmpeg(string args)
    {
        // Falls back to the FileUtils path when FFmpegOptions has no ffmpeg path set.
        using var p = Process.Start(new ProcessStartInfo(FFmpegOptions.ffmpegPath ?? FileUtils.GetFFmpegPath(), args) { RedirectStandardOutput = true });
        var output = new MemoryStream();
        // Standard output is drained before WaitForExit, because waiting first could block once
        // the pipe buffer fills.
        p!.StandardOutput.BaseStream.CopyTo(output);
        p.WaitForExit();
        return (p.ExitCode, output.ToArray());
    }

    /// <summary>
    /// The box of light pixels in the first frame: (width, height).
    /// </summary>
    public static (int, int) LightBox(string video)
    {
        var (w, h) = FFmpegHelper.GetVideoResolution(video);
        // Raw gray output gives one byte per pixel, row by row, so index i is column i % w and row
        // i / w. For example, with w = 480, index 1000 is column 40, row 2. At least one pixel
        // must be above 128, since Max and Min throw on an empty list.
        var gray = Ffmpeg($"-loglevel error -i \"{video}\" -frames:v 1 -f rawvideo -pix_fmt gray -").output;
        var light = Enumerable.Range(0, w * h).Where(i => gray[i] > 128).ToList();
        return (light.Max(i => i % w) - light.Min(i => i % w) + 1, light.Max(i => i / w) - light.Min(i => i / w) + 1);
    }
}

/// <summary>
/// xUnit's class fixture gives every test here the same Media instance, so the clips are rendered
/// once.
/// </summary>
public class VideoTests : IClassFixture<Media>
{
    private readonly Media media;

    public VideoTests(Media media)
    {
        this.media = media;
    }

    /// <summary>
    /// Allows a few pixels of slack for rounding in scaling.
    /// </summary>
    private static void Near(int expected, int actual, int by = 4) => Assert.InRange(actual, expected - by, expected + by);

    [Fact]
    public void TranscodeForOneDeviceByRatio()
    {
        // Ratio 0 fills the whole 480x480 frame, 1 keeps the 16:9 shape at 340x190 and 2 fills a
        // 340x340 square. These figures match GetMeasure's Adaption and Stretch for a 1920x1080
        // source below. The frame itself is always 480x480; only the white box differs.
        foreach (var (ratio, w, h) in new[] { (0, 480, 480), (1, 340, 190), (2, 340, 340) })
        {
            var options = OptionsBuilder.buildTranscodeOptions(480, 480, media.Clip, "clip.mp4", "P65", ratio);
            FileUtils.CreateDir(options.baseDire);
            var states = new List<VideoStateEnum>();
            var transcode = new TranscodeWithFFmpegBinary();
            transcode.transCodeCallback += (state, progress, o) =>
            {
                // The callback receives the same options object that was passed to transcode.
                Assert.Same(options, o);
                states.Add(state);
            };
            Assert.True(transcode.transcode(options));
            Assert.Equal((480, 480), FFmpegHelper.GetVideoResolution(options.targetPath));
            var (lightW, lightH) = Media.LightBox(options.targetPath);
            Near(w, lightW);
            Near(h, lightH);
            Assert.True(FFmpegHelper.HasAudio(options.audioPath));
            // States open with Prepare then Transcoding, include at least one InProgress, and end
            // with Success then VIDEO_UPLOADING.
            Assert.Equal(new[] { VideoStateEnum.Prepare, VideoStateEnum.Transcoding }, states.Take(2));
            Assert.Contains(VideoStateEnum.InProgress, states);
            Assert.Equal(new[] { VideoStateEnum.Success, VideoStateEnum.VIDEO_UPLOADING }, states.TakeLast(2));
        }
    }

    [Fact]
    public void ImageBecomesFifteenSecondClip()
    {
        // A still image becomes an mp4 named after the picture: 15 seconds long with a matching
        // audio track, each within 100 ms, at the requested size.
        var options = OptionsBuilder.buildTranscodeOptions(240, 240, media.Picture, "picture.png", "X50", 1);
        FileUtils.CreateDir(options.baseDire);
        Assert.True(new TranscodeWithFFmpegBinary().transcode(options));
        Assert.Equal("picture.mp4", options.videoName);
        Assert.InRange(FFmpegHelper.GetVideoDurationMilliSecond(options.targetPath), 14900, 15100);
        Assert.InRange(FFmpegHelper.GetVideoDurationMilliSecond(options.audioPath), 14900, 15100);
        Assert.Equal((240, 240), FFmpegHelper.GetVideoResolution(options.targetPath));
    }

    [Fact]
    public void CropForTwoByTwoWall()
    {
        // Two columns by two rows at 200 pixels per panel. The base, crop and mask folders must
        // exist before Crop runs.
        var options = OptionsBuilder.buildMatrixOptions(200, 200, 2, 2, media.Clip, "clip.mp4", "G65", 0);
        foreach (var dir in new[] { options.baseDire, options.matrixCropDir, options.matrixMaskDir })
        {
            FileUtils.CreateDir(dir);
        }
        var done = new List<(int, int)>();
        var transcode = new TranscodeWithFFmpegBinary();
        transcode.cropCallback += (message, o) =>
        {
            // Only each tile's final Success message is recorded. The handler throws on every
            // message, to show that Crop carries on regardless.
            if (message.State == VideoStateEnum.Cropping && message.Progress == 100 && message.CropResult == VideoStateEnum.Success)
            {
                done.Add((message.W, message.H));
            }
            // a page's handler that throws does not stop the crop
            throw new InvalidOperationException();
        };
        Assert.True(transcode.Crop(options));
        // Tiles finish row by row, left to right, recorded as (column, row).
        Assert.Equal(new[] { (1, 1), (2, 1), (1, 2), (2, 2) }, done);
        foreach (var (column, row) in done)
        {
            Assert.Equal((200, 200), FFmpegHelper.GetVideoResolution(OptionsBuilder.GetMatrixCropVideoPath(options.baseDire, column, row)));
        }
        // The full wall video takes GetMeasure's Full size for the 320x180 source, while the
        // thumbnail keeps the source size.
        var full = FFmpegHelper.GetMeasure(320, 180, 2, 2, 200);
        Assert.Equal((full.FullW, full.FullH), FFmpegHelper.GetVideoResolution(options.targetPath));
        Assert.True(FFmpegHelper.HasAudio(options.audioPath));
        Assert.Equal((320, 180), FFmpegHelper.GetVideoResolution(options.thumbnailPath));
    }

    [Fact]
    public void ExtractAudio()
    {
        var output = Path.Combine(media.Dir, "001_clip.mp3");
        Assert.True(new TranscodeWithFFmpegBinary().ExtractAudio(media.Clip, output));
        Assert.True(FFmpegHelper.HasAudio(output));
        // A source with no audio track makes extraction return false.
        Assert.False(new TranscodeWithFFmpegBinary().ExtractAudio(media.Silent, Path.Combine(media.Dir, "002_silent.mp3")));
    }

    [Fact]
    public void CancelMakesTranscodeAndCropFail()
    {
        var transcode = new TranscodeWithFFmpegBinary();
        // A crop cancel issued before anything runs does not stop the transcode below from
        // starting and reaching InProgress.
        transcode.CancelCrop();
        var options = OptionsBuilder.buildTranscodeOptions(480, 480, media.Long, "long.mp4", "P80", 0);
        FileUtils.CreateDir(options.baseDire);
        var states = new List<VideoStateEnum>();
        transcode.transCodeCallback += (state, progress, o) =>
        {
            states.Add(state);
            if (state == VideoStateEnum.InProgress)
            {
                // The cancel runs on another task, so the callback returns and the transcode sees
                // the request mid-run. The two-minute clip leaves time for this.
                Task.Run(transcode.CancelTranscode);
            }
        };
        // A cancelled transcode returns false, and its last reported state is Fail.
        Assert.False(transcode.transcode(options));
        Assert.Equal(VideoStateEnum.Fail, states.Last());

        var crop = OptionsBuilder.buildMatrixOptions(480, 480, 3, 3, media.Long, "long.mp4", "P80", 0);
        FileUtils.CreateDir(crop.matrixCropDir);
        transcode.cropCallback += (message, o) =>
        {
            if (message.State == VideoStateEnum.Transcoding)
            {
                Task.Run(transcode.CancelCrop);
            }
        };
        // A crop cancelled once it reports Transcoding returns false and leaves no tile file
        // behind.
        Assert.False(transcode.Crop(crop));
        Assert.False(File.Exists(OptionsBuilder.GetMatrixCropVideoPath(crop.baseDire, 1, 1)));
    }

    [Fact]
    public void ProbesAndThumbnail()
    {
        Assert.Equal((320, 180), FFmpegHelper.GetVideoResolution(media.Clip));
        Assert.InRange(FFmpegHelper.GetVideoDurationMilliSecond(media.Clip), 1950, 2100);
        // ffprobe prints a dot whatever the culture the program runs in
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // German culture uses a comma as the decimal separator. The finally block restores the old
        // culture so later tests are unaffected.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try { Assert.InRange(FFmpegHelper.GetVideoDurationMilliSecond(media.Clip), 1950, 2100); }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
        // A missing file gives 0 rather than an exception.
        Assert.Equal(0, FFmpegHelper.GetVideoDurationMilliSecond(Path.Combine(media.Dir, "missing.mp4")));
        Assert.True(FFmpegHelper.HasAudio(media.Clip));
        Assert.False(FFmpegHelper.HasAudio(media.Silent));
        var thumbnail = Path.Combine(media.Dir, "thumb.png");
        Assert.True(FFmpegHelper.thumbnail(media.Clip, thumbnail));
        Assert.Equal((320, 180), FFmpegHelper.GetVideoResolution(thumbnail));
    }
}

public class VideoRulesTests
{
    [Fact]
    public void MeasureAndOffsetFigures()
    {
        // Compared to three decimal places.
        Assert.Equal(70.294, FFmpegHelper.CalcOffset(240), 3);
        var one = FFmpegHelper.GetMeasure(1920, 1080, 480);
        // For one 480 device, Full is 480x480 and Stretch is a 340 square. Adaption fits 1920x1080
        // within 340, giving 340x190; a portrait source swaps this to 190x340.
        Assert.Equal((480, 480, 340, 340, 340, 190), (one.FullW, one.FullH, one.StretchW, one.StretchH, one.AdaptionW, one.AdaptionH));
        var tall = FFmpegHelper.GetMeasure(1080, 1920, 480);
        Assert.Equal((190, 340), (tall.AdaptionW, tall.AdaptionH));
        var wall = FFmpegHelper.GetMeasure(1920, 1080, 3, 2, 480);
        // For a 3x2 wall, Stretch is 3x340 by 2x340 = 1020x680. Full adds 140 on each axis, the
        // same 480 minus 340 gap as for one device.
        Assert.Equal((1160, 820, 1020, 680, 1020, 572), (wall.FullW, wall.FullH, wall.StretchW, wall.StretchH, wall.AdaptionW, wall.AdaptionH));
        var narrow = FFmpegHelper.GetMeasure(500, 1000, 3, 2, 480);
        // A tall source is bound by the 680 height, which gives 340x680.
        Assert.Equal((340, 680), (narrow.AdaptionW, narrow.AdaptionH));
    }

    [Fact]
    public void OptionsBuilderPaths()
    {
        string root = AppDomain.CurrentDomain.BaseDirectory;
        // The folder name joins the device type, the file name without its extension and the ratio
        // with "_video". Spaces are kept, and the video name swaps the extension for .mp4.
        var t = OptionsBuilder.buildTranscodeOptions(480, 480, "/in/my clip.mov", "my clip.mov", "P65", 1);
        Assert.Equal("my clip.mp4", t.videoName);
        Assert.Equal(Path.Combine(root, "video", "transcode", "P65_my clip_1_video"), t.baseDire);
        Assert.Equal(Path.Combine(t.baseDire, "video.mp4"), t.targetPath);
        Assert.Equal(Path.Combine(t.baseDire, "video.wav"), t.audioPath);
        Assert.Equal(Path.Combine("video", "transcode", "P65_my clip_1_video", "a.zip"), OptionsBuilder.TranscodeVideoRelativeZipPath(t.relativeDir, "a.zip"));
        // Matrix folders use the type, the name, columns x rows and the ratio. Tile paths put the
        // row before the column, so column 3, row 2 is 2_3.mp4. The mask folder is shared by all
        // matrix jobs.
        var m = OptionsBuilder.buildMatrixOptions(480, 480, 3, 2, "/in/clip.mp4", "clip.mp4", "G65", 2);
        Assert.Equal(Path.Combine(root, "video", "matrix", "G65_clip_3x2_2"), m.baseDire);
        Assert.Equal(Path.Combine(m.baseDire, "crop", "2_3.mp4"), OptionsBuilder.GetMatrixCropVideoPath(m.baseDire, 3, 2));
        Assert.Equal(Path.Combine(m.baseDire, "clip.wav"), m.audioPath);
        Assert.Equal(Path.Combine(m.baseDire, "clip.png"), m.thumbnailPath);
        Assert.Equal(Path.Combine(root, "video", "matrix", "mask"), m.matrixMaskDir);
        Assert.Equal("2_3.zip", OptionsBuilder.GetCropZipName(3, 2));
        // The temporary zip path is relative under video/tmp, while the download path is the same
        // location under the application base folder.
        Assert.Equal(Path.Combine("video", "tmp", "2_3.zip"), OptionsBuilder.GetVideoTmpRelativePath("2_3.zip"));
        Assert.Equal(Path.Combine(root, "video", "tmp", "2_3.zip"), OptionsBuilder.GetDownloadTmpPath("2_3.zip"));
    }
}
