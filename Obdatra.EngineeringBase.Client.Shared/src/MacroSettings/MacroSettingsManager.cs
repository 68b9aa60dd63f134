/*
 * Loads macro setting templates and stored values from XML blobs supplied by IMacroSettings,
 * validates each blob against an embedded schema picked by its Version attribute, and pushes the
 * stored values into the matching template elements. A project-level manager first builds a global
 * manager, shares its template collection and falls back to it whenever a value is not found
 * locally. Much of the state is static and shared by every instance: the XPath namespace manager,
 * the object path manager, the validation error list and the SystemTexts translation cache.
 * LoadXml must run on a document before any XPath query that uses XmlNsManager, since each call
 * replaces that shared manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using Obdatra.EngineeringBase.Client.RuntimeInterfaces;
using Obdatra.EngineeringBase.Client.Shared.MacroSettings.Elements;

namespace Obdatra.EngineeringBase.Client.Shared.MacroSettings
{
    public class MacroSettingsManager
    {
        #region static member

        private static string s_defaultNamespace;
        private static IObjectPathManager s_objectPathManager;
        private static XmlNamespaceManager s_xmlNsManager;

        /// <summary>
        /// Set only by the global-settings constructor; a project manager gets it through the
        /// global manager it creates. Because it is static, the last constructed manager wins for
        /// every instance.
        /// </summary>
        internal static IObjectPathManager ObjectPathManager
        {
            get { return s_objectPathManager; }
            set { s_objectPathManager = value; }
        }
        internal static string DefaultNamespace
        {
            get
            {
                // Always ends with a colon: "ns" gives "ns:", while null or empty gives ":".
                if (String.IsNullOrEmpty(s_defaultNamespace)) return ":"; else return s_defaultNamespace + ":";
            }
            set { s_defaultNamespace = value; }
        }

        internal static XmlNamespaceManager XmlNsManager
        {
            get { return s_xmlNsManager; }
            set { s_xmlNsManager = value; }
        }

        /// <summary>
        /// Validates the template with the Schema Version defined by the SchemaVersionAttribute.
        /// </summary>
        /// <param name="xml">The XML as string to validate.</param>
        /// <returns>Either true if the template is valide otherwise false</returns>
        public static bool IsTemplateValid(string xml)
        {
            // The collected error messages are discarded here. Malformed XML throws from LoadXml,
            // an unknown Version throws from IsValid, and a document whose root is not
            // ProjectSettings returns false.
            XmlDocument doc = LoadXml(xml);
            IEnumerable<string> validationErrors;
            if (IsValid(doc, out validationErrors))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the Id of the first template in collection order, or null when the XML fails
        /// validation, has no SettingTemplates node or contains no templates.
        /// </summary>
        public static string GetTemplateIdFromXml(string xml)
        {
            XmlDocument doc = LoadXml(xml);
            IEnumerable<string> validationErrors;
            if (IsValid(doc, out validationErrors))
            {
                XmlNode templatesNode = doc.SelectSingleNode("ns:ProjectSettings/ns:SettingTemplates", XmlNsManager);
                if (templatesNode != null)
                {
                    TemplatesCollection templates = new TemplatesCollection();
                    templates.AddTemplates(templatesNode, "", true);
                    if (templates.Templates.Count() > 0)
                    {
                        Template template = templates.Templates.First();
                        return template.Id;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Shared by all callers: IsValid replaces the list and resets the flag on each call, and
        /// ValidationHandler fills them while Validate runs.
        /// </summary>
        static List<string> s_validationErrors;
        static bool s_hasValidationError;

        internal static bool IsValid(XmlDocument doc, out IEnumerable<string> validationErrors)
        {
            s_validationErrors = new List<string>();
            s_hasValidationError = false;
            // The out parameter is the same list the handler appends to, so it holds every error
            // message once validation finishes.
            validationErrors = s_validationErrors;
            // The schema is read from the manifest resources of the assembly that called this
            // method, so that assembly must embed the resource name returned by
            // SettingsSchemaVersions.
            Assembly asm = System.Reflection.Assembly.GetCallingAssembly();

            XmlNode setting = doc.SelectSingleNode("ns:ProjectSettings", XmlNsManager);
            if (setting != null)
            {
                XmlAttribute vs = setting.Attributes["Version"];
                string schema;

                // A missing Version attribute is passed on as an empty string; any version
                // GetSchema does not know throws instead of returning false.
                string version = "";
                if (vs != null) version = vs.Value;
                if (!SettingsSchemaVersions.GetSchema(version, out schema))
                    throw new Exception("Unknown Schema Version");

                using (Stream s = asm.GetManifestResourceStream(schema))
                {
                    var sc = XmlSchema.Read(s, null);
                    doc.Schemas.Add(sc);
                    s_hasValidationError = false;
                    // With a handler supplied, XmlDocument.Validate reports problems through the
                    // handler instead of throwing, so the result is read from the flag afterwards.
                    doc.Validate(ValidationHandler);
                }
                return !s_hasValidationError;
            }
            // No ProjectSettings root means false with an empty error list.
            return false;
        }

        private static void ValidationHandler(object sender, ValidationEventArgs ea)
        {
            // Warnings are ignored; only errors are recorded and mark the document invalid.
            if (ea.Severity == XmlSeverityType.Error)
            {
                s_validationErrors.Add(ea.Message);
                s_hasValidationError = true;
            }
        }

        internal static XmlDocument LoadXml(string xml)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external resources referenced by the document are not fetched
            // while loading.
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            // The default namespace must be rename to a blank namespace
            DefaultNamespace = "ns";
            // Every call replaces the shared manager with one built on this document's name table.
            // Mapping the "ns" prefix to the ProjectSettings namespace is what lets queries such
            // as "ns:ProjectSettings" match elements that sit in the document's default namespace,
            // which a prefix-less XPath name cannot do.
            XmlNsManager = new XmlNamespaceManager(doc.NameTable);
            XmlNsManager.AddNamespace("ns", "http://schemas.vendor.example/EB/2011/02/ProjectSettings.xsd");
            return doc;
        }
        #endregion

        /// <summary>
        /// In a project manager this is replaced by the global manager's collection, so templates
        /// from project blobs are added to the same collection the global manager holds.
        /// </summary>
        protected TemplatesCollection m_templates = new TemplatesCollection();
        /// <summary>
        /// Keyed by Setting.Id; when ids repeat, the first setting loaded is kept.
        /// </summary>
        protected Dictionary<string, Setting> m_settings = new Dictionary<string, Setting>();
        /// <summary>
        /// Null for a global manager; set only by the project constructor and used as the fallback
        /// for lookups.
        /// </summary>
        private MacroSettingsManager m_globalSettings = null;

        /// <summary>
        /// Sets the shared statics before loading, so they are in place while the global content is
        /// parsed and assigned.
        /// </summary>
        public MacroSettingsManager(IMacroSettings macroSettings, ISystemDictionary systemDictionary, IObjectPathManager objectPathManager)
        {
            ObjectPathManager = objectPathManager;
            SystemTexts.SystemDictionary = systemDictionary;
            MacroSettingsContent content = macroSettings.GetGlobalSettings();
            loadConfig(content);
        }
        /// <summary>
        /// Order matters: the global manager is fully loaded first, its templates are then shared,
        /// and the project content is loaded last, so assignment in this instance sees every
        /// template and resolves values project-first with global fallback.
        /// </summary>
        public MacroSettingsManager(IMacroSettings macroSettings, ISystemDictionary systemDictionary, IObjectPathManager objectPathManager, string projectId)
        {
            SystemTexts.SystemDictionary = systemDictionary;

            /* add global Setting to local settings */
            m_globalSettings = new MacroSettingsManager(macroSettings, systemDictionary, objectPathManager);
            m_templates = m_globalSettings.m_templates;

            /* add local settings */
            MacroSettingsContent content = macroSettings.GetProjectSettings(projectId);
            loadConfig(content);
        }

        /// <summary>
        /// Looks the id up among loaded settings rather than templates, first locally and then in
        /// the global manager.
        /// </summary>
        public bool ContainsSettingTemplate(string configurationId)
        {
            if (m_settings.ContainsKey(configurationId)) return true;

            if (m_globalSettings != null)
                return m_globalSettings.ContainsSettingTemplate(configurationId);

            return false;
        }

        /// <summary>
        /// When the configuration exists locally, the answer comes only from the local setting and
        /// a value held only by the global setting is not consulted.
        /// </summary>
        public bool ContainsSetting(string configurationId, string valueId)
        {
            Setting setting;
            if (m_settings.ContainsKey(configurationId))
            {
                setting = m_settings[configurationId];
                return setting.ContainsKey(valueId);
            }
            else
            {
                if (m_globalSettings != null && m_globalSettings.m_settings.ContainsKey(configurationId))
                {
                    setting = m_globalSettings.m_settings[configurationId];
                    return setting.ContainsKey(valueId);
                }
                else
                {
                    return false;
                }
            }
        }

        public SettingValueBase GetSetting(string configurationId, string valueId)
        {
            return getSetting(configurationId, valueId);
        }

        /// <summary>
        /// ObjectPathManager and SystemTexts.SystemDictionary are static, so this clears them for
        /// every manager, not just this one; afterwards m_settings is null and lookups on this
        /// instance throw.
        /// </summary>
        public void Dispose()
        {
            if (m_globalSettings != null) m_globalSettings.Dispose();
            SystemTexts.SystemDictionary = null;
            ObjectPathManager = null;
            m_templates = null;
            m_settings = null;
        }

        /// <summary>
        /// A null result from the local setting, or no local configuration at all, falls through to
        /// the global manager, whose own lookup can recurse no further because its m_globalSettings
        /// is null.
        /// </summary>
        private SettingValueBase getSetting(string configurationId, string valueId)
        {
            SettingValueBase val = null;
            if (m_settings.ContainsKey(configurationId))
            {
                val = m_settings[configurationId][valueId];
            }
            if (val == null && m_globalSettings != null)
            {
                val = m_globalSettings.GetSetting(configurationId, valueId);
            }

            return val;
        }

        /// <summary>
        /// Templates are loaded before settings, and each loadData call ends with
        /// AssignSettingsToSettingElements, so assignment runs after both passes.
        /// </summary>
        private void loadConfig(MacroSettingsContent content)
        {
            loadData(content.Templates);
            loadData(content.Settings);
        }
        private void loadData(IEnumerable<SettingsItem> settingItems)
        {
            foreach (SettingsItem item in settingItems)
            {
                String blobXml = item.Content;
                // Empty blobs are skipped, and blobs whose root is not ProjectSettings are skipped
                // silently; only a ProjectSettings blob that fails validation raises
                // MacroSettingsValidationException carrying the item's designation, OID and
                // errors.
                if (!String.IsNullOrEmpty(blobXml))
                {
                    XmlDocument doc = LoadXml(blobXml);
                    // Relies on the namespace manager that LoadXml just created for this document.
                    if (IsSettingsXml(doc))
                        if (!LoadSettingsXml(doc, item.OID, out bool isSettingsXml, out IEnumerable<string> validationErrors))
                            throw new MacroSettingsValidationException(item.Designation, item.OID, validationErrors);
                }
            }

            AssignSettingsToSettingElements();
        }

        private bool IsSettingsXml(XmlDocument doc)
        {
            XmlNode system = doc.SelectSingleNode("ns:ProjectSettings", XmlNsManager);
            if (system != null) return true;
            return false;
        }

        /// <summary>
        /// The refId, the source item's OID, is stamped on every template and setting loaded from
        /// this blob. isSettingsXml becomes true only when a Settings node exists; the caller does
        /// not use it.
        /// </summary>
        private bool LoadSettingsXml(XmlDocument doc, string refId, out bool isSettingsXml, out IEnumerable<string> validationErrors)
        {
            isSettingsXml = false;

            if (IsValid(doc, out validationErrors))
            {
                XmlNode templates = doc.SelectSingleNode("ns:ProjectSettings/ns:SettingTemplates", XmlNsManager);
                if (templates != null)
                {
                    m_templates.AddTemplates(templates, refId, false);
                }

                XmlNode settings = doc.SelectSingleNode("ns:ProjectSettings/ns:Settings", XmlNsManager);
                if (settings != null)
                {
                    LoadSettings(settings, refId);
                    isSettingsXml = true;
                }
                return true;
            }
            else
            {
                return false;
            }
        }


        private void LoadSettings(XmlNode node, string refId)
        {
            foreach (XmlNode settingNode in node.SelectNodes("ns:Setting", XmlNsManager))
            {
                Setting setting = new Setting(settingNode);
                setting.RefId = refId;
                // Duplicate ids keep the first setting. A project manager has its own dictionary,
                // so a project setting shadows a global one with the same id through getSetting.
                if (!m_settings.ContainsKey(setting.Id))
                {
                    m_settings.Add(setting.Id, setting);
                }
            }
        }

        /// <summary>
        /// For each template, records which blob its setting came from, then fetches a value for
        /// each element and pushes it in according to the element and value types. Object and GUID
        /// selects are tested first, a Grid only accepts a GridValue, and remaining string and
        /// boolean values go to standard elements; any pairing that does not match is skipped
        /// without error.
        /// </summary>
        private void AssignSettingsToSettingElements()
        {
            foreach (Template template in m_templates.Templates)
            {
                if (m_settings.ContainsKey(template.Id))
                {
                    Setting setting = m_settings[template.Id];
                    template.SettingRefId = setting.RefId;
                }

                foreach (SettingElement settingElement in template.AllSettingElements)
                {
                    SettingValueBase val = getSetting(template.Id, settingElement.Id);
                    if (val != null)
                    {
                        if (settingElement is ObjectItemSelect)
                        {
                            ObjectItemSelect objectSettingsElement = settingElement as ObjectItemSelect;
                            ObjectValue objectValue = val as ObjectValue;
                            if (objectSettingsElement != null && objectValue != null)
                            {
                                objectSettingsElement.SetValue(objectValue.Value);
                                objectSettingsElement.SetValueId(objectValue.ObjectId);
                            }
                        }
                        else if (settingElement is GUIDSelect)
                        {
                            GUIDSelect objectSettingsElement = settingElement as GUIDSelect;
                            GUIDValue objectValue = val as GUIDValue;
                            if (objectSettingsElement != null && objectValue != null)
                            {
                                objectSettingsElement.SetValue(objectValue.Value);
                                objectSettingsElement.SetValueId(objectValue.ObjectId);
                            }
                        }
                        else if (settingElement is Grid && val is GridValue)
                        {
                            GridValue gridValue = val as GridValue;
                            Grid gridSettingsElement = settingElement as Grid;
                            gridSettingsElement.SetRows(gridValue.Rows);
                        }
                        else if (val is StringValue)
                        {
                            StringValue stringValue = val as StringValue;
                            SettingElementStandard standardSettingsElement = settingElement as SettingElementStandard;
                            if (stringValue != null && standardSettingsElement != null)
                            {
                                standardSettingsElement.SetValue(stringValue.Value);
                            }
                        }
                        else if (val is BooleanValue)
                        {
                            BooleanValue booleanValue = val as BooleanValue;
                            SettingElementStandard standardSettingsElement = settingElement as SettingElementStandard;
                            if (booleanValue != null && standardSettingsElement != null)
                            {
                                // Boolean.ToString yields "True" or "False", which is the text the
                                // standard element receives.
                                standardSettingsElement.SetValue(booleanValue.Value.ToString());
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Translates text codes through the shared system dictionary and caches successful
    /// translations in a static dictionary that outlives any single manager; Dispose clears the
    /// dictionary reference but not this cache.
    /// </summary>
    internal static class SystemTexts
    {
        private static Dictionary<string, string> s_texts = new Dictionary<string, string>();
        private static ISystemDictionary s_systemDict;
        internal static ISystemDictionary SystemDictionary
        {
            get
            {
                return s_systemDict;
            }
            set
            {
                s_systemDict = value;
            }
        }
        internal static string GetSystemText(string code)
        {
            if (s_texts == null) return null;
            if (s_texts.ContainsKey(code))
            {
                return s_texts[code];
            }
            // Requires SystemDictionary to be set. Untranslated codes are not cached, so they are
            // looked up again on each call and yield a marker, for example code "X1" gives
            // "*Reference[X1]!".
            SystemDictionaryItem item = s_systemDict.Translate(code);
            if (item.IsTranslated)
            {
                string text = item.TranslateValue;
                s_texts.Add(code, text);
                return text;
            }
            return $"*Reference[{code}]!";
        }
    }

}
