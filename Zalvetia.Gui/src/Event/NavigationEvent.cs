namespace Zalvetia.Gui.Event
{
    /// <summary>
    /// A page tells the main window it is shown, by the resource key of its title.
    /// </summary>
    public static class NavigationEvent
    {
        public static event Action<string> NavigationEventDelegate;

        public static void PostNavigation(string key)
        {
            NavigationEventDelegate?.Invoke(key);
        }
    }
}
