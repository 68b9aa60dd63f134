using System;
using System.Collections.Generic;
using Obdatra.EngineeringBase.Client.Runtime;

namespace Typical_Manager.TypicalManagerOptions
{
    /// <summary>
    /// Options of the Typical Manager, kept in the host's user settings.
    /// </summary>
    public class OptionData
    {
        /// <summary>
        /// Every option key lives under this section, so renaming it leaves all values saved so far
        /// unread, and each option falls back to its default.
        /// </summary>
        private const string Section = "Typical Manager";

        /// <summary>
        /// One member of ObjectType and whether the user has selected it.
        /// </summary>
        public class FunctionType
        {
            public ObjectType TypeID { get; set; }
            public bool IsSelected { get; set; }
        }

        // Function types a target function can have; only selected ones are shown
        public List<FunctionType> FunctionTypes { get; private set; }

        public int MaxUnits { get; set; }
        public int MaxLocations { get; set; }
        public bool ShowLocations { get; set; }
        public bool HideLocationsMessageTarget { get; set; }
        public bool CreateMessages { get; set; }
        public bool OnlyRootObjects { get; set; }
        public bool MergeParentStruct { get; set; }
        public bool IgnoreLocations { get; set; }
        public bool SpecialLocation1 { get; set; }
        public bool SpecialIO { get; set; }
        public bool RenumberSheets { get; set; }
        public bool DrawingsInFolders { get; set; }
        public bool DrawingsWithFolderStruct { get; set; }
        public bool DrawingsWithFunctionsStruct { get; set; }
        public bool FunctionalDocuments { get; set; }
        public bool RefreshWiringOnSheet { get; set; }

        /// <summary>
        /// Reads each option from the settings; a key that was never saved gives the default passed
        /// here.
        /// </summary>
        public OptionData()
        {
            FunctionTypes = new List<FunctionType>();
            // Every ObjectType member except Undefined gets an entry, selected by default.
            foreach (ObjectType typeID in Enum.GetValues(typeof(ObjectType)))
            {
                if (typeID == ObjectType.Undefined) continue;
                // The key holds the member's number, not its name: a member with value 2 is kept
                // under "FunctionType2", so renumbering the enum moves saved selections to other
                // types.
                FunctionTypes.Add(new FunctionType { TypeID = typeID, IsSelected = ReadFlag("FunctionType" + (int)typeID, true) });
            }

            MaxUnits = ReadNumber("MaxUnits", 10);
            MaxLocations = ReadNumber("MaxLocations", 10);
            ShowLocations = ReadFlag("ShowLocations", true);
            HideLocationsMessageTarget = ReadFlag("HideLocationsMessageTarget", false);
            CreateMessages = ReadFlag("CreateMessages", true);
            OnlyRootObjects = ReadFlag("OnlyRootObjects", false);
            MergeParentStruct = ReadFlag("MergeParentStruct", false);
            IgnoreLocations = ReadFlag("IgnoreLocations", false);
            // This key's spelling must match the one in WriteSettings, or the saved value is never
            // read back.
            SpecialLocation1 = ReadFlag("SpecialLocaction1", false);
            SpecialIO = ReadFlag("SpecialIO", false);
            RenumberSheets = ReadFlag("RenumberSheets", false);
            DrawingsInFolders = ReadFlag("DrawingsInFolders", false);
            DrawingsWithFolderStruct = ReadFlag("DrawingsWithFolderStruct", false);
            DrawingsWithFunctionsStruct = ReadFlag("DrawingsWithFunctionsStruct", false);
            FunctionalDocuments = ReadFlag("FunctionalDocuments", false);
            RefreshWiringOnSheet = ReadFlag("RefreshWiringOnSheet", false);
        }

        /// <summary>
        /// Writes every option back. The keys must match those the constructor reads.
        /// </summary>
        public void WriteSettings()
        {
            foreach (FunctionType functionType in FunctionTypes)
            {
                WriteFlag("FunctionType" + (int)functionType.TypeID, functionType.IsSelected);
            }
            // Numbers are stored as decimal text, which ReadNumber parses back.
            Globals.myApp.Settings.SaveSetting(Section, "MaxUnits", MaxUnits.ToString());
            Globals.myApp.Settings.SaveSetting(Section, "MaxLocations", MaxLocations.ToString());
            WriteFlag("ShowLocations", ShowLocations);
            WriteFlag("HideLocationsMessageTarget", HideLocationsMessageTarget);
            WriteFlag("CreateMessages", CreateMessages);
            WriteFlag("OnlyRootObjects", OnlyRootObjects);
            WriteFlag("MergeParentStruct", MergeParentStruct);
            WriteFlag("IgnoreLocations", IgnoreLocations);
            WriteFlag("SpecialLocaction1", SpecialLocation1);
            WriteFlag("SpecialIO", SpecialIO);
            WriteFlag("RenumberSheets", RenumberSheets);
            WriteFlag("DrawingsInFolders", DrawingsInFolders);
            WriteFlag("DrawingsWithFolderStruct", DrawingsWithFolderStruct);
            WriteFlag("DrawingsWithFunctionsStruct", DrawingsWithFunctionsStruct);
            WriteFlag("FunctionalDocuments", FunctionalDocuments);
            WriteFlag("RefreshWiringOnSheet", RefreshWiringOnSheet);
        }

        /// <summary>
        /// Flags are stored as "1" or "0". Any other stored text reads as false, not as the
        /// default.
        /// </summary>
        private static bool ReadFlag(string key, bool defaultValue)
        {
            return Globals.myApp.Settings.GetSetting(Section, key, defaultValue ? "1" : "0") == "1";
        }

        private static int ReadNumber(string key, int defaultValue)
        {
            int value;
            // A missing key, or text that is not an integer, gives the default.
            return int.TryParse(Globals.myApp.Settings.GetSetting(Section, key, ""), out value) ? value : defaultValue;
        }

        private static void WriteFlag(string key, bool value)
        {
            Globals.myApp.Settings.SaveSetting(Section, key, value ? "1" : "0");
        }
    }
}
