namespace Cs.Common
{
    public static class DateUtils
    {
        public const string Format_mm_ss = "mm:ss";

        /// <summary>
        /// Formats a duration in milliseconds, e.g. 65000 with Format_mm_ss gives "01:05".
        /// </summary>
        public static string FormatTime(long value, string format)
        {
            return DateTime.MinValue.AddMilliseconds(value).ToString(format);
        }
    }
}
