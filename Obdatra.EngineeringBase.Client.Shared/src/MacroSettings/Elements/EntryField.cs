using System;

namespace Obdatra.EngineeringBase.Client.Shared.MacroSettings.Elements
{
  /// <summary>
  /// Kind of value shown in a grid column. No member has an explicit value, so each takes its place
  /// in the declaration: String is 0 and Numeric is 1.
  /// </summary>
  public enum GridColumnType
  {
    /// <summary>
    /// String is 0, so it is the default for any unset field of this type. Reordering members or
    /// inserting one above it changes the number each name stands for.
    /// </summary>
    String,
    Numeric
  }
  /// <summary>
  /// Defines where the starting point of a selection dialog box is located. Possible start positions are specific for different parameter masks.
  /// </summary>
  public enum SelectObjectItemStartObject
  {
    /// <summary>
    /// Undefined object. Default to Undefined.
    /// </summary>
    Undefined = 0,
    /// <summary>
    /// Starting point of dialog box is the database.
    /// </summary>
    Database = 1,
    /// <summary>
    /// Starting point of dialog box is the root folder of projects.
    /// </summary>
    Projects = 2,
    /// <summary>
    /// Starting point of dialog box is the root folder of catalogues.
    /// </summary>
    Catalogs = 3,
    /// <summary>
    /// Starting point of dialog box is the structure 'template projects'.
    /// </summary>
    TemplateProjects = 4,
    /// <summary>
    /// Starting point of dialog box is the root folder of macros.
    /// </summary>
    Macros = 5,
    /// <summary>
    /// Starting point of dialog box is the root folder of stencils.
    /// </summary>
    Stencils = 6,
    /// <summary>
    /// Starting point of dialog box is the root folder of type definitions.
    /// </summary>
    TypeDefinitions = 7,
    /// <summary>
    /// Starting point of dialog box is the structure 'attributes'.
    /// </summary>
    Attributes = 8,
    /// <summary>
    /// Starting point of dialog box is the structure 'templates'.
    /// </summary>
    Templates = 9,

  }
}
