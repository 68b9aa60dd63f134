using System;

namespace Obdatra.EngineeringBase.Client.Shared.MacroSettings.Elements
{
    /// <summary>
    /// Specialization for TextBox control.
    /// </summary>
    public class TextBox : SettingElementLength
    {
        /// <summary> Defines constraint types for the settings textbox. </summary>
        public enum TextBoxConstraint
        {
            /// <summary> default (unset) </summary>
            Undefined,
            /// <summary> accepting any character </summary>
            Mixed,
            /// <summary> accepting alphanumerical characters only </summary>
            Alpha,
            /// <summary> accepting numerical characters only </summary>
            Numeric
        }

        /// <summary>Constraint type.</summary>
        private TextBoxConstraint m_constraint;
        private bool m_multiLine;
        private int? m_height;
        /// <summary>
        /// Reads the element's XML attributes; an absent attribute keeps its default: Constraint
        /// Undefined, MultiLine false, Height null.
        /// </summary>
        internal TextBox(System.Xml.XmlNode node)
            : base(node)
        {
            MultiLine = false;
            Height = null;
            System.Xml.XmlAttribute attr = node.Attributes["Constraint"];
            bool multiLine;
            int height;
            if (attr != null)
            {
                // Matching is exact and case-sensitive, so "alpha" throws like any other unknown
                // value.
                switch (attr.Value)
                {
                    case "Alpha":
                        Constraint = TextBoxConstraint.Alpha;
                        break;

                    case "Numeric":
                        Constraint = TextBoxConstraint.Numeric;
                        break;

                    case "Mixed":
                        Constraint = TextBoxConstraint.Mixed;
                        break;

                    default:
                        throw new System.NotSupportedException(string.Format("{0} is not a supported constraint", attr.Value));
                }
            }
            attr = node.Attributes["MultiLine"];
            if (attr != null)
            {
                // Text that is not a boolean is ignored and MultiLine stays false; "TRUE" and
                // "true" both parse.
                if (bool.TryParse(attr.Value, out multiLine))
                    MultiLine = multiLine;
            }
            attr = node.Attributes["Height"];
            if (attr != null)
            {
                // A non-integer such as "12px" is ignored and Height stays null.
                if (int.TryParse(attr.Value, out height))
                    Height = height;
            }
        }

        /// <summary>
        /// The constraint type to be applied
        /// </summary>
        public TextBoxConstraint Constraint
        {
            get { return m_constraint; }
            set { m_constraint = value; }
        }

        /// <summary>
        /// Multiline (rich text)
        /// </summary>
        public bool MultiLine
        {
            get { return m_multiLine; }
            set { m_multiLine = value; }
        }
        /// <summary>
        /// In characters
        /// </summary>
        public int? Height
        {
            get { return m_height; }
            set { m_height = value; }
        }
    }
}
