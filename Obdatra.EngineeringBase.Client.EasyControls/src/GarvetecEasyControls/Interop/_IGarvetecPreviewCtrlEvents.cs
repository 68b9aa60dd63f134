/*
 * Declares the dispatch event interface of the preview control, which raises a single
 * argument-free event.
 */
namespace Obdatra.EngineeringBase.GarvetecEasyControls.Interop
{
    using System;
    using System.Runtime.InteropServices;
    
    [ComImport, Guid("101DB28B-E1D8-11D2-B72E-00805F52B443")]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _IGarvetecPreviewCtrlEvents
    {
        /// <summary>
        /// Each implementing sink must keep this DispId so that the control's call reaches this
        /// method.
        /// </summary>
        [DispId(15)]
        void Activated();
    }

}
