using System.Xml;

namespace Obdatra.EngineeringBase.Client.Shared.MacroSettings.Elements
{
    /// <summary>
    /// One element of a setting template; its Id names the value in a Setting.
    /// </summary>
    public abstract class SettingElement
    {
        internal SettingElement(XmlNode node)
        {
            // A missing Id attribute throws NullReferenceException, because the attribute indexer
            // yields null for it.
            Id = node.Attributes["Id"].Value;
        }

        public string Id { get; private set; }

        /// <summary>
        /// Creates the setting element of a template node by its element name.
        /// </summary>
        internal static SettingElement Create(XmlNode node)
        {
            // Matched on LocalName, so the prefix is ignored. Any other element name throws, and
            // the whole template then fails to load.
            switch (node.LocalName)
            {
                case "TextBox":
                    return new TextBox(node);
                case "ObjectItemSelect":
                    return new ObjectItemSelect(node);
                case "GUIDSelect":
                    return new GUIDSelect(node);
                case "Grid":
                    return new Grid(node);
                default:
                    throw new System.NotSupportedException(string.Format("{0} is not a supported setting element", node.LocalName));
            }
        }
    }

    /// <summary>
    /// Setting element that holds its value as text.
    /// </summary>
    public abstract class SettingElementStandard : SettingElement
    {
        internal SettingElementStandard(XmlNode node)
            : base(node)
        {
        }

        public string Value { get; private set; }

        /// <summary>
        /// Stays null until MacroSettingsManager finds a matching value for this element's Id.
        /// </summary>
        internal void SetValue(string value)
        {
            Value = value;
        }
    }

    /// <summary>
    /// Setting element whose text has a length (base of TextBox).
    /// </summary>
    public abstract class SettingElementLength : SettingElementStandard
    {
        internal SettingElementLength(XmlNode node)
            : base(node)
        {
        }
    }

    /// <summary>
    /// Selection of an object: its display value and its object id.
    /// </summary>
    public class ObjectItemSelect : SettingElementStandard
    {
        internal ObjectItemSelect(XmlNode node)
            : base(node)
        {
        }

        public string ValueId { get; private set; }

        /// <summary>
        /// Set together with Value from the same ObjectValue. Both stay null when the setting holds
        /// no such value.
        /// </summary>
        internal void SetValueId(string valueId)
        {
            ValueId = valueId;
        }
    }

    /// <summary>
    /// Selection of a GUID: its display value and the GUID.
    /// </summary>
    public class GUIDSelect : SettingElementStandard
    {
        internal GUIDSelect(XmlNode node)
            : base(node)
        {
        }

        public string ValueId { get; private set; }

        internal void SetValueId(string valueId)
        {
            ValueId = valueId;
        }
    }
}
