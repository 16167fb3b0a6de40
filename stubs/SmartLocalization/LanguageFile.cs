// Stand-in for the language data of SmartLocalization / I2 Localization: reads Localization/<code>.txt key=value tables shipped beside the build.
using System;
using System.Collections.Generic;
using System.IO;

namespace SmartLocalization
{
    internal static class LanguageFile
    {
        public static Dictionary<string, string> Load(string languageCode)
        {
            Dictionary<string, string> table = new Dictionary<string, string>();
            string path = Path.Combine(AppContext.BaseDirectory, "Localization", languageCode + ".txt");
            if (!File.Exists(path))
            {
                return table;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                int eq = line.IndexOf('=');
                if (eq <= 0 || line.StartsWith("#"))
                {
                    continue;
                }
                table[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
            }
            return table;
        }
    }
}
