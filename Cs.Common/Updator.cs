/*
 * Checks for an update, downloads the installer and starts it. IsCanUpdate fetches and flattens
 * the update JSON on the caller's thread. AsyncDowload streams the file into the temp folder on a
 * pool task and raises DownloadEvent from that task, not from the caller's thread. ExcuteUpdate
 * then runs the file that the last completed download left in installer. All requests share one
 * HttpClient.
 */
using Cs.Common;
using System.Diagnostics;
using System.Net;
using System.Text.Json.Nodes;

namespace Cs.Update
{
    public enum UpdateStatus
    {
        downloading,
        download_timeout,
        download_failed,
        download_completed
    }

    public delegate void DownloadEventHandler(UpdateStatus status, int? progress);

    public interface IUpdator
    {
        event DownloadEventHandler DownloadEvent;

        Dictionary<string, string> IsCanUpdate(string url);

        void AsyncDowload(string url);

        void CancelAsync();

        void ExcuteUpdate();
    }

    /// <summary>
    /// Reads the update information, downloads the installer with progress, and runs it.
    /// </summary>
    public class Updator : IUpdator
    {
        /// <summary>
        /// One client for every instance and call. Its timeout surfaces as a TaskCanceledException
        /// that the catches below translate.
        /// </summary>
        private static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// Replaced by each AsyncDowload, so CancelAsync reaches only the latest download.
        /// </summary>
        private CancellationTokenSource? cancel;
        /// <summary>
        /// Set only once a download completes; until then ExcuteUpdate does nothing.
        /// </summary>
        private string? installer;

        public event DownloadEventHandler DownloadEvent;

        /// <summary>
        /// The update information, a flat JSON object read as texts (versionCode, versionName,
        /// comment_{language}, url_win64); a WebException when it can't be fetched.
        /// </summary>
        public Dictionary<string, string> IsCanUpdate(string url)
        {
            string json;
            try
            {
                // Blocks the calling thread until the body arrives or the client's timeout
                // elapses.
                json = http.GetStringAsync(url).GetAwaiter().GetResult();
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                // A failed request and a timeout both reach the caller as a WebException.
                throw new WebException(e.Message, e);
            }
            // Each value becomes its ToString text, so the number 12 becomes "12" and a nested
            // object becomes its JSON text. A JSON null value gives a null entry, and a body of
            // literal null gives a null dictionary. A body that is not an object throws.
            return JsonNode.Parse(json)?.AsObject().ToDictionary(pair => pair.Key, pair => pair.Value?.ToString());
        }

        /// <summary>
        /// Downloads the installer into the temp folder in the background, reporting each new
        /// percentage; CancelAsync stops it without a report.
        /// </summary>
        public void AsyncDowload(string url)
        {
            cancel = new CancellationTokenSource();
            // Copied before the task starts, so the catch filters test this download's token even
            // if a later call replaces the field.
            var token = cancel.Token;
            Task.Run(async () =>
            {
                try
                {
                    // ResponseHeadersRead returns as soon as the headers arrive, so the body
                    // streams to disk instead of being buffered whole.
                    using var response = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, token);
                    response.EnsureSuccessStatusCode();
                    long? total = response.Content.Headers.ContentLength;
                    // Named after the URL's last path segment, so ".../files/setup.exe" becomes
                    // setup.exe in the temp folder. An existing file of that name is overwritten.
                    string path = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(url).LocalPath));
                    await using (var source = await response.Content.ReadAsStreamAsync(token))
                    await using (var target = File.Create(path))
                    {
                        var buffer = new byte[81920];
                        long done = 0;
                        int read, reported = -1;
                        while ((read = await source.ReadAsync(buffer, token)) > 0)
                        {
                            await target.WriteAsync(buffer.AsMemory(0, read), token);
                            done += read;
                            // Without a Content-Length, or with a length of 0, every report is 0.
                            // For example, 40,960 bytes done of 81,920 gives 50.
                            int percent = total > 0 ? (int)(done * 100 / total) : 0;
                            // Raises an event only when the whole percentage changes, so a
                            // download reports at most 101 progress events however many reads it
                            // takes.
                            if (percent != reported)
                            {
                                reported = percent;
                                DownloadEvent?.Invoke(UpdateStatus.downloading, percent);
                            }
                        }
                    }
                    installer = path;
                    DownloadEvent?.Invoke(UpdateStatus.download_completed, 100);
                }
                catch (OperationCanceledException) when (!token.IsCancellationRequested)
                {
                    // The token is not cancelled, so this cancellation comes from the client's
                    // timeout. After CancelAsync, both filters are false and the exception ends
                    // the task with no report.
                    DownloadEvent?.Invoke(UpdateStatus.download_timeout, null);
                }
                catch (Exception e) when (!token.IsCancellationRequested)
                {
                    LogHelper.WriteLog(e);
                    // Any other error, including a bad status from EnsureSuccessStatusCode, is
                    // logged and reported as download_failed.
                    DownloadEvent?.Invoke(UpdateStatus.download_failed, null);
                }
            });
        }

        public void CancelAsync()
        {
            cancel?.Cancel();
        }

        /// <summary>
        /// Starts the downloaded installer.
        /// </summary>
        public void ExcuteUpdate()
        {
            if (installer != null)
            {
                // UseShellExecute lets the operating system open the file by its type.
                Process.Start(new ProcessStartInfo(installer) { UseShellExecute = true });
            }
        }
    }
}
