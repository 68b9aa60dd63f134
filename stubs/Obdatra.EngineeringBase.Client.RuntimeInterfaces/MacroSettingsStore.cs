// Stand-in for the host's macro settings store: in memory, filled by the caller with global and per-project items.
using System.Collections.Generic;

namespace Obdatra.EngineeringBase.Client.RuntimeInterfaces
{
    public class MacroSettingsStore : IMacroSettings
    {
        private readonly Dictionary<string, MacroSettingsContent> m_projects = new Dictionary<string, MacroSettingsContent>();

        public MacroSettingsContent Global { get; } = new MacroSettingsContent();

        /// <summary>The settings of a project, created empty the first time.</summary>
        public MacroSettingsContent Project(string projectId)
        {
            MacroSettingsContent content;
            if (!m_projects.TryGetValue(projectId, out content))
            {
                content = new MacroSettingsContent();
                m_projects.Add(projectId, content);
            }
            return content;
        }

        public MacroSettingsContent GetGlobalSettings()
        {
            return Global;
        }

        public MacroSettingsContent GetProjectSettings(string projectId)
        {
            return Project(projectId);
        }
    }
}
