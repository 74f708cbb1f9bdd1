/*
 * Queues an action on a thread-pool thread without waiting for it.
 */
namespace Cs.Common
{
    public static class ThreadPoolUtils
    {
        public static void execut(Action action)
        {
            ThreadPool.QueueUserWorkItem(_ => action());
        }
    }
}
