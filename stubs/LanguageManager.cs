/*
 * Stand-in for the CMS host's translations: reads every language XML file in the lang folder under
 * the application's base directory. A key such as /a/b is the element path a/b under a language's
 * element, <languages><language id="en"><a><b>text</b></a></language></languages>.
 */
using System.Globalization;
using System.IO;
using System.Xml;

namespace EPiServer.Core
{
    public class LanguageManager
    {
        private static LanguageManager instance;
        private readonly XmlDocument languages = new XmlDocument();

        private LanguageManager(string folder)
        {
            languages.AppendChild(languages.CreateElement("languages"));
            foreach (var file in Directory.GetFiles(folder, "*.xml"))
            {
                var document = new XmlDocument();
                document.Load(file);
                foreach (XmlNode language in document.SelectNodes("/languages/language"))
                    languages.DocumentElement.AppendChild(languages.ImportNode(language, true));
            }
        }

        public static LanguageManager Instance
        {
            get { return instance ?? (instance = new LanguageManager(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "lang"))); }
        }

        /// <summary>The text in the current UI language, or null where that language lacks the key.</summary>
        public string TranslateRaw(string key)
        {
            return Translate(key, CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
        }

        public string Translate(string key, string language)
        {
            var node = languages.SelectSingleNode(string.Format("/languages/language[@id='{0}']{1}", language, key));
            return node == null ? null : node.InnerText;
        }
    }
}
