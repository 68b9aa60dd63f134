using System.Collections.Generic;
using System.Xml;

namespace Obdatra.EngineeringBase.Client.Shared.MacroSettings
{
    /// <summary>
    /// The values of one setting template (Setting node, its Id is the template's Id).
    /// </summary>
    public class Setting
    {
        private Dictionary<string, SettingValueBase> m_values = new Dictionary<string, SettingValueBase>();

        internal Setting(XmlNode node)
        {
            Id = node.Attributes["Id"].Value;
            foreach (XmlNode valueNode in node.ChildNodes)
            {
                if (valueNode.NodeType != XmlNodeType.Element) continue;
                SettingValueBase value = SettingValueBase.Create(valueNode);
                // A repeated value Id keeps the last node. An unknown element name throws
                // NotSupportedException.
                m_values[value.Id] = value;
            }
        }

        public string Id { get; private set; }

        /// <summary>Object id of the settings item the setting was read from.</summary>
        public string RefId { get; set; }

        public bool ContainsKey(string valueId)
        {
            return m_values.ContainsKey(valueId);
        }

        /// <summary>The value of a setting element, or null.</summary>
        public SettingValueBase this[string valueId]
        {
            get
            {
                SettingValueBase value;
                // A missing id leaves null, so callers test for null rather than catch an
                // exception.
                m_values.TryGetValue(valueId, out value);
                return value;
            }
        }
    }
}
