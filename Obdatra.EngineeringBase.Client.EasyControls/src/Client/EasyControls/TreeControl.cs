using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using Obdatra.EngineeringBase;
using Obdatra.EngineeringBase.Interop;
using Obdatra.EngineeringBase.GarvetecEasyControls.Interop;
using Obdatra.EngineeringBase.Client.Runtime;
namespace Obdatra.EngineeringBase.Client.EasyControls
{
	#region TreeControlEvents
	//generate events
	/// <summary>
	/// Event declaration for SelectionChanged
	/// </summary>
	[ComVisible(true)]
	public delegate void TreeSelectionChangedEventHandler(object sender, TreeSelectionChangedEventArgs e);
	/// <summary>
	/// Event declaration for ItemChecked
	/// </summary>
	[ComVisible(true)]
	public delegate void TreeItemCheckedEventHandler(object sender, TreeItemCheckedEventArgs e);
	/// <summary>
	/// Event declaration for OnRButtonUp
	/// </summary>
	[ComVisible(true)]
	public delegate void TreeRightMouseButtonUpEventHandler(object sender, TreeRightMouseButtonUpEventArgs e);
	/// <summary>
	/// Event declaration for OnKeyDown
	/// </summary>
	[ComVisible(true)]
	public delegate void TreeKeyDownEventHandler(object sender, TreeKeyDownEventArgs e);
	/// <summary>
	/// Event declaration for OnKeyUp
	/// </summary>
	[ComVisible(true)]
	public delegate void TreeKeyUpEventHandler(object sender, TreeKeyUpEventArgs e);
	/// <summary>
	/// Event declaration for OnBaseMethodExecute
	/// </summary>
	[ComVisible(true)]
	public delegate void TreeExecuteBaseMethodEventHandler(object sender, TreeExecuteBaseMethodEventArgs e);
	#endregion
	/// <summary>
	/// Tree control for hierarchical view of the engineering plant structure
	/// </summary>
	[DefaultEvent("SelectionChanged"), ToolboxItem(true), DesignTimeVisible(true)]
    public class TreeControl : AxHost
	{
		#region Object Members
        /// <summary>
        /// m_ocx represents the ocx that the current object encapsulates. This is set up publically in the contructor
        /// </summary>
        private IGarvetecTreeCtrlAutomation m_ocx = null;
        /// <summary>
        /// multicaster for receiving events from the Object
        /// </summary>
        private TreeEventMulticaster m_eventMulticaster = null;
        /// <summary>
        /// ConnectionPoint cookie, required for releasing connection points
        /// </summary>
        private AxHost.ConnectionPointCookie m_cookie;
        #endregion
        #region TreeControl Events
        #region SelectionChanged
        /// <summary>
        /// Is raised when the selection in the tree is changed
        /// </summary>
        public event TreeSelectionChangedEventHandler SelectionChanged;
        /// <summary>
        /// Raise event SelectionChanged
        /// </summary>
        /// <param name="e">The event args raised by the client control</param>
        internal void RaiseOnSelectionChanged(TreeSelectionChangedEventArgs e)
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this, e);
            }
        }
        #endregion
        #region ItemChecked
        /// <summary>
        /// Is raised when a node is checked or unchecked
        /// </summary>
        public event TreeItemCheckedEventHandler ItemChecked;
        /// <summary>
        /// Raise event ItemChecked
        /// </summary>
        /// <param name="e">The event args raised by the client control</param>
        internal void RaiseOnItemChecked(TreeItemCheckedEventArgs e)
        {
            if (ItemChecked != null)
            {
                ItemChecked(this, e);
            }
        }
        #endregion
        #region RightMouseButtonUp
        /// <summary>
        /// Is raised when the right mouse button up event occurs
        /// </summary>
        public event TreeRightMouseButtonUpEventHandler RightMouseButtonUp;

        /// <summary>
        /// Raise event RightMouseButtonUp
        /// </summary>
        /// <param name="e">The event args raised by the client control</param>
        internal void RaiseOnRightMouseButtonUp(TreeRightMouseButtonUpEventArgs e)
        {
            if (RightMouseButtonUp != null)
            {
                RightMouseButtonUp(this, e);
            }
        }
        #endregion
        #region LeftMouseButtonDoubleClick
        /// <summary>
        /// Is raised when the left mouse button double click event occurs
        /// </summary>
        public event EventHandler LeftMouseButtonDoubleClick;
        /// <summary>
        /// Raise event LeftMouseButtonDoubleClick
        /// </summary>
        /// <param name="e">The event args raised by the client control</param>
        internal void RaiseOnLeftMouseButtonDblClk(EventArgs e)
        {
            if (LeftMouseButtonDoubleClick != null)
            {
                LeftMouseButtonDoubleClick(this, e);
            }
        }
        #endregion
        #region KeyDown
        /// <summary>
        /// Is raised when the a key down event occurs
        /// </summary>
        public event TreeKeyDownEventHandler KeyDown;

        /// <summary>
        /// Raise event KeyDown
        /// </summary>
        /// <param name="e">The event args raised by the client control</param>
        internal void RaiseOnKeyDown(TreeKeyDownEventArgs e)
        {
            if (KeyDown != null)
            {
                KeyDown(this, e);
            }
        }
        #endregion
        #region KeyUp
        /// <summary>
        /// Is raised when the a key up event occurs
        /// </summary>
        public event TreeKeyUpEventHandler KeyUp;
        /// <summary>
        /// Raise event KeyUp
        /// </summary>
        /// <param name="e">The event args raised by the client control</param>
        internal void RaiseOnKeyUp(TreeKeyUpEventArgs e)
        {
            if (KeyUp != null)
            {
                KeyUp(this, e);
            }
        }
        #endregion
        #region ControlActivated
        /// <summary>
        /// Is raised when the control is activated
        /// </summary>
        public event EventHandler Activated;
        /// <summary>
        /// Raise the event Activated
        /// </summary>
        /// <param name="e">The event args raised by the client control</param>
        internal void RaiseOnActivated(EventArgs e)
        {
            if (Activated != null)
            {
                Activated(this, e);
            }
        }
        #endregion
        #region ExecuteBaseMethod
        /// <summary>
        /// Is raised when the base method has been executed
        /// </summary>
        public event TreeExecuteBaseMethodEventHandler ExecuteBaseMethod;

        /// <summary>
        /// Raise the event ExecuteBaseMethod
        /// </summary>
        /// <param name="e">The event args raised by the client control</param>
        internal void RaiseOnExecuteBaseMethod(TreeExecuteBaseMethodEventArgs e)
        {
            if (ExecuteBaseMethod != null)
            {
                ExecuteBaseMethod(this, e);
            }
        }
        #endregion
        #endregion
       
        #region Private (columns) members
        /// <summary>
        /// The filter lists live on the managed side. Each change is forwarded to the control by
        /// the CollectionChanged handlers wired in the constructor.
        /// </summary>
        private ObservableCollection<ObjectKind> m_showObjectFilterList = new FilterList<ObjectKind>();
        private ObservableCollection<AssociationRole> m_showAssociationsFilterList = new FilterList<AssociationRole>();
        private ObservableCollection<ObjectType> m_showObjectTypeFilterList = new FilterList<ObjectType>();
        private ObservableCollection<TreeObjectFilter> m_showObjectFilterExList = new FilterList<TreeObjectFilter>();

        /// <summary>
        /// Filter list whose Clear removes the items one by one, so that the control is told of each removed filter.
        /// </summary>
        private class FilterList<T> : ObservableCollection<T>
        {
            /// <summary>
            /// ObservableCollection.Clear raises a Reset with no OldItems, which the handlers could
            /// not forward. Removing from the end raises one Remove per item, so the control drops
            /// each filter in turn; an empty list raises nothing.
            /// </summary>
            protected override void ClearItems()
            {
                while (Count > 0)
                    RemoveAt(Count - 1);
            }
        }
        #endregion
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public TreeControl()
            : base(GarvetecEasyControls_uuid.TreeControl_CLSID)
        {
            // The handlers are wired before the control exists and run only when a caller changes
            // a list.
            m_showObjectFilterList.CollectionChanged += new NotifyCollectionChangedEventHandler(m_showObjectFilterList_CollectionChanged);
            m_showAssociationsFilterList.CollectionChanged += new NotifyCollectionChangedEventHandler(m_showAssociationsFilterList_CollectionChanged);
            m_showObjectTypeFilterList.CollectionChanged += new NotifyCollectionChangedEventHandler(m_showObjectTypeFilterList_CollectionChanged);
            m_showObjectFilterExList.CollectionChanged += new NotifyCollectionChangedEventHandler(m_showObjectFilterExList_CollectionChanged);
        }
        #endregion
        #region Properties
        #region Selection
        /// <summary>
        /// Returns the selected object in read only mode.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList<string> Selection
        {
            get
            {
                CheckStatePropertyGet("Selection");
                List<string> retSelection = new List<string>();
                // Copied into a new list of strings on each read; changing the returned list does
                // not change the tree's selection.
                foreach (object objectInCollection in this.m_ocx.Selection)
                {
                    retSelection.Add(objectInCollection.ToString());
                }
                return retSelection;
            }
        }
        #endregion
        #region AllowMenuOperation
        /// <summary>
        /// Invokes the base menu showing. 
        /// For drawing a context menu by another control, set property to false.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool AllowMenuOperation
        {
            set
            {
                CheckStatePropertySet("AllowMenuOperation");
                m_ocx.AllowMenuOperation = value;
            }
            get
            {
                CheckStatePropertyGet("AllowMenuOperation");
                return m_ocx.AllowMenuOperation;
            }

        }
        #endregion
        #region AllowDragDrop
        /// <summary>
        /// If set than a operation for drag and drop in the tree is possible.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool AllowDragDrop
        {
            set
            {
                CheckStatePropertySet("AllowDragDrop");
                m_ocx.AllowDragDrop = value;
            }
            get
            {
                CheckStatePropertyGet("AllowDragDrop");
                return m_ocx.AllowDragDrop;
            }
        }
        #endregion
        #region AllowCheckItems
        /// <summary>
        /// If set than is it possible to check any feasibility
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool AllowCheckItems
        {
            set
            {
                CheckStatePropertySet("AllowCheckItems");
                this.m_ocx.AllowCheckItems = value;
            }
            get
            {
                CheckStatePropertyGet("AllowCheckItems");
                return this.m_ocx.AllowCheckItems;
            }
        }
        #endregion
        #region CheckedItems
        /// <summary>
        /// Returns the checked objects. AllowCheckItems property must be true.
        /// Used for server based objects, do not set ShowObjectsFilter property.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList<string> CheckedItems
        {
            get
            {
                CheckStatePropertyGet("AllowCheckItems");
                List<string> retSelection = new List<string>();
                // A null collection from the control yields an empty list, not null.
                if (this.m_ocx.CheckedItems == null)
                    return retSelection;
                foreach (object objectInCollection in this.m_ocx.CheckedItems)
                {
                    retSelection.Add(objectInCollection.ToString());
                }
                return retSelection;
            }
        }
        #endregion
        #region DesktopContext
        /// <summary>
        /// DesktopId returns the desktop element of the selected object in runtime and it returns the designated desktop objecty for the desktop selection mode including designated objects
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DesktopId DesktopContext
        {
            get
            {
                CheckStatePropertyGet("DesktopContext");
                // Direct casts between DesktopId and GarvetecDesktop; no value mapping is done.
                return (DesktopId)m_ocx.DesktopContext;
            }
            set
            {
                CheckStatePropertySet("DesktopContext");
                m_ocx.DesktopContext = (GarvetecDesktop)value;
            }
        }
        #endregion
        #region ShowRootWithFullName
        /// <summary>
        /// Switch Shows the root name in the tree with fully qualified name.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool ShowRootWithFullName
        {
            get
            {
                CheckStatePropertyGet("ShowRootWithFullName");
                return m_ocx.ShowRootWithFullName;
            }
            set
            {
                CheckStatePropertySet("ShowRootWithFullName");
                m_ocx.ShowRootWithFullName = value;
            }
        }
        #endregion
        #region AllowExpanding
        /// <summary>
        /// Expand the root objects
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool AllowExpanding
        {
            set
            {
                CheckStatePropertySet("AllowExpanding");
                m_ocx.AllowExpanding = value;
            }
            get
            {
                CheckStatePropertyGet("AllowExpanding");
                return m_ocx.AllowExpanding;
            }
        }
        #endregion
        #region MultiSelect
        /// <summary>
        /// If set than it is possible to select more then one object in the tree. The Selection property returns a collection of the actual selected objects.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool MultiSelect
        {
            get
            {
                CheckStatePropertyGet("MultiSelect");
                return m_ocx.MultiSelect;
            }
            set
            {
                CheckStatePropertySet("MultiSelect");
                m_ocx.MultiSelect = value;
            }
        }
        #endregion
        #region StopExpandingObjectKind
        /// <summary>
        /// Sets the object kind to the maximum thai it have to expand.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ObjectKind StopExpandingObjectKind
        {
            set
            {
                CheckStatePropertySet("StopExpandingObjectKind");
                m_ocx.StopExpandCoverId = (GarvetecObjectKind)value;
            }
            get
            {
                CheckStatePropertyGet("StopExpandingObjectKind");
                return (ObjectKind)m_ocx.StopExpandCoverId;
            }
        }
        #endregion
        #region ShowObjectsFilter
        /// <summary>
        /// A List with Objectkinds to filter, what should be shown in the tree
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList<ObjectKind> ShowObjectsFilter
        {
            get
            {
                CheckStatePropertyGet("ShowObjectsFilter");
                // Returns the live list, not a copy: adding or removing items changes the tree
                // filter at once.
                return this.m_showObjectFilterList;
            }
        }
        #endregion
        #region ShowObjectsTypeFilter
        /// <summary>
        /// A List with ObjectTypes to filter, what should be shown in the tree
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList<ObjectType> ShowObjectsTypeFilter
        {
            get
            {
                CheckStatePropertyGet("ShowObjectsTypeFilter");
                return this.m_showObjectTypeFilterList;
            }
        }
        #endregion
        #region ShowObjectsFilterEx
        /// <summary>
        /// A List with ObjectTypes to filter, what should be shown in the tree
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList<TreeObjectFilter> ShowObjectsFilterEx
        {
            get
            {
                CheckStatePropertyGet("ShowObjectsFilterEx");
                return this.m_showObjectFilterExList;
            }
        }
        #endregion
        #region ShowAssociationsFilter
        /// <summary>
        /// A List with Association roles to filter, what should be shown in the tree
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList<AssociationRole> ShowAssociationsFilter
        {
            get
            {
                CheckStatePropertyGet("ShowAssociationsFilter");
                return this.m_showAssociationsFilterList;
            }
        }
        #endregion
        #region WrapText
        /// <summary>
        /// Enable or disable wrapping of text in the control
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool WrapText
        {
            get
            {
                CheckStatePropertyGet("WrapText");
                return this.m_ocx.WrapText;
            }
            set
            {
                CheckStatePropertySet("WrapText");
                this.m_ocx.WrapText = value;
            }
        }
        #endregion
        #region ShowObjectsFilterType
        /// <summary>
        /// Sets the filter type of the layer filter class - defines AND/OR filtering of filtering properties.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TreeFilterType ShowObjectsFilterType
        {
            get
            {
                return (TreeFilterType)m_ocx.ShowObjectsFilterType;
            }
            set
            {
                m_ocx.ShowObjectsFilterType = (GarvetecTreeFilterType)value;
            }
        }
        #endregion
        #endregion
        #region Public Methods
        #region InitTree
        /// <summary>
        /// Initialise the tree system control.
        /// </summary>
        /// <param name="application">actual Application that the object is part of</param>
		public void InitTree(ExApplication application)
		{
            CheckStateMethod("InitTree");
            // The control needs the application's COM interface; a wrapper that cannot supply it
            // is rejected as an invalid argument.
            object obj = application.InternalInterfaces.GetInterface(typeof(IGarvetecApplication));
            if (obj == null)
                throw new ArgumentException("No valid ExApplication object");
			// The desktop mode and the three flags are fixed; callers of InitTree cannot choose
			// them.
			bool success = m_ocx.InitTree(obj,GarvetecDesktop.garvetecDesktopSelectPartOfTree,false,false, false);
            if(success==false)
                throw new InvalidOperationException();
		}
		#endregion
		#region ExitTree
		/// <summary>
		/// Exit/Terminate the tree control
		/// </summary> 
		public void ExitTree()
		{
            CheckStateMethod("ExitTree");
            bool success = this.m_ocx.ExitTree();
            if (success == false)
                throw new InvalidOperationException();
		}
		#endregion
		#region AddObject
		/// <summary>
		/// Adds an engineering object as a root object in the tree control, has to be set after InitTree.
		/// </summary>
		/// <param name="rootObjectId">engineering plant object ID to add</param>
		/// <param name="expand">Explicit setting (true/false) to expand the root objects after adding</param>
		public void AddObject(string rootObjectId, bool expand)
		{
            CheckStateMethod("AddObject");
            // Failure is known only as false and is reported as an InvalidOperationException
            // without a message.
            bool success = this.m_ocx.AddObject(rootObjectId, expand);
            if (success == false)
                throw new InvalidOperationException();
            
		}
		#endregion
		#region RemoveObject
		/// <summary>
		/// Remove an engineering object from the tree control and all their childs
		/// </summary>
		/// <param name="rootObjectID">root object ID to remove (and all the children)</param>
		public void RemoveObject(string rootObjectID)
		{
            CheckStateMethod("RemoveObject");
            bool success = this.m_ocx.RemoveObject(rootObjectID);
            if (success == false)
                throw new InvalidOperationException();
		}

        #region Navigate
        /// <summary>
        /// Navigate to an object in the tree
        /// </summary>
        /// <param name="oObjectID">object to navigate to</param> 
        public void Navigate(string oObjectID)
        {
            // Without a role, AssociationRole.invalid is passed on.
            Navigate(oObjectID, AssociationRole.invalid);
        }

        /// <summary>
        /// Navigate to an object in the tree
        /// </summary>
        /// <param name="objectId">Object id to navigate to</param>   
        /// <param name="role">Association role</param>
        public void Navigate(string objectId, AssociationRole role)
        {
            CheckStateMethod("Navigate");
            // The managed role is cast straight to GarvetecRole; no value mapping is done.
            bool success = m_ocx.Navigate(objectId, (GarvetecRole)role);
            if (success == false)
                throw new InvalidOperationException();
        }
        #endregion
        #endregion
        #region CheckItem
        /// <summary>
		/// Checks a given node in the tree control. AllowCheckItems property must be true.
		/// </summary>
		/// <param name="objectId">object to check</param>
        public void CheckItem(string objectId)
		{
            CheckStateMethod("CheckItem");
            m_ocx.CheckItem(objectId);
		}
		#endregion
		#region ShowHeader
		/// <summary>
		/// Shows the header in the tree control
		/// </summary>
		/// <param name="showHeader">If true than the header is shown in the tree</param>
		/// <param name="showVericalLines">If true then the vertical lines between the rows are shown</param>
		/// <param name="showHierarchicalLines">If true then the hierarchical lines are shown</param>
        public void ShowHeader(bool showHeader, bool showVericalLines, bool showHierarchicalLines)
        {
            CheckStateMethod("ShowHeader");
            m_ocx.ShowHeader(showHeader, showVericalLines, showHierarchicalLines);
        }
        #endregion
        #endregion
        #region Private Methods
        #region Column/ComboBox collection changed handler
        private void m_showAssociationsFilterList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Replace takes both branches: the old item is removed from the control before the new
            // one is added. Move is not forwarded, and FilterList never raises Reset.
            if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (object oldItem in e.OldItems)
                {
                    m_ocx.ShowAssociationsFilterRemove((GarvetecRole)oldItem);
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (object newItem in e.NewItems)
                {
                    m_ocx.ShowAssociationsFilterAdd((GarvetecRole)newItem);
                }
            }
        }
        /// <summary>
        /// Same order as for association filters: removals first, then additions.
        /// </summary>
        private void m_showObjectFilterList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (object oldItem in e.OldItems)
                {
                    m_ocx.ShowObjectsFilterRemove((GarvetecObjectKind)oldItem);
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (object newItem in e.NewItems)
                {
                    m_ocx.ShowObjectsFilterAdd((GarvetecObjectKind)newItem);
                }
            }
        }
        private void m_showObjectTypeFilterList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (object oldItem in e.OldItems)
                {
                    m_ocx.ShowObjectsTypeFilterRemove((GarvetecType)oldItem);
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (object newItem in e.NewItems)
                {
                    m_ocx.ShowObjectsTypeFilterAdd((GarvetecType)newItem);
                }
            }
        }
        /// <summary>
        /// Extended filters are forwarded as Kind and Type pairs, in the same remove-then-add
        /// order.
        /// </summary>
        private void m_showObjectFilterExList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (object oldItem in e.OldItems)
                {
                    TreeObjectFilter filterElement = (TreeObjectFilter)oldItem;
                    m_ocx.ShowObjectsFilterRemoveEx(filterElement.Kind, filterElement.Type);
                }
            }
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
            {
                foreach (object newItem in e.NewItems)
                {
                    TreeObjectFilter filterElement = (TreeObjectFilter)newItem;
                    m_ocx.ShowObjectsFilterAddEx(filterElement.Kind, filterElement.Type);
                }
            }
        }
        #endregion
        #region AxHost Members
        #region Methodhandler for OCX
        /// <summary>
        /// CheckStateMethod(methodName) returns if the OCX is created or not and throw an exception for a faster solution of the problem.
        /// </summary>
        /// <param name="methodName">Name of the Method to find the exception</param>
        protected virtual void CheckStateMethod(string methodName)
        {
            // Before AttachInterfaces succeeds or after Dispose, every member fails here with its
            // own name instead of a NullReferenceException.
            if (m_ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException(methodName, AxHost.ActiveXInvokeKind.MethodInvoke);
            }
        }
        #endregion
        #region PropertyGetter for OCX
        /// <summary>
        /// CheckStatePropertyGet(methodName) returns if the OCX is created or not and throw an exception for a faster solution of the problem.
        /// </summary>
        /// <param name="propertyName">Name of the Property to find the exception</param>
        protected virtual void CheckStatePropertyGet(string propertyName)
        {
            if (m_ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException(propertyName, AxHost.ActiveXInvokeKind.PropertyGet);
            }
        }
        #endregion
        #region PropertySetter for OCX
        /// <summary>
        /// CheckStatePropertySet(methodName) returns if the OCX is created or not and throw an exception for a faster solution of the problem.
        /// </summary>
        /// <param name="propertyName">Name of the Property to find the exception</param>
        protected virtual void CheckStatePropertySet(string propertyName)
        {
            if (m_ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException(propertyName, AxHost.ActiveXInvokeKind.PropertySet);
            }
        }
        #endregion
        #region Create Sink/Connection Point
        /// <summary>
        /// Create the sink or connection point to send events from the ocx.
        /// The created event sink implement the _IGarvetecTreeCtrlEvents callback interface based on IConnectionPointContainer.
        /// </summary>
        protected override void CreateSink()
        {
            // Called by AxHost once the control exists. Failures are swallowed, so the tree still
            // works without its events.
            try
            {
                m_eventMulticaster = new TreeEventMulticaster(this);
                m_cookie = new AxHost.ConnectionPointCookie(m_ocx, m_eventMulticaster, typeof(_IGarvetecTreeCtrlEvents));
            }
            catch (Exception)
            {
                // When this is called, we just want to eat any exception as 
                // something is really bad.  One special case is if there is
                // no connection point and we can't get the IID.  In that
                // case we just eat it.
            }
        }
        #endregion
        #region Detach Sink/Connection Point
        /// <summary>
        /// Detach the sink or connection point to send events from the ocx.
        /// It is used to unregister the event sink, called by the .Net framework.
        /// </summary>
        protected override void DetachSink()
        {
            try
            {
                // If CreateSink failed, m_cookie is null; the exception from this call is
                // swallowed like any other.
                m_cookie.Disconnect();
            }
            catch (Exception)
            {
                // When this is called, we just want to eat any exception as 
                // something is really bad.                
            }
        }
        #endregion
        #region Attach to ocx
        /// <summary>
        /// Attach to ocx interface, the .Net framework. Will be called always if the control is loaded.
        /// </summary>
        protected override void AttachInterfaces()
        {
            try
            {
                // If the cast fails, the exception is swallowed, m_ocx stays null, and every
                // member then throws InvalidActiveXStateException.
                this.m_ocx = (IGarvetecTreeCtrlAutomation)GetOcx();
            }
            catch (Exception)
            {
                // When this is called, we just want to eat any exception as 
                // something is really bad.                
            }
        }
        #endregion
        #region Dispose Component
        /// <summary>
        /// Cleanup resources. Called by object's clients.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Guards against a second Dispose calling ExitTree again.
            if (this.IsDisposed == false)
            {
                if (disposing)
                {
                    if (this.m_ocx != null)
                    {
                        try
                        {
                            // Runs before base.Dispose, while the control still exists; its result
                            // is ignored during disposal.
                            this.m_ocx.ExitTree();
                        }
                        finally
                        {
                            // Cleared even if ExitTree throws, so later access fails in the state
                            // checks instead of reaching a released control.
                            this.m_ocx = null;
                        }
                    }
                }
                base.Dispose(disposing);
            }
        }
        #endregion
        #endregion

        #endregion
	}

    /// <summary>
    /// This class handles the events from IGarvetecTreeCtrlAutomation interface.
    /// AxHost.ConnectionPointCookie connects the instance of this class to the object (ocx) to be managed.
    /// The methods here have to have the same name as the methods in the interface and
    /// Guid.toString is required to match the IID specified by the .Net framework attribute.
    /// The event callback methods then call methods in TreeControl that raises the outgoing events. 
    /// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	internal class TreeEventMulticaster : _IGarvetecTreeCtrlEvents
	{
		/// <summary>
		/// Holds the owning control, so each COM callback is raised as that control's event with
		/// the control as sender.
		/// </summary>
		private TreeControl m_parent = null;
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="parent">Assigned TreeControl.</param>
		public TreeEventMulticaster(TreeControl parent)
		{
			this.m_parent = parent;
		}
		
		#region _IGarvetecTreeCtrlEvents Members
		/// <summary>
		/// SelectionChanged is raised when the selection in the tree is changed
		/// </summary>
		/// <param name="coverID">coverid of the selected object</param>
		/// <param name="bsCurrentObject">indentification code of the selected object</param>
		/// <param name="bsParentObject">indentification code of the parent object</param>
		/// <param name="objectRole">association role of the selected object</param>
		/// <param name="typeID">type id of the selected object</param>
		public virtual void SelectionChanged(int coverID, string bsCurrentObject, string bsParentObject, short objectRole, int typeID)
		{
            // Raw COM integers are cast straight to the managed enums; values the enums do not
            // name pass through unchanged.
            TreeSelectionChangedEventArgs e = new TreeSelectionChangedEventArgs((ObjectKind)coverID, bsCurrentObject, (ObjectType)typeID, (AssociationRole)objectRole);
            m_parent.RaiseOnSelectionChanged(e);
        }

        public virtual void OnSelectionChanged()
        {
        }
		/// <summary>
		/// ItemChecked is raised when a node is checked or unchecked
		/// </summary>
		/// <param name="bsObject">indentification code of the object which was checked or unchecked</param>
		/// <param name="Checked">current checked state of the check box</param>
		/// <param name="allChildsChecked">all childs of the object are checked too</param>
        public virtual void ItemChecked(string bsObject, bool Checked, bool allChildsChecked)
        {
            TreeItemCheckedEventArgs e = new TreeItemCheckedEventArgs(bsObject, Checked, allChildsChecked);
            m_parent.RaiseOnItemChecked(e);
		}

		/// <summary>
		/// Raised when the right mouse button up event occurs
		/// </summary>
		/// <param name="xPos">x position of the mouse</param>
		/// <param name="yPos">y position of the mouse</param>
		public virtual void OnRButtonUp(int xPos, int yPos)
		{
            TreeRightMouseButtonUpEventArgs e = new TreeRightMouseButtonUpEventArgs(xPos, yPos);
            m_parent.RaiseOnRightMouseButtonUp(e);
		}
        /// <summary>
        /// Raised when the left mouse button double click event occurs
        /// </summary>
		public virtual void OnLButtonDblClk()
		{
            System.EventArgs e = new System.EventArgs();
            m_parent.RaiseOnLeftMouseButtonDblClk(e);
		}
		/// <summary>
		/// Raised when the a key down event occurs
		/// </summary>
		/// <param name="key">key code</param>
		public virtual void OnKeyDown(int key)
		{
            TreeKeyDownEventArgs e = new TreeKeyDownEventArgs(key);
            m_parent.RaiseOnKeyDown(e);
		}
		/// <summary>
		/// Raised when the a key up event occurs
		/// </summary>
		/// <param name="key">key code</param>
		public virtual void OnKeyUp(int key)
		{
            TreeKeyUpEventArgs e = new TreeKeyUpEventArgs(key);
            m_parent.RaiseOnKeyUp(e);
        }
        /// <summary>
        /// Is raised when the control is activated
        /// </summary>
		public virtual void Activated()
		{
            m_parent.RaiseOnActivated(EventArgs.Empty);
		}
        /// <summary>
        /// Is raised when the basemethod has been executed
        /// </summary>
        /// <param name="command">command to execute</param>
        /// <param name="handled">true if the command was handled</param>
        public virtual void OnExecuteBaseMethod(GarvetecCommand command, ref bool handled)
        {
            // handled goes in with the control's value, and a handler may change it. The result is
            // written back through ref, so the control learns whether the command was handled;
            // read Handled only after raising.
            TreeExecuteBaseMethodEventArgs e = new TreeExecuteBaseMethodEventArgs(command, handled);
            m_parent.RaiseOnExecuteBaseMethod(e);
            handled = e.Handled;
        }
        #endregion
    }
    #region Event argument classes
    /// <summary>
    /// Provides information for a SelectionChangedEvent.
    /// </summary>
    [ComVisible(true)]
    public class TreeSelectionChangedEventArgs : EventArgs
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
		/// <param name="objectKind">object kind of the object which the selection was changed</param>
		/// <param name="objectId">indentification code of the object which the selection was changed</param>
		/// <param name="typeID">type id of the object which the selection was changed</param>
		/// <param name="associationRole">association role of the object which the selection was changed</param>
        public TreeSelectionChangedEventArgs(ObjectKind objectKind, string objectId, ObjectType typeID, AssociationRole associationRole)
        {
            this.m_objectId = objectId;
            this.m_objectKind = objectKind;
            this.m_typeID = typeID;
            this.m_associationRole = associationRole;
        } 
        #endregion
        #region Properties
        /// <summary>
        /// indentification code of the object which the selection was changed
        /// </summary>
        public string ObjectId 
        {
            get { return m_objectId; }
        }
        /// <summary>
        /// coverid of the object which the selection was changed
        /// </summary>
        public ObjectKind ObjectKind
        {
            get { return m_objectKind; }
        }
        /// <summary>
        /// type id of the object which the selection was changed
        /// </summary>
        public ObjectType ObjectTypeId
        {
            get { return m_typeID; }
        }
        /// <summary>
        /// association role ObjectRole.
        /// </summary>
        public AssociationRole ObjectRole
        {
            get { return this.m_associationRole; }
        }
        #endregion
        #region data members
        private string m_objectId;
        private ObjectKind m_objectKind;
        private ObjectType m_typeID;
        private AssociationRole m_associationRole;
        #endregion
    }
    /// <summary>
    /// Provides information for a ItemCheckedEvent
    /// </summary>
    [ComVisible(true)]
    public class TreeItemCheckedEventArgs : EventArgs
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
		/// <param name="objectId">indentification code of the object which was checked or unchecked</param>
        /// <param name="bChecked">current checked state of the check box</param>
        /// <param name="allChilds">all childs of the object are checked too</param>
        public TreeItemCheckedEventArgs(string objectId, bool bChecked, bool allChilds)
        {
            this.m_ObjectId = objectId;
            this.m_bChecked = bChecked;
            this.m_AllChildsChecked = allChilds;
        }
        #endregion
        #region Properties
        /// <summary>
        /// indentification code of the object which was checked or unchecked
        /// </summary>
        public string ObjectId
        {
            get { return m_ObjectId; }
        }
        /// <summary>
        /// current checked state of the check box
        /// </summary>
        public bool Checked
        {
            get { return m_bChecked; }
        }
        /// <summary>
        /// all childs of the object are checked too
        /// </summary>
        public bool AllChildsChecked
        {
            get { return m_AllChildsChecked; }
        }
        #endregion
        #region private members
        private string m_ObjectId;
        private bool m_bChecked;
        private bool m_AllChildsChecked;
        #endregion
    }
    /// <summary>
    /// Provides information for a RightMouseButtonUpEvent
    /// </summary>
    [ComVisible(true)]
    public class TreeRightMouseButtonUpEventArgs : EventArgs
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="xPos">x position of the mouse</param>
		/// <param name="yPos">y position of the mouse</param>
        public TreeRightMouseButtonUpEventArgs(int xPos, int yPos)
        {
            m_xPos = xPos;
            m_yPos = yPos;
        }
        #endregion
        #region Properties
        /// <summary>
        /// x position of the mouse
        /// </summary>
        public int xPos
        {
            get { return m_xPos; }
        }
        /// <summary>
        /// y position of the mouse
        /// </summary>
        public int yPos
        {
            get { return m_yPos; }
        }
        #endregion

        #region Private members
        private int m_xPos;
        private int m_yPos;
        #endregion
    }
    /// <summary>
    /// Provides information for a KeyDownEvent.
    /// </summary>
    [ComVisible(true)]
    public class TreeKeyDownEventArgs : EventArgs
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="key">key code</param>
        public TreeKeyDownEventArgs(int key)
        {
            m_Key = key;
        }
        #endregion
        #region Properties
        /// <summary>
        /// keycode for the args event
        /// </summary>
        public int Key
        {
            get { return m_Key; }
        }

        #endregion
        #region data members
        private int m_Key;
        #endregion
    }
    /// <summary>
    /// Provides information for a KeyUpEvent.
    /// </summary>
    [ComVisible(true)]
    public class TreeKeyUpEventArgs : EventArgs
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="key">key code</param>
        public TreeKeyUpEventArgs(int key)
        {
            m_Key = key;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Returns the key code for the event args objekt
        /// </summary>
        public int Key
        {
            get { return m_Key; }
        }
        #endregion
        #region data members
        private int m_Key;
        #endregion
    }
    /// <summary>
    /// Provides information for a BaseMethodEvent.
    /// </summary>
    [ComVisible(true)]
    public class TreeExecuteBaseMethodEventArgs : EventArgs
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="command">command to execute</param>
        /// <param name="handled">true if the command was handled</param>
        public TreeExecuteBaseMethodEventArgs(GarvetecCommand command, bool handled)
        {
            m_command = command;
            m_Handled = handled;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Execute command
        /// </summary>
        public GarvetecCommand Command
        {
            get { return m_command; }
        }
        /// <summary>
        /// Command was handled
        /// </summary>
        public bool Handled
        {
            get { return m_Handled; }
            // Settable so a handler can claim the command; OnExecuteBaseMethod copies the value
            // back to the control.
            set { m_Handled = value; }
        }
        #endregion
        #region private members
        private GarvetecCommand m_command;
        private bool m_Handled;
        #endregion
    }
    #endregion
}
