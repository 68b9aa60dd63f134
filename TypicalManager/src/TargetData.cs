/*
 * Builds one bindable row per target function object, taking its name, type, comment, up to ten
 * location and ten installation-location references, and the typical object named in one of its
 * attributes. The constructor copies the basic fields and resolves both location sets through
 * GetLocations and GetInstallationLocations. These search the shared caches in Globals first and
 * fall back to searching the project, adding any hit to the cache. Last, it runs GetTypicalData,
 * which calls AddTypicalRow to set Typical, State and Create. The nested StateData, CheckData,
 * TypicalData and LocationData classes each raise PropertyChanged on their own, so each column can
 * refresh separately.
 */
namespace Typical_Manager
{
    using Obdatra.EngineeringBase.Client.Runtime;
    using Obdatra.EngineeringBase.Client.Shared;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// One row of target-function data; the properties that raise PropertyChanged drive the row's
    /// display, while the plain auto-properties hold lookup data that is copied in once.
    /// </summary>
    public class TargetData : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the notifying properties below; each setter writes the field and then
        /// raises PropertyChanged with the property's name.
        /// </summary>
        private string _TargetFunction;
        private string _Comment;
        private string _Type;
        private StateData _State;
        private CheckData _Create;
        private TypicalData _Typical;

        // Above is binded properties to datatemplated controls, below data is not binded
        public string TargetFunctionID { get; set; }
        public string TargetFunctionFullName { get; set; }
        /// <summary>
        /// Compared with the typical's type in AddTypicalRow and in Reload to decide whether the
        /// row is a type mismatch; Reload overwrites it from the re-read function.
        /// </summary>
        public ObjectType TypeID { get; set; }
        public string TypicalDefault { get; set; }
        public string Visibility { get; set; }
        /// <summary>
        /// Computed once in the constructor from the selected function types in the options; Reload
        /// changes TypeID but does not recompute this flag.
        /// </summary>
        public Boolean IsValidFunction { get; set; }
        public long RowNumber { get; set; }

        /// <summary>
        /// Unlike the TypicalData and LocationData setters, this setter raises PropertyChanged even
        /// when the same object is assigned again.
        /// </summary>
        public StateData State
        {
            get
            { return _State; }
            set
            {
                _State = value;
                OnPropertyChanged("State");
            }
        }

        public CheckData Create
        {
            get
            { return _Create; }
            set
            {
                _Create = value;
                OnPropertyChanged("Create");
            }
        }

        public TypicalData Typical
        {
            get
            { return _Typical; }
            set
            {
                _Typical = value;
                OnPropertyChanged("Typical");
            }
        }

        public string TargetFunction
        {
            get
            { return _TargetFunction; }
            set
            {
                _TargetFunction = value;
                OnPropertyChanged("TargetFunction");
            }
        }

        public string Comment
        {
            get
            { return _Comment; }
            set
            {
                _Comment = value;
                OnPropertyChanged("Comment");
            }
        }

        public string Type
        {
            get
            { return _Type; }
            set
            {
                _Type = value;
                OnPropertyChanged("Type");
            }
        }

        // Propertychanged neded to update formatting when processing
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The handler is copied to a local first, so a subscriber removed between the null test
        /// and the call cannot leave a null delegate to invoke.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Filled by the constructor with GetLocations/GetInstallationLocations in the non-"used"
        /// mode, so TypicalLocationId stays empty in every item of these two lists.
        /// </summary>
        public List<LocationItem> PredefinedLocations { get; set; }
        public List<LocationItem> PredefinedInstallationLocations { get; set; }
        public List<LocationItem> UsedLocations { get; set; }
        public List<LocationItem> UsedInstallationLocations { get; set; }

        /// <summary>
        /// Location1 to Location10 pair in order with ASSIGNMENT_EXT_3 to ASSIGNMENT_EXT_12, the
        /// same order as the attribute array in GetLocations.
        /// </summary>
        public LocationData Location1 { get; set; }
        public LocationData Location2 { get; set; }
        public LocationData Location3 { get; set; }
        public LocationData Location4 { get; set; }
        public LocationData Location5 { get; set; }
        public LocationData Location6 { get; set; }
        public LocationData Location7 { get; set; }
        public LocationData Location8 { get; set; }
        public LocationData Location9 { get; set; }
        public LocationData Location10 { get; set; }
        /// <summary>
        /// InstallationLocation1 to InstallationLocation10 pair in order with INSTALLATIONS_EXT_1
        /// to INSTALLATIONS_EXT_10, the same order as the array in GetInstallationLocations.
        /// </summary>
        public LocationData InstallationLocation1 { get; set; }
        public LocationData InstallationLocation2 { get; set; }
        public LocationData InstallationLocation3 { get; set; }
        public LocationData InstallationLocation4 { get; set; }
        public LocationData InstallationLocation5 { get; set; }
        public LocationData InstallationLocation6 { get; set; }
        public LocationData InstallationLocation7 { get; set; }
        public LocationData InstallationLocation8 { get; set; }
        public LocationData InstallationLocation9 { get; set; }
        public LocationData InstallationLocation10 { get; set; }


        /// <summary>
        /// The order matters: TypeID must be set before GetTypicalData runs, because AddTypicalRow
        /// compares against it. The location lists must hold ten entries each before the indexed
        /// reads below.
        /// </summary>
        public TargetData(ObjectItem targetFunction)
        {
            DictionaryItem dictItem;

            this.TargetFunction = targetFunction.Name;
            this.TargetFunctionFullName = targetFunction.FullName;
            this.TargetFunctionID = targetFunction.Id;
            this.Comment = targetFunction.Comment;
            this.Type = targetFunction.TypeName;
            this.TypeID = targetFunction.TypeId;
            // The row starts visible; the string form suggests it is bound directly as a
            // visibility value.
            this.Visibility = "Visible";
            // The function type is checked against the option list's function types; see
            // IsValidFunctionType.
            this.IsValidFunction = IsValidFunctionType(targetFunction.TypeId);

            // Progress text goes out only while a start dialog exists, so rows built after
            // start-up run silently. The text is the localized "add function" prefix followed by
            // the function name.
            if (Globals.startDialog != null)
            {
                dictItem = Globals.resDict["LOC_AddFunction"] as DictionaryItem;
                Globals.startDialog.UpdateDialog(2, dictItem.Text + " " + TargetFunction);
            }

            // With false, GetLocations resolves each attribute value only against project
            // equipment folders and skips the typical-project lookup.
            PredefinedLocations = this.GetLocations(targetFunction, false);

            // ElementAt(0) through ElementAt(9) need exactly ten items; GetLocations adds one per
            // attribute id that is not None. A location whose LocationId stayed empty gets a blank
            // name and id, so unresolved slots appear empty.
            LocationItem tempLoc = PredefinedLocations.ElementAt(0);
            Location1 = new LocationData(this, AttributeId.ASSIGNMENT_EXT_3, tempLoc.LocationId.Length > 0 ? tempLoc.LocationName : "", tempLoc.LocationId.Length > 0 ? tempLoc.LocationId : "");
            tempLoc = PredefinedLocations.ElementAt(1);
            Location2 = new LocationData(this, AttributeId.ASSIGNMENT_EXT_4, tempLoc.LocationId.Length > 0 ? tempLoc.LocationName : "", tempLoc.LocationId.Length > 0 ? tempLoc.LocationId : "");
            tempLoc = PredefinedLocations.ElementAt(2);
            Location3 = new LocationData(this, AttributeId.ASSIGNMENT_EXT_5, tempLoc.LocationId.Length > 0 ? tempLoc.LocationName : "", tempLoc.LocationId.Length > 0 ? tempLoc.LocationId : "");
            tempLoc = PredefinedLocations.ElementAt(3);
            Location4 = new LocationData(this, AttributeId.ASSIGNMENT_EXT_6, tempLoc.LocationId.Length > 0 ? tempLoc.LocationName : "", tempLoc.LocationId.Length > 0 ? tempLoc.LocationId : "");
            tempLoc = PredefinedLocations.ElementAt(4);
            Location5 = new LocationData(this, AttributeId.ASSIGNMENT_EXT_7, tempLoc.LocationId.Length > 0 ? tempLoc.LocationName : "", tempLoc.LocationId.Length > 0 ? tempLoc.LocationId : "");
            tempLoc = PredefinedLocations.ElementAt(5);
            Location6 = new LocationData(this, AttributeId.ASSIGNMENT_EXT_8, tempLoc.LocationId.Length > 0 ? tempLoc.LocationName : "", tempLoc.LocationId.Length > 0 ? tempLoc.LocationId : "");
            tempLoc = PredefinedLocations.ElementAt(6);
            Location7 = new LocationData(this, AttributeId.ASSIGNMENT_EXT_9, tempLoc.LocationId.Length > 0 ? tempLoc.LocationName : "", tempLoc.LocationId.Length > 0 ? tempLoc.LocationId : "");
            tempLoc = PredefinedLocations.ElementAt(7);
            Location8 = new LocationData(this, AttributeId.ASSIGNMENT_EXT_10, tempLoc.LocationId.Length > 0 ? tempLoc.LocationName : "", tempLoc.LocationId.Length > 0 ? tempLoc.LocationId : "");
            tempLoc = PredefinedLocations.ElementAt(8);
            Location9 = new LocationData(this, AttributeId.ASSIGNMENT_EXT_11, tempLoc.LocationId.Length > 0 ? tempLoc.LocationName : "", tempLoc.LocationId.Length > 0 ? tempLoc.LocationId : "");
            tempLoc = PredefinedLocations.ElementAt(9);
            Location10 = new LocationData(this, AttributeId.ASSIGNMENT_EXT_12, tempLoc.LocationId.Length > 0 ? tempLoc.LocationName : "", tempLoc.LocationId.Length > 0 ? tempLoc.LocationId : "");

            // The installation-location set is resolved the same way, also in non-"used" mode,
            // against the project's installation-locations folder.
            PredefinedInstallationLocations = this.GetInstallationLocations(targetFunction, false);

            tempLoc = PredefinedInstallationLocations.ElementAt(0);
            // The installation rows use the five-argument LocationData constructor, so they carry
            // the attribute's display name, which the plain location rows above leave null.
            InstallationLocation1 = new LocationData(this, AttributeId.INSTALLATIONS_EXT_1, tempLoc.AttrName, tempLoc.LocationId.Length > 0 ? tempLoc.LocationName : "", tempLoc.LocationId.Length > 0 ? tempLoc.LocationId : "");
            tempLoc = PredefinedInstallationLocations.ElementAt(1);
            InstallationLocation2 = new LocationData(this, AttributeId.INSTALLATIONS_EXT_2, tempLoc.AttrName, tempLoc.LocationId.Length > 0 ? tempLoc.LocationName : "", tempLoc.LocationId.Length > 0 ? tempLoc.LocationId : "");
            tempLoc = PredefinedInstallationLocations.ElementAt(2);
            InstallationLocation3 = new LocationData(this, AttributeId.INSTALLATIONS_EXT_3, tempLoc.AttrName, tempLoc.LocationId.Length > 0 ? tempLoc.LocationName : "", tempLoc.LocationId.Length > 0 ? tempLoc.LocationId : "");
            tempLoc = PredefinedInstallationLocations.ElementAt(3);
            InstallationLocation4 = new LocationData(this, AttributeId.INSTALLATIONS_EXT_4, tempLoc.AttrName, tempLoc.LocationId.Length > 0 ? tempLoc.LocationName : "", tempLoc.LocationId.Length > 0 ? tempLoc.LocationId : "");
            tempLoc = PredefinedInstallationLocations.ElementAt(4);
            InstallationLocation5 = new LocationData(this, AttributeId.INSTALLATIONS_EXT_5, tempLoc.AttrName, tempLoc.LocationId.Length > 0 ? tempLoc.LocationName : "", tempLoc.LocationId.Length > 0 ? tempLoc.LocationId : "");
            tempLoc = PredefinedInstallationLocations.ElementAt(5);
            InstallationLocation6 = new LocationData(this, AttributeId.INSTALLATIONS_EXT_6, tempLoc.AttrName, tempLoc.LocationId.Length > 0 ? tempLoc.LocationName : "", tempLoc.LocationId.Length > 0 ? tempLoc.LocationId : "");
            tempLoc = PredefinedInstallationLocations.ElementAt(6);
            InstallationLocation7 = new LocationData(this, AttributeId.INSTALLATIONS_EXT_7, tempLoc.AttrName, tempLoc.LocationId.Length > 0 ? tempLoc.LocationName : "", tempLoc.LocationId.Length > 0 ? tempLoc.LocationId : "");
            tempLoc = PredefinedInstallationLocations.ElementAt(7);
            InstallationLocation8 = new LocationData(this, AttributeId.INSTALLATIONS_EXT_8, tempLoc.AttrName, tempLoc.LocationId.Length > 0 ? tempLoc.LocationName : "", tempLoc.LocationId.Length > 0 ? tempLoc.LocationId : "");
            tempLoc = PredefinedInstallationLocations.ElementAt(8);
            InstallationLocation9 = new LocationData(this, AttributeId.INSTALLATIONS_EXT_9, tempLoc.AttrName, tempLoc.LocationId.Length > 0 ? tempLoc.LocationName : "", tempLoc.LocationId.Length > 0 ? tempLoc.LocationId : "");
            tempLoc = PredefinedInstallationLocations.ElementAt(9);
            InstallationLocation10 = new LocationData(this, AttributeId.INSTALLATIONS_EXT_10, tempLoc.AttrName, tempLoc.LocationId.Length > 0 ? tempLoc.LocationName : "", tempLoc.LocationId.Length > 0 ? tempLoc.LocationId : "");

            // Runs last because AddTypicalRow reads TypeID and sets Typical, State and Create,
            // which the row needs before it is shown.
            this.GetTypicalData(targetFunction);
        }

        /// <summary>
        /// Returns true only when some entry in Globals.optionData.FunctionTypes has this exact
        /// type id and is selected. With no match, or an empty list, it returns false.
        /// </summary>
        public bool IsValidFunctionType(ObjectType typeID)
        {
            bool retValue = false;

            foreach (TypicalManagerOptions.OptionData.FunctionType functionType in Globals.optionData.FunctionTypes)
            {
                // The first matching selected entry ends the scan; an entry with the same id that
                // is not selected does not count.
                if (functionType.TypeID == typeID && functionType.IsSelected == true)
                    return true;
            }
            return retValue;
        }

        /// <summary>
        /// Add typical and set create and state data
        /// </summary>
        /// <param name="oTypical"></param>
        /// <param name="bIsCopied"></param>
        /// <param name="bIsValid"></param>
        /// <param name="typicalValue"></param>
        public void AddTypicalRow(ObjectItem oTypical, bool bIsCopied, bool bIsValid, string typicalValue)
        {
            DictionaryItem dictItem;
            // Stays NotDefined only when the typical is null and valid, and in that case
            // Globals.SetState is never called.
            GlobalDefines.State conditionState = GlobalDefines.State.NotDefined;

            if (oTypical != null)
            {
                // Starts from the typical's own type; a variant may replace it with its
                // implementation's type below.
                ObjectType typicalTypeID = oTypical.TypeId;
                string typicalTypeName = oTypical.TypeName;

                // For a module-with-variant typical, the type used for comparison is that of the
                // implementation returned by GetTypicalFromVariant. When that returns null, the
                // variant's own type is kept here, whereas TypicalData stores type 0 in the same
                // case.
                if (oTypical.Kind == ObjectKind.ModuleWithVariant)
                {
                    ObjectItem oTypicalImplement = null;
                    //Typical is related typical-iem (V9)
                    oTypicalImplement = Globals.GetTypicalFromVariant(oTypical);
                    if (oTypicalImplement != null)
                    {
                        typicalTypeID = oTypicalImplement.TypeId;
                        typicalTypeName = oTypicalImplement.TypeName;
                    }

                    oTypicalImplement = null;
                }

                // Typical is replaced on every call, so calling this method again discards the
                // previous typical row data.
                this.Typical = new TargetData.TypicalData(this, oTypical, bIsCopied, bIsValid, typicalValue);

                // Order of checks: a type mismatch wins over copied, and copied wins over
                // predefined. A folder-type target never mismatches. Example: a target of type A
                // with a read-only attribute naming a typical of type B gives TypeMismatch, not
                // Copied; with a matching type it gives Copied.
                if (typicalTypeID != TypeID && TypeID != ObjectType.TYPFolder)
                {
                    dictItem = Globals.resDict["LOC_StateTypeMismatch"] as DictionaryItem;
                    conditionState = GlobalDefines.State.TypeMismatch;
                }
                else if (bIsCopied)
                {
                    dictItem = Globals.resDict["LOC_StateCopied"] as DictionaryItem;
                    conditionState = GlobalDefines.State.Copied;
                }
                else
                {
                    dictItem = Globals.resDict["LOC_StatePredefined"] as DictionaryItem;
                    conditionState = GlobalDefines.State.Predefined;
                }
                // StateID holds the localized display text; the enum value goes separately to
                // Globals.SetState.
                this.State = new TargetData.StateData(this, dictItem.Text);
                // Create starts disabled and unchecked here, whichever state was chosen.
                this.Create = new TargetData.CheckData(this, false);

                Globals.SetState(conditionState, this);
            }
            else
            {
                // A null typical gets an empty row with SelectEnabled true. If the attribute text
                // was not recognized, TypicalData puts that raw text into Name so it stays
                // visible.
                this.Typical = new TargetData.TypicalData(this, null, false, bIsValid, typicalValue);
                this.Create = new TargetData.CheckData(this, false);

                // Only an unrecognized attribute value marks the row NotValid. A missing or null
                // attribute reaches here with bIsValid true and gets an empty state text.
                if (!bIsValid)
                {
                    dictItem = Globals.resDict["LOC_StateNotValid"] as DictionaryItem;
                    conditionState = GlobalDefines.State.NotValid;

                    this.State = new TargetData.StateData(this, dictItem.Text);

                    Globals.SetState(conditionState, this);
                }
                else
                    this.State = new TargetData.StateData(this, "");
            }
        }

        /// <summary>
        /// Reload targetfunction and reset State if changed
        /// </summary>
        public void Reload()
        {
            // Re-reads the function by its stored id and refreshes name, comment, type name and
            // type id. The full name, validity flag and both location sets stay as they were
            // built.
            ObjectItem oFunction = ((Obdatra.EngineeringBase.Client.Runtime.Application)Globals.myApp).Utils.GetSingleObjectByID(this.TargetFunctionID);
            this.TargetFunction = oFunction.Name;
            this.Comment = oFunction.Comment;
            this.Type = oFunction.TypeName;
            this.TypeID = oFunction.TypeId;

            //Reset state for typical (an expert wants to reload if state is changed)
            if (this.Typical.ID.Length > 0)
            {
                // Here a target type of 0 is exempt from the mismatch check, whereas AddTypicalRow
                // exempts the folder type. A row whose typical id is empty is left untouched.
                if (this.TypeID != this.Typical.TypeID && this.TypeID != (ObjectType)0)
                {
                    Globals.SetState(GlobalDefines.State.TypeMismatch, this);
                }
                else
                {
                    Globals.SetState(GlobalDefines.State.NotDefined, this);
                }
            }
        }

        /// <summary>
        /// Only the first entry of GlobalDefines.TypicalAIDs is read, so a typical named in any
        /// other attribute is not picked up here.
        /// </summary>
        public void GetTypicalData(ObjectItem oTargetFunction)
        {
            ObjectItem oTypical;
            bool bIsCopied = false;
            bool bIsValid = true;
            string typicalValue = "";

            // The out values come back as their defaults when the attribute is missing or null:
            // not copied, valid, empty text.
            oTypical = this.GetPredefinedTypical(oTargetFunction, GlobalDefines.TypicalAIDs[0], out bIsCopied, out bIsValid, out typicalValue);

            if (oTypical != null)
            {
                AddTypicalRow(oTypical, bIsCopied, bIsValid, typicalValue);
            }
            else
                AddTypicalRow(null, false, bIsValid, typicalValue);
        }

        // Serach for typical in string in attribute using parameter
        private ObjectItem GetPredefinedTypical(ObjectItem oFunction, int aID, out bool bIsCopied, out bool bIsValid, out string typicalValue)
        {
            AttributeItem oAI;
            ObjectItem oTypical = null;
            // Every out parameter is set before any lookup, so each exit path returns defined
            // values.
            bIsCopied = false;
            bIsValid = true;
            typicalValue = "";

            if (oFunction.Attributes.TryFindById((AttributeId)aID, out oAI))
            {
                if (oAI.Value != null)
                {
                    // A read-only attribute value is treated as copied, which later disables
                    // typical selection through SelectEnabled.
                    bIsCopied = oAI.IsReadOnly;
                    // The raw text is kept so an unrecognized value can still be shown in the
                    // typical column.
                    typicalValue = oAI.Value.ToString();

                    // The attribute text must pass Globals.IsValidTypicalFct before it is used as
                    // a key into Globals.gTypicalFcts, which maps the text to an object id.
                    if (Globals.IsValidTypicalFct(oAI.Value.ToString()))
                    {
                        String typicalID;
                        Globals.gTypicalFcts.TryGetValue(oAI.Value.ToString(), out typicalID);
                        // The id found in the map is resolved to the actual object through the
                        // application's utilities.
                        oTypical = ((Obdatra.EngineeringBase.Client.Runtime.Application)Globals.myApp).Utils.GetSingleObjectByID(typicalID);
                    }
                    else
                        bIsValid = false;
                }
            }
            return oTypical;
        }

        /// <summary>
        /// Returns one LocationItem per location attribute id, in array order, each resolved as far
        /// as the attribute value allows. When bUsed is true, the attribute's name must also match
        /// a folder in the typical project before the value is looked up in the project.
        /// </summary>
        public List<LocationItem> GetLocations(ObjectItem oFunction, Boolean bUsed)
        {
            AttributeItem bAI;
            List<LocationItem> ret = new List<LocationItem>();

            // The caches are static and shared by every row. They are created on first use, so
            // entries found while building one row speed up later rows.
            if (Globals.typicalLocations == null)
                Globals.typicalLocations = new Dictionary<string, string>();
            if (Globals.projectLocations == null)
                Globals.projectLocations = new Dictionary<string, string>();

            // Ten attribute ids, matching the order of Location1 to Location10 that the
            // constructor reads by index.
            AttributeId[] locationAIDs = new AttributeId[] { AttributeId.ASSIGNMENT_EXT_3, AttributeId.ASSIGNMENT_EXT_4, AttributeId.ASSIGNMENT_EXT_5,
                AttributeId.ASSIGNMENT_EXT_6, AttributeId.ASSIGNMENT_EXT_7, AttributeId.ASSIGNMENT_EXT_8, AttributeId.ASSIGNMENT_EXT_9, AttributeId.ASSIGNMENT_EXT_10,
                AttributeId.ASSIGNMENT_EXT_11, AttributeId.ASSIGNMENT_EXT_12 };

            try
            {
                // The bound of 10 must match the array length; adding or removing an id means
                // changing both.
                for (int i = 0; i < 10; i++)
                {
                    LocationItem tempLoc = new LocationItem();
                    bool bFound = false;
                    bool bProjectLocMatch = false;

                    // Skipping None would shorten the list, and then the constructor's
                    // ElementAt(9) would throw.
                    if (locationAIDs[i] != AttributeId.None)
                    {
                        tempLoc.AttrId = locationAIDs[i];

                        // When the function lacks the attribute, the item keeps only AttrId and
                        // empty strings.
                        if (oFunction.Attributes.TryFindById(locationAIDs[i], out bAI))
                        {
                            tempLoc.AttrName = bAI.Name;

                            if (bAI.Value != null)
                            {
                                // An empty value is left unresolved, so the item has AttrName but
                                // no LocationId or LocationName.
                                if (bAI.Value.ToString() != "")
                                {
                                    // In "used" mode, the attribute's name is first matched to a
                                    // location in the typical project, and the project location is
                                    // looked up only after that succeeds.
                                    if (bUsed)
                                    {
                                        // The typical cache maps a typical location id to the
                                        // attribute name. Lookup is a linear scan on values, and
                                        // the first value equal to the attribute name wins.
                                        foreach (KeyValuePair<String, String> oTypicalLocation in Globals.typicalLocations)
                                        {
                                            if (oTypicalLocation.Value != null)
                                            {
                                                if (oTypicalLocation.Value.ToString() == bAI.Name)
                                                {
                                                    tempLoc.TypicalLocationId = oTypicalLocation.Key.ToString();
                                                    bFound = true;
                                                    break;
                                                }
                                            }
                                        }

                                        // find matching location in typical
                                        if (!bFound)
                                        {
                                            // On a cache miss, equipment folders below the typical
                                            // project's equipment folder whose NAME equals the
                                            // attribute name are searched, and the first result is
                                            // used.
                                            List<AttributeId> selectColList = new List<AttributeId>();
                                            FilterExpression filter = ((Obdatra.EngineeringBase.Client.Runtime.Application)Globals.myApp).CreateFilter();
                                            filter.Kind = ObjectKind.EquipmentFolder;
                                            filter.Add(AttributeId.NAME, BinaryOperator.Equal, bAI.Name);
                                            selectColList.Add(AttributeId.NAME);
                                            ObjectCollection typicalNodesCol = Globals.typicalProject.EquipmentFolder.FindObjects(filter, SearchBehavior.SearchDescendantsAndFailIfDuplicateName, historyFilter: false);
                                            if (typicalNodesCol != null && typicalNodesCol.Count > 0)
                                            {
                                                tempLoc.TypicalLocationId = typicalNodesCol[0].Id;
                                                bFound = true;
                                                // The hit is cached as id to attribute name.
                                                // Dictionary.Add throws if that id is already a key.
                                                Globals.typicalLocations.Add(typicalNodesCol[0].Id, bAI.Name);
                                            }
                                        }

                                        // find matching location in project
                                        if (bFound)
                                        {
                                            // The project cache maps a project location id to its
                                            // full name. A cached full name equal to the attribute
                                            // value gives both id and name without a search.
                                            if (Globals.projectLocations != null)
                                            {
                                                foreach (KeyValuePair<String, String> oProjectTypicalLocation in Globals.projectLocations)
                                                {
                                                    if (oProjectTypicalLocation.Value != null)
                                                    {
                                                        if (oProjectTypicalLocation.Value.ToString() == bAI.Value.ToString())
                                                        {
                                                            tempLoc.LocationId = oProjectTypicalLocation.Key.ToString();
                                                            tempLoc.LocationName = oProjectTypicalLocation.Value.ToString();
                                                            bProjectLocMatch = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }

                                            // On a cache miss, the attribute value is taken as a
                                            // full name and searched under the function's project
                                            // equipment folder, limited to equipment folders.
                                            if (!bProjectLocMatch)
                                            {
                                                ObjectItem projectLocation = null;

                                                projectLocation = Globals.SearchObjectWithFullName(oFunction.Project.EquipmentFolder, ObjectKind.EquipmentFolder, ObjectKind.EquipmentFolder, bAI.Value.ToString());
                                                if (projectLocation != null)
                                                {
                                                    tempLoc.LocationId = projectLocation.Id.ToString();
                                                    tempLoc.LocationName = projectLocation.FullName.ToString();
                                                    bProjectLocMatch = true;

                                                    // The hit is cached by id with the object's full
                                                    // name, so the next attribute with the same value
                                                    // text finds it in the scan above.
                                                    Globals.projectLocations.Add(projectLocation.Id.ToString(), projectLocation.FullName.ToString());
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // In plain mode, the typical lookup is skipped entirely
                                        // and only the project cache and project search decide
                                        // LocationId and LocationName.
                                        if (Globals.projectLocations != null && bAI.Value != null)
                                        {
                                            foreach (KeyValuePair<String, String> oProjectTypicalLocation in Globals.projectLocations)
                                            {
                                                if (oProjectTypicalLocation.Value != null)
                                                {
                                                    if (oProjectTypicalLocation.Value.ToString() == bAI.Value.ToString())
                                                    {
                                                        tempLoc.LocationId = oProjectTypicalLocation.Key.ToString();
                                                        tempLoc.LocationName = oProjectTypicalLocation.Value.ToString();
                                                        bProjectLocMatch = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                        if (!bProjectLocMatch)
                                        {
                                            ObjectItem projectLocation = null;

                                            projectLocation = Globals.SearchObjectWithFullName(oFunction.Project.EquipmentFolder, ObjectKind.EquipmentFolder, ObjectKind.EquipmentFolder, bAI.Value.ToString());
                                            if (projectLocation != null)
                                            {
                                                tempLoc.LocationId = projectLocation.Id.ToString();
                                                tempLoc.LocationName = projectLocation.FullName.ToString();
                                                bProjectLocMatch = true;

                                                Globals.projectLocations.Add(projectLocation.Id.ToString(), projectLocation.FullName.ToString());
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // An item is added even when nothing was resolved, so the list length
                        // depends only on the id array, not on the data.
                        ret.Add(tempLoc);
                    }
                }
            }
            catch (Exception)
            {
                // The exception is rethrown unchanged with its stack trace, so any lookup failure
                // propagates to the caller, here the constructor.
                throw;
            }
            return ret;
        }

        /// <summary>
        /// Same algorithm as GetLocations, applied to the ten installation attributes. It uses its
        /// own pair of shared caches, the installation-location kind, and the
        /// installation-locations folders of both projects.
        /// </summary>
        public List<LocationItem> GetInstallationLocations(ObjectItem oFunction, Boolean bUsed)
        {
            AttributeItem bAI;
            List<LocationItem> ret = new List<LocationItem>();

            // These caches are kept apart from the location caches, so an id found as an equipment
            // folder is never returned for an installation slot.
            if (Globals.typicalInstallationLocations == null)
                Globals.typicalInstallationLocations = new Dictionary<string, string>();
            if (Globals.projectInstallationLocations == null)
                Globals.projectInstallationLocations = new Dictionary<string, string>();

            // Ten ids, matching InstallationLocation1 to InstallationLocation10, which the
            // constructor reads by index.
            AttributeId[] instLocationAIDs = new AttributeId[] { AttributeId.INSTALLATIONS_EXT_1, AttributeId.INSTALLATIONS_EXT_2, AttributeId.INSTALLATIONS_EXT_3,
                AttributeId.INSTALLATIONS_EXT_4, AttributeId.INSTALLATIONS_EXT_5, AttributeId.INSTALLATIONS_EXT_6, AttributeId.INSTALLATIONS_EXT_7, AttributeId.INSTALLATIONS_EXT_8,
                AttributeId.INSTALLATIONS_EXT_9, AttributeId.INSTALLATIONS_EXT_10 };

            try
            {
                for (int i = 0; i < 10; i++)
                {
                    LocationItem tempLoc = new LocationItem();
                    bool bFound = false;
                    bool bProjectLocMatch = false;

                    if (instLocationAIDs[i] != AttributeId.None)
                    {
                        tempLoc.AttrId = instLocationAIDs[i];

                        if (oFunction.Attributes.TryFindById(instLocationAIDs[i], out bAI))
                        {
                            tempLoc.AttrName = bAI.Name;

                            if (bAI.Value != null)
                            {
                                if (bAI.Value.ToString() != "")
                                {
                                    if (bUsed)
                                    {
                                        // Cache scan of typical installation locations by
                                        // attribute name; the first matching value gives the
                                        // typical id.
                                        foreach (KeyValuePair<String, String> oTypicalLocation in Globals.typicalInstallationLocations)
                                        {
                                            if (oTypicalLocation.Value != null)
                                            {
                                                if (oTypicalLocation.Value.ToString() == bAI.Name)
                                                {
                                                    tempLoc.TypicalLocationId = oTypicalLocation.Key.ToString();
                                                    bFound = true;
                                                    break;
                                                }
                                            }
                                        }

                                        // find matching location in typical
                                        if (!bFound)
                                        {
                                            List<AttributeId> selectColList = new List<AttributeId>();
                                            FilterExpression filter = ((Obdatra.EngineeringBase.Client.Runtime.Application)Globals.myApp).CreateFilter();
                                            // Only installation-location objects below the typical
                                            // project's installation-locations folder are
                                            // searched, by NAME equal to the attribute name.
                                            filter.Kind = ObjectKind.InstallationLocation;
                                            filter.Add(AttributeId.NAME, BinaryOperator.Equal, bAI.Name);
                                            selectColList.Add(AttributeId.NAME);
                                            ObjectCollection typicalNodesCol = Globals.typicalProject.InstallationLocationsFolder.FindObjects(filter, SearchBehavior.SearchDescendantsAndFailIfDuplicateName, historyFilter: false);
                                            if (typicalNodesCol != null && typicalNodesCol.Count > 0)
                                            {
                                                tempLoc.TypicalLocationId = typicalNodesCol[0].Id;
                                                bFound = true;
                                                // The new typical hit is cached as id to attribute
                                                // name; Dictionary.Add throws if the id is already a
                                                // key.
                                                Globals.typicalInstallationLocations.Add(typicalNodesCol[0].Id, bAI.Name);
                                            }
                                        }

                                        // find matching location in project
                                        if (bFound)
                                        {
                                            // The attribute value is matched against cached
                                            // project full names before any project search.
                                            if (Globals.projectInstallationLocations != null)
                                            {
                                                foreach (KeyValuePair<String, String> oProjectTypicalLocation in Globals.projectInstallationLocations)
                                                {
                                                    if (oProjectTypicalLocation.Value != null)
                                                    {
                                                        if (oProjectTypicalLocation.Value.ToString() == bAI.Value.ToString())
                                                        {
                                                            tempLoc.LocationId = oProjectTypicalLocation.Key.ToString();
                                                            tempLoc.LocationName = oProjectTypicalLocation.Value.ToString();
                                                            bProjectLocMatch = true;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }

                                            if (!bProjectLocMatch)
                                            {
                                                ObjectItem projectLocation = null;

                                                // The attribute value is searched as a full name in
                                                // the function's project, limited to installation
                                                // locations.
                                                projectLocation = Globals.SearchObjectWithFullName(oFunction.Project.InstallationLocationsFolder, ObjectKind.InstallationLocation, ObjectKind.InstallationLocation, bAI.Value.ToString());
                                                if (projectLocation != null)
                                                {
                                                    tempLoc.LocationId = projectLocation.Id.ToString();
                                                    tempLoc.LocationName = projectLocation.FullName.ToString();
                                                    bProjectLocMatch = true;

                                                    Globals.projectInstallationLocations.Add(projectLocation.Id.ToString(), projectLocation.FullName.ToString());
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Plain mode, which the constructor uses: no typical
                                        // lookup, only the project cache and the project search.
                                        if (Globals.projectInstallationLocations != null && bAI.Value != null)
                                        {
                                            foreach (KeyValuePair<String, String> oProjectTypicalLocation in Globals.projectInstallationLocations)
                                            {
                                                if (oProjectTypicalLocation.Value != null)
                                                {
                                                    if (oProjectTypicalLocation.Value.ToString() == bAI.Value.ToString())
                                                    {
                                                        tempLoc.LocationId = oProjectTypicalLocation.Key.ToString();
                                                        tempLoc.LocationName = oProjectTypicalLocation.Value.ToString();
                                                        bProjectLocMatch = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                        if (!bProjectLocMatch)
                                        {
                                            ObjectItem projectLocation = null;

                                            projectLocation = Globals.SearchObjectWithFullName(oFunction.Project.InstallationLocationsFolder, ObjectKind.InstallationLocation, ObjectKind.InstallationLocation, bAI.Value.ToString());
                                            if (projectLocation != null)
                                            {
                                                tempLoc.LocationId = projectLocation.Id.ToString();
                                                tempLoc.LocationName = projectLocation.FullName.ToString();
                                                bProjectLocMatch = true;

                                                // The project hit is cached by id with its full name
                                                // for later rows.
                                                Globals.projectInstallationLocations.Add(projectLocation.Id.ToString(), projectLocation.FullName.ToString());
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Added whether resolved or not, so the constructor's ElementAt(0..9)
                        // always finds ten items.
                        ret.Add(tempLoc);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return ret;
        }

        /// <summary>
        /// Collects, in slot order 1 to 10, the installation locations whose ID is set. Example: if
        /// only slots 2 and 7 resolved, it returns a two-item list holding InstallationLocation2
        /// and InstallationLocation7. All ten slots must be non-null, which the constructor
        /// provides.
        /// </summary>
        public List<LocationData> GetAffectedInstallLocations()
        {
            LocationData[] allInstLocation = new LocationData[] { InstallationLocation1, InstallationLocation2, InstallationLocation3, InstallationLocation4, InstallationLocation5, InstallationLocation6, InstallationLocation7, InstallationLocation8, InstallationLocation9, InstallationLocation10 };
            List<LocationData> installLocationList = new List<LocationData>();

            for (int i = 0; i < allInstLocation.Length; i++)
            {
                // An unresolved slot has ID "" from the constructor, so it is skipped.
                if (!string.IsNullOrEmpty(allInstLocation[i].ID))
                {
                    installLocationList.Add(allInstLocation[i]);
                }
            }
            return installLocationList;
        }

        /// <summary>
        /// Class for holding a Location for database search purposes
        /// </summary>
        public class LocationItem
        {
            private AttributeId _AttrId;
            private String _AttrName;
            private String _TypicalLocationId;
            private String _LocationId;
            private String _LocationName;

            public AttributeId AttrId
            {
                get { return _AttrId; }
                set { _AttrId = value; }
            }

            public String AttrName
            {
                get { return _AttrName; }
                set { _AttrName = value; }
            }

            public String TypicalLocationId
            {
                get { return _TypicalLocationId; }
                set { _TypicalLocationId = value; }
            }

            public String LocationId
            {
                get { return _LocationId; }
                set { _LocationId = value; }
            }

            public String LocationName
            {
                get { return _LocationName; }
                set { _LocationName = value; }
            }

            /// <summary>
            /// Every string defaults to empty, not null, so callers such as the constructor can
            /// read LocationId.Length without a null check.
            /// </summary>
            public LocationItem()
            {
                this.AttrId = AttributeId.None;
                this.AttrName = "";
                this.TypicalLocationId = "";
                this.LocationId = "";
                this.LocationName = "";
            }
        }

        /// <summary>
        /// Bindable state cell of a row: StateID holds the display text and Background holds a
        /// color value, each notifying on change.
        /// </summary>
        public class StateData : INotifyPropertyChanged
        {
            private string _StateID;
            private string _Background;

            public string Visibility { get; set; }
            public int OriginalIndex { get; set; }

            // Propertychanged neded to update formatting when processing
            public event PropertyChangedEventHandler PropertyChanged;
            private void OnPropertyChanged(String propertyName)
            {
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs(propertyName));
            }

            public string StateID
            {
                get
                { return _StateID; }
                set
                {
                    _StateID = value;
                    OnPropertyChanged("StateID");
                }
            }

            public string Background
            {
                get
                { return _Background; }
                set
                {
                    _Background = value;
                    OnPropertyChanged("Background");
                }
            }

            /// <summary>
            /// Background starts as a fixed color string. Later state changes may replace it, and
            /// bound views update through PropertyChanged.
            /// </summary>
            public StateData(TargetData targetData, string stateID)
            {
                this.StateID = stateID;
                this.Visibility = "Visible";
                this.Background = "#F0F0F0";
            }
        }

        /// <summary>
        /// Bindable checkbox cell of a row, with a read-only reference back to its row so handlers
        /// can reach the owning TargetData.
        /// </summary>
        public class CheckData : INotifyPropertyChanged
        {
            private TargetData _ParentTargetData;
            private bool _Checked;
            private bool _Enabled;

            public string Visibility { get; set; }
            public int OriginalIndex { get; set; }
            public TargetData ParentTargetData
            {
                get
                { return _ParentTargetData; }
            }

            // Propertychanged neded to update formatting when processing
            public event PropertyChangedEventHandler PropertyChanged;
            private void OnPropertyChanged(String propertyName)
            {
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs(propertyName));
            }

            public bool Enabled
            {
                get
                { return _Enabled; }
                set
                {
                    _Enabled = value;
                    OnPropertyChanged("Enabled");
                }
            }

            public bool Checked
            {
                get
                { return _Checked; }
                set
                {
                    _Checked = value;
                    OnPropertyChanged("Checked");
                }
            }

            /// <summary>
            /// Enabled follows bCheck, but Checked always starts false; AddTypicalRow passes false,
            /// so new rows are disabled and unchecked.
            /// </summary>
            public CheckData(TargetData targetData, bool bCheck)
            {
                this._ParentTargetData = targetData;

                this.Enabled = bCheck;
                this.Checked = false;
                this.Visibility = "Visible";
            }
        }

        /// <summary>
        /// Bindable typical cell: the resolved typical's name, id, type and kind, plus the ids of
        /// its associated options. Its setters raise PropertyChanged only when the value actually
        /// changes.
        /// </summary>
        public class TypicalData : INotifyPropertyChanged
        {
            private string _Name;
            private string _ID;
            private ObjectType _TypeID;
            private string _TypeName;
            private int _TypicalAID;
            private TargetData _ParentTargetData;
            private bool _SelectEnabled;
            private ObjectKind _Kind;

            public string Visibility { get; set; }
            public int OriginalIndex { get; set; }
            /// <summary>
            /// Rebuilt by AddOptions; the constructor creates it first so AddOptions can clear it.
            /// </summary>
            public List<string> OptionOIDs { get; set; }

            // Propertychanged neded to update formatting when processing
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Set from the inverse of bIsCopied, so a typical taken from a read-only attribute
            /// cannot be reselected.
            /// </summary>
            public bool SelectEnabled
            {
                get
                { return _SelectEnabled; }
                set
                {
                    _SelectEnabled = value;
                    OnPropertyChanged("SelectEnabled");
                }
            }

            public TargetData ParentTargetData
            {
                get
                { return _ParentTargetData; }
            }

            public string Name
            {
                get
                { return _Name; }
                set
                {
                    // The comparison suppresses redundant notifications when the same value is
                    // assigned again; the TypeID, Kind, ID and other setters below follow the same
                    // rule.
                    if (_Name != value)
                    {
                        _Name = value;
                        OnPropertyChanged("Name");
                    }
                }
            }

            public string ID
            {
                get
                { return _ID; }
                set
                {
                    if (_ID != value)
                    {
                        _ID = value;
                        OnPropertyChanged("ID");
                    }
                }
            }

            public int TypicalAID
            {
                get
                { return _TypicalAID; }
                set
                { if (_TypicalAID != value)
                    {
                        _TypicalAID = value;
                        OnPropertyChanged("TypicalAID");
                    }
                }
            }

            public ObjectType TypeID
            {
                get
                { return _TypeID; }
                set
                {
                    if (_TypeID != value)
                    {
                        _TypeID = value;
                        OnPropertyChanged("TypeID");
                    }
                }
            }

            public string TypeName
            {
                get
                { return _TypeName; }
                set
                {
                    if (_TypeName != value)
                    {
                        _TypeName = value;
                        OnPropertyChanged("TypeName");
                    }
                }
            }

            public ObjectKind Kind
            {
                get
                { return _Kind; }
                set
                {
                    if (_Kind != value)
                    {
                        _Kind = value;
                        OnPropertyChanged("Kind");
                    }
                }
            }

            /// <summary>
            /// Events raised while the constructor runs reach no subscribers yet, because none can
            /// attach before the object exists.
            /// </summary>
            public TypicalData(TargetData targetData, ObjectItem oTypical, bool bIsCopied, bool bIsValid, string typicalValue)
            {
                this.OptionOIDs = new List<string>();

                //Default
                ObjectType tempTypeID = (ObjectType)0;
                // These defaults of type 0 and an empty name stay in place for a variant whose
                // implementation cannot be resolved.
                string tempTypeName = "";

                if (oTypical != null)
                {
                    // For a variant, type id and name come from the implementation object, but
                    // Name, ID and Kind below still describe the variant itself.
                    if (oTypical.Kind == ObjectKind.ModuleWithVariant)
                    {
                        ObjectItem oTypicalImplement = null;
                        //Typical is related typical-iem (V9)
                        oTypicalImplement = Globals.GetTypicalFromVariant(oTypical);
                        if (oTypicalImplement != null)
                        {
                            tempTypeID = oTypicalImplement.TypeId;
                            tempTypeName = oTypicalImplement.TypeName;
                        }

                        oTypicalImplement = null;
                    }
                    else
                    {
                        tempTypeID = oTypical.TypeId;
                        tempTypeName = oTypical.TypeName;
                    }

                    this.Name = oTypical.FullName;
                    this.ID = oTypical.Id;
                    this.TypeID = tempTypeID;
                    this.TypeName = tempTypeName;
                    this.Kind = oTypical.Kind;

                }
                else
                {
                    // With no typical object, Name is blank, unless the attribute text was
                    // unrecognized; then Name shows that raw text. Example: an unrecognized value
                    // "X" shows as "X" with ID "".
                    this.Name = "";

                    if (!bIsValid)
                        this.Name = typicalValue;

                    this.ID = "";
                    this.TypeID = (ObjectType)0;
                    this.TypeName = "";
                    this.Kind = (ObjectKind)0;

                }


                // The parent reference is set after the fields; nothing between uses it.
                _ParentTargetData = targetData;

                this.Visibility = "Visible";
                // Always the first typical attribute id, matching the attribute GetTypicalData
                // reads.
                this.TypicalAID = GlobalDefines.TypicalAIDs[0];
                this.SelectEnabled = !bIsCopied;

                // Runs last so the option list reflects the object just stored; a null typical
                // only clears the list.
                AddOptions(oTypical);
            }

            // Propertychanged neded to update formatting when processing
            private void OnPropertyChanged(String propertyName)
            {
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// Add typical options to options list
            /// </summary>
            /// <param name="oTypical"></param>
            public void AddOptions(ObjectItem oTypical)
            {
                // The list is cleared first, so repeated calls never duplicate entries, and a
                // non-variant typical ends with an empty list.
                this.OptionOIDs.Clear();

                if (oTypical != null && oTypical.Kind == ObjectKind.ModuleWithVariant)
                {
                    // The request list holds one element whose Element is the variant;
                    // GetAssocBlock receives it by ref and may replace its contents.
                    IList<AssociationDataElement> qBlockList = new List<AssociationDataElement>();
                    AssociationDataElement qBlock;
                    qBlock = default(AssociationDataElement);
                    qBlock.Element = oTypical;
                    //Add option variant ordinal diagram - typcial implementation graphic typical variant
                    qBlockList.Add(qBlock);
                    // Asks for associations of type TNA in the BAS role for the supplied element;
                    // the results come back through the same list reference.
                    Globals.myApp.ExtendedUtils.GetAssocBlock(ObjectType.TNA, AssociationRole.BAS, ref qBlockList);
                    // The result is copied into a new list before it is enumerated, so the loop
                    // walks a list this method owns.
                    qBlockList = new List<AssociationDataElement>(qBlockList);

                    foreach (AssociationDataElement qBlockElement in qBlockList)
                    {
                        // Only entries whose ReferenceBase equals this typical's id are kept;
                        // their ReferenceElement ids form OptionOIDs.
                        if (qBlockElement.ReferenceBase == oTypical.Id)
                        {
                             this.OptionOIDs.Add(qBlockElement.ReferenceElement);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Bindable location cell: the resolved full name and id, the attribute the value came
        /// from, and a back-reference to the owning row.
        /// </summary>
        public class LocationData : INotifyPropertyChanged
        {
            private string _FullName;
            private string _ID;
            private AttributeId _AttrId;
            private TargetData _ParentTargetData;
            /// <summary>
            /// Set only by the five-argument constructor; rows built with the four-argument form
            /// keep it null.
            /// </summary>
            public string AttrName { get; private set; }

            // Propertychanged neded to update formatting when processing
            public event PropertyChangedEventHandler PropertyChanged;
            public string FullName
            {
                get
                { return _FullName; }
                set
                {
                    // Notification is raised only on an actual change, so assigning the same full
                    // name again is silent.
                    if (_FullName != value)
                    {
                        _FullName = value;
                        OnPropertyChanged("FullName");
                    }
                }
            }

            public string ID
            {
                get
                { return _ID; }
                set
                {
                    if (_ID != value)
                    {
                        _ID = value;
                        OnPropertyChanged("ID");
                    }
                }
            }

            public AttributeId AttrId
            {
                get
                { return _AttrId; }
                set
                {
                    if (_AttrId != value)
                    {
                        _AttrId = value;
                        OnPropertyChanged("AttrId");
                    }
                }
            }

            public TargetData ParentTargetData
            {
                get
                { return _ParentTargetData; }
            }

            /// <summary>
            /// Used for the plain location slots, where no attribute display name is stored.
            /// </summary>
            public LocationData(TargetData targetData, AttributeId attrID, String fullName, String id)
            {
                this.FullName = fullName;
                this.ID = id;
                this.AttrId = attrID;
                this._ParentTargetData = targetData;
            }

            /// <summary>
            /// Used for the installation slots, which also keep the attribute's display name.
            /// </summary>
            public LocationData(TargetData targetData, AttributeId attrID, String attrName, String fullName, String id)
            {
                this.FullName = fullName;
                this.ID = id;
                this.AttrId = attrID;
                this.AttrName = attrName;
                this._ParentTargetData = targetData;
            }

            // Propertychanged neded to update formatting when processing
            private void OnPropertyChanged(String propertyName)
            {
                // Local copy of the handler for the same reason as in TargetData: an unsubscribe
                // between the null test and the call cannot leave a null delegate.
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    } // End of TargetData

} // End of namespace
