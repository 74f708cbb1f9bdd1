using System.Diagnostics;
using Cs.Common;

namespace Cs.Common.windows
{
    public static class FwHelper
    {
        private const string RuleName = "Zalvetia";

        /// <summary>
        /// Lets the program accept connections through Windows Firewall (the devices reach its UDP
        /// and HTTP services), adding the rule once. Without administrator rights netsh fails and
        /// that is only logged.
        /// </summary>
        public static void AddFwApp(string exePath)
        {
            try
            {
                if (Netsh($"advfirewall firewall show rule name=\"{RuleName}\"") != 0)
                {
                    Netsh($"advfirewall firewall add rule name=\"{RuleName}\" dir=in action=allow program=\"{exePath}\" enable=yes");
                }
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(e);
            }
        }

        private static int Netsh(string arguments)
        {
            using var process = Process.Start(new ProcessStartInfo("netsh", arguments) { CreateNoWindow = true, UseShellExecute = false });
            process!.WaitForExit();
            return process.ExitCode;
        }
    }
}
