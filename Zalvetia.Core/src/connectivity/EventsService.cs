namespace Zalvetia.Core.connectivity
{
    /// <summary>
    /// Device list events. OnDeviceScan is raised off the caller's thread, since its listeners
    /// rebuild the list on the UI thread.
    /// </summary>
    public static class EventsService
    {
        /// <summary>
        /// A device was found, came online or went offline, or the pool was refreshed.
        /// </summary>
        public static event Action? OnDeviceScan;

        /// <summary>
        /// The pool was refreshed and the network is to be scanned again.
        /// </summary>
        public static event Action? OnDeviceRefresh;

        public static void PostDeviceRefresh()
        {
            OnDeviceRefresh?.Invoke();
            PostDeviceScan();
        }

        public static void onDeviceOnline(Device device)
        {
            PostDeviceScan();
        }

        public static void onDeviceOffline(Device device)
        {
            PostDeviceScan();
        }

        internal static void PostDeviceScan()
        {
            Task.Run(() => OnDeviceScan?.Invoke());
        }
    }
}
