using System.Xml;

namespace Obdatra.EngineeringBase.Client.Shared.MacroSettings
{
    /// <summary>
    /// One value of a Setting, identified by the Id of the setting element it belongs to.
    /// </summary>
    public abstract class SettingValueBase
    {
        private string m_id;
        private XmlNode m_node;

        internal SettingValueBase(XmlNode node)
            : this(node.Attributes["Id"].Value)
        {
            m_node = node;
        }

        internal SettingValueBase(string id)
        {
            // Values made from an id alone have no node, so GetXml returns null for them.
            m_id = id;
        }

        public string Id
        {
            get { return m_id; }
        }

        internal virtual string GetXml()
        {
            return m_node == null ? null : m_node.OuterXml;
        }

        /// <summary>
        /// Creates the value of a settings node by its element name.
        /// </summary>
        internal static SettingValueBase Create(XmlNode node)
        {
            // Matched on LocalName. An unknown element throws and aborts loading the whole
            // settings item.
            switch (node.LocalName)
            {
                case "StringSetting":
                    return new StringValue(node);
                case "BooleanSetting":
                    return new BooleanValue(node);
                case "ObjectSetting":
                    return new ObjectValue(node);
                case "GUIDSetting":
                    return new GUIDValue(node);
                case "GridSetting":
                    return new GridValue(node);
                default:
                    throw new System.NotSupportedException(string.Format("{0} is not a supported setting value", node.LocalName));
            }
        }
    }

    public class StringValue : SettingValueBase
    {
        internal StringValue(XmlNode node)
            : base(node)
        {
            Value = node.Attributes["Value"].Value;
        }

        public string Value { get; private set; }
    }

    public class BooleanValue : SettingValueBase
    {
        internal BooleanValue(XmlNode node)
            : base(node)
        {
            // XmlConvert accepts only true, false, 1 and 0. Anything else, such as True, throws
            // FormatException.
            Value = XmlConvert.ToBoolean(node.Attributes["Value"].Value);
        }

        public bool Value { get; private set; }
    }

    /// <summary>
    /// Selected object: its display value and its object id.
    /// </summary>
    public class ObjectValue : SettingValueBase
    {
        internal ObjectValue(XmlNode node)
            : base(node)
        {
            Value = node.Attributes["Value"].Value;
            ObjectId = node.Attributes["ObjectId"].Value;
        }

        public string Value { get; private set; }

        public string ObjectId { get; private set; }
    }

    /// <summary>
    /// Selected GUID: its display value and the GUID.
    /// </summary>
    public class GUIDValue : ObjectValue
    {
        /// <summary>
        /// Being an ObjectValue, a GUIDValue also matches casts to ObjectValue.
        /// </summary>
        internal GUIDValue(XmlNode node)
            : base(node)
        {
        }
    }
}
