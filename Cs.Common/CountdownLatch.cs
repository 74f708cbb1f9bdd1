namespace Cs.Common
{
    /// <summary>
    /// Wait blocks until Signal has been called count times, or until Reset releases every waiter.
    /// Signals past zero are ignored.
    /// </summary>
    public class CountdownLatch
    {
        private readonly object gate = new object();
        private int count;

        public CountdownLatch(int count)
        {
            this.count = count;
        }

        public void Signal()
        {
            lock (gate)
            {
                if (count > 0 && --count == 0)
                {
                    Monitor.PulseAll(gate);
                }
            }
        }

        public void Wait()
        {
            lock (gate)
            {
                while (count > 0)
                {
                    Monitor.Wait(gate);
                }
            }
        }

        public void Reset()
        {
            lock (gate)
            {
                count = 0;
                Monitor.PulseAll(gate);
            }
        }
    }
}
