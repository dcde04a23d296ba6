/*
 * Maps the device language that Unity reports to an uppercase two-letter code. One switch assigns
 * a code to each listed SystemLanguage value, and every value without a case keeps the "EN" set
 * before the switch.
 */
using UnityEngine;

namespace SolleLor
{
    public class LanguageHelper
    {
        /// <summary>
        /// Reads Application.systemLanguage on every call, so the result follows the device setting
        /// at the moment of the call.
        /// </summary>
        public static string Get2LetterISOCodeFromSystemLanguage() //ISO 639-1 
        {        
            SystemLanguage lang = Application.systemLanguage;
            // Default for any language the switch does not list; callers always get a
            // two-character uppercase string, never null or empty.
            string result = "EN";        
            switch (lang)
            {
                case SystemLanguage.Afrikaans:
                    result = "AF"; break;
                case SystemLanguage.Arabic:
                    result = "AR"; break;
                case SystemLanguage.Basque:
                    result = "EU"; break;
                case SystemLanguage.Belarusian:
                    result = "BE"; break;
                case SystemLanguage.Bulgarian:
                    result = "BG"; break;
                case SystemLanguage.Catalan:
                    result = "CA"; break;
                // Only this Chinese value has a case here; other language values with no case fall
                // back to EN.
                case SystemLanguage.Chinese:
                    result = "ZH"; break;
                case SystemLanguage.Czech:
                    result = "CS"; break;
                case SystemLanguage.Danish:
                    result = "DA"; break;
                case SystemLanguage.Dutch:
                    result = "NL"; break;
                case SystemLanguage.English:
                    result = "EN"; break;
                case SystemLanguage.Estonian:
                    result = "ET"; break;
                case SystemLanguage.Faroese:
                    result = "FO"; break;
                case SystemLanguage.Finnish:
                    result = "FI"; break;
                case SystemLanguage.French:
                    result = "FR"; break;
                case SystemLanguage.German:
                    result = "DE"; break;
                case SystemLanguage.Greek:
                    result = "EL"; break;
                case SystemLanguage.Hebrew:
                    // Hebrew returns "IW" as written, so any table keyed by this result must use
                    // that same code for Hebrew.
                    result = "IW"; break;
                case SystemLanguage.Hungarian:
                    result = "HU"; break;
                case SystemLanguage.Icelandic:
                    result = "IS"; break;
                case SystemLanguage.Indonesian:
                    // Likewise Indonesian returns "IN" as written, which keys built from these
                    // codes must match.
                    result = "IN"; break;
                case SystemLanguage.Italian:
                    result = "IT"; break;
                case SystemLanguage.Japanese:
                    result = "JA"; break;
                case SystemLanguage.Korean:
                    result = "KO"; break;
                case SystemLanguage.Latvian:
                    result = "LV"; break;
                case SystemLanguage.Lithuanian:
                    result = "LT"; break;
                case SystemLanguage.Norwegian:
                    result = "NO"; break;
                case SystemLanguage.Polish:
                    result = "PL"; break;
                case SystemLanguage.Portuguese:
                    result = "PT"; break;
                case SystemLanguage.Romanian:
                    result = "RO"; break;
                case SystemLanguage.Russian:
                    result = "RU"; break;                            
                // Serbian and Croatian share one SystemLanguage value and therefore one code.
                case SystemLanguage.SerboCroatian:
                    result = "SH"; break;
                case SystemLanguage.Slovak:
                    result = "SK"; break;
                case SystemLanguage.Slovenian:
                    result = "SL"; break;
                case SystemLanguage.Spanish:
                    result = "ES"; break;
                case SystemLanguage.Swedish:
                    result = "SV"; break;
                case SystemLanguage.Thai:
                    result = "TH"; break;
                case SystemLanguage.Turkish:
                    result = "TR"; break;
                case SystemLanguage.Ukrainian:
                    result = "UK"; break;
                // Listed explicitly, though the result equals the default.
                case SystemLanguage.Unknown:
                    result = "EN"; break;
                case SystemLanguage.Vietnamese:
                    result = "VI"; break;
            }
            // E.g. a German device yields "DE"; code comparing against lowercase keys has to
            // convert first.
            return result;        
        }
    }
}
