// Stand-in for the host's system dictionary: an in-memory dictionary that a caller fills with id -> text pairs.
using System.Collections.Generic;

namespace Obdatra.EngineeringBase.Client.RuntimeInterfaces
{
    /// <summary>
    /// In-memory system dictionary. An item is translated by its id, else by its untranslated text.
    /// </summary>
    public class SystemDictionary : ISystemDictionary
    {
        private readonly Dictionary<string, string> m_texts = new Dictionary<string, string>();

        public void Add(string id, string text)
        {
            m_texts[id] = text;
        }

        public void Translate(IEnumerable<SystemDictionaryItem> items)
        {
            foreach (SystemDictionaryItem item in items)
            {
                string text;
                if ((item.Id != null && m_texts.TryGetValue(item.Id, out text)) ||
                    (item.Text != null && m_texts.TryGetValue(item.Text, out text)))
                {
                    item.TranslateValue = text;
                    item.IsTranslated = true;
                }
            }
        }

        public SystemDictionaryItem Translate(string id)
        {
            SystemDictionaryItem item = new SystemDictionaryItem(id);
            Translate(new[] { item });
            return item;
        }

        public string GetText(string language, string id)
        {
            SystemDictionaryItem item = Translate(id);
            return item.IsTranslated ? item.TranslateValue : "";
        }
    }
}
