// Stand-in for the host's system dictionary interface (Obdatra Engineering Base is not rebuilt here).
using System.Collections.Generic;

namespace Obdatra.EngineeringBase.Client.RuntimeInterfaces
{
    /// <summary>
    /// Access to the host's central system dictionary.
    /// </summary>
    public interface ISystemDictionary
    {
        /// <summary>Translates each item in place (sets IsTranslated and TranslateValue where a text is known).</summary>
        void Translate(IEnumerable<SystemDictionaryItem> items);

        /// <summary>Translates one dictionary id.</summary>
        SystemDictionaryItem Translate(string id);

        /// <summary>The text of a dictionary id, or an empty string where none is known.</summary>
        string GetText(string language, string id);
    }
}
