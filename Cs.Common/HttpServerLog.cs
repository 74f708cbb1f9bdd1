namespace Cs.Http
{
    public static class HttpServerLog
    {
        /// <summary>
        /// Stops the file server and forgets its address, as the program exits.
        /// </summary>
        public static void clearState()
        {
            HttpHelper.Stop();
        }
    }
}
