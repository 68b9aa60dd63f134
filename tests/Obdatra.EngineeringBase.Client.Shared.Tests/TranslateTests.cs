/*
 * Checks that Translate replaces resource entries and single lookups with the texts of a filled
 * SystemDictionary.
 */
using System.Collections;
using Obdatra.EngineeringBase.Client.RuntimeInterfaces;
using Obdatra.EngineeringBase.Client.Shared;
using Xunit;

public class TranslateTests
{
    private static SystemDictionary German()
    {
        SystemDictionary dictionary = new SystemDictionary();
        dictionary.Add("<10:100>", "Optionen");
        dictionary.Add("Cancel", "Abbrechen");
        dictionary.Add("Help", "Hilfe");
        return dictionary;
    }

    [Fact]
    public void TranslatesDictionaryItemsByIdOrTextAndPlainStrings()
    {
        Hashtable resources = new Hashtable();
        // An item with an id is found by that id, and items without one are looked up by their
        // text. A plain string value is replaced in the table itself.
        resources["LOC_Options"] = new DictionaryItem("<10:100>", "Options");
        resources["LOC_Cancel"] = new DictionaryItem { Text = "Cancel" };
        resources["LOC_Unknown"] = new DictionaryItem { Text = "Unknown" };
        resources["LOC_Help"] = "Help";
        Translate translate = new Translate(German());

        translate.TranslateResourceDictionary(resources);

        Assert.Equal("Optionen", ((DictionaryItem)resources["LOC_Options"]).Text);
        Assert.Equal("Abbrechen", ((DictionaryItem)resources["LOC_Cancel"]).Text);
        Assert.Equal("Unknown", ((DictionaryItem)resources["LOC_Unknown"]).Text);
        Assert.Equal("Hilfe", resources["LOC_Help"]);
        Assert.Equal("Optionen", translate.GetResourceDictionaryText("LOC_Options"));
        // An entry without a translation gives null here, while GetText below hands back the
        // unknown id itself.
        Assert.Null(translate.GetResourceDictionaryText("LOC_Unknown"));
    }

    [Fact]
    public void GetTextTranslatesAnIdAndAnswersFromItsCacheTheSecondTime()
    {
        Translate translate = new Translate(German());

        Assert.Equal("Optionen", translate.GetText("<10:100>"));
        // The second call is expected to come from the cache, and the test checks that it answers
        // the same.
        Assert.Equal("Optionen", translate.GetText("<10:100>"));
        Assert.Equal("<10:999>", translate.GetText("<10:999>"));
    }
}
