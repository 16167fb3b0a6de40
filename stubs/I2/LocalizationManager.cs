// Stand-in for I2.Loc.LocalizationManager (I2 Localization package): term translations from the same en/ru tables.
using System.Collections.Generic;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static string currentLanguageCode = "en";
        static Dictionary<string, string> terms;

        public static string CurrentLanguageCode
        {
            get { return currentLanguageCode; }
            set
            {
                currentLanguageCode = value == "ru" ? "ru" : "en";
                terms = null;
            }
        }

        // A term with no translation gives null.
        public static string GetTranslation(string term)
        {
            if (terms == null)
            {
                terms = SmartLocalization.LanguageFile.Load(currentLanguageCode == "ru" ? "ru-RU" : "en-US");
            }
            string value;
            return term != null && terms.TryGetValue(term, out value) ? value : null;
        }
    }
}
