using System.Globalization;
using System.Windows;

namespace Zalvetia.Gui.helper
{
    /// <summary>
    /// The languages the main window offers, each a string dictionary under resources/lang.
    /// </summary>
    public static class LanguageHelper
    {
        /// <summary>
        /// The name shown in the language box (and stored) → the language's short name.
        /// </summary>
        public static readonly Dictionary<string, string> languageDic = new Dictionary<string, string>
        {
            { "English", "en" },
            { "简体中文", "zh" }
        };

        private const string LanguageFolder = "resources/lang/";

        /// <summary>
        /// Puts the language's dictionary in place of the one loaded before.
        /// </summary>
        public static void LoadLanguage(string key)
        {
            var dictionaries = Application.Current.Resources.MergedDictionaries;
            foreach (var loaded in dictionaries.Where(d => d.Source?.OriginalString.Contains(LanguageFolder) == true).ToList())
            {
                dictionaries.Remove(loaded);
            }
            dictionaries.Add(new ResourceDictionary
            {
                Source = new Uri($"pack://application:,,,/src/{LanguageFolder}{GetCurrentLanguageName(key)}.xaml")
            });
        }

        /// <summary>
        /// The short name, as the update information names its comments ("comment_en").
        /// </summary>
        public static string GetCurrentLanguageName(string key)
        {
            return languageDic[key];
        }

        public static string GetSystemLanguageKey()
        {
            string name = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            return languageDic.FirstOrDefault(pair => pair.Value == name, languageDic.First()).Key;
        }
    }
}
