using System;
using System.Collections.Generic;

namespace Obdatra.EngineeringBase.Client.Shared.MacroSettings
{
    /// <summary>
    /// The XML schemas of the ProjectSettings versions, embedded in this assembly.
    /// </summary>
    internal static class SettingsSchemaVersions
    {
        /// <summary>
        /// Keys are compared exactly. 1.0 is known, while 1 or an absent Version (empty string) is
        /// not, and IsValid then throws.
        /// </summary>
        private static readonly Dictionary<string, string> s_schemas = new Dictionary<string, string>
        {
            { "1.0", "Obdatra.EngineeringBase.Client.Shared.MacroSettings.ProjectSettings.xsd" }
        };

        /// <summary>The manifest resource name of the schema for a ProjectSettings Version.</summary>
        internal static bool GetSchema(string version, out string schema)
        {
            return s_schemas.TryGetValue(version, out schema);
        }
    }

    /// <summary>
    /// A settings item of the host does not match its schema.
    /// </summary>
    public class MacroSettingsValidationException : Exception
    {
        /// <summary>
        /// The validation errors are joined with single spaces into one message.
        /// </summary>
        public MacroSettingsValidationException(string designation, string oid, IEnumerable<string> validationErrors)
            : base(string.Format("Settings '{0}' ({1}) are not valid: {2}", designation, oid, string.Join(" ", validationErrors)))
        {
        }
    }
}
