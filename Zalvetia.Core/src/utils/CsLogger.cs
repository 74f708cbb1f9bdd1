/*
 * Builds a default .NET generic host when LogUtils is first touched and shares one logger from its
 * factory, categorized under the empty CsLogger class.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Zalvetia.Core.utils;

class CsLogger
{
}

public static class LogUtils
{
    /// <summary>
    /// If building the host fails, the type initializer fails and every later LogUtils call throws
    /// TypeInitializationException.
    /// </summary>
    private static ILoggerFactory loggerFactory =
        Host.CreateDefaultBuilder().Build().Services.GetRequiredService<ILoggerFactory>();

    private static ILogger<CsLogger> logger = loggerFactory.CreateLogger<CsLogger>();

    public static ILogger getLogger()
    {
        return logger;
    }
}
