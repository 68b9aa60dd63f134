// Stand-in for the host's macro settings content (Obdatra Engineering Base is not rebuilt here).
using System.Collections.Generic;

namespace Obdatra.EngineeringBase.Client.RuntimeInterfaces
{
    /// <summary>
    /// The settings items of one level (global or project): template documents and settings documents.
    /// </summary>
    public class MacroSettingsContent
    {
        public List<SettingsItem> Templates { get; } = new List<SettingsItem>();

        public List<SettingsItem> Settings { get; } = new List<SettingsItem>();
    }

    /// <summary>
    /// One settings object of the host: its XML content, object id and designation.
    /// </summary>
    public class SettingsItem
    {
        public SettingsItem(string oid, string designation, string content)
        {
            OID = oid;
            Designation = designation;
            Content = content;
        }

        public string OID { get; private set; }

        public string Designation { get; private set; }

        public string Content { get; private set; }
    }
}
