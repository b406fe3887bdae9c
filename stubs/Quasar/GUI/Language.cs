// Stand-in for the Quasar engine: only the members Zombie Football calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Quasar.Language
{
    /// <summary>
    /// The texts of the game, read on first use from Content/Texts.xml:
    /// <c>&lt;Texts&gt;&lt;Text key="EXIT"&gt;Exit&lt;/Text&gt;...&lt;/Texts&gt;</c>.
    /// </summary>
    public static class LanguageManager
    {
        private static readonly TextTable texts = new TextTable();

        public static TextTable Texts { get { return texts; } }
    }

    /// <summary>
    /// Text by key; a key that is not in the file gives the key itself.
    /// </summary>
    public class TextTable
    {
        private Dictionary<string, string> values;

        public string this[string key]
        {
            get
            {
                if (key == null)
                    return "";
                string value;
                if (Values.TryGetValue(key, out value))
                    return value;
                return key;
            }
        }

        private Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    values = Load();
                return values;
            }
        }

        private static Dictionary<string, string> Load()
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            string path = Path.Combine(AppContext.BaseDirectory, "Content", "Texts.xml");
            if (!File.Exists(path))
                return result;

            foreach (XElement text in XDocument.Load(path).Root.Elements("Text"))
            {
                XAttribute key = text.Attribute("key");
                if (key != null)
                    result[key.Value] = text.Value;
            }
            return result;
        }
    }

    public static class LanguageExtender
    {
        public static string Translate(this string key)
        {
            return LanguageManager.Texts[key];
        }
    }
}
