// Stand-in for the host's enumerations (Obdatra Engineering Base is not rebuilt here): the members the project names,
// numbered in order. AttributeId keeps the unit attributes (ASSIGNMENT_EXT_*) below CurrentLocation_is_cont_of_INSTALLATION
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
        CLTN_DecompositionLevel1, CLTN_DecompositionLevel2, CLTN_DecompositionLevel3, CLTN_DecompositionLevel4,
        CLTN_DecompositionLevel5, CLTN_DecompositionLevel6, CLTN_DecompositionLevel7, CLTN_DecompositionLevel8,
        CLTN_DecompositionLevel9, CLTN_DecompositionLevel10,
        Comment, CommonComment, Designation, IsTemplateSheet, LDH_ConnectFrom, LDH_IsFolder, LDH_LoopIdentifierPos5,
        LDH_MachineMark, LDH_SignalConditionerSource, NAME, Name, Severity, UserNoteStatus, ca_IEC61346_refDesStr
    }
}
