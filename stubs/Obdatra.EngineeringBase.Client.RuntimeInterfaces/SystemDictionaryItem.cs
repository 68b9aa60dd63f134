// Stand-in for the host's system dictionary entry (Obdatra Engineering Base is not rebuilt here).
namespace Obdatra.EngineeringBase.Client.RuntimeInterfaces
{
    /// <summary>
    /// One entry to translate: a dictionary id and its untranslated text.
    /// </summary>
    public class SystemDictionaryItem
    {
        public SystemDictionaryItem(string id)
            : this(id, null)
        {
        }

        /// <param name="id">dictionary id; an item without one is identified by its text</param>
        /// <param name="text">untranslated text, the value until the item is translated</param>
        public SystemDictionaryItem(string id, string text)
        {
            Id = id ?? text;
            Text = text;
            TranslateValue = text ?? Id;
        }

        public string Id { get; private set; }

        /// <summary>The id as the dictionary is asked for it.</summary>
        public string MaskedId { get { return Id; } }

        public string Text { get; private set; }

        public bool IsTranslated { get; set; }

        public string TranslateValue { get; set; }
    }
}
