using System.Diagnostics;
using System.IO.Compression;

namespace Cs.Common
{
    public static class FileUtils
    {
        /// <summary>
        /// Writes zipPath anew with each file as a flat entry; a missing file throws.
        /// </summary>
        public static void ZipArchive(string zipPath, params string[] files)
        {
            File.Delete(zipPath);
            using var zip = ZipFile.Open(zipPath, ZipArchiveMode.Create);
            foreach (var file in files)
            {
                zip.CreateEntryFromFile(file, Path.GetFileName(file));
            }
        }

        public static long GetFizeSize(string path)
        {
            return new FileInfo(path).Length;
        }

        /// <summary>
        /// Deletes everything inside dir and keeps dir itself.
        /// </summary>
        public static void ClearDirectory(string dir)
        {
            var directory = new DirectoryInfo(dir);
            if (!directory.Exists)
            {
                return;
            }
            foreach (var file in directory.GetFiles())
            {
                file.Delete();
            }
            foreach (var sub in directory.GetDirectories())
            {
                sub.Delete(true);
            }
        }

        public static void CreateDir(string dir)
        {
            Directory.CreateDirectory(dir);
        }

        public static string[] GetFiles(string dir, string pattern)
        {
            return Directory.Exists(dir) ? Directory.GetFiles(dir, pattern) : new string[0];
        }

        public static string GetTempDir()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "Zalvetia")).FullName;
        }

        /// <summary>
        /// Shows the folder in the system's file browser.
        /// </summary>
        public static void OpenFolder(string dir)
        {
            CreateDir(dir);
            Process.Start(new ProcessStartInfo(dir) { UseShellExecute = true });
        }

        public static string GetAppDomainBaseDire()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        public static string GetFFmpegPath()
        {
            return FindProgram("ffmpeg");
        }

        public static string GetFFprobePath()
        {
            return FindProgram("ffprobe");
        }

        /// <summary>
        /// The program beside the application, else the first on the PATH, else its bare name.
        /// </summary>
        private static string FindProgram(string name)
        {
            string file = OperatingSystem.IsWindows() ? name + ".exe" : name;
            return new[] { GetAppDomainBaseDire() }
                .Concat((Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator))
                .Select(dir => Path.Combine(dir, file))
                .FirstOrDefault(File.Exists) ?? file;
        }
    }
}
