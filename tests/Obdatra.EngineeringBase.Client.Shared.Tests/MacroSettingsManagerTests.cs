/*
 * Checks MacroSettingsManager against an in-memory store that holds global templates and settings
 * plus the settings of project P1, each wrapped in a versioned ProjectSettings document. The tests
 * cover the lookup order between project and global values, grid cells, template validation by
 * version, and the error raised for a settings document that breaks the schema.
 */
using System;
using Obdatra.EngineeringBase.Client.RuntimeInterfaces;
using Obdatra.EngineeringBase.Client.Shared.MacroSettings;
using Xunit;

public class MacroSettingsManagerTests
{
    /// <summary>
    /// Wraps a body in the root element with its namespace and a Version attribute. The default is
    /// 1.0, and another version checks that an unknown one is refused.
    /// </summary>
    private static string Document(string body, string version = "1.0")
    {
        return "<ProjectSettings xmlns=\"http://schemas.vendor.example/EB/2011/02/ProjectSettings.xsd\" Version=\"" + version + "\">" + body + "</ProjectSettings>";
    }

    private const string Templates =
        "<SettingTemplates><SettingTemplate Id=\"Report\"><TextBox Id=\"Title\" Constraint=\"Mixed\"/><Grid Id=\"Columns\"/></SettingTemplate></SettingTemplates>";

    private static MacroSettingsStore Store()
    {
        MacroSettingsStore store = new MacroSettingsStore();
        store.Global.Templates.Add(new SettingsItem("1", "Report templates", Document(Templates)));
        // The global settings hold Report with Title, Landscape and a two-row Columns grid, plus
        // Export with Path. The project overrides only the Report Title.
        store.Global.Settings.Add(new SettingsItem("2", "Global settings", Document(
            "<Settings><Setting Id=\"Report\"><StringSetting Id=\"Title\" Value=\"Global title\"/><BooleanSetting Id=\"Landscape\" Value=\"true\"/>" +
            "<GridSetting Id=\"Columns\"><Row><Cell Column=\"1\" Value=\"Name\"/><Cell Column=\"2\" Value=\"40\"/></Row><Row><Cell Column=\"1\" Value=\"Type\"/></Row></GridSetting>" +
            "</Setting><Setting Id=\"Export\"><StringSetting Id=\"Path\" Value=\"C:\\reports\"/></Setting></Settings>")));
        store.Project("P1").Settings.Add(new SettingsItem("3", "Project settings", Document(
            "<Settings><Setting Id=\"Report\"><StringSetting Id=\"Title\" Value=\"Project title\"/></Setting></Settings>")));
        return store;
    }

    [Fact]
    public void AnswersFromTheProjectSettingsFirstAndTheGlobalOnesSecond()
    {
        // With project P1 the project Title wins, while Landscape and Export come from the global
        // level, and no object path manager is needed.
        MacroSettingsManager manager = new MacroSettingsManager(Store(), new SystemDictionary(), null, "P1");

        Assert.Equal("Project title", ((StringValue)manager.GetSetting("Report", "Title")).Value);
        Assert.True(((BooleanValue)manager.GetSetting("Report", "Landscape")).Value);
        Assert.Equal("C:\\reports", ((StringValue)manager.GetSetting("Export", "Path")).Value);
        // An unknown setting answers null instead of throwing.
        Assert.Null(manager.GetSetting("Export", "Missing"));
        Assert.True(manager.ContainsSetting("Report", "Title"));
        Assert.False(manager.ContainsSetting("Report", "Missing"));
        Assert.True(manager.ContainsSetting("Export", "Path"));
        Assert.False(manager.ContainsSetting("Export", "Missing"));
        // Export has settings but no SettingTemplate in the template document, yet it is expected
        // to count as a known template.
        Assert.True(manager.ContainsSettingTemplate("Export"));
        Assert.False(manager.ContainsSettingTemplate("Import"));
    }

    [Fact]
    public void ReadsAGridValueByColumnAndRow()
    {
        // Without a project id only the global level applies, so Title reads Global title.
        MacroSettingsManager manager = new MacroSettingsManager(Store(), new SystemDictionary(), null);

        GridValue grid = (GridValue)manager.GetSetting("Report", "Columns");

        // GetValue takes the column, then the row: column 2 of row 1 is 40, and a row past the
        // second gives null.
        Assert.Equal("40", grid.GetValue(2, 1).Value);
        Assert.Equal("Type", grid.GetValue(1, 2).Value);
        Assert.Null(grid.GetValue(1, 3));
        Assert.Equal("Global title", ((StringValue)manager.GetSetting("Report", "Title")).Value);
    }

    [Fact]
    public void ValidatesTemplatesAgainstTheSchemaOfTheirVersion()
    {
        Assert.True(MacroSettingsManager.IsTemplateValid(Document(Templates)));
        Assert.Equal("Report", MacroSettingsManager.GetTemplateIdFromXml(Document(Templates)));

        string broken = Document("<SettingTemplates><SettingTemplate><TextBox Id=\"Title\" Constraint=\"Any\"/></SettingTemplate></SettingTemplates>");
        Assert.False(MacroSettingsManager.IsTemplateValid(broken));
        Assert.Null(MacroSettingsManager.GetTemplateIdFromXml(broken));
        // An unknown version throws a plain Exception, since Assert.Throws does not accept derived
        // types.
        Assert.Throws<Exception>(() => MacroSettingsManager.IsTemplateValid(Document(Templates, "9.9")));
    }

    [Fact]
    public void ASettingsItemThatBreaksTheSchemaIsNamedInTheError()
    {
        MacroSettingsStore store = Store();
        // The StringSetting lacks its Value attribute. The error is expected while the manager is
        // being built, and it must name the item by its designation.
        store.Project("P2").Settings.Add(new SettingsItem("4", "Broken settings", Document("<Settings><Setting Id=\"Report\"><StringSetting Id=\"Title\"/></Setting></Settings>")));

        MacroSettingsValidationException error = Assert.Throws<MacroSettingsValidationException>(
            () => new MacroSettingsManager(store, new SystemDictionary(), null, "P2"));

        Assert.Contains("Broken settings", error.Message);
    }
}
