/*
 * Starts Timers and keeps each one in a static set so it stays referenced and is not collected
 * while it should still fire. A cancel, or the single firing of a one-shot, drops it from the set.
 */
using System.Collections.Concurrent;

namespace Cs.Common
{
    /// <summary>
    /// Timers that stay alive until cancelled, or until a one-shot (period 0) has run.
    /// </summary>
    public static class ScheduleExecutor
    {
        private static readonly ConcurrentDictionary<Timer, bool> timers = new ConcurrentDictionary<Timer, bool>();

        public static Timer execute(TimerCallback callback, object? state, long dueTime, long period)
        {
            Timer? timer = null;
            // Created stopped, so it is in the set before it can first fire. Otherwise a one-shot
            // with dueTime 0 could remove itself before being added, and would then stay in the
            // set for good.
            timer = new Timer(s =>
            {
                if (period == 0)
                {
                    timers.TryRemove(timer!, out _);
                }
                callback(s);
            }, state, Timeout.Infinite, Timeout.Infinite);
            timers[timer] = true;
            // A period of 0 fires once: the timer's own period becomes Timeout.Infinite.
            timer.Change(dueTime, period == 0 ? Timeout.Infinite : period);
            return timer;
        }

        public static void cancel(Timer? timer)
        {
            if (timer != null)
            {
                timers.TryRemove(timer, out _);
                timer.Dispose();
            }
        }
    }
}
