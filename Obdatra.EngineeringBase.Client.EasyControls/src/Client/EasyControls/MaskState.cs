/*
 * Defines bit flags for the mask control's options, which are combined with bitwise OR.
 */
namespace Obdatra.EngineeringBase.Client.EasyControls
{
    using System;

    [Flags]
    public enum MaskState
    {
        None = 0,
        NoSystemTab = 1,
        NoOthersTab = 2,
        NoPinsTab = 4,
        /// <summary>
        /// The tab flags use the low bits and the remaining flags use higher bits, so NoSystemTab |
        /// ReadOnly is 0x10001.
        /// </summary>
        ReadOnly = 0x10000,
        NoSelectAssocButtons = 0x20000,
        NoSelectPinEditButton = 0x40000,
        NoSelectMaterialsButton = 0x100000,
        NoSelectHyperlinkButton = 0x200000,
        NoVbaCellExecution = 0x400000
    }
}
