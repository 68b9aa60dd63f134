namespace Obdatra.EngineeringBase.Client.EasyControls
{
    using System;

    /// <summary>
    /// Event data of the mask control's events; the events carry no data of their own.
    /// </summary>
    public class MaskCloseDialogEventArgs : EventArgs { }

    /// <summary>
    /// These carry no data either; each only names its own event's arguments.
    /// </summary>
    public class MaskEnableDialogEventArgs : EventArgs { }

    public class MaskTitleChangedEventArgs : EventArgs { }

    public class MaskUpdateStatusBarEventArgs : EventArgs { }
}
