/*
 * Defines bit flags for translation options that can be combined.
 */
namespace Obdatra.EngineeringBase.Client.EasyControls
{
    using System;

    [Flags]
    public enum TranslateFlags
    {
        Nothing = 0,
        /// <summary>
        /// Combining flags adds their bits, so Primary | Database is 5.
        /// </summary>
        Primary = 1,
        Additional = 2,
        Database = 4,
        System = 8,
        AbsoluteToRelative = 0x100
    }
}
