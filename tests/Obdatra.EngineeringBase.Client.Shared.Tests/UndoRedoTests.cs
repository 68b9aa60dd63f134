/*
 * Checks UndoRedo, which keeps two stacks of document snapshots with descriptions. The tests cover
 * its capacity limit and the change notifications raised by its lists and properties.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Obdatra.EngineeringBase.Client.Shared;
using Xunit;

public class UndoRedoTests
{
    [Fact]
    public void UndoAndRedoHandBackTheStoredDocumentsInTurn()
    {
        UndoRedo<string> undoRedo = new UndoRedo<string>(10);
        undoRedo.Store("one", "first");
        undoRedo.Store("two", "second");

        // Undo takes the current document, puts it on the redo list and returns the last stored
        // one. After storing one and two, Undo(three) returns two and Undo(two) returns one,
        // leaving three and two to redo.
        Assert.Equal("two", undoRedo.Undo("three"));
        Assert.Equal("one", undoRedo.Undo("two"));
        Assert.Equal(new[] { "three", "two" }, undoRedo.RedoList.Select(s => s.Document));
        Assert.Equal("two", undoRedo.Redo("one"));
        Assert.Equal("three", undoRedo.Redo("two"));
        Assert.Equal(new[] { "first", "second" }, undoRedo.UndoList.Select(s => s.Description));
    }

    [Fact]
    public void StoringPastTheCapacityDropsTheOldestStep()
    {
        UndoRedo<string> undoRedo = new UndoRedo<string>(2);
        List<NotifyCollectionChangedAction> changes = new List<NotifyCollectionChangedAction>();
        undoRedo.UndoList.CollectionChanged += (s, e) => changes.Add(e.Action);

        undoRedo.Store("a");
        undoRedo.Store("b");
        // With capacity 2 the third Store removes a, so the undo list raises Remove before its
        // Add.
        undoRedo.Store("c");

        Assert.Equal(new[] { "b", "c" }, undoRedo.UndoList.Select(s => s.Document));
        Assert.Equal(new[] { NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Add,
            NotifyCollectionChangedAction.Remove, NotifyCollectionChangedAction.Add }, changes);
    }

    [Fact]
    public void CanUndoAndCanRedoFollowTheStacksAndStoreClearsRedo()
    {
        UndoRedo<string> undoRedo = new UndoRedo<string>(10);
        List<string> changed = new List<string>();
        undoRedo.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

        undoRedo.Store("a");
        Assert.True(undoRedo.CanUndo);
        undoRedo.Undo("b");
        Assert.False(undoRedo.CanUndo);
        Assert.True(undoRedo.CanRedo);
        Assert.False(undoRedo.RedoList.IsEmpty);
        undoRedo.Store("c");
        Assert.False(undoRedo.CanRedo);
        Assert.True(undoRedo.RedoList.IsEmpty);
        // Store raises CanUndo, and Undo raises CanUndo, then CanRedo. The Store that empties the
        // redo list raises CanRedo, then CanUndo.
        Assert.Equal(new[] { "CanUndo", "CanUndo", "CanRedo", "CanRedo", "CanUndo" }, changed);
    }
}
