/*
 * Translates texts through the system dictionary and caches the results by item Id.
 * TranslateResourceDictionary splits a resource dictionary into plain strings and DictionaryItem
 * values, passes them to TranslateDictionaryItem and TranslateText, and writes the translated
 * strings back. Each batch method sends its items to the system dictionary in a single Translate
 * call and fills the shared m_textCache, which GetText and GetResourceDictionaryText read later.
 * m_textToIdMap links resource keys to the Id of their item, so texts can also be looked up by
 * resource key.
 */
using System.Collections;
using System.Collections.Generic;
using Obdatra.EngineeringBase.Client.RuntimeInterfaces;

namespace Obdatra.EngineeringBase.Client.Shared {
  /// <summary>
  /// Obdatra spezifische Implementierung zur Übersetzung von Bezeichnern aus dem Obdatra-Systemwörterbuch.
  /// </summary>
  public class Translate {
    /// <summary>
    /// Cache of items keyed by Id, shared by all methods. The batch methods and GetText fill it,
    /// and it is never cleared.
    /// </summary>
    Dictionary<string, SystemDictionaryItem> m_textCache = new Dictionary<string, SystemDictionaryItem>();
    /// <summary>
    /// Maps a resource key to the Id of the item that translated it. Only TranslateDictionaryItem
    /// fills it, and the first Id stored for a key is kept.
    /// </summary>
    Dictionary<string, string> m_textToIdMap = new Dictionary<string, string>();
    private ISystemDictionary m_systemDictionary;

    /// <summary>
    /// Konstructor
    /// </summary>
    /// <param name="systemDictionary">Zugriff auf das zentrale Obdatra-Systemwörterbuch</param>
    public Translate(ISystemDictionary systemDictionary) {
      m_systemDictionary = systemDictionary;
    }

    /// <summary>
    /// Entries with a non-string key, or with a value that is neither a string nor a
    /// DictionaryItem, are left untouched.
    /// </summary>
    public void TranslateResourceDictionary(IDictionary dictionary) {
      if(dictionary.Count == 0) return;

      Dictionary<string, DictionaryItem> dictionaryItems = new Dictionary<string, DictionaryItem>();
      Dictionary<string, string> texts = new Dictionary<string, string>();
      IDictionaryEnumerator enumerator = dictionary.GetEnumerator();
      while(enumerator.MoveNext()) {
        if(enumerator.Key is string) 
          if(enumerator.Value is string) 
            texts.Add((string)enumerator.Key, (string)enumerator.Value);
          else if(enumerator.Value is DictionaryItem)
            dictionaryItems.Add((string)enumerator.Key, (DictionaryItem)enumerator.Value);
      }
      // DictionaryItem values are updated in place, so only the plain strings need copying back
      // below. Running the items first also puts their Ids into the cache, where TranslateText can
      // reuse them.
      TranslateDictionaryItem(dictionaryItems);
      TranslateText(texts);
      // Overwrites the values under their original keys with the translated or unchanged strings.
      foreach(KeyValuePair<string, string> kv in texts) 
        dictionary[kv.Key] = kv.Value;
    }

    /// <summary>
    /// Uebersetzt den Inhalt eines IDictionary im Wertebereich 
    /// </summary>
    /// <param name="dictionary">Zu übersetztender Dictionary. Key wird nicht übernommen</param>
    public void TranslateDictionaryItem(IDictionary<string, DictionaryItem> dictionary) {
      List<SystemDictionaryItem> newTexts = new List<SystemDictionaryItem>();
      Dictionary<string, List<string>> newTextToRefMap = new Dictionary<string,List<string>>();
      // Groups resource keys by item Id, so an Id shared by several keys is translated once. For
      // example, keys "a" and "b" with the same Id give one item and the key list ["a", "b"].
      foreach(KeyValuePair<string, DictionaryItem> kv in dictionary) {
        SystemDictionaryItem item = new SystemDictionaryItem(kv.Value.DictionaryId, kv.Value.Text);
        if(!newTextToRefMap.ContainsKey(item.Id)) {
          newTexts.Add(item);
          List<string> keys = new List<string>();
          keys.Add(kv.Key);
          newTextToRefMap.Add(item.Id, keys);
        } else 
          newTextToRefMap[item.Id].Add(kv.Key);
      }
      // A single batch call for all items; the results are then read from IsTranslated and
      // TranslateValue on these same objects.
      m_systemDictionary.Translate(newTexts);
      foreach(SystemDictionaryItem sdi in newTexts) {
        // Items are cached even when untranslated, and an Id that is already cached keeps its
        // older item.
        if(!m_textCache.ContainsKey(sdi.Id))
          m_textCache.Add(sdi.Id, sdi);
        // Untranslated items leave the Text of their DictionaryItems unchanged.
        if(sdi.IsTranslated)
          foreach(string key in newTextToRefMap[sdi.Id]) {
            dictionary[key].Text = sdi.TranslateValue;
            if(!m_textToIdMap.ContainsKey(key))
              m_textToIdMap.Add(key, sdi.Id);
          }
      }
    }
    /// <summary>
    /// Uebersetzt den Inhalt eines IDictionary im Wertebereich 
    /// </summary>
    /// <param name="dictionary">Zu übersetztender Dictionary. Key wird nicht übernommen</param>
    public void TranslateText(IDictionary<string, string> dictionary) {
      List<SystemDictionaryItem> newTexts = new List<SystemDictionaryItem>();
      List<SystemDictionaryItem> cacheTexts = new List<SystemDictionaryItem>();
      foreach(KeyValuePair<string, string> kv in dictionary) {
        SystemDictionaryItem item = new SystemDictionaryItem(kv.Key, kv.Value);
        // A cache hit takes the cached item's place, so its text is not sent to the system
        // dictionary again.
        if(m_textCache.ContainsKey(item.Id))
          cacheTexts.Add(m_textCache[item.Id]);
        else
          newTexts.Add(item);
      }
      m_systemDictionary.Translate(newTexts);
      foreach(SystemDictionaryItem sdi in cacheTexts) {
        // Cached results are written back under the item Id.
        if(sdi.IsTranslated)
          dictionary[sdi.Id] = sdi.TranslateValue;
      }
      foreach(SystemDictionaryItem sdi in newTexts) {
        // Only translated new items are cached, so an untranslated text is sent again on the next
        // call.
        if(sdi.IsTranslated) {
          m_textCache.Add(sdi.Id, sdi);
          dictionary[sdi.Id] = sdi.TranslateValue;
        }
      }
    }

    /// <summary>
    /// Uebersetzen des DictionaryId-Parameter
    /// </summary>
    /// <param name="systemDictionaryId">Bezeichner im SystemWoerterbuch. Format: attribut._xx_xxxx.xx[.xx]</param>
    /// <returns>Uebersetzter Wert</returns>
    public string GetText(string systemDictionaryId) {
      // On a cache miss the masked Id is translated, and the returned item is cached under its own
      // Id.
      SystemDictionaryItem item = new SystemDictionaryItem(systemDictionaryId);
      if(m_textCache.ContainsKey(item.Id))
        item = m_textCache[systemDictionaryId];
      else {
        item = m_systemDictionary.Translate(item.MaskedId);
        m_textCache.Add(item.Id, item);
      }
      return item.TranslateValue;
    }

    public string GetResourceDictionaryText(string resourceKey) {
      // Looks first through the resource-key mapping, then treats the key itself as an item Id,
      // and returns null if neither matches.
      if(m_textToIdMap.ContainsKey(resourceKey)) 
        return m_textCache[m_textToIdMap[resourceKey]].TranslateValue;
      else if(m_textCache.ContainsKey(resourceKey))
        return m_textCache[resourceKey].TranslateValue;
      return null;
    }
  }
}
