using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Obdatra.EngineeringBase.Client.Shared {
  /// <summary>
  /// Enumerable stack (bottom first) that reports its changes, as UndoRedo exposes its undo and redo lists.
  /// </summary>
  public interface IObservableStackList<T> : IEnumerable<T>, INotifyCollectionChanged, INotifyPropertyChanged {
    /// <summary>
    /// True when the stack holds no item, so callers can test this without enumerating it.
    /// </summary>
    bool IsEmpty { get; }
  }
}
