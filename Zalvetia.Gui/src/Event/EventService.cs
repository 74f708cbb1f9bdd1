namespace Zalvetia.Gui.Event
{
    /// <summary>
    /// The main window tells the pages a new language is loaded.
    /// </summary>
    public static class EventService
    {
        public static event Action LanguageChangeEvent;

        public static void PostLanguageChange()
        {
            LanguageChangeEvent?.Invoke();
        }
    }
}
