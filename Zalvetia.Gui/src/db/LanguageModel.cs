namespace Zalvetia.Gui.db
{
    /// <summary>
    /// The language chosen in the main window; one row, Id 1.
    /// </summary>
    public class LanguageModel
    {
        public int Id { get; set; }

        public string? CurrentLanguage { get; set; }

        public string? Comment { get; set; }
    }
}
