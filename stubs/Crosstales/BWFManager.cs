// Stand-in for Crosstales.BWF.BWFManager (Bad Word Filter package): whole-word, case-insensitive check, replace and mark over a small built-in word list.
using System.Text.RegularExpressions;
using Crosstales.BWF.Model;

namespace Crosstales.BWF
{
    public static class BWFManager
    {
        static readonly Regex badWords = new Regex(
            @"\b(fuck\w*|motherfuck\w*|shit\w*|bitch\w*|asshole\w*|bastard\w*|cunt\w*|dickhead\w*|whore\w*|slut\w*)\b",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        static bool Checks(ManagerMask mask)
        {
            // Only the BadWord flag of the mask has any effect here; the package also filters
            // domains, capital letters and punctuation under its other flags.
            return (mask & ManagerMask.BadWord) != 0;
        }

        public static bool Contains(string text, ManagerMask mask = ManagerMask.All)
        {
            return !string.IsNullOrEmpty(text) && Checks(mask) && badWords.IsMatch(text);
        }

        public static string ReplaceAll(string text, ManagerMask mask = ManagerMask.All)
        {
            if (string.IsNullOrEmpty(text) || !Checks(mask))
            {
                return text;
            }
            return badWords.Replace(text, m => new string('*', m.Length));
        }

        public static string Mark(string text, bool replace, string prefix, string postfix, ManagerMask mask = ManagerMask.All)
        {
            if (string.IsNullOrEmpty(text) || !Checks(mask))
            {
                return text;
            }
            return badWords.Replace(text, m => prefix + (replace ? new string('*', m.Length) : m.Value) + postfix);
        }
    }
}
