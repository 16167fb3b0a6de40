// Stand-in for SmartLocalization.LanguageManager (SmartLocalization package): text by key from the en-US / ru-RU tables.
using System.Collections.Generic;

namespace SmartLocalization
{
    public class LanguageManager
    {
        static LanguageManager instance;

        Dictionary<string, string> texts = new Dictionary<string, string>();

        public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LanguageManager();
                    instance.ChangeLanguage("en-US");
                }
                return instance;
            }
        }

        public void ChangeLanguage(string languageCode)
        {
            // Any code but ru-RU loads en-US here, while the package loads the language asked for.
            CurrentlyLoadedCulture = languageCode == "ru-RU"
                ? new SmartCultureInfo("ru-RU", "Russian", "Русский")
                : new SmartCultureInfo("en-US", "English", "English");
            texts = LanguageFile.Load(CurrentlyLoadedCulture.languageCode);
        }

        // A missing key gives null, as the package does.
        public string GetTextValue(string key)
        {
            string value;
            return key != null && texts.TryGetValue(key, out value) ? value : null;
        }

        public bool HasKey(string key)
        {
            return key != null && texts.ContainsKey(key);
        }
    }
}
