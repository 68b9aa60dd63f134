using System.Collections.Generic;
using System.Xml;
using Obdatra.EngineeringBase.Client.Shared.MacroSettings.Elements;

namespace Obdatra.EngineeringBase.Client.Shared.MacroSettings
{
    /// <summary>
    /// A setting template (SettingTemplate node): the setting elements whose values a Setting of the same Id holds.
    /// </summary>
    public class Template
    {
        private List<SettingElement> m_elements = new List<SettingElement>();

        internal Template(XmlNode node, bool idOnly)
        {
            Id = node.Attributes["Id"].Value;
            // Reading ids only skips SettingElement.Create, so element names it does not support
            // cannot throw here.
            if (idOnly) return;
            foreach (XmlNode elementNode in node.ChildNodes)
            {
                if (elementNode.NodeType == XmlNodeType.Element)
                    m_elements.Add(SettingElement.Create(elementNode));
            }
        }

        public string Id { get; private set; }

        /// <summary>Object id of the settings item that holds the template's Setting.</summary>
        public string SettingRefId { get; set; }

        public IEnumerable<SettingElement> AllSettingElements
        {
            get { return m_elements; }
        }
    }

    /// <summary>
    /// The setting templates by their Id; a template read later replaces one of the same Id.
    /// </summary>
    public class TemplatesCollection
    {
        private Dictionary<string, Template> m_templates = new Dictionary<string, Template>();

        public IEnumerable<Template> Templates
        {
            get { return m_templates.Values; }
        }

        /// <param name="node">SettingTemplates node</param>
        /// <param name="refId">object id of the settings item the templates come from</param>
        /// <param name="idOnly">read only the templates' ids, not their setting elements</param>
        internal void AddTemplates(XmlNode node, string refId, bool idOnly)
        {
            // Relies on the static namespace manager that LoadXml sets, which maps ns to the
            // ProjectSettings namespace.
            foreach (XmlNode templateNode in node.SelectNodes("ns:SettingTemplate", MacroSettingsManager.XmlNsManager))
            {
                Template template = new Template(templateNode, idOnly);
                // A later template with the same Id replaces the earlier one, so project templates
                // override global ones of that Id.
                m_templates[template.Id] = template;
            }
        }
    }
}
