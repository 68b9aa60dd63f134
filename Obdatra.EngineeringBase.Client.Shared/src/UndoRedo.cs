/*
 * Keeps bounded undo and redo histories of document snapshots of type T, and reports through
 * property change events whether undo or redo is possible. Store pushes a snapshot onto the undo
 * stack and empties the redo stack. Undo and Redo each pop one snapshot from one stack and, when a
 * current document is given, push it onto the other stack under the popped entry's description.
 * Both stacks are StackList instances with the same capacity; they drop their oldest entry when
 * full and raise collection change events on every change.
 */
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Collections.Specialized;

namespace Obdatra.EngineeringBase.Client.Shared {
  public partial class UndoRedo<T> : INotifyPropertyChanged {
    #region Events definition
    public event PropertyChangedEventHandler PropertyChanged;
    #endregion  // Events Definition

    #region Class definition

    /// <summary>
    /// Pairs a snapshot with its description. Both are set only by the constructor, and ToString
    /// returns the description for display.
    /// </summary>
    [DebuggerDisplay("Description:{Description}; Document={Document}")]
    public class StoreObject {
      private string m_description;
      private T m_document;

      public string Description {
        get { return m_description; }
        private set { m_description = value; }
      }
      public T Document {
        get { return m_document; }
        private set { m_document = value; }
      }

      internal StoreObject(T document, string description) {
        m_description = description;
        m_document = document;
      }

      public override string ToString() {
        return Description;
      }

    }

    #endregion // Class Definition

    #region Properties
    private int m_maxCapacity;
    /// <summary>
    /// List-backed stack where the end of the list is the top and the start holds the oldest entry.
    /// </summary>
    private class StackList<TS> : IObservableStackList<TS> {
      List<TS> m_list;
      int m_maxCapacity;

      #region Events definition
      public event PropertyChangedEventHandler PropertyChanged;
      public event NotifyCollectionChangedEventHandler CollectionChanged;
      #endregion  // Events Definition
      
      public bool IsEmpty {
        get {
          if(m_list.Count == 0)
            return true;
          else
            return false;
        }
      }

      internal StackList(int maxCapacity) {
        m_maxCapacity = maxCapacity;
        m_list = new List<TS>();
      }

      /// <summary>
      /// Clears the complete Stack.
      /// </summary>
      internal void Clear() {
        m_list.Clear();
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
      }
      
      internal void Push(TS obj) {
        // At capacity the oldest entry is dropped before adding. For example, with capacity 3
        // holding A, B, C, pushing D removes A and leaves B, C, D. The Remove event is raised
        // before the Add event.
        if(m_list.Count == m_maxCapacity) {
          TS tsLast = m_list.First();
          m_list.Remove(tsLast);
          OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, tsLast));
        }
        m_list.Add(obj);
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, obj));
      }
      /// <summary>
      /// Takes the newest entry. On an empty stack it returns default and raises no event.
      /// </summary>
      internal TS Pop() {
        if(m_list.Count > 0) {
          TS ts = m_list.Last();
          m_list.Remove(ts);
          OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, ts));
          return ts;
        }
        return default(TS);
      }

      /// <summary>
      /// Enumerates from the oldest entry to the newest.
      /// </summary>
      public IEnumerator<TS> GetEnumerator() {
        foreach(TS ts in m_list) {
          yield return ts;
        }
      }

      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        return GetEnumerator();
      }

      private void OnPropertyChanged(string property) {
        if(null != PropertyChanged)
          PropertyChanged(this, new PropertyChangedEventArgs(property));
      }
      private void OnCollectionChanged(NotifyCollectionChangedEventArgs args) {
        if(null != CollectionChanged)
          CollectionChanged(this, args);
      }
    }

    StackList<StoreObject> m_undoList;
    public IObservableStackList<StoreObject> UndoList { get { return m_undoList; } }
    StackList<StoreObject> m_redoList;
    public IObservableStackList<StoreObject> RedoList { get { return m_redoList; } }

    bool m_canUndo;
    /// <summary>
    /// The setter raises PropertyChanged only when the value actually changes; CanRedo works the
    /// same way.
    /// </summary>
    public bool CanUndo {
      get { return m_canUndo; }
      private set {
        if(m_canUndo!=value) {
          m_canUndo = value;
          OnPropertyChanged("CanUndo");
        }
      }
    }
    bool m_canRedo;
    public bool CanRedo {
      get { return m_canRedo; }
      private set {
        if(m_canRedo!=value) {
          m_canRedo = value;
          OnPropertyChanged("CanRedo");
        }
      }
    }

    #endregion //Properties

    #region Constructors

    /// <summary>
    /// Creates an UndoRedo instance with a maximum capacity for saving UndoRedo steps.
    /// </summary>
    public UndoRedo(int maxCapacity) {
      m_maxCapacity = maxCapacity;
      m_undoList = new StackList<StoreObject>(maxCapacity);
      m_redoList = new StackList<StoreObject>(maxCapacity);
    }
    #endregion // Constructors

    #region Methods
    /// <summary>
    /// Stores the parameter obj on the Undo stack, so
    /// that for the next Undo it can be restored.
    /// </summary>
    public void Store(T obj) {
      Store(obj, "");
    }
    /// <summary>
    /// A new snapshot makes the redo history invalid, so the redo stack is cleared and CanRedo
    /// turns false.
    /// </summary>
    public void Store(T obj, string description) {
      m_undoList.Push(new StoreObject(obj, description));
      m_redoList.Clear();
      CanRedo = false;
      CanUndo = true;
    }
    /// <summary>
    /// Expects at least one undo entry, which CanUndo signals. For example, after Store(A), calling
    /// Undo(B) returns A, leaves the undo stack empty so CanUndo turns false, and puts B on the
    /// redo stack. A later Redo(A) then returns B and pushes A back onto the undo stack.
    /// </summary>
    public T Undo(T currentObj) {
      StoreObject storeObject = m_undoList.Pop();
      T obj = storeObject.Document;
      if(m_undoList.IsEmpty) CanUndo = false;
      // With a null current document nothing is pushed onto the redo stack, and CanRedo keeps its
      // previous value.
      if(currentObj!=null) {
        m_redoList.Push(new StoreObject(currentObj, storeObject.Description));
        CanRedo = true;
      }
      return obj;
    }
    /// <summary>
    /// Mirrors Undo: it expects a redo entry, which CanRedo signals, and moves a non-null current
    /// document onto the undo stack.
    /// </summary>
    public T Redo(T currentObj) {
      StoreObject redoObject = m_redoList.Pop();
      T obj = redoObject.Document;
      if(m_redoList.IsEmpty) CanRedo = false;
      if(currentObj!=null) { 
        m_undoList.Push(new StoreObject(currentObj, redoObject.Description));
        CanUndo = true;
      }
      return obj;
    }
    #endregion // Methods

    #region Event Trigger
    void OnPropertyChanged(string property) {
      if(null != PropertyChanged)
        PropertyChanged(this, new PropertyChangedEventArgs(property));
    }

    #endregion
  }
}
