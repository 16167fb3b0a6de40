// Stand-in for I2.Loc.LocalizedString (I2 Localization package): a term that reads as its translation in the current language.
namespace I2.Loc
{
    public struct LocalizedString
    {
        public string mTerm;

        public static implicit operator LocalizedString(string term)
        {
            LocalizedString s = new LocalizedString();
            s.mTerm = term;
            return s;
        }

        public static implicit operator string(LocalizedString s)
        {
            return s.ToString();
        }

        public override string ToString()
        {
            return LocalizationManager.GetTranslation(mTerm);
        }
    }
}
