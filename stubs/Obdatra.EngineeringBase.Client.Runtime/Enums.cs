// Stand-in for the host's enumerations (Obdatra Engineering Base is not rebuilt here): the members the project names,
// numbered in order. Names of one attribute (NAME and Name; the units' ASSIGNMENT_EXT_3..12 and the decomposition levels
// CLTN_DecompositionLevel1..10 that the copy reads them by) share a value. AttributeId keeps the unit attributes (ASSIGNMENT_EXT_*) below CurrentLocation_is_cont_of_INSTALLATION
// and the installation location attributes (INSTALLATIONS_EXT_*) at or above it, as the add-in compares them.
namespace Obdatra.EngineeringBase.Client.Runtime
{
    public enum ObjectKind
    {
        Undefined, Cable, Chapter, Data, Description, Device, Drawing, DrawingsFolder, EngineeringObject, Equipment,
        EquipmentFolder, Folder, Folder_Common, Folder_Functions, Function, FunctionAlt, FunctionAssembly,
        FunctionalEquipment, FunctionalVariant, InstallationCE, InstallationLocation, InstallationLocationsFolder,
        InstallationSite, Instrument, LocationsFolder, ModuleWithVariant, PidDropPoint, PidDropSymbol, Plant, Project,
        Sheet, SubFolder, SubFunction, SystemInstance, UserNotes, Variant, Wire
    }

    public enum ObjectType
    {
        Undefined, TNA, TYPFolder
    }

    public enum AssociationRole
    {
        invalid, Empty, AssociatedSheet, BAS, BelongsToInPFD, BelongsToInProcessPlant, Has, HasAsStandInPlan,
        HasAsStandInSchematic, IsInstalledAt, IsPartOfAssemblyManual, IsPartOfOverviewDocument, IsPlacedAt, Notes,
        SheetsAssignment, TypicalProject
    }

    public enum DesktopId
    {
        Undefined
    }

    public enum AttributeId
    {
        None,
        ASSIGNMENT_EXT_3, ASSIGNMENT_EXT_4, ASSIGNMENT_EXT_5, ASSIGNMENT_EXT_6, ASSIGNMENT_EXT_7, ASSIGNMENT_EXT_8,
        ASSIGNMENT_EXT_9, ASSIGNMENT_EXT_10, ASSIGNMENT_EXT_11, ASSIGNMENT_EXT_12,
        CurrentLocation_is_cont_of_INSTALLATION,
        INSTALLATIONS_EXT_1, INSTALLATIONS_EXT_2, INSTALLATIONS_EXT_3, INSTALLATIONS_EXT_4, INSTALLATIONS_EXT_5,
        INSTALLATIONS_EXT_6, INSTALLATIONS_EXT_7, INSTALLATIONS_EXT_8, INSTALLATIONS_EXT_9, INSTALLATIONS_EXT_10,
        CLTN_DecompositionLevel1 = ASSIGNMENT_EXT_3, CLTN_DecompositionLevel2 = ASSIGNMENT_EXT_4,
        CLTN_DecompositionLevel3 = ASSIGNMENT_EXT_5, CLTN_DecompositionLevel4 = ASSIGNMENT_EXT_6,
        CLTN_DecompositionLevel5 = ASSIGNMENT_EXT_7, CLTN_DecompositionLevel6 = ASSIGNMENT_EXT_8,
        CLTN_DecompositionLevel7 = ASSIGNMENT_EXT_9, CLTN_DecompositionLevel8 = ASSIGNMENT_EXT_10,
        CLTN_DecompositionLevel9 = ASSIGNMENT_EXT_11, CLTN_DecompositionLevel10 = ASSIGNMENT_EXT_12,
        Comment, CommonComment, Designation, IsTemplateSheet, LDH_ConnectFrom, LDH_IsFolder, LDH_LoopIdentifierPos5,
        LDH_MachineMark, LDH_SignalConditionerSource, Name, NAME = Name, Severity, UserNoteStatus, ca_IEC61346_refDesStr, Typical
    }
}

namespace Obdatra.EngineeringBase.Client.Runtime
{
    public enum AttributeType
    {
        Undefined, FixedString
    }

    public enum SearchBehavior
    {
        DirectDescendantsOnly, AllLevels, Recursive, WholeSubtreeOnly, SearchDescendantsAndFailIfDuplicateName
    }

    public enum BinaryOperator
    {
        Equal, Equals, AttrEqual
    }

    public enum UndoAction
    {
        Commit, Approve, Cancel, Discard, RollBack
    }

    public enum AlertResponse
    {
        Ask, Ignore, ResponseYes
    }

    public enum AnimationType
    {
        None, CopyObjects
    }

    public enum ImageId
    {
        None, TREE_ENDE
    }

    public enum ExecuteSheetOperationQualifier
    {
        ExGetDesignMode = 1, ExTimeoutValue = 2
    }

    public enum WriteAssocBlockOperation
    {
        AssocIdentifierOnly
    }

    public enum SheetOpenBehavior
    {
        Foreground, Background
    }

    public enum WorksheetOpenBehavior
    {
        Foreground, Background
    }

    public enum CopyBehavior
    {
        Merge
    }

    [System.Flags]
    public enum ObjectCopyOperationFlags
    {
        None = 0
    }
}
