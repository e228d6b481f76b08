/*
 * Returns the raw translation of a key in the current language, falling back to the English
 * translation when that is null or empty.
 */
using EPiServer.Core;

namespace EPiServerXFormSearchGadget.Models {
    public static class LanguageHelper {
        public static string Translate(string key) {     
            string value = LanguageManager.Instance.TranslateRaw(key);

            if (string.IsNullOrEmpty(value)) {
                value = LanguageManager.Instance.Translate(key, "en");
            }

            return value;
        }
    }
}
