namespace Obdatra.EngineeringBase.Client.EasyControls
{
    using System;

    /// <summary>
    /// Event data of the list control's events; the events carry no data of their own.
    /// </summary>
    public class ListConfigObjectChangedEventArgs : EventArgs { }

    /// <summary>
    /// Like the class above, these types carry no data; each only gives its own event a distinct
    /// argument type.
    /// </summary>
    public class ListFatalCloseListEventArgs : EventArgs { }

    public class ListLeftButtonDoubleClickEventArgs : EventArgs { }

    public class ListMaxRowsOnPageEventArgs : EventArgs { }

    public class ListProgressbarInitEventArgs : EventArgs { }

    public class ListProgressbarStepEventArgs : EventArgs { }

    public class ListSelectionChangedEventArgs : EventArgs { }

    public class ListTitleChangedEventArgs : EventArgs { }

    public class ListUpdateRootObjectsEventArgs : EventArgs { }

    public class ListViewUpdateRowEventArgs : EventArgs { }
}
