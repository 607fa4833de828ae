// Stands in for I2 Localization (I2.Loc): no language source ships, so a term translates to itself;
// the current language is kept.
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        public static string CurrentLanguage = "English";
        public static string CurrentLanguageCode = "en";

        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null)
        {
            return Term;
        }

        public static string GetTermTranslation(string Term)
        {
            return Term;
        }
    }

    public class LocalizationParamsManager : MonoBehaviour
    {
    }
}
