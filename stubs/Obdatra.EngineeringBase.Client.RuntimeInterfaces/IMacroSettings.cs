// Stand-in for the host's macro settings store interface (Obdatra Engineering Base is not rebuilt here).
namespace Obdatra.EngineeringBase.Client.RuntimeInterfaces
{
    /// <summary>
    /// The host's store of macro settings: the database-wide ones and those of each project.
    /// </summary>
    public interface IMacroSettings
    {
        MacroSettingsContent GetGlobalSettings();

        MacroSettingsContent GetProjectSettings(string projectId);
    }

    /// <summary>
    /// Resolves object paths for the macro settings (nothing of it is called here).
    /// </summary>
    public interface IObjectPathManager
    {
    }
}
