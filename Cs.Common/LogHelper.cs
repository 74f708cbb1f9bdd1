/*
 * Keeps one logger named "Cs.Common", taken from the services of a default generic host that is
 * built when the class is first used. Exceptions are logged as errors with their message, and
 * texts as information.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Cs.Common
{
    /// <summary>
    /// One shared logger, built from a default host like Zalvetia.Core's LogUtils.
    /// </summary>
    public static class LogHelper
    {
        private static readonly ILogger logger = Host.CreateDefaultBuilder().Build().Services
            .GetRequiredService<ILoggerFactory>().CreateLogger("Cs.Common");

        public static ILogger getLogger()
        {
            return logger;
        }

        public static void WriteLog(Exception? ex)
        {
            // A null exception logs nothing.
            if (ex != null)
            {
                logger.LogError(ex, ex.Message);
            }
        }

        public static void WriteLog(string message)
        {
            logger.LogInformation(message);
        }
    }
}
