/*
 * Copies a typical's function tree into a target function and merges the copied devices,
 * equipment, sheets and locations with what the target project already holds. doCopy is the entry
 * point: it locks the target, opens an undo scope and copies the source into a temporary folder
 * under the functions folder. BuildMoveMap then records in mapMove where each copied object should
 * land and appends each mapped object's own id to its comment. MergePotentialFunction walks the
 * copy and merges each associated object and its parents into a matching existing object, or moves
 * it to its mapped place. Sheets are then sorted into drawing folders, empty parents and locations
 * are removed and the temp folders deleted; the finally block strips the appended ids from the
 * comments listed in a2Reset.
 */
using Obdatra.EngineeringBase.Client;
using Obdatra.EngineeringBase.Client.Runtime;
using Obdatra.EngineeringBase.Client.Shared;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Typical_Manager
{
    class CopyCandidate
    {
        /// <summary>
        /// The function being copied into, looked up from targetData.TargetFunctionID at the start
        /// of doCopy. Most steps of a copy read it as the destination, and doCopy sets it back to
        /// null before returning.
        /// </summary>
        private ObjectItem oCopyDst = null;
        /// <summary>
        /// Full name of oCopyDst, captured once per copy. MergeObject writes it into device names,
        /// either after a default "-W." prefix or in place of a "$Function" placeholder.
        /// </summary>
        private string sCopyDstFullName;
        /// <summary>
        /// Target location for decomposition level 1, filled by GetTargLoc from
        /// targetData.UsedLocations. Slots 1 to 10 pair with Globals.sLocAttrName1 to 10, and a
        /// slot stays null when the target has no location for that level. BuildMoveMap and
        /// ObjectHasUnitMapping only map an object through a slot that is set.
        /// </summary>
        private ObjectItem oTargLocation1 = null;
        private ObjectItem oTargLocation2 = null;
        private ObjectItem oTargLocation3 = null;
        private ObjectItem oTargLocation4 = null;
        private ObjectItem oTargLocation5 = null;
        private ObjectItem oTargLocation6 = null;
        private ObjectItem oTargLocation7 = null;
        private ObjectItem oTargLocation8 = null;
        private ObjectItem oTargLocation9 = null;
        private ObjectItem oTargLocation10 = null;
        /// <summary>
        /// Ids of objects whose Comment attribute got their own id appended. The finally block of
        /// doCopy strips that many characters from the end of each listed comment again. Most
        /// additions check Contains first, so an id is normally listed once.
        /// </summary>
        private List<string> a2Reset = null;

        /// <summary>
        /// Key is the id of a copied object, the same id that is appended to its comment; the value
        /// is the object it should be moved into or merged under. BuildMoveMap fills it before any
        /// merging, and ResetOID, MergeParent, GetMergeCands and MoveAndSortSheets look it up by
        /// the comment suffix. Keys are guarded by ContainsKey, so a key keeps the first value
        /// added.
        /// </summary>
        private Dictionary<string, ObjectItem> mapMove = null;
        /// <summary>
        /// Ids of existing objects that already absorbed a copied object; the values are null and
        /// only the keys matter. GetMergeCands and GetMergeCandsParent skip these ids so one target
        /// object is not merged into twice. PostIntegrateSeq sets the field to null, so nothing
        /// that reads it may run after that call.
        /// </summary>
        private Dictionary<string, ObjectItem> mapMerged = null;
        /// <summary>
        /// Ids of every object reached through source associations from the target function and its
        /// sub-functions, gathered by PreIntegrateSeq before the copy. GetMergeCands offers only
        /// these objects as direct merge candidates. Values are null.
        /// </summary>
        private Dictionary<string, ObjectItem> mapMergeAble = null;
        /// <summary>
        /// Kind and name of each level from the source function up to, but not including, the
        /// functions folder, root first; built by BuildDrawingLoc.
        /// </summary>
        private List<HierarchyItem> SrcFctChain = null;
        /// <summary>
        /// The same path for the target function. CreateDrawingTarget joins its names into the
        /// functional document name and uses them as folder names for DrawingsWithFunctionsStruct.
        /// </summary>
        private List<HierarchyItem> TargFctChain = null;
        /// <summary>
        /// Folder and description levels above the sheet that CreateDrawingTarget is currently
        /// handling, root first; cleared at the start of each call.
        /// </summary>
        private List<HierarchyItem> SrcDocChain = null;
        /// <summary>
        /// Length of the source function's id. The id suffix in comments is taken to be exactly
        /// this long when comments are cut.
        /// </summary>
        private int lIDSize;
        /// <summary>
        /// Sheets in the order MoveAndSortSheets sorted them. ChangeUnitSections compares chapter
        /// parents against their names, and PrepareRnw hands them on for the wiring refresh.
        /// </summary>
        private List<ObjectItem> aSheets = null;
        /// <summary>
        /// Equipment structure built in the project's equipment folder for the SpecialLocation1
        /// option; RemoveEmptyLocations deletes it again when it ends up empty.
        /// </summary>
        private ObjectItem oSpecialTargLocation1 = null;
        /// <summary>
        /// Copied objects that were merged into an existing object and must be deleted. doCopy
        /// deletes them after MergePotentialFunction, and MergeObject removes an entry again when
        /// that object becomes the merge target of another object.
        /// </summary>
        private List<ObjectItem> aodels = null;
        /// <summary>
        /// Ids of copied parent objects handled by MergeParent. CheckAndRemoveParents deletes those
        /// that end up without any child that is still needed. An id can appear more than once.
        /// </summary>
        private List<string> aParentsToCheckForDelete = null;
        /// <summary>
        /// Ids of associated objects for which BuildMoveMap forced the child structure.
        /// MergePotentialFunction reads this list so that its ParentStruct is built with the same
        /// flag.
        /// </summary>
        private List<string> aObjectsWithForceMergeParentStruct = null;
        /// <summary>
        /// Created only when locations are copied, and cleared in Destroy.
        /// </summary>
        private List<LocationObj> aLocationsBeforeCopy = null;
        private List<LocationObj> aLocationsAfterCopy = null;
        /// <summary>
        /// Maps the id of a copied parent to the id of the object it was merged into or rebuilt as.
        /// MergeParent returns early with that object when the same parent comes up again for
        /// another associated object.
        /// </summary>
        private Dictionary<string, string> mergedObjects = null;

        /// <summary>
        /// Temporary folders produced by the copy, one per tree. doCopy finds them among the copied
        /// objects as folders whose parent is the plant, the installation locations folder or the
        /// drawings folder. GetTempFolder picks one by an object's ancestry, and doCopy deletes all
        /// three at the end. Each stays null when the copy produced no such folder.
        /// </summary>
        private ObjectItem m_equTmpFolder = null;
        private ObjectItem m_locTmpFolder = null;
        private ObjectItem m_docTmpFolder = null;

        /// <summary>
        /// Ids whose mapMove entry points into structure rebuilt from the equipment temp folder
        /// rather than into a target location. When MergeDevice finds a merge partner for such an
        /// object it removes the mapping, so the merged object is not moved into that structure.
        /// </summary>
        private HashSet<string> m_onlyTmpMapping;

        /// <summary>
        /// Orders AssocObject entries by their SortString with string.Compare, which compares by
        /// the current culture. MoveAndSortSheets sorts sheets with it.
        /// </summary>
        public class AssocComparer : IComparer<AssocObject>
        {
            public int Compare(AssocObject x, AssocObject y)
            {
                return string.Compare(x.SortString, y.SortString);
            }
        }

        /// <summary>
        /// Per-target bookkeeping for sheet renumbering in MoveAndSortSheets. CntChildren is how
        /// many sheets of the batch the target already listed when it was first seen; IdxChild is
        /// the 1-based position of the next sheet of the batch.
        /// </summary>
        public class Counter
        {
            private long cntChildren = 0;
            private long idxChild = 0;
            public long CntChildren { get { return cntChildren; } set { cntChildren = value; } }
            public long IdxChild { get { return idxChild; } set { idxChild = value; } }
        }

        /// <summary>
        /// Drops the references and collections kept from a copy, clearing each collection first.
        /// m_onlyTmpMapping is cleared but kept, and the temp folder fields and sCopyDstFullName
        /// are left as they are.
        /// </summary>
        public void Destroy()
        {
            oTargLocation1 = null;
            oTargLocation2 = null;
            oTargLocation3 = null;
            oTargLocation4 = null;
            oTargLocation5 = null;
            oTargLocation6 = null;
            oTargLocation7 = null;
            oTargLocation8 = null;
            oTargLocation9 = null;
            oTargLocation10 = null;
            oSpecialTargLocation1 = null;
            if (a2Reset != null)
                a2Reset.Clear();
            a2Reset = null;
            if (mapMove != null)
                mapMove.Clear();
            mapMove = null;
            if (mapMerged != null)
                mapMerged.Clear();
            mapMerged = null;
            if (mapMergeAble != null)
                mapMergeAble.Clear();
            mapMergeAble = null;
            if (SrcFctChain != null)
                SrcFctChain.Clear();
            SrcFctChain = null;
            if (TargFctChain != null)
                TargFctChain.Clear();
            TargFctChain = null;
            if (SrcDocChain != null)
                SrcDocChain.Clear();
            SrcDocChain = null;
            if (aSheets != null)
                aSheets.Clear();
            aSheets = null;
            if (aodels != null)
                aodels.Clear();
            aodels = null;
            if (mergedObjects != null)
                mergedObjects.Clear();
            mergedObjects = null;
            if (aParentsToCheckForDelete != null)
                aParentsToCheckForDelete.Clear();
            aParentsToCheckForDelete = null;
            if (aObjectsWithForceMergeParentStruct != null)
                aObjectsWithForceMergeParentStruct.Clear();
            aObjectsWithForceMergeParentStruct = null;
            if (aLocationsBeforeCopy != null)
                aLocationsBeforeCopy.Clear();
            aLocationsBeforeCopy = null;
            if (aLocationsAfterCopy != null)
                aLocationsAfterCopy.Clear();
            aLocationsAfterCopy = null;
            if (m_onlyTmpMapping != null)
                m_onlyTmpMapping.Clear();
            oCopyDst = null;
        }

        /// <summary>
        /// Picks the temp folder that belongs to obj's tree by walking up its ancestors. The first
        /// plant, installation locations folder or drawings folder ancestor decides between the
        /// equipment, location and document temp folder. Returns null before doCopy found any temp
        /// folder, or when obj has none of these ancestors; the chosen folder itself can still be
        /// null.
        /// </summary>
        private ObjectItem GetTempFolder(ObjectItem obj)
        {
            if (m_docTmpFolder == null && m_equTmpFolder == null && m_locTmpFolder == null)
                return null;

            ObjectItem obj_parent;

            for (obj_parent = obj.Parent; obj_parent != null; obj_parent = obj_parent.Parent)
            {
                if (obj_parent.Kind == ObjectKind.Plant)
                    return m_equTmpFolder;
                else if (obj_parent.Kind == ObjectKind.InstallationLocationsFolder)
                    return m_locTmpFolder;
                else if (obj_parent.Kind == ObjectKind.DrawingsFolder)
                    return m_docTmpFolder;
            }

            return null;
        }

        /// <summary>
        /// Asks the application, through special action 270, to build the path from srcTop down to
        /// srcBottom beneath dstTop. It then walks that path by name from dstTop and returns the
        /// object at its end. Names alone are compared, not kinds, and srcBottom must lie below
        /// srcTop, compared by reference.
        /// </summary>
        private ObjectItem _CreateStructure(ObjectItem srcTop, ObjectItem srcBottom, ObjectItem dstTop)
        {
            ObjectItem ref_obj = srcBottom;
            List<ObjectItem> MemberList;

            MemberList = new List<ObjectItem>();
            
            List<string> tmpDest = new List<string>();

            MemberList.Add(srcTop);
            MemberList.Add(srcBottom);
            MemberList.Add(dstTop);

            Globals.myApp.ExtendedUtils.ExecuteSpecialAction(MemberList, 270);

            // Names are collected bottom-up and inserted at the front, so they end up root first.
            // For srcTop > A > B with srcBottom B the list is ["A", "B"]; srcTop's own name is not
            // included.
            while (ref_obj != srcTop)
            {
                tmpDest.Insert(0, ref_obj.Name);
                ref_obj = ref_obj.Parent;
            }

            ObjectItem obj = dstTop;

            for (int idxDest = 0; idxDest < tmpDest.Count(); idxDest++)
            {
                ObjectCollection children = obj.Children;

                obj = children.Where((ObjectItem e) => e.Name == tmpDest[idxDest]).FirstOrDefault();
            }

            return obj;
        }

        /// <summary>
        /// Works like _CreateStructure, but matches each level by name and kind, finds srcTop by
        /// Id, and refreshes each level before reading its children so that objects the action just
        /// created are visible. Returns null if any argument is null and throws
        /// InvalidOperationException when a level cannot be found. Otherwise it returns the copy of
        /// srcBottom under dstTop.
        /// </summary>
        private ObjectItem CreateStructure(ObjectItem srcTop, ObjectItem srcBottom, ObjectItem dstTop)
        {
            if (srcTop == null || srcBottom == null || dstTop == null)
                return null;

            List<ObjectItem> MemberList;

            MemberList = new List<ObjectItem>();

            MemberList.Add(srcTop);
            MemberList.Add(srcBottom);
            MemberList.Add(dstTop);

            // Action 270 is expected to create the path under dstTop, as the exception below
            // states. Its integer result is not checked; the lookup afterwards is what detects a
            // failure.
            int result = Globals.myApp.ExtendedUtils.ExecuteSpecialAction(MemberList, 270);

            // A stack reverses the bottom-up walk. For srcTop > A > B with srcBottom B, B is
            // pushed and then A, so the foreach yields A and then B, the order needed to descend
            // from dstTop.
            Stack<Tuple<string, ObjectKind>> objStack = new Stack<Tuple<string, ObjectKind>>();

            ObjectItem ref_obj = srcBottom;

            // The walk stops at srcTop, matched by Id, or at the root. If srcBottom is not below
            // srcTop, every ancestor up to the root is pushed.
            while (ref_obj != null && ref_obj.Id != srcTop.Id)
            {
                objStack.Push(new Tuple<string, ObjectKind>(ref_obj.Name, ref_obj.Kind));
                ref_obj = ref_obj.Parent;
            }
            
            ObjectItem obj = dstTop;
            foreach (Tuple<string, ObjectKind> item in objStack)
            {
                int timeStamp = obj.Timestamp;
                // Refresh comes before Children so that children created by the action are listed.
                obj.Refresh();
                ObjectCollection children = obj.Children;
                ObjectItem childobj = children.Where(e => e.Name == item.Item1 && e.Kind == item.Item2).FirstOrDefault();
                if (childobj == null)
                {
                    throw new InvalidOperationException("Can't get object created using ExecuteSpecialAction 270!");
                }
                else
                {
                    obj = childobj;
                }
            }

            return obj;
        }

        /// <summary>
        /// Replicates every leaf path of srcTop under dstTop by calling the three-argument
        /// CreateStructure once per leaf. doCopy uses it to carry the whole location temp folder
        /// into the installation locations folder.
        /// </summary>
        private void CreateStructure(ObjectItem srcTop, ObjectItem dstTop)
        {
            List<ObjectItem> bottomObjects = GetDeepestObjects(srcTop);
            foreach (ObjectItem obj in bottomObjects)
            {
                CreateStructure(srcTop, obj, dstTop);
            }
        }

        /// <summary>
        /// Depth-first search that collects the descendants without children, in child order. For
        /// children X (a leaf) and Y with leaves Y1 and Y2, the result is [X, Y1, Y2]. An object
        /// without children yields an empty list.
        /// </summary>
        private List<ObjectItem> GetDeepestObjects(ObjectItem startObject)
        {
            // create a list to store the objects without children
            List<ObjectItem> objectsWithoutChildren = new List<ObjectItem>();

            foreach (ObjectItem child in startObject.Children)
            {
                if(child.Children.Count == 0)
                {
                    objectsWithoutChildren.Add(child);
                }            
                else
                {
                    List<ObjectItem> moreObjectsWithoutChildren = GetDeepestObjects(child);
                    objectsWithoutChildren.AddRange(moreObjectsWithoutChildren);
                }
            }

            return objectsWithoutChildren;
        }

        /// <summary>
        /// Scans locList for entries with attrID; when several match, the last one wins. name
        /// receives that entry's AttrName and is left empty when nothing matches. The location
        /// object is looked up by LocationId, and that lookup can give null.
        /// </summary>
        private ObjectItem GetTargLoc(List<TargetData.LocationItem> locList, AttributeId attrID, out String name)
        {
            ObjectItem locToMap = null;

            name = "";

            foreach (TargetData.LocationItem li in locList)
            {
                if (li.AttrId == attrID)
                {
                    name = li.AttrName;
                    locToMap = Globals.myApp.Utils.GetSingleObjectByID(li.LocationId);
                }
            }

            return locToMap;
        }

        private bool IsValidMoveMapRole(AssociationRole role)
        {
            bool bResult = true;

            switch (role)
            {
                case AssociationRole.HasAsStandInPlan:
                case AssociationRole.HasAsStandInSchematic:
                case AssociationRole.BelongsToInProcessPlant:
                case AssociationRole.IsPartOfOverviewDocument:
                case AssociationRole.BelongsToInPFD:
                    bResult = false;
                    break;
            }

            return bResult;
        }

        /// <summary>
        /// True when some ancestor of obj, starting with its parent, has the name of a location
        /// level whose target location is set. The climb stops before testing the plant, the
        /// equipment temp folder or a missing parent. The parent itself is always tested first, so
        /// obj must have a parent.
        /// </summary>
        private bool ObjectHasUnitMapping(ObjectItem obj)
        {
            bool result = false;
            ObjectItem parent = obj.Parent;

            do
            {
                if ((parent.Name == Globals.sLocAttrName1 && oTargLocation1 != null)
                 || (parent.Name == Globals.sLocAttrName2 && oTargLocation2 != null)
                 || (parent.Name == Globals.sLocAttrName3 && oTargLocation3 != null)
                 || (parent.Name == Globals.sLocAttrName4 && oTargLocation4 != null)
                 || (parent.Name == Globals.sLocAttrName5 && oTargLocation5 != null)
                 || (parent.Name == Globals.sLocAttrName6 && oTargLocation6 != null)
                 || (parent.Name == Globals.sLocAttrName7 && oTargLocation7 != null)
                 || (parent.Name == Globals.sLocAttrName8 && oTargLocation8 != null)
                 || (parent.Name == Globals.sLocAttrName9 && oTargLocation9 != null)
                 || (parent.Name == Globals.sLocAttrName10 && oTargLocation10 != null))
                {
                    result = true;
                    break;
                }

                parent = parent.Parent;

                if (parent == null || parent.Kind == ObjectKind.Plant || m_equTmpFolder == parent)
                    break;

            } while (true);

            return result;
        }

        /// <summary>
        /// Records in mapMove where one associated object of a copied function should go. Every
        /// object that gets a mapping is marked by appending its id to its comment and listing it
        /// in a2Reset. Sheets map to the location named by their Has association. Other objects map
        /// through their location-level ancestor; failing that, they fall back to structure rebuilt
        /// from the equipment temp folder or to a move into the project's equipment folder.
        /// </summary>
        private void BuildMoveMap(AssociationItem sassc)
        {
            if (sassc.RelatedObject != null)
            {
                // A sheet is mapped by the related object of its first Has target association,
                // whose name picks the location slot. Only the first Has association is looked at,
                // even when it leads to no mapping.
                if (sassc.RelatedObject.Kind == ObjectKind.Sheet)
                {
                    foreach (AssociationItem assoc in sassc.RelatedObject.TargetAssociations)
                    {
                        if (assoc.Role == AssociationRole.Has)
                        {
                            bool bMapAdded = false;

                            if (!mapMove.ContainsKey(sassc.RelatedObject.Id))
                            {
                                if (assoc.RelatedObject.Name == Globals.sLocAttrName1 && oTargLocation1 != null)
                                {
                                    mapMove.Add(sassc.RelatedObject.Id, oTargLocation1);
                                    bMapAdded = true;
                                }
                                else if (assoc.RelatedObject.Name == Globals.sLocAttrName2 && oTargLocation2 != null)
                                {
                                    mapMove.Add(sassc.RelatedObject.Id, oTargLocation2);
                                    bMapAdded = true;
                                }
                                else if (assoc.RelatedObject.Name == Globals.sLocAttrName3 && oTargLocation3 != null)
                                {
                                    mapMove.Add(sassc.RelatedObject.Id, oTargLocation3);
                                    bMapAdded = true;
                                }
                                else if (assoc.RelatedObject.Name == Globals.sLocAttrName4 && oTargLocation4 != null)
                                {
                                    mapMove.Add(sassc.RelatedObject.Id, oTargLocation4);
                                    bMapAdded = true;
                                }
                                else if (assoc.RelatedObject.Name == Globals.sLocAttrName5 && oTargLocation5 != null)
                                {
                                    mapMove.Add(sassc.RelatedObject.Id, oTargLocation5);
                                    bMapAdded = true;
                                }
                                else if (assoc.RelatedObject.Name == Globals.sLocAttrName6 && oTargLocation6 != null)
                                {
                                    mapMove.Add(sassc.RelatedObject.Id, oTargLocation6);
                                    bMapAdded = true;
                                }
                                else if (assoc.RelatedObject.Name == Globals.sLocAttrName7 && oTargLocation7 != null)
                                {
                                    mapMove.Add(sassc.RelatedObject.Id, oTargLocation7);
                                    bMapAdded = true;
                                }
                                else if (assoc.RelatedObject.Name == Globals.sLocAttrName8 && oTargLocation8 != null)
                                {
                                    mapMove.Add(sassc.RelatedObject.Id, oTargLocation8);
                                    bMapAdded = true;
                                }
                                else if (assoc.RelatedObject.Name == Globals.sLocAttrName9 && oTargLocation9 != null)
                                {
                                    mapMove.Add(sassc.RelatedObject.Id, oTargLocation9);
                                    bMapAdded = true;
                                }
                                else if (assoc.RelatedObject.Name == Globals.sLocAttrName10 && oTargLocation10 != null)
                                {
                                    mapMove.Add(sassc.RelatedObject.Id, oTargLocation10);
                                    bMapAdded = true;
                                }

                                // The appended id is what ResetOID and MoveAndSortSheets later
                                // read back from the comment to look up mapMove.
                                if (bMapAdded)
                                {
                                    a2Reset.Add(sassc.RelatedObject.Id);
                                    Globals.OvwComment(sassc.RelatedObject, sassc.RelatedObject.Comment + sassc.RelatedObject.Id);
                                }
                            }
                            break;
                        }
                    }
                }
                else
                {
                    if (IsValidMoveMapRole(sassc.Role))
                    {
                        ObjectItem oldParent = null;
                        ObjectItem newParent = null;
                        // With MergeParentStruct off, an object none of whose ancestors maps to a
                        // set target location is forced to keep its child structure. Its id is
                        // remembered so that MergePotentialFunction builds the same ParentStruct.
                        bool forceChildStruct = Globals.optionData.MergeParentStruct;

                        if (!forceChildStruct)
                        {
                            if (!ObjectHasUnitMapping(sassc.RelatedObject))
                            {
                                forceChildStruct = !ObjectHasUnitMapping(sassc.RelatedObject);
                                if (!aObjectsWithForceMergeParentStruct.Contains(sassc.RelatedObject.Id))
                                    aObjectsWithForceMergeParentStruct.Add(sassc.RelatedObject.Id);
                            }
                        }

                        // The ParentStruct is built inside the object's temp folder. The code
                        // treats ParentList entry 0 as the outermost parent, whose own parent
                        // becomes oldParent.
                        ParentStruct parentStruct = new ParentStruct(sassc.RelatedObject, GetTempFolder(sassc.RelatedObject), forceChildStruct);

                        if (parentStruct.ParentList.Count > 0)
                        {
                            newParent = parentStruct.ParentList.ElementAt(0).Item;

                            // When the outermost parent is the equipment temp folder itself, that
                            // folder stands as oldParent directly.
                            if (newParent != m_equTmpFolder)
                            {
                                oldParent = newParent.Parent;
                            }
                            else
                            {
                                oldParent = newParent;
                            }
                        }
                        else if (forceChildStruct == false)
                        {
                            //Use the device structure of the typical
                            oldParent = sassc.RelatedObject;

                            bool found = false;

                            // Climbs from the object itself to the nearest object whose name
                            // equals any location name, whether or not that level has a target.
                            // The climb ends at the plant, the equipment temp folder or the root;
                            // without a hit, oldParent becomes the equipment temp folder.
                            do
                            {
                                if (oldParent.Name == Globals.sLocAttrName1 ||
                                    oldParent.Name == Globals.sLocAttrName2 ||
                                    oldParent.Name == Globals.sLocAttrName3 ||
                                    oldParent.Name == Globals.sLocAttrName4 ||
                                    oldParent.Name == Globals.sLocAttrName5 ||
                                    oldParent.Name == Globals.sLocAttrName6 ||
                                    oldParent.Name == Globals.sLocAttrName7 ||
                                    oldParent.Name == Globals.sLocAttrName8 ||
                                    oldParent.Name == Globals.sLocAttrName9 ||
                                    oldParent.Name == Globals.sLocAttrName10)
                                {
                                    found = true;
                                    break;
                                }

                                oldParent = oldParent.Parent;

                                if (oldParent == null || oldParent.Kind == ObjectKind.Plant || m_equTmpFolder == oldParent)
                                    break;

                            } while (true);

                            if (found == false)
                            {
                                oldParent = m_equTmpFolder;
                            }
                        }
                        else
                        {
                            // With forced child structure and no parents listed, the object's
                            // direct parent stands as oldParent.
                            oldParent = sassc.RelatedObject.Parent;
                        }

                        if (oldParent != null)
                        {
                            bool aMapWasAdded = false;

                            // Only an equipment oldParent named after a location level with a set
                            // target is mapped, and the first matching level wins. The object, its
                            // outermost parent and oldParent all map to that target. For example,
                            // an oldParent named like sLocAttrName3 while oTargLocation3 is set
                            // sends all three to oTargLocation3. Parent keys that are already
                            // present keep their earlier value.
                            if (oldParent.Kind == ObjectKind.Equipment)
                            {
                                if (!mapMove.ContainsKey(sassc.RelatedObject.Id))
                                {
                                    if (oldParent.Name == Globals.sLocAttrName1 && oTargLocation1 != null)
                                    {
                                        if (newParent != null && !mapMove.ContainsKey(newParent.Id))
                                            mapMove.Add(newParent.Id, oTargLocation1);
                                        mapMove.Add(sassc.RelatedObject.Id, oTargLocation1);
                                        if (!mapMove.ContainsKey(oldParent.Id))
                                        {
                                            mapMove.Add(oldParent.Id, oTargLocation1);
                                        }
                                        aMapWasAdded = true;
                                    }
                                    else if (oldParent.Name == Globals.sLocAttrName2 && oTargLocation2 != null)
                                    {
                                        if (newParent != null && !mapMove.ContainsKey(newParent.Id))
                                            mapMove.Add(newParent.Id, oTargLocation2);
                                        mapMove.Add(sassc.RelatedObject.Id, oTargLocation2);
                                        if (!mapMove.ContainsKey(oldParent.Id))
                                        {
                                            mapMove.Add(oldParent.Id, oTargLocation2);
                                        }
                                        aMapWasAdded = true;
                                    }
                                    else if (oldParent.Name == Globals.sLocAttrName3 && oTargLocation3 != null)
                                    {
                                        if (newParent != null && !mapMove.ContainsKey(newParent.Id))
                                            mapMove.Add(newParent.Id, oTargLocation3);
                                        mapMove.Add(sassc.RelatedObject.Id, oTargLocation3);
                                        if (!mapMove.ContainsKey(oldParent.Id))
                                        {
                                            mapMove.Add(oldParent.Id, oTargLocation3);
                                        }
                                        aMapWasAdded = true;
                                    }
                                    else if (oldParent.Name == Globals.sLocAttrName4 && oTargLocation4 != null)
                                    {
                                        if (newParent != null && !mapMove.ContainsKey(newParent.Id))
                                            mapMove.Add(newParent.Id, oTargLocation4);
                                        mapMove.Add(sassc.RelatedObject.Id, oTargLocation4);
                                        if (!mapMove.ContainsKey(oldParent.Id))
                                        {
                                            mapMove.Add(oldParent.Id, oTargLocation4);
                                        }
                                        aMapWasAdded = true;
                                    }
                                    else if (oldParent.Name == Globals.sLocAttrName5 && oTargLocation5 != null)
                                    {
                                        if (newParent != null && !mapMove.ContainsKey(newParent.Id))
                                            mapMove.Add(newParent.Id, oTargLocation5);
                                        mapMove.Add(sassc.RelatedObject.Id, oTargLocation5);
                                        if (!mapMove.ContainsKey(oldParent.Id))
                                        {
                                            mapMove.Add(oldParent.Id, oTargLocation5);
                                        }
                                        aMapWasAdded = true;
                                    }
                                    else if (oldParent.Name == Globals.sLocAttrName6 && oTargLocation6 != null)
                                    {
                                        if (newParent != null && !mapMove.ContainsKey(newParent.Id))
                                            mapMove.Add(newParent.Id, oTargLocation6);
                                        mapMove.Add(sassc.RelatedObject.Id, oTargLocation6);
                                        if (!mapMove.ContainsKey(oldParent.Id))
                                        {
                                            mapMove.Add(oldParent.Id, oTargLocation6);
                                        }
                                        aMapWasAdded = true;
                                    }
                                    else if (oldParent.Name == Globals.sLocAttrName7 && oTargLocation7 != null)
                                    {
                                        if (newParent != null && !mapMove.ContainsKey(newParent.Id))
                                            mapMove.Add(newParent.Id, oTargLocation7);
                                        mapMove.Add(sassc.RelatedObject.Id, oTargLocation7);
                                        if (!mapMove.ContainsKey(oldParent.Id))
                                        {
                                            mapMove.Add(oldParent.Id, oTargLocation7);
                                        }
                                        aMapWasAdded = true;
                                    }
                                    else if (oldParent.Name == Globals.sLocAttrName8 && oTargLocation8 != null)
                                    {
                                        if (newParent != null && !mapMove.ContainsKey(newParent.Id))
                                            mapMove.Add(newParent.Id, oTargLocation8);
                                        mapMove.Add(sassc.RelatedObject.Id, oTargLocation8);
                                        if (!mapMove.ContainsKey(oldParent.Id))
                                        {
                                            mapMove.Add(oldParent.Id, oTargLocation8);
                                        }
                                        aMapWasAdded = true;
                                    }
                                    else if (oldParent.Name == Globals.sLocAttrName9 && oTargLocation9 != null)
                                    {
                                        if (newParent != null && !mapMove.ContainsKey(newParent.Id))
                                            mapMove.Add(newParent.Id, oTargLocation9);
                                        mapMove.Add(sassc.RelatedObject.Id, oTargLocation9);
                                        if (!mapMove.ContainsKey(oldParent.Id))
                                        {
                                            mapMove.Add(oldParent.Id, oTargLocation9);
                                        }
                                        aMapWasAdded = true;
                                    }
                                    else if (oldParent.Name == Globals.sLocAttrName10 && oTargLocation10 != null)
                                    {
                                        if (newParent != null && !mapMove.ContainsKey(newParent.Id))
                                            mapMove.Add(newParent.Id, oTargLocation10);
                                        mapMove.Add(sassc.RelatedObject.Id, oTargLocation10);
                                        if (!mapMove.ContainsKey(oldParent.Id))
                                        {
                                            mapMove.Add(oldParent.Id, oTargLocation10);
                                        }
                                        aMapWasAdded = true;
                                    }
                                }
                            }

                            if (!aMapWasAdded)
                            {
                                // No target location matched. With forced child structure and
                                // oldParent directly under the equipment temp folder, oldParent's
                                // path is rebuilt under the temp folder's parent. The object, its
                                // outermost parent and an equipment oldParent then map to the
                                // rebuilt item, and each is noted in m_onlyTmpMapping. If
                                // oldParent is the temp folder itself, or the structure is not
                                // forced, the object is moved straight into the project's
                                // equipment folder and gets no mapping.
                                if (m_equTmpFolder != null)
                                {
                                    if (forceChildStruct == true)
                                    {
                                        if (oldParent.Parent.Id == m_equTmpFolder.Id)
                                        {
                                            ObjectItem item = CreateStructure(oldParent.Parent, oldParent, m_equTmpFolder.Parent);

                                            if (newParent != null && !mapMove.ContainsKey(newParent.Id))
                                            {
                                                mapMove.Add(newParent.Id, item);

                                                if (!m_onlyTmpMapping.Contains(newParent.Id))
                                                    m_onlyTmpMapping.Add(newParent.Id);
                                            }
                                            if (!mapMove.ContainsKey(sassc.RelatedObject.Id))
                                            {
                                                mapMove.Add(sassc.RelatedObject.Id, item);

                                                if (!m_onlyTmpMapping.Contains(sassc.RelatedObject.Id))
                                                    m_onlyTmpMapping.Add(sassc.RelatedObject.Id);
                                            }

                                            if (oldParent.Kind == ObjectKind.Equipment)
                                            {
                                                if (!mapMove.ContainsKey(oldParent.Id))
                                                {
                                                    mapMove.Add(oldParent.Id, item);

                                                    if (!m_onlyTmpMapping.Contains(oldParent.Id))
                                                        m_onlyTmpMapping.Add(oldParent.Id);
                                                }
                                            }
                                            aMapWasAdded = true;
                                        }
                                        else if (oldParent.Id == m_equTmpFolder.Id)
                                        {
                                            sassc.RelatedObject.MoveTo(sassc.RelatedObject.Project.EquipmentFolder);
                                        }
                                    }
                                    else
                                    {
                                        sassc.RelatedObject.MoveTo(sassc.RelatedObject.Project.EquipmentFolder);
                                    }
                                }
                            }

                            // Mapped objects and all their listed parents get their id appended to
                            // the comment and are listed in a2Reset, each once. MergeParent and
                            // ResetOID later read these suffixes to find the targets in mapMove.
                            if (aMapWasAdded == true)
                            {
                                if (!a2Reset.Contains(sassc.RelatedObject.Id))
                                {
                                    a2Reset.Add(sassc.RelatedObject.Id);
                                    Globals.OvwComment(sassc.RelatedObject, sassc.RelatedObject.Comment + sassc.RelatedObject.Id);
                                }

                                foreach (ParentStruct.ParentItem parentItem in parentStruct.ParentList)
                                {
                                    if(parentItem.Item != null && !a2Reset.Contains(parentItem.Item.Id))
                                    {
                                        a2Reset.Add(parentItem.Item.Id);
                                        Globals.OvwComment(parentItem.Item, parentItem.Item.Comment + parentItem.Item.Id);
                                    }
                                }
                            }
                        }

                        oldParent = null;
                        newParent = null;
                        if (parentStruct != null && parentStruct.ParentList != null)
                            parentStruct.ParentList.Clear();
                        parentStruct = null;
                    }
                }
            }

        }

        /// <summary>
        /// Copies one typical into the target function named by targetData and merges it there.
        /// Returns false when either id does not resolve or an application error not accepted by
        /// Globals.IsMUError occurs. Returns true on success and when the target was already
        /// copied. A failed lock and the accepted errors surface as MUErrorException. The steps run
        /// in a fixed order because later ones read maps, comments and temp folders that earlier
        /// ones produce. All changes run in one undo scope, committed only at the end.
        /// </summary>
        public bool doCopy(TargetData.TypicalData typicalData, TargetData targetData)
        {
            bool ret = true;

            int timeStamp = -1;
            UndoScope uScope = null;

            string convertfrom = typicalData.ID;
            string convertto = targetData.TargetFunctionID;
            ObjectItem srcfunctree;
            int lockResult = -1;

            // Both lists are created before anything can fail, so MergePotentialFunction and
            // CheckAndRemoveParents find them during the copy.
            aParentsToCheckForDelete = new List<string>();
            aObjectsWithForceMergeParentStruct = new List<string>();

            srcfunctree = Globals.myApp.Utils.GetSingleObjectByID(convertfrom);
            oCopyDst = Globals.myApp.Utils.GetSingleObjectByID(convertto);

            if (srcfunctree == null || oCopyDst == null)
            {
                srcfunctree = null;
                oCopyDst = null;
                return false;
            }

            if (srcfunctree.Kind == ObjectKind.Variant)                     //Use complete variant
            {
                srcfunctree = Globals.GetTypicalFromVariant(srcfunctree);
            }

            // bCopyLocations is global and set afresh for each copy, and MergeLocationAssoc does
            // nothing while it is false. It becomes true only when the target project has
            // installation locations activated and the IgnoreLocations option is off.
            Globals.bCopyLocations = false;

            if (oCopyDst.Project.Configuration.ActivateInstallationLocationsFolder && Globals.optionData.IgnoreLocations == false)
            {
                Globals.bCopyLocations = true;

                aLocationsBeforeCopy = new List<LocationObj>();
                aLocationsAfterCopy = new List<LocationObj>();
            }

            SrcFctChain = new List<HierarchyItem>();
            TargFctChain = new List<HierarchyItem>();
            SrcDocChain = new List<HierarchyItem>();
            aodels = new List<ObjectItem>();
            mergedObjects = new Dictionary<string, string>();

            sCopyDstFullName = oCopyDst.FullName;

            ObjectItem tmp = null;

            try
            {
                timeStamp = srcfunctree.Timestamp;
                timeStamp = oCopyDst.Timestamp;

                // A positive result means the target is locked. Otherwise an MUErrorException with
                // the localized message is thrown, and because lockResult is not positive the
                // finally block does not unlock.
                lockResult = Globals.LockFunction(true, oCopyDst);

                if (!(lockResult > 0))
                {
                    String strErrorMsg = "";
                    DictionaryItem di = Globals.resDict["LOC_MUError_Locked"] as DictionaryItem;
                    strErrorMsg = string.Format(di.Text, oCopyDst.Name);
                    throw new MUErrorException(strErrorMsg);
                }

                // An earlier copy of this target makes the call a no-op. The lock is released here
                // and lockResult is set to 0 so that the finally block does not release it again.
                // No undo scope exists yet, so nothing is rolled back.
                if (Globals.IsAlreadyCopied(targetData))
                {
                    Globals.LockFunction(false, oCopyDst);
                    lockResult = 0;
                    return true;
                }

                // All changes from here on run in this undo scope. The end of the try block
                // commits it and sets it to null, so the finally block rolls back only when
                // something threw first.
                uScope = Globals.myApp.CreateUndoScope();

                lIDSize = srcfunctree.Id.Length;

                // Must run before the copy, because the target function chain feeds drawing names
                // and folders in CreateDrawingTarget.
                BuildDrawingLoc(oCopyDst, srcfunctree);

                // The location lists are rebuilt from the target function on every call rather
                // than reused.
                if (targetData.UsedLocations != null)
                {
                    targetData.UsedLocations.Clear();
                    targetData.UsedLocations = null;
                }
                targetData.UsedLocations = targetData.GetLocations(oCopyDst, true);

                if (targetData.UsedInstallationLocations != null)
                {
                    targetData.UsedInstallationLocations.Clear();
                    targetData.UsedInstallationLocations = null;
                }
                targetData.UsedInstallationLocations = targetData.GetInstallationLocations(oCopyDst, true);

                // Each call also sets the matching global location name through the out parameter,
                // so Globals.sLocAttrName1 to 10 describe this copy's target. A level without a
                // location gets an empty name and a null target.
                oTargLocation1 = GetTargLoc(targetData.UsedLocations, AttributeId.CLTN_DecompositionLevel1, out Globals.sLocAttrName1);
                oTargLocation2 = GetTargLoc(targetData.UsedLocations, AttributeId.CLTN_DecompositionLevel2, out Globals.sLocAttrName2);
                oTargLocation3 = GetTargLoc(targetData.UsedLocations, AttributeId.CLTN_DecompositionLevel3, out Globals.sLocAttrName3);
                oTargLocation4 = GetTargLoc(targetData.UsedLocations, AttributeId.CLTN_DecompositionLevel4, out Globals.sLocAttrName4);
                oTargLocation5 = GetTargLoc(targetData.UsedLocations, AttributeId.CLTN_DecompositionLevel5, out Globals.sLocAttrName5);
                oTargLocation6 = GetTargLoc(targetData.UsedLocations, AttributeId.CLTN_DecompositionLevel6, out Globals.sLocAttrName6);
                oTargLocation7 = GetTargLoc(targetData.UsedLocations, AttributeId.CLTN_DecompositionLevel7, out Globals.sLocAttrName7);
                oTargLocation8 = GetTargLoc(targetData.UsedLocations, AttributeId.CLTN_DecompositionLevel8, out Globals.sLocAttrName8);
                oTargLocation9 = GetTargLoc(targetData.UsedLocations, AttributeId.CLTN_DecompositionLevel9, out Globals.sLocAttrName9);
                oTargLocation10 = GetTargLoc(targetData.UsedLocations, AttributeId.CLTN_DecompositionLevel10, out Globals.sLocAttrName10);

                // Fresh per copy. The finally block walks a2Reset to strip the comment suffixes
                // that BuildMoveMap and MergeParent record here.
                a2Reset = new List<string>();
                mapMove = new Dictionary<string, ObjectItem>();
                m_onlyTmpMapping = new HashSet<string>();

                // Temporary folder under the functions folder that receives the copy. It is
                // deleted after the merge, once its contents have been moved or merged.
                tmp = oCopyDst.Project.FunctionsFolder.NewChild(ObjectKind.Folder);

                mapMerged = new Dictionary<string, ObjectItem>();
                mapMergeAble = new Dictionary<string, ObjectItem>();

                // Needs mapMergeAble created just above. It records what the target already
                // references before the copy adds anything.
                PreIntegrateSeq(oCopyDst);
                ObjectItemCollection ocr = Globals.myApp.CreateObjectItemCollection();
                ObjectItemCollection oc = Globals.myApp.CreateObjectItemCollection();

                IList<string> lstMarkedOptionOIDs = typicalData.OptionOIDs;
                // 67108864 is the copy option passed to CopyTo; 2 is added to it only when
                // locations are copied.
                int copyoption = 67108864;
                if (Globals.bCopyLocations)
                {
                    copyoption += 2;
                }

                // The typical's marked option objects are passed to CopyTo as its last argument.
                if (typicalData.OptionOIDs.Count() > 0)
                {
                    ObjectCollection ocp = Globals.myApp.ExtendedUtils.GetObjectByID(lstMarkedOptionOIDs);
                    oc.AddRange(ocp);
                }

                // The copy lands in tmp with merge behaviour, and the first returned object is
                // taken as the copied function root.
                ObjectCollection ocCopy = Globals.myApp.ExtendedUtils.CopyTo(srcfunctree, tmp, true, CopyBehavior.Merge, null, copyoption, null, ref ocr, ObjectCopyOperationFlags.None, oc);

                ObjectItem fctRoot = ocCopy.FirstOrDefault();

                // The copy also creates folders under the plant, the installation locations folder
                // and the drawings folder. These become the temp folders that later steps empty
                // and delete.
                foreach (ObjectItem item in ocCopy)
                {
                    if (item.Kind == ObjectKind.Folder)
                    {
                        if (item.Parent.Kind == ObjectKind.Plant)
                            m_equTmpFolder = item;
                        else if (item.Parent.Kind == ObjectKind.InstallationLocationsFolder)
                            m_locTmpFolder = item;
                        else if (item.Parent.Kind == ObjectKind.DrawingsFolder)
                            m_docTmpFolder = item;
                    }
                }

                // With SpecialLocation1 and no level-1 target, an equipment chain named after the
                // target function's path is built and used as the level-1 target. Names are
                // gathered from oCopyDst upward while the objects are folders or functions, each
                // inserted at the front. For a target at F1 > F2, the chain F1 > F2 is created
                // under the equipment temp folder and then rebuilt in the equipment folder.
                if (oTargLocation1 == null && Globals.optionData.SpecialLocation1)
                {
                    List<string> tmpNames = new List<string>();

                    ObjectItem oTest = oCopyDst;

                    if (oTest != null)
                    {
                        while (oTest.Kind == ObjectKind.Folder || oTest.Kind == ObjectKind.Function)
                        {
                            if (tmpNames.Count == 0)
                            {
                                tmpNames.Add(oTest.Attributes.GetAttributeValue(AttributeId.Name));
                            }
                            else
                            {
                                tmpNames.Insert(0, oTest.Attributes.GetAttributeValue(AttributeId.Name));
                            }
                            oTest = oTest.Parent;
                            if (oTest == null)
                            {
                                break;
                            }
                        }
                    }
                    // Without an equipment temp folder, or with no names gathered, the project's
                    // equipment folder itself becomes the level-1 target.
                    oTargLocation1 = oCopyDst.Project.EquipmentFolder;
                    if (m_equTmpFolder != null)
                    {
                        ObjectItem oTemp = m_equTmpFolder;

                        for (int i = 0; i < tmpNames.Count; i++)
                        {
                            oTemp = oTemp.NewChild(ObjectKind.Equipment);
                            oTemp.Attributes.SetAttributeValue(AttributeId.Name, tmpNames.ElementAt(i));
                            oTemp.Store();
                        }
                        if (oTemp != m_equTmpFolder)
                        {
                            oTargLocation1 = CreateStructure(m_equTmpFolder, oTemp, oCopyDst.Project.EquipmentFolder);

                            // Only the first structure built this way is remembered, so
                            // RemoveEmptyLocations can delete it when empty.
                            if (oSpecialTargLocation1 == null)
                            {
                                oSpecialTargLocation1 = oTargLocation1;
                            }
                        }
                    }

                    tmpNames.Clear();
                    tmpNames = null;
                }

                // MergeDropPoints runs on the copied root before any mapping is built.
                MergeDropPoints mdp = new MergeDropPoints(tmp.Children.First());
                mdp.DoMerge();
                mdp = null;

                // Fills mapMove and appends ids to comments. This must come before the merge,
                // which reads both.
                BuildMoveMapForFct(fctRoot);

                List<ObjectItem> associatedSheets = new List<ObjectItem>();

                // Merges the copied root into the target function and collects the sheets its
                // functions reference, for MoveAndSortSheets.
                MergePotentialFunction(tmp.Children.ElementAt(0), oCopyDst, associatedSheets);

                // Objects merged into others are deleted now. Each is unlocked together with its
                // parents first, and an object that fails to delete is skipped without stopping
                // the loop.
                for (int i = 0; i < aodels.Count; i++)
                {
                    try
                    {
                        if (aodels.ElementAt(i).IsDeleted == false)
                        {
                            UnlockDevice(aodels.ElementAt(i),true);
                            aodels.ElementAt(i).Delete(false);
                        }
                    }
                    catch
                    { }
                }

                // Preferred masters of the copied root are added to the target function.
                RewirePreferredMasters(tmp.Children.ElementAt(0), oCopyDst);

                // Runs after the merge, while mapMove and the comment suffixes of sheets are still
                // there, and before ChangeUnitSections, which needs aSheets.
                MoveAndSortSheets(associatedSheets, srcfunctree);                

                //Now handle overview documents
                List<AssociationItem> sAssocs = tmp.Children.ElementAt(0).SourceAssociations.ToList();

                // Associations still on the copied root are moved to the target. Each one is
                // removed from the copy first. Overview-document links are then re-created by a
                // sheet operation on the symbol, and every other role becomes a plain source
                // association of the target.
                foreach (AssociationItem assocObj in sAssocs)
                {
                    if (assocObj.RelatedObject == null)
                        continue;
                    if (assocObj.RelatedObject.IsDeleted)
                        continue;
                    List<AssociationItem> similarOverviewAssocs = tmp.Children.ElementAt(0).SourceAssociations.Where(assoc => assoc.Role == assocObj.Role && assoc.RelatedObject.Id == assocObj.RelatedObject.Id).ToList();

                    if (similarOverviewAssocs.Count > 0)
                        Globals.DeleteSourceAssociation(tmp.Children.ElementAt(0), assocObj.Role, assocObj.RelatedObject);

                    if (assocObj.Role == AssociationRole.IsPartOfOverviewDocument)
                        AssocSymbolWithObject(assocObj.RelatedObject, oCopyDst);
                    else
                        Globals.AddSourceAssociation(oCopyDst, assocObj.Role, assocObj.RelatedObject);

                }
                sAssocs = null;
                ChangeUnitSections(targetData);
                // After this call mapMerged and mapMergeAble are null, so no merge-candidate
                // search may run later in the copy.
                PostIntegrateSeq();

                oCopyDst.Store();

                // Attributes of the source function are merged into the target without cutting
                // comments.
                MergeAttributes(srcfunctree, oCopyDst, false);

                // The temporary functions folder goes only now, after its contents were moved or
                // merged.
                tmp.Delete(false);

                // Needs the equipment temp folder, which still exists at this point.
                MergeSheetPotential(oCopyDst, targetData);

                // Parents queued by MergeParent are deleted here when nothing they hold is still
                // needed.
                CheckAndRemoveParents();

                // Location-level equipment left empty by the moves is removed.
                RemoveEmptyLocations(oCopyDst);

                // Only the first drawing found in the drawings folder is cleaned of empty
                // descriptions and folders.
                ObjectCollection oDrw = oCopyDst.Project.DrawingsFolder.FindObjects(ObjectKind.Drawing);

                if (oDrw.Count > 0)
                {
                    DeleteEmptyDrawings(oDrw.ElementAt(0));
                }

                // Temp locations are first renamed and nested after their mapped target locations,
                // then replicated into the installation locations folder. Finally each top-level
                // temp location swaps its associations with the target location of the same name.
                if (m_locTmpFolder != null)
                {
                    SetInstallationLocationMapping(targetData);

                    CreateStructure(m_locTmpFolder, oCopyDst.Project.InstallationLocationsFolder);

                    List<ObjectItem> srcLocs = new List<ObjectItem>(m_locTmpFolder.Children);

                    // Refresh so that the children created by CreateStructure are listed.
                    timeStamp = oCopyDst.Project.InstallationLocationsFolder.Timestamp;
                    oCopyDst.Project.InstallationLocationsFolder.Refresh();

                    List<ObjectItem> dstLocs = new List<ObjectItem>(oCopyDst.Project.InstallationLocationsFolder.Children);

                    // Only top-level locations are paired, by name, and only the first match
                    // counts.
                    foreach (ObjectItem li in srcLocs)
                    {
                        foreach (ObjectItem li2 in dstLocs)
                        {
                            if (li.Name == li2.Name)
                            {
                                LocationExtensions.ExecuteAssociationSwitch(li2, li);
                                break;
                            }
                        }
                    }
                }

                // Refreshes the wiring on the moved sheets when the option asks for it.
                UpdateSheets();

                // The temp folders are deleted last, after their contents were moved or merged.
                // Each is checked first because an earlier step may already have deleted it.
                if (m_docTmpFolder != null && !m_docTmpFolder.IsDeleted)
                {
                    m_docTmpFolder.Delete(false);
                }

                if (m_locTmpFolder != null && !m_locTmpFolder.IsDeleted)
                {
                    m_locTmpFolder.Delete(false);
                }

                if (m_equTmpFolder != null && !m_equTmpFolder.IsDeleted)
                {
                    m_equTmpFolder.Delete(false);
                }

                tmp = null;
                ocr = null;
                oc = null;
                lstMarkedOptionOIDs = null;
                associatedSheets.Clear();
                associatedSheets = null;
                // Marks targetData as copied with its typical, only after every step above
                // succeeded.
                Globals.SetCopied(targetData, targetData.Typical);
                // Commits the undo scope and clears it, so the finally block does not roll back.
                if (uScope != null)
                {
                    uScope.Close(UndoAction.Commit);
                    uScope.Dispose();
                    uScope = null;
                }
            }
            catch (TMErrorException ExcTM)
            {
                // Errors raised by the tool itself are passed on to the caller.
                throw ExcTM;
            }

            catch (Obdatra.EngineeringBase.Client.ApplicationErrorException ExcApp)
            {
                // Errors that Globals.IsMUError accepts, and the one application result code
                // tested here, become an MUErrorException whose localized message names the
                // source. Any other application error makes the call return false.
                if (Globals.IsMUError(ExcApp.ObdatraResult) || ExcApp.ObdatraResult == -2147192555)
                {
                    String strErrorMsg = "";
                    DictionaryItem di = Globals.resDict["LOC_MUError1"] as DictionaryItem;
                    strErrorMsg = string.Format(di.Text, srcfunctree.Name, ExcApp.ObdatraResult);
                    throw new MUErrorException(strErrorMsg);
                }
                ret = false;
            }
            finally
            {
                // Runs on every exit from the try block. It rolls back an uncommitted undo scope,
                // releases a lock that was taken, unloads the cache, and then strips the id
                // suffixes listed in a2Reset.
                if (uScope != null)
                {
                    uScope.Close(UndoAction.RollBack);
                    uScope.Dispose();
                    uScope = null;
                }

                if (lockResult > 0)
                    lockResult = Globals.LockFunction(false, oCopyDst);

                Globals.myApp.Utils.UnloadCache();

                try
                {
                    // Each listed object is reloaded. Missing objects, deleted ones and ones
                    // without a full name are skipped. If the lookup succeeds but the refresh
                    // throws, the comment step still runs.
                    if (a2Reset != null)
                    {
                        foreach (string objid in a2Reset)
                        {
                            ObjectItem item = null;
                            try
                            {
                                item = Globals.myApp.Utils.GetSingleObjectByID(objid);

                                if (item == null || item.IsDeleted)
                                {
                                    continue;
                                }
                                if (item.FullName == null)
                                {
                                    continue;
                                }

                                long ts = item.Timestamp;
                                item.Refresh();
                            }
                            catch (Exception) { }

                            if (item != null)
                            {
                                string comment = Globals.GetObjAttributeValLog(item, AttributeId.Comment);

                                // The last objid.Length characters are removed: a 20-character
                                // comment with a 12-character id keeps its first 8. A comment
                                // exactly as long as the id is emptied, and a shorter one is left
                                // alone because no suffix can be present.
                                if (comment.Length > objid.Length)
                                {
                                    comment = comment.Substring(0, comment.Length - (objid.Length));
                                    Globals.OvwComment(item, comment);
                                }
                                else if (comment.Length == objid.Length)
                                {
                                    Globals.OvwComment(item, "");
                                }
                            }

                            item = null;
                        }
                    }
                }
                catch (Exception) { }
            }

            srcfunctree = null;
            oCopyDst = null;

            return ret;
        }

        /// <summary>
        /// Sorts the collected sheets by sheet number and name, moves each into the drawing target
        /// built for it and optionally renumbers them. It also re-points each sheet's Has
        /// association to the equipment its suffix maps to. The sorted sheets are kept in aSheets
        /// for later steps.
        /// </summary>
        private void MoveAndSortSheets(List<ObjectItem> associatedSheets, ObjectItem oCopySrc)
        {
            int pionr = 0;

            aSheets = new List<ObjectItem>();

            string comparevalue = "";
            string comparvalformat = "0000";
            int sheetnr;
            string strsheetnr = "";
            string fakestrsheetnr = " ";
            ObjectCollection ocDrw = oCopyDst.Project.DrawingsFolder.FindObjects(ObjectKind.Drawing);
            List<AssocObject> assocSorter = new List<AssocObject>();

            foreach (ObjectItem sheetitem in associatedSheets)
            {
                if (sheetitem == null)
                    continue;
                if (sheetitem.IsDeleted)
                    continue;
                comparevalue = "";
                strsheetnr = "";
                fakestrsheetnr = " ";

                // Only objects of kind Sheet are sorted and moved here; other associated objects
                // are ignored.
                if (sheetitem.Kind == ObjectKind.Sheet)
                {
                    sheetnr = 0;

                    strsheetnr = Globals.GetObjAttributeVal(sheetitem, AttributeId.LDH_MachineMark);

                    if (strsheetnr.Length == 0)
                    {
                        sheetnr = 9999;
                    }
                    else
                    {
                        if (int.TryParse(strsheetnr, out int n))
                        {
                            sheetnr = n;
                        }
                        else
                        {
                            sheetnr = 9999;
                            fakestrsheetnr = strsheetnr;
                        }
                    }

                    // The sort key is a 4-digit machine-mark number, then a 10-wide left-aligned
                    // text, then the sheet name. Mark "12" gives "0012" plus ten blanks. A
                    // non-numeric mark "A1" gives "9999" plus "A1" padded to ten, and an empty
                    // mark gives "9999" plus blanks. A number above 9999 gets five digits and is
                    // compared as text with the rest.
                    comparevalue = sheetnr.ToString(comparvalformat) + string.Format("{0, -10}", fakestrsheetnr) + Globals.GetObjAttributeVal(sheetitem, AttributeId.Name);

                    assocSorter.Add(new AssocObject(sheetitem, AssociationRole.IsPartOfAssemblyManual, comparevalue));
                }
            }

            assocSorter.Sort(new AssocComparer());

            // Tracks renumbering per drawing target across the whole loop.
            Dictionary<ObjectItem, Counter> RenumberCounter = new Dictionary<ObjectItem, Counter>();

            foreach (AssocObject obj in assocSorter)
            {
                if (obj.RelatedObject == null)
                    continue;
                if (obj.RelatedObject.IsDeleted)
                    continue;
                aSheets.Add(obj.RelatedObject);

                ObjectItem oTarget = CreateDrawingTarget(oCopySrc, oCopyDst, obj.RelatedObject);

                if (oTarget != null)
                {
                    if (Globals.optionData.RenumberSheets)
                    {
                        // The first time a target is seen, its sheet worksheet is opened in the
                        // background and the rows that are sheets of this batch are counted.
                        if (!RenumberCounter.TryGetValue(oTarget, out Counter counter))
                        {
                            long cntChildren = 0;

                            List<AttributeId> attrs = new List<AttributeId>();

                            Worksheet ws = oTarget.OpenWorksheet(ObjectKind.Sheet, WorksheetOpenBehavior.Background, attrs);

                            foreach (WorksheetRow child in ws.Rows)
                            {
                                if (assocSorter.Find(a => a.RelatedObject == child.ObjectItem) != null)
                                    cntChildren++;
                            }
                            counter = new Counter();
                            counter.CntChildren = cntChildren;
                            counter.IdxChild = 1;

                            RenumberCounter.Add(oTarget, counter);
                        }

                        obj.RelatedObject.MoveTo(oTarget);

                        // After the move, the name is derived from the target's sheet count. With
                        // CntChildren 0 the sheet takes that count, so a target holding 3 sheets
                        // names the moved one 4. Otherwise the name is count - CntChildren +
                        // IdxChild, e.g. 6 - 2 + 1 = 5.
                        List<ObjectItem> ocChilds = oTarget.Children.Where(child => child.Kind == ObjectKind.Sheet).ToList();

                        int newnr = ocChilds.Count;

                        ocChilds.Clear();

                        if (counter.CntChildren > 0)
                            Globals.SetObjAttributeVal(obj.RelatedObject, AttributeId.Name, newnr - counter.CntChildren + counter.IdxChild, true);
                        else
                            Globals.SetObjAttributeVal(obj.RelatedObject, AttributeId.Name, newnr, true);

                        counter.IdxChild++;
                    }
                    else
                    {
                        obj.RelatedObject.MoveTo(oTarget);
                    }

                    Globals.messages.NewMessage(false, "LOC_MsgCopied", obj.RelatedObject, oTarget);
                }
                else
                {
                    // With no drawing target, a sheet whose parent is a description, folder or
                    // drawings folder is handled here. With DrawingsInFolders it is moved into the
                    // project's drawings folder and renumbered from its old parent's sheet count
                    // plus a running offset. Without that option it is only reported against the
                    // first drawing.
                    if (obj.RelatedObject.Parent != null)
                    {
                        if (obj.RelatedObject.Parent.Kind == ObjectKind.Description || obj.RelatedObject.Parent.Kind == ObjectKind.Folder || obj.RelatedObject.Parent.Kind == ObjectKind.DrawingsFolder)
                        {
                            if (Globals.optionData.DrawingsInFolders)
                            {
                                if (Globals.optionData.RenumberSheets)
                                {
                                    List<ObjectItem> ocChilds = obj.RelatedObject.Parent.Children.Where(child => child.Kind == ObjectKind.Sheet).ToList();

                                    int newnr = ocChilds.Count;

                                    ocChilds.Clear();

                                    Globals.SetObjAttributeVal(obj.RelatedObject, AttributeId.Name, newnr + pionr, true);
                                    pionr++;
                                }

                                obj.RelatedObject.MoveTo(oCopyDst.Project.DrawingsFolder);
                                
                                Globals.messages.NewMessage(false, "LOC_MsgCopied", obj.RelatedObject, oCopyDst.Project.DrawingsFolder);
                            }
                            else
                            {
                                if (ocDrw.Count > 0)
                                    Globals.messages.NewMessage(false, "LOC_MsgCopied", obj.RelatedObject, ocDrw.First());
                            }
                        }
                    }
                }          

                // The comment is split into an id part, looked up in mapMove, and the remaining
                // text. With a known id the sheet's Has association moves to the mapped object,
                // and the text is written back without the id. A sheet with no id part instead
                // takes the first equipment anywhere in the equipment folder whose name equals its
                // current Has object's name.
                string comment = "";

                comment = Globals.GetObjAttributeValLog(obj.RelatedObject, AttributeId.Comment);

                string orgID = "", cleancomment;
                Globals.SplitComment(comment, out orgID, out cleancomment);

                if (orgID.Length > 0)
                {
                    if (mapMove.TryGetValue(orgID, out ObjectItem newEqu))
                    {
                        if (newEqu != null)
                        {
                            ChangeAssocEquip(obj.RelatedObject, newEqu);
                        }
                    }

                    Globals.OvwComment(obj.RelatedObject, cleancomment);
                }
                else
                {
                    //Get the old equipment_id and try to find it in the target function
                    foreach (AssociationItem assoc in obj.RelatedObject.TargetAssociations)
                    {
                        if (assoc.Role == AssociationRole.Has)
                        {
                            string oldequid = "";
                            string oldequname = assoc.RelatedObject.Attributes.GetAttributeValue(AttributeId.Name).ToString();
                            ObjectCollection allEqut = obj.RelatedObject.Project.EquipmentFolder.FindObjects(ObjectKind.Equipment, SearchBehavior.Recursive);

                            foreach (ObjectItem oEqui in allEqut)
                            {
                                oldequid = oEqui.Attributes.GetAttributeValue(AttributeId.Name).ToString();

                                if (oldequid == oldequname)
                                {
                                    ChangeAssocEquip(obj.RelatedObject, oEqui);
                                    break;
                                }
                            }
                            break;
                        }
                    }
                }
            }

            ocDrw = null;
            assocSorter = null;
            RenumberCounter = null;
        }
        
        /// <summary>
        /// Deletes the parents recorded by MergeParent that are left with nothing needed. An id
        /// that cannot be looked up is skipped, and a delete that fails is ignored.
        /// </summary>
        private void CheckAndRemoveParents()
        {
            bool bDel = false;
            ObjectItem oObj = null;

            foreach (string id in aParentsToCheckForDelete)
            {
                oObj = null;
                try
                {
                    oObj = Globals.myApp.Utils.GetSingleObjectByID(id);
                }
                catch (Exception) { continue; }

                if (oObj != null)
                {
                    if (oObj.IsDeleted == false)
                    {
                        bDel = CheckParentObjForDelete(oObj);

                        if (bDel)
                        {
                            try
                            {
                                oObj.Delete(false);
                            }
                            catch (Exception) { }
                        }
                    }
                }
            }

            oObj = null;
        }

        /// <summary>
        /// A parent may be deleted only when it has no IsPlacedAt target association and each live
        /// child is itself a recorded parent that may be deleted. Any other live child keeps the
        /// parent. An exception keeps whatever answer was reached so far, which is true if nothing
        /// was checked yet.
        /// </summary>
        private bool CheckParentObjForDelete(ObjectItem obj)
        {
            bool delme = true;

            try
            {
                List<AssociationItem> assocLocTypicals = obj.TargetAssociations.Where(assoc => assoc.Role == AssociationRole.IsPlacedAt).ToList();

                if (assocLocTypicals.Count > 0)
                    return false;

                foreach(ObjectItem oSub in obj.Children)
                {
                    if(oSub.IsDeleted == false)
                    {
                        if (aParentsToCheckForDelete.Contains(oSub.Id))
                        {
                            delme = CheckParentObjForDelete(oSub);
                            if (delme == false)
                                break;
                        }
                        else
                        {
                            delme = false;
                            break;
                        }
                    }
                }
            }
            catch (Exception) { }

            return delme;
        }

        /// <summary>
        /// Links a symbol on a sheet to oObj through a sheet operation. The symbol's parent must be
        /// a Sheet; it is opened in the background and closed afterwards. The record qualifiers
        /// 1005, 8 and 7 are passed as they stand, 8 carrying the symbol id and 7 the object id.
        /// </summary>
        private void AssocSymbolWithObject(ObjectItem oSym, ObjectItem oObj)
        {
            ExecuteSheetRecordData[] SRD = new ExecuteSheetRecordData[3];
            Sheet sh = oSym.Parent as Sheet;

            sh.Open(SheetOpenBehavior.Background);

            SRD[0].Qualifier = 1005;
            SRD[1].Qualifier = 8;
            SRD[1].Value = oSym.Id;
            SRD[2].Qualifier = 7;
            SRD[2].Value = oObj.Id;

            IList<ExecuteSheetRecordData> iSRD = SRD.ToList();

            Globals.myApp.ExtendedUtils.ExecuteSheetOperation(sh, ref iSRD);

            sh.Close();
        }

        /// <summary>
        /// Builds move mappings for every valid association of oFct, ordered by the related
        /// object's full name, then recurses into function and function assembly children. A key
        /// keeps its first mapping, so this order decides which mapping wins when several
        /// associations reach the same object.
        /// </summary>
        private void BuildMoveMapForFct(ObjectItem oFct)
        {
            //Add all SourceAssociation of Function to MoveMapArray
            IOrderedEnumerable<AssociationItem> sassc = oFct.SourceAssociations.Where(assoc => IsValidMoveMapRole(assoc.Role) && assoc.RelatedObject != null).OrderBy(e => e.RelatedObject.FullName);

            foreach (AssociationItem item in sassc)
            {
                BuildMoveMap(item);
            }

            foreach (ObjectItem child in oFct.Children)
            {
                if (child.Kind == ObjectKind.Function || child.Kind == ObjectKind.FunctionAssembly)
                {
                    BuildMoveMapForFct(child);
                }
            }
        }

        /// <summary>
        /// Nests a temp top-level installation site under copies of the mapping location's
        /// ancestors, so that the later CreateStructure into the installation locations folder
        /// places it beside the mapping location. Both objects must be installation sites, and a
        /// mapping location directly under the installation locations folder leaves startLocation
        /// where it is. For a mapping location Site &gt; Building &gt; Room, Site and Building are
        /// found or created under the location temp folder and startLocation moves under Building.
        /// </summary>
        private void CreateLocationMappingStructure(ObjectItem startLocation, ObjectItem mappingLocation)
        {
            if (startLocation.Kind != ObjectKind.InstallationSite || mappingLocation.Kind != ObjectKind.InstallationSite)
                return;

            ObjectItem curLevel = mappingLocation.Parent;

            if (curLevel.Kind == ObjectKind.InstallationLocationsFolder)
                return;

            // Ancestors are pushed from the mapping location's parent upward until the
            // installation locations folder, so the stack yields them outermost first.
            Stack<ObjectItem> levelStack = new Stack<ObjectItem>();

            while (curLevel != null)
            {
                levelStack.Push(curLevel);
                curLevel = curLevel.Parent;

                if (curLevel != null && curLevel.Kind == ObjectKind.InstallationLocationsFolder)
                {
                    break;
                }
            };

            ObjectItem parent = m_locTmpFolder;

            // Each level reuses a child with the same name and kind, or creates and stores a new
            // one.
            foreach (ObjectItem item in levelStack)
            {
                ObjectItem newnext = parent.Children.Where(e => e.Name == item.Name && e.Kind == item.Kind).FirstOrDefault();

                if (newnext == null)
                {
                    ObjectItem child = parent.NewChild(item.Kind);
                    
                    child.Attributes.SetAttributeValue(AttributeId.Name, item.Name);
                    child.Store();

                    parent = child;
                }
                else
                {
                    parent = newnext;
                }
            }

            startLocation.MoveTo(parent);

            return;
        }

        /// <summary>
        /// For each top-level location in the location temp folder, the first of the ten
        /// installation location settings whose attribute name equals the location's name and whose
        /// full name is set decides the mapping. The location is nested like that target and
        /// renamed to the target's name, so doCopy can pair them by name afterwards. Locations
        /// without such a setting, or whose target id does not resolve, stay as they are.
        /// </summary>
        private void SetInstallationLocationMapping(TargetData targetData)
        {
            ObjectItem oLocSubItem;
            AttributeItem newValue;

            foreach (ObjectItem li in m_locTmpFolder.Children)
            {
                if (li.Name == targetData.InstallationLocation1.AttrName && !String.IsNullOrEmpty(targetData.InstallationLocation1.FullName))
                {
                    oLocSubItem = Globals.myApp.Utils.GetSingleObjectByID(targetData.InstallationLocation1.ID);

                    if (oLocSubItem != null)
                    {
                        CreateLocationMappingStructure(li, oLocSubItem);
                        newValue = oLocSubItem.Attributes.FindById(AttributeId.Name);
                        li.Attributes.SetAttributeValue(AttributeId.Name, newValue.TranslateValue);
                        li.Store();
                    }
                }
                else if (li.Name == targetData.InstallationLocation2.AttrName && !String.IsNullOrEmpty(targetData.InstallationLocation2.FullName))
                {
                    oLocSubItem = Globals.myApp.Utils.GetSingleObjectByID(targetData.InstallationLocation2.ID);

                    if (oLocSubItem != null)
                    {
                        CreateLocationMappingStructure(li, oLocSubItem);
                        newValue = oLocSubItem.Attributes.FindById(AttributeId.Name);
                        li.Attributes.SetAttributeValue(AttributeId.Name, newValue.TranslateValue);
                        li.Store();
                    }
                }
                else if (li.Name == targetData.InstallationLocation3.AttrName && !String.IsNullOrEmpty(targetData.InstallationLocation3.FullName))
                {
                    oLocSubItem = Globals.myApp.Utils.GetSingleObjectByID(targetData.InstallationLocation3.ID);

                    if (oLocSubItem != null)
                    {
                        CreateLocationMappingStructure(li, oLocSubItem);
                        newValue = oLocSubItem.Attributes.FindById(AttributeId.Name);
                        li.Attributes.SetAttributeValue(AttributeId.Name, newValue.TranslateValue);
                        li.Store();
                    }
                }
                else if (li.Name == targetData.InstallationLocation4.AttrName && !String.IsNullOrEmpty(targetData.InstallationLocation4.FullName))
                {
                    oLocSubItem = Globals.myApp.Utils.GetSingleObjectByID(targetData.InstallationLocation4.ID);

                    if (oLocSubItem != null)
                    {
                        CreateLocationMappingStructure(li, oLocSubItem);
                        newValue = oLocSubItem.Attributes.FindById(AttributeId.Name);
                        li.Attributes.SetAttributeValue(AttributeId.Name, newValue.TranslateValue);
                        li.Store();
                    }
                }
                else if (li.Name == targetData.InstallationLocation5.AttrName && !String.IsNullOrEmpty(targetData.InstallationLocation5.FullName))
                {
                    oLocSubItem = Globals.myApp.Utils.GetSingleObjectByID(targetData.InstallationLocation5.ID);

                    if (oLocSubItem != null)
                    {
                        CreateLocationMappingStructure(li, oLocSubItem);
                        newValue = oLocSubItem.Attributes.FindById(AttributeId.Name);
                        li.Attributes.SetAttributeValue(AttributeId.Name, newValue.TranslateValue);
                        li.Store();
                    }
                }
                else if (li.Name == targetData.InstallationLocation6.AttrName && !String.IsNullOrEmpty(targetData.InstallationLocation6.FullName))
                {
                    oLocSubItem = Globals.myApp.Utils.GetSingleObjectByID(targetData.InstallationLocation6.ID);

                    if (oLocSubItem != null)
                    {
                        CreateLocationMappingStructure(li, oLocSubItem);
                        newValue = oLocSubItem.Attributes.FindById(AttributeId.Name);
                        li.Attributes.SetAttributeValue(AttributeId.Name, newValue.TranslateValue);
                        li.Store();
                    }
                }
                else if (li.Name == targetData.InstallationLocation7.AttrName && !String.IsNullOrEmpty(targetData.InstallationLocation7.FullName))
                {
                    oLocSubItem = Globals.myApp.Utils.GetSingleObjectByID(targetData.InstallationLocation7.ID);

                    if (oLocSubItem != null)
                    {
                        CreateLocationMappingStructure(li, oLocSubItem);
                        newValue = oLocSubItem.Attributes.FindById(AttributeId.Name);
                        li.Attributes.SetAttributeValue(AttributeId.Name, newValue.TranslateValue);
                        li.Store();
                    }
                }
                else if (li.Name == targetData.InstallationLocation8.AttrName && !String.IsNullOrEmpty(targetData.InstallationLocation8.FullName))
                {
                    oLocSubItem = Globals.myApp.Utils.GetSingleObjectByID(targetData.InstallationLocation8.ID);

                    if (oLocSubItem != null)
                    {
                        CreateLocationMappingStructure(li, oLocSubItem);
                        newValue = oLocSubItem.Attributes.FindById(AttributeId.Name);
                        li.Attributes.SetAttributeValue(AttributeId.Name, newValue.TranslateValue);
                        li.Store();
                    }
                }
                else if (li.Name == targetData.InstallationLocation9.AttrName && !String.IsNullOrEmpty(targetData.InstallationLocation9.FullName))
                {
                    oLocSubItem = Globals.myApp.Utils.GetSingleObjectByID(targetData.InstallationLocation9.ID);

                    if (oLocSubItem != null)
                    {
                        CreateLocationMappingStructure(li, oLocSubItem);
                        newValue = oLocSubItem.Attributes.FindById(AttributeId.Name);
                        li.Attributes.SetAttributeValue(AttributeId.Name, newValue.TranslateValue);
                        li.Store();
                    }
                }
                else if (li.Name == targetData.InstallationLocation10.AttrName && !String.IsNullOrEmpty(targetData.InstallationLocation10.FullName))
                {
                    oLocSubItem = Globals.myApp.Utils.GetSingleObjectByID(targetData.InstallationLocation10.ID);

                    if (oLocSubItem != null)
                    {
                        CreateLocationMappingStructure(li, oLocSubItem);
                        newValue = oLocSubItem.Attributes.FindById(AttributeId.Name);
                        li.Attributes.SetAttributeValue(AttributeId.Name, newValue.TranslateValue);
                        li.Store();
                    }
                }
            }
        }

        /// <summary>
        /// Moves overview-document links of copied equipment to the object that mapMove assigns to
        /// it. Only chapters whose parent has the name of one of the sorted sheets are moved. Needs
        /// aSheets from MoveAndSortSheets, and does nothing without an equipment temp folder.
        /// </summary>
        private void ChangeUnitSections(TargetData targetData)
        {
            ObjectItem oOldItem = null;
            ObjectItem oNewItem = null;

            if (m_equTmpFolder == null)
                return;

            ObjectCollection ocItems = m_equTmpFolder.FindObjects(ObjectKind.Equipment);

            foreach (ObjectItem oFCT in ocItems)
            {
                if (mapMove.ContainsKey(oFCT.Id))
                {
                    oNewItem = mapMove[oFCT.Id];
                    oOldItem = oFCT;

                    // The links are collected first so the association list is not changed while
                    // it is being enumerated.
                    List<AssocObject> aAssocs = new List<AssocObject>();

                    foreach (AssociationItem sourceAssoc in oOldItem.SourceAssociations)
                    {
                        if (sourceAssoc.RelatedObject == null)
                            continue;
                        if (sourceAssoc.RelatedObject.IsDeleted)
                            continue;

                        if(!(sourceAssoc.Role == AssociationRole.IsPartOfOverviewDocument))
                        {
                            continue;
                        }

                        aAssocs.Add(new AssocObject(sourceAssoc.RelatedObject, sourceAssoc.Role, ""));
                    }

                    foreach (AssocObject aAssoc in aAssocs)
                    {
                        if(aAssoc.Role == AssociationRole.IsPartOfOverviewDocument)
                        {
                            ObjectItem funDoc = aAssoc.RelatedObject;

                            bool bChap = false;
                            // A link is moved only when the related object's parent shares a name
                            // with one of the sorted sheets and the related object is a chapter.
                            foreach (Sheet sh in aSheets)
                            {
                                if (funDoc.Parent.Name == sh.Name)
                                {
                                    bChap = true;
                                    break;
                                }
                            }

                            if (!bChap)
                                continue;

                            if (funDoc != null && funDoc.Kind == ObjectKind.Chapter)
                            {
                                Globals.DeleteSourceAssociation(oOldItem, AssociationRole.IsPartOfOverviewDocument, funDoc);
                                Globals.AddSourceAssociation(oNewItem, AssociationRole.IsPartOfOverviewDocument, funDoc);
                            }
                        }
                    }

                    aAssocs = null;
                }
            }

            oOldItem = null;
            oNewItem = null;
            ocItems = null;
        }

        /// <summary>
        /// Merges the equipment left in the equipment temp folder into the target project. Each
        /// top-level item is paired with the used location of the same attribute name, or else with
        /// equipment of the same kind, type and name in the equipment folder; unpaired items are
        /// skipped. Every function assembly below a paired item is walked through its ParentStruct,
        /// and each level is matched by kind, type and name under the previous result or rebuilt
        /// there. Finally the assembly's associated object is merged or rebuilt the same way.
        /// </summary>
        private void MergeSheetPotential(ObjectItem oCopyDst, TargetData targetData)
        {
            if (m_equTmpFolder == null)
                return;

            List<ObjectItem> ocFcts = null;

            ObjectItem oTargLoc = null;
            string name1, name2;

            bool bFound = false;

            ObjectItem oA = null;
            ObjectItem oB = null;
            ObjectItem result = null;

            ParentStruct parentStruct = null;

            foreach (ObjectItem oTop in m_equTmpFolder.Children)
            {
                oTargLoc = null;

                // The first used location with this name and a non-empty id wins.
                foreach (TargetData.LocationItem li in targetData.UsedLocations)
                {
                    if (li.AttrName == oTop.Name)
                    {
                        if (li.LocationId.Length > 0)
                        {
                            oTargLoc = Globals.myApp.Utils.GetSingleObjectByID(li.LocationId);
                            break;
                        }
                    }
                }

                if (oTargLoc == null)
                {
                    name2 = Globals.GetObjAttributeVal(oTop, AttributeId.Name);
                    // Here the last same-named equipment wins, because the loop does not stop at a
                    // match.
                    foreach (ObjectItem oEqui in oCopyDst.Project.EquipmentFolder.Children)
                    {
                        if (oEqui.Kind == oTop.Kind && oEqui.TypeId == oTop.TypeId)
                        {
                            name1 = Globals.GetObjAttributeVal(oEqui, AttributeId.Name);

                            if (name1 == name2)
                            {
                                oTargLoc = oEqui;
                            }
                        }
                    }
                }

                if (oTargLoc == null)
                    continue;

                ocFcts = oTop.FindObjects(ObjectKind.FunctionAssembly, SearchBehavior.Recursive).ToList();

                foreach (ObjectItem oFCT in ocFcts)
                {
                    parentStruct = new ParentStruct(oFCT, GetTempFolder(oFCT), false);

                    // Level 0 is searched under the paired target; later levels are searched under
                    // the TargetItem that the previous level stored.
                    for (int i = 0; i < parentStruct.ParentList.Count; i++)
                    {
                        oA = parentStruct.ParentList.ElementAt(i).Item;

                        if(i == 0)
                        {
                            oB = oTargLoc;
                        }
                        else
                        {
                            oB = parentStruct.ParentList.ElementAt(i).TargetItem;
                        }

                        name2 = Globals.GetObjAttributeVal(oA, AttributeId.Name);

                        bFound = false;

                        foreach (ObjectItem oEqui in oB.Children)
                        {
                            if (oEqui.Kind == oA.Kind && oEqui.TypeId == oA.TypeId)
                            {
                                name1 = Globals.GetObjAttributeVal(oEqui, AttributeId.Name);

                                if (name1 == name2)
                                {
                                    if (oEqui.Id != oA.Id)
                                    {
                                        // A matched existing object other than the copy takes the
                                        // copy's attributes and becomes the target for the next
                                        // level.
                                        MergeAttributes(oA, oEqui, true);
                                    }
                                    bFound = true;
                                    result = oEqui;
                                    break;
                                }
                            }
                        }

                        // With no match, the level is rebuilt under the current target and
                        // receives the copy's location association.
                        if (bFound == false)
                        {
                            result = CreateStructure(oA.Parent, oA, oB);
                            MergeLocationAssoc(oA, result);
                        }

                        if (result != null)
                        {
                            // The result is handed to the next level, or after the last level to
                            // TargetOfAssociatedObject.
                            if (i < parentStruct.ParentList.Count - 1)
                            {
                                parentStruct.ParentList.ElementAt(i + 1).TargetItem = result;
                            }
                            else if(i == parentStruct.ParentList.Count - 1)
                            {
                                parentStruct.TargetOfAssociatedObject = result;
                            }
                        }
                    }

                    // Without parents, the assembly itself is merged directly under the paired
                    // target.
                    if (parentStruct.ParentList.Count() > 0)
                    {
                        oA = parentStruct.AssociatedObject;
                        oB = parentStruct.TargetOfAssociatedObject;
                    }
                    else
                    {
                        oA = oFCT;
                        oB = oTargLoc;
                    }
                    name2 = Globals.GetObjAttributeVal(oA, AttributeId.Name);

                    bFound = false;

                    foreach (ObjectItem oEqui in oB.Children)
                    {
                        if (oEqui.Kind == oA.Kind && oEqui.TypeId == oA.TypeId)
                        {
                            name1 = Globals.GetObjAttributeVal(oEqui, AttributeId.Name);

                            // A same-named existing object absorbs the attributes and the copy is
                            // deleted. Otherwise the copy is rebuilt under the target, and its
                            // attributes and associations are merged into the new object.
                            if (name1 == name2)
                            {
                                if (oEqui.Id != oA.Id)
                                {
                                    MergeAttributes(oA, oEqui, true);
                                }
                                bFound = true;
                                result = oEqui;
                                oA.Delete();
                                break;
                            }
                        }
                    }

                    if (bFound == false)
                    {
                        result = CreateStructure(oA.Parent, oA, oB);
                        MergeAttributes(oA, result, true);
                        MergeAssocs(oA, result);
                    }
                }
            }

            ocFcts = null;
            oTargLoc = null;
            result = null;
            oA = null;
            oB = null;
        }

        /// <summary>
        /// Deletes top-level equipment-folder children named after a location level when
        /// IsEmptyLocation finds them empty. With SpecialLocation1 it also checks and deletes the
        /// special level-1 structure.
        /// </summary>
        private void RemoveEmptyLocations(ObjectItem oCopyDst)
        {
            List<ObjectItem> oTests = oCopyDst.Project.EquipmentFolder.Children.Where(child => child.Name == Globals.sLocAttrName1 ||
                                                                                child.Name == Globals.sLocAttrName2 ||
                                                                                child.Name == Globals.sLocAttrName3 ||
                                                                                child.Name == Globals.sLocAttrName4 ||
                                                                                child.Name == Globals.sLocAttrName5 ||
                                                                                child.Name == Globals.sLocAttrName6 ||
                                                                                child.Name == Globals.sLocAttrName7 ||
                                                                                child.Name == Globals.sLocAttrName8 ||
                                                                                child.Name == Globals.sLocAttrName9 ||
                                                                                child.Name == Globals.sLocAttrName10).ToList();
            
            foreach (ObjectItem oTest in oTests)
            {
                if(IsEmptyLocation(oTest))
                    oTest.Delete();
            }

            if(Globals.optionData.SpecialLocation1)
            {
                if(oSpecialTargLocation1 != null)
                {
                    if(IsEmptyLocation(oSpecialTargLocation1))
                        oSpecialTargLocation1.Delete();
                }
            }

            oTests = null;
        }

        /// <summary>
        /// Empty means every child is equipment or a folder, and every child that has children is
        /// empty in turn; an equipment child without children counts as empty. Empty folders below
        /// obj are deleted first, including obj itself if it is one.
        /// </summary>
        private bool IsEmptyLocation(ObjectItem obj)
        {
            bool isEmpty = true;

            DeleteEmptyFolders(obj);

            foreach (ObjectItem child in obj.Children)
            {
                if (child.Kind != ObjectKind.Equipment && child.Kind != ObjectKind.Folder)
                {
                    isEmpty = false;
                    break;
                }

                if (child.Children.Count > 0)
                {
                    isEmpty = IsEmptyLocation(child);

                    if (!isEmpty)
                    {
                        break;
                    }
                }
            }

            return isEmpty;
        }

        /// <summary>
        /// Deletes folders that are empty after their own children were processed, so a folder
        /// holding only empty folders goes too. Children are copied to a list first because
        /// deleting changes the collection.
        /// </summary>
        private void DeleteEmptyFolders(ObjectItem obj)
        {
            List<ObjectItem> childs = obj.Children.ToList();

            foreach (ObjectItem child in childs)
            {
                DeleteEmptyFolders(child);
            }

            if (obj.Kind == ObjectKind.Folder && obj.Children.Count == 0)
            {
                obj.Delete();
            }
        }

        /// <summary>
        /// The same post-order cleanup for descriptions and folders in the drawing tree.
        /// </summary>
        private void DeleteEmptyDrawings(ObjectItem obj)
        {
            List<ObjectItem> childs = obj.Children.ToList();

            foreach (ObjectItem child in childs)
            {
                DeleteEmptyDrawings(child);
            }

            if ((obj.Kind == ObjectKind.Description || obj.Kind == ObjectKind.Folder) && obj.Children.Count == 0)
            {
                obj.Delete();
            }

            childs = null;
        }

        /// <summary>
        /// Copies attribute values from oSrc into matching writable attributes of oDst. An empty
        /// destination value that was not entered manually takes the source value. A set value is
        /// overwritten only when the source is manual and the destination is not, or for
        /// Designation on a function of type 201. The catalog flag is lifted during the write and
        /// then restored. The whole pass is retried up to 10 times on MUErrorException, and the
        /// tenth failure is rethrown; oDst is stored only when something changed.
        /// </summary>
        private void MergeAttributes(ObjectItem oSrc, ObjectItem oDst, bool bCutComment)
        {
            bool bChanged = false;
            bool bActiveFct = false;
            long retryMax = 10;

            if (oDst.Kind == ObjectKind.Function && (int)oDst.TypeId == 201)
                bActiveFct = true;

            for (long retry = 0; retry < retryMax; retry++)
            {
                try
                {
                    long ts = oDst.Timestamp;
                    // Each pass refreshes oDst first, so a retry reads the stored state again.
                    oDst.Refresh();

                    foreach (AttributeItem newAttr in oSrc.Attributes)
                    {
                        try
                        {
                            AttributeItem oldAttr = null;
                            if (oDst.Attributes.TryFindById(newAttr.Id, out oldAttr))
                            {
                                if (oldAttr.IsReadOnly == false)
                                {
                                    if (oldAttr.IsEmptyValue)
                                    {
                                        if (!oldAttr.IsManualEntry)
                                        {
                                            bool bCatFlag = oldAttr.IsFromCatalog;
                                            if (bCatFlag)
                                                oldAttr.IsFromCatalog = false;

                                            // With bCutComment, the source comment loses its last
                                            // lIDSize characters. With lIDSize 12, a 30-character
                                            // comment keeps 18, a comment exactly 12 long becomes
                                            // empty, and a shorter one is copied whole.
                                            if (bCutComment && newAttr.Id == AttributeId.Comment)
                                            {
                                                string tmp = newAttr.Value == null ? null : newAttr.Value.ToString();

                                                if (tmp != null && tmp.Length >= lIDSize)
                                                {
                                                    oldAttr.Value = tmp.Substring(0, Math.Min(tmp.Length - lIDSize, tmp.Length));
                                                }
                                                else
                                                {
                                                    oldAttr.Value = newAttr.Value;
                                                }
                                            }
                                            else
                                            {
                                                oldAttr.Value = newAttr.Value;
                                            }

                                            if (bCatFlag)
                                                oldAttr.IsFromCatalog = true;

                                            bChanged = true;
                                        }
                                    }
                                    else
                                    {
                                        if ((newAttr.IsManualEntry == true && oldAttr.IsManualEntry == false) || (newAttr.Id == AttributeId.Designation && bActiveFct))
                                        {
                                            bool bCatFlag = oldAttr.IsFromCatalog;
                                            if (bCatFlag)
                                                oldAttr.IsFromCatalog = false;

                                            oldAttr.Value = newAttr.Value;

                                            if (bCatFlag)
                                                oldAttr.IsFromCatalog = true;

                                            bChanged = true;
                                        }
                                    }
                                }
                            }
                        }
                        catch (AttributeReadOnlyException) { }
                    }

                    if (bChanged)
                        oDst.Store();
                }
                catch (MUErrorException)
                {
                    if (retry == retryMax - 1)
                    {
                        throw;
                    }

                    continue;
                }
                break;
            }
        }
        
        /// <summary>
        /// Replaces the sheet's first Has target association with one pointing to oLocAssoc; if the
        /// sheet has none, the new one is simply added.
        /// </summary>
        private void ChangeAssocEquip(ObjectItem oSheet, ObjectItem oLocAssoc)
        {
            foreach (AssociationItem assoc in oSheet.TargetAssociations)
            {
                if (assoc.Role == AssociationRole.Has)
                {
                    Globals.DeleteTargetAssociation(oSheet, AssociationRole.Has, assoc.RelatedObject);
                    break;
                }
            }
            Globals.AddTargetAssociation(oSheet, AssociationRole.Has, oLocAssoc);
        }
        
        /// <summary>
        /// Records the kind and name of each level from oDst up to, but not including, the
        /// functions folder into TargFctChain, root first, then does the same for oSrc into
        /// SrcFctChain. For a target at Functions &gt; A &gt; B the chain is [A, B]. If the root is
        /// reached first the method returns early, and in the target walk that also leaves
        /// SrcFctChain unfilled.
        /// </summary>
        private void BuildDrawingLoc(ObjectItem oDst, ObjectItem oSrc)
        {
            ObjectItem obj = oDst;

            do
            {
                HierarchyItem item = new HierarchyItem();
                item.HLType = obj.Kind;
                item.HLName = obj.Name;
                if (TargFctChain.Count == 0)
                {
                    TargFctChain.Add(item);
                }
                else
                {
                    TargFctChain.Insert(0, item);
                }
                obj = obj.Parent;

                if (obj == null)
                {
                    return;
                }

            } while (obj.Id != oDst.Project.FunctionsFolder.Id);

            obj = oSrc;

            do
            {
                HierarchyItem item = new HierarchyItem();
                item.HLType = obj.Kind;
                item.HLName = obj.Name;
                if (SrcFctChain.Count == 0)
                {
                    SrcFctChain.Add(item);
                }
                else
                {
                    SrcFctChain.Insert(0, item);
                }
                obj = obj.Parent;

                if (obj == null)
                {
                    return;
                }

            } while (obj.Id != oSrc.Project.FunctionsFolder.Id);
        }
        
        /// <summary>
        /// Works out which folder in the drawings tree a sheet should go to. The wanted path is
        /// built under a "tmpDrwSrc" folder inside the sheet's temp folder, reusing existing levels
        /// by kind and name. CreateStructure then rebuilds that path under the project's drawings
        /// folder and its result is returned. When no level beyond "tmpDrwSrc" is wanted, the
        /// drawings folder itself is returned.
        /// </summary>
        private ObjectItem CreateDrawingTarget(ObjectItem oSrc, ObjectItem oDst, ObjectItem oSheet)
        {
            int DocCounter;
            ObjectItem obj = null;
            ObjectItem obj2 = null;
            ObjectItem retobj = null;
            ObjectItem tmp = null;
            ObjectItem firstDocInTargetChain = null;
            string strFctDoc = "";
            ObjectItem docTempFolder = null;

            SrcDocChain.Clear();

            obj = GetTempFolder(oSheet);

            docTempFolder = obj;

            // The helper folder is reused across sheets, so levels built for one sheet are found
            // again for the next.
            tmp = GetChildObject(obj, ObjectKind.Folder, "tmpDrwSrc");
            if (tmp == null)
            {
                tmp = obj.NewChild(ObjectKind.Folder);
                tmp.Attributes.SetAttributeValue(AttributeId.Name, "tmpDrwSrc");
                tmp.Store();

                obj = tmp;
            }
            else
            {
                obj = tmp;
            }

            // The functional document name joins the target function chain with spaces; for
            // example ["P1", "L2"] gives "P1 L2".
            if (Globals.optionData.FunctionalDocuments)
            {
                for (DocCounter = 0; DocCounter < TargFctChain.Count; DocCounter++)
                {
                    if (DocCounter > 0)
                        strFctDoc += " ";
                    strFctDoc += TargFctChain.ElementAt(DocCounter).HLName;
                }
            }

            if (Globals.optionData.DrawingsInFolders)
            {
                retobj = obj;

                // Mirrors the sheet's folder and description ancestors below its temp folder,
                // stopping at the drawings folder or a drawing. Description levels take the
                // functional document name when there is one, and the last description level is
                // remembered.
                if (Globals.optionData.DrawingsWithFolderStruct)
                {
                    obj2 = oSheet;
                    do
                    {
                        if (obj2.Kind == ObjectKind.Folder || obj2.Kind == ObjectKind.Description)
                        {
                            HierarchyItem item = new HierarchyItem();
                            item.HLType = obj2.Kind;
                            item.HLName = obj2.Name;

                            if (SrcDocChain.Count == 0)
                            {
                                SrcDocChain.Add(item);
                            }
                            else
                            {
                                SrcDocChain.Insert(0, item);
                            }
                        }

                        obj2 = obj2.Parent;
                        if (obj2 == null || obj2 == docTempFolder || obj2.Kind == ObjectKind.DrawingsFolder || obj2.Kind == ObjectKind.Drawing)
                        {
                            break;
                        }

                    } while (true);

                    for (DocCounter = 0; DocCounter < SrcDocChain.Count; DocCounter++)
                    {
                        string strName;

                        if (SrcDocChain.ElementAt(DocCounter).HLType == ObjectKind.Description && strFctDoc.Length != 0)
                        {
                            strName = strFctDoc;
                        }
                        else
                        {
                            strName = SrcDocChain.ElementAt(DocCounter).HLName;
                        }

                        obj2 = GetChildObject(obj, SrcDocChain.ElementAt(DocCounter).HLType, strName);

                        if (obj2 != null)
                        {
                            obj = obj2;
                        }
                        else
                        {
                            obj2 = obj.NewChild(SrcDocChain.ElementAt(DocCounter).HLType);
                            obj2.Attributes.SetAttributeValue(AttributeId.Name, strName);
                            obj2.Store();
                            obj = obj2;
                        }

                        if (SrcDocChain.ElementAt(DocCounter).HLType == ObjectKind.Description)
                        {
                            firstDocInTargetChain = obj;
                        }
                    }

                    if (obj != null)
                        retobj = obj;
                }
                else if (Globals.optionData.DrawingsWithFunctionsStruct)
                {
                    // Alternatively, one folder is created or reused per level of the target
                    // function chain.
                    for (DocCounter = 0; DocCounter < TargFctChain.Count; DocCounter++)
                    {
                        obj2 = GetChildObject(obj, ObjectKind.Folder, TargFctChain.ElementAt(DocCounter).HLName);

                        if (obj2 != null)
                        {
                            obj = obj2;
                        }
                        else
                        {
                            obj2 = obj.NewChild(ObjectKind.Folder);
                            obj2.Attributes.SetAttributeValue(AttributeId.Name, TargFctChain.ElementAt(DocCounter).HLName);
                            obj2.Store();
                            obj = obj2;
                        }
                    }

                    retobj = obj2;
                }
            }

            // The sheet goes into a description named after the functional document. An existing
            // one under the current level is reused; otherwise the remembered description from the
            // folder chain is renamed, or a new description is created.
            if (Globals.optionData.FunctionalDocuments)
            {
                bool bContinue = false;

                foreach (ObjectItem child in obj.Children)
                {
                    if (child.Kind == ObjectKind.Description)
                    {
                        if (child.Name == strFctDoc)
                        {
                            retobj = child;
                            bContinue = true;
                            break;
                        }
                    }
                }

                if (bContinue == false)
                {
                    if (firstDocInTargetChain != null)
                    {
                        firstDocInTargetChain.Attributes.SetAttributeValue(AttributeId.Name, strFctDoc);
                        firstDocInTargetChain.Store();

                        if (retobj == null)
                            retobj = firstDocInTargetChain;
                    }
                    else
                    {
                        obj2 = obj.NewChild(ObjectKind.Description);
                        obj2.Attributes.SetAttributeValue(AttributeId.Name, strFctDoc);
                        obj2.Store();
                        retobj = obj2;
                    }
                }
            }

            // Only a path beyond the helper folder is rebuilt in the drawings folder; otherwise
            // the drawings folder is the target.
            if (retobj != null && retobj != tmp)
            {
                retobj = CreateStructure(tmp, retobj, oDst.Project.DrawingsFolder);
            }
            else
            {
                retobj = oDst.Project.DrawingsFolder;
            }

            return retobj;
        }
        
        /// <summary>
        /// Returns the first child of the given kind whose Name attribute, as text, equals name; an
        /// empty name accepts the first child of that kind. Returns null when nothing matches.
        /// </summary>
        private ObjectItem GetChildObject(ObjectItem oItem, ObjectKind kind, string name)
        {
            ObjectItem retItem = null;
            AttributeItem attr = null;
            foreach (ObjectItem item in oItem.Children)
            {
                if (item.Kind == kind)
                {
                    if (name.Length == 0)
                    {
                        retItem = item;
                        break;
                    }
                    else if (item.Attributes.TryFindById(AttributeId.Name, out attr))
                    {
                        if ((attr != null) && (attr.Value != null) && (attr.Value.ToString() == name))
                        {
                            retItem = item;
                            break;
                        }
                    }
                }
            }
            return retItem;
        }

        /// <summary>
        /// Collects into mapMergeAble the ids of all live objects reached through source
        /// associations from o. It recurses into associated functions and into function children,
        /// so GetMergeCands knows what the target already references.
        /// </summary>
        private void PreIntegrateSeq(ObjectItem o)
        {
            foreach (AssociationItem assoc in o.SourceAssociations)
            {
                if (assoc.RelatedObject != null)
                {
                    if (assoc.RelatedObject.IsDeleted == false)
                    {
                        if (assoc.RelatedObject.Kind == ObjectKind.Function)
                            PreIntegrateSeq(assoc.RelatedObject);

                        if (!mapMergeAble.ContainsKey(assoc.RelatedObject.Id))
                            mapMergeAble.Add(assoc.RelatedObject.Id, null);
                    }
                }
            }

            List<ObjectItem> subFcts = o.Children.Where(child => child.Kind == ObjectKind.Function).ToList();

            foreach (ObjectItem subFct in subFcts)
            {
                if(subFct.IsDeleted == false)
                    PreIntegrateSeq(subFct);
            }
        }

        private void PostIntegrateSeq()
        {
            if (mapMerged != null)
                mapMerged.Clear();
            mapMerged = null;

            if (mapMergeAble != null)
                mapMergeAble.Clear();
            mapMergeAble = null;
        }

        /// <summary>
        /// Adds each preferred master of o to oTarget's preferred masters.
        /// </summary>
        private void RewirePreferredMasters(ObjectItem o, ObjectItem oTarget)
        {
            for (int i = 0; i < o.PreferredMasters.Count; i++)
            {
                oTarget.PreferredMasters.Add(o.PreferredMasters.ElementAt(i));
            }
        }

        /// <summary>
        /// Finds existing objects that o may be merged into. First, any live object the target
        /// references that PreIntegrateSeq gathered, that matches o's kind and type and is not yet
        /// merged, becomes a candidate; each such hit also adds all of o's parents as parent
        /// candidates. Only when none is found, o's comment suffix leads through mapMove to a
        /// target whose subtree is searched level by level. Failing that, with merging by name,
        /// same-named objects below o's nearest equipment are offered.
        /// </summary>
        private MergeCandList GetMergeCands(ObjectItem o, ObjectItem oTarget, ParentStruct parentStruct)
        {
            MergeCandList cands = new MergeCandList();

            foreach (AssociationItem assoc in oTarget.SourceAssociations)
            {
                if (assoc.RelatedObject != null)
                {
                    if (assoc.RelatedObject.IsDeleted == false)
                    {
                        if (mapMergeAble.ContainsKey(assoc.RelatedObject.Id))
                        {
                            if ((assoc.RelatedObject.Kind == o.Kind) && (assoc.RelatedObject.TypeId == o.TypeId))
                            {
                                if (mapMerged.ContainsKey(assoc.RelatedObject.Id) == false)
                                {
                                    cands.Add(assoc.RelatedObject, false);

                                    foreach (ParentStruct.ParentItem parentItem in parentStruct.ParentList)
                                    {
                                        cands.Add(parentItem.Item, true);
                                    }
                                }                                
                            }
                        }
                    }
                }
            }

            if (cands.Count == 0)
            {
                string id;
                String strID = Globals.GetObjAttributeValLog(o, AttributeId.Comment);
                ObjectItem oMergeTest = null;

                // A comment shorter than lIDSize has no appended id.
                if (strID.Length < lIDSize) //no original id
                {

                }
                else
                {
                    //get location associd
                    id = strID.Substring(0, Math.Min(strID.Length - lIDSize, strID.Length));
                    // The suffix is the last lIDSize characters: the object's own id, as appended
                    // by BuildMoveMap.
                    strID = strID.Substring(strID.Length - lIDSize);

                    //don't take headers
                    if ((o.Kind != ObjectKind.Sheet) && (o.Kind != ObjectKind.Description))
                    {
                        if (mapMove.ContainsKey(strID))
                        {
                            mapMove.TryGetValue(strID, out oMergeTest);
                        }
                    }
                }

                // Suppose the parents are P1 and P2 and the mapped target is L. A P1-named object
                // under L becomes F1, a P2-named one under F1 becomes F2, and the associated
                // object is then looked for under F2. A level with no match ends the walk, and the
                // search for the associated object continues from the last object found.
                if (oMergeTest != null)
                {
                    ObjectItem oAssocFct = oMergeTest;

                    string compName = "";

                    foreach (ParentStruct.ParentItem parentItem in parentStruct.ParentList)
                    {
                        compName = "";

                        if (null != parentItem.Item.Attributes.GetAttributeValue(AttributeId.Name))
                            compName = parentItem.Item.Attributes.GetAttributeValue(AttributeId.Name).ToString();

                        FilterExpression mf = Globals.myApp.CreateFilter();
                        mf.Kind = parentItem.Item.Kind;
                        mf.TypeId = parentItem.Item.TypeId;
                        mf.Add(AttributeId.Name, BinaryOperator.Equals, compName);
                        ObjectCollection oFoundEqus = oAssocFct.FindObjects(mf);

                        if (oFoundEqus != null && oFoundEqus.Count > 0)
                        {
                            if (mapMerged.ContainsKey(parentItem.Item.Id) == false)
                            {
                                if (IsMergeCandValid(o, oFoundEqus.ElementAt(0), oTarget))
                                {
                                    cands.Add(oFoundEqus.ElementAt(0), false);
                                    oAssocFct = oFoundEqus.ElementAt(0);
                                }
                            }
                        }
                        else
                        {
                            break;
                        }
                    }

                    compName = "";

                    if (null != parentStruct.AssociatedObject.Attributes.GetAttributeValue(AttributeId.Name))
                        compName = parentStruct.AssociatedObject.Attributes.GetAttributeValue(AttributeId.Name).ToString();

                    if (compName != "")
                    {
                        FilterExpression mf = Globals.myApp.CreateFilter();
                        mf.Kind = parentStruct.AssociatedObject.Kind;
                        mf.TypeId = parentStruct.AssociatedObject.TypeId;
                        mf.Add(AttributeId.Name, BinaryOperator.Equals, compName);
                        ObjectCollection oFoundEqus = oAssocFct.FindObjects(mf);

                        if (oFoundEqus != null && oFoundEqus.Count > 0)
                        {
                            if (mapMerged.ContainsKey(parentStruct.AssociatedObject.Id) == false)
                            {
                                if (IsMergeCandValid(o, oFoundEqus.ElementAt(0), oTarget))
                                {
                                    cands.Add(oFoundEqus.ElementAt(0), false);
                                }
                            }
                        }
                    }
                }
                else if (Globals.bMergeByObjectName)
                {
                    // When merging by name, the search root is o's nearest equipment ancestor, and
                    // the climb gives up at the plant.
                    string compName = "";

                    ObjectItem parent = o;

                    while (parent != null)
                    {
                        if (parent.Kind == ObjectKind.Equipment || parent.Kind == ObjectKind.Plant)
                            break;

                        parent = parent.Parent;
                    }

                    if (parent != null && parent.Kind == ObjectKind.Equipment)
                    {
                        compName = "";

                        if (null != o.Attributes.GetAttributeValue(AttributeId.Name))
                            compName = o.Attributes.GetAttributeValue(AttributeId.Name).ToString();

                        if (compName != "")
                        {
                            FilterExpression mf = Globals.myApp.CreateFilter();
                            mf.Kind = o.Kind;
                            mf.TypeId = o.TypeId;
                            mf.Add(AttributeId.Name, BinaryOperator.Equals, compName);
                            ObjectCollection oFoundEqus = parent.FindObjects(mf);

                            foreach (ObjectItem oEqu in oFoundEqus)
                            {
                                if (oEqu.Id != o.Id)
                                {
                                    if (mapMerged.ContainsKey(oEqu.Id) == false)
                                    {
                                        if (IsMergeCandValid(o, oEqu, oTarget))
                                        {
                                            cands.Add(oEqu, false);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return cands;
        }

        /// <summary>
        /// A candidate is refused only when it has an IsPlacedAt target association to something
        /// other than oTarget and other than the object o is placed at. A candidate without such an
        /// association is always accepted. Only the first IsPlacedAt association of each side is
        /// looked at.
        /// </summary>
        private bool IsMergeCandValid(ObjectItem o, ObjectItem oMergeCand, ObjectItem oTarget)
        {
            bool isValid = true;
            string oCandLoc = "";
            List<AssociationItem> l = o.TargetAssociations.Where(assoc => assoc.Role == AssociationRole.IsPlacedAt).ToList(); ;

            if (l.Count > 0)
            {
                oCandLoc = l[0].RelatedObject.Id;
            }

            List<AssociationItem> l2 = oMergeCand.TargetAssociations.Where(assoc => assoc.Role == AssociationRole.IsPlacedAt).ToList(); ;

            if (l2.Count > 0)
            {
                if (l2[0].RelatedObject != null && l2[0].RelatedObject.Id != oTarget.Id && l2[0].RelatedObject.Id != oCandLoc)
                {
                    isValid = false;
                }
            }

            return isValid;
        }

        /// <summary>
        /// Finds merge candidates by name for a parent object o. The search root is the target that
        /// mapMove gives for the associated object's comment suffix, or else o's nearest equipment,
        /// plant, drawings folder or locations folder ancestor. Only an equipment root is searched,
        /// for not-yet-merged objects of o's kind, type and name other than o. Unlike
        /// GetMergeCands, no placement check is made.
        /// </summary>
        private MergeCandList GetMergeCandsParent(ObjectItem o, ObjectItem oTarget, ParentStruct parentStruct)
        {
            MergeCandList cands = new MergeCandList();

            ObjectItem objParent = parentStruct.AssociatedObject;

            //GUID Reading
            string tmpFct = Globals.GetObjAttributeValLog(objParent, AttributeId.Comment);

            string id;
            ObjectItem oMergeTest = null;
            ObjectItem parent = null;

            if (tmpFct.Length < lIDSize) //no original id
            {

            }
            else
            {
                //get location associd
                id = tmpFct.Substring(0, Math.Min(tmpFct.Length - lIDSize, tmpFct.Length));
                tmpFct = tmpFct.Substring(tmpFct.Length - lIDSize);

                //don't take headers
                if ((o.Kind != ObjectKind.Sheet) && (o.Kind != ObjectKind.Description))
                {
                    if (mapMove.ContainsKey(tmpFct))
                    {
                        mapMove.TryGetValue(tmpFct, out oMergeTest);
                    }
                }
            }

            if (oMergeTest != null)
            {
                parent = oMergeTest;
            }
            else
            {
                parent = o;

                while (parent != null)
                {
                    if (parent.Kind == ObjectKind.Equipment || parent.Kind == ObjectKind.Plant || parent.Kind == ObjectKind.DrawingsFolder || parent.Kind == ObjectKind.LocationsFolder)
                        break;

                    parent = parent.Parent;
                }
            }

            if (parent.Kind == ObjectKind.Equipment)
            {
                string compName = "";

                if (null != o.Attributes.GetAttributeValue(AttributeId.Name))
                    compName = o.Attributes.GetAttributeValue(AttributeId.Name).ToString();

                if (compName != "")
                {
                    FilterExpression mf = Globals.myApp.CreateFilter();
                    mf.Kind = o.Kind;
                    mf.TypeId = o.TypeId;
                    mf.Add(AttributeId.Name, BinaryOperator.Equals, compName);
                    ObjectCollection oFoundEqus = parent.FindObjects(mf);

                    foreach (ObjectItem oEqu in oFoundEqus)
                    {
                        if (oEqu.Id != o.Id)
                        {
                            if (mapMerged.ContainsKey(oEqu.Id) == false)
                            {
                                cands.Add(oEqu, false);
                            }
                        }
                    }
                }
            }

            return cands;
        }

        /// <summary>
        /// Merges or places one object. For an association (role not Empty), the old link is queued
        /// in adels for removal from the function. Unless obj was already merged away, a link is
        /// also queued in aadds, pointing to the merge target when there is one. An object already
        /// in aodels stops after that first step. Otherwise MergeDevice looks for a partner;
        /// failing that, devices get their names fixed and ResetOID moves obj to its mapped
        /// location.
        /// </summary>
        private void MergeObject(ObjectItem obj, AssociationRole role, List<ObjTypeCount> map, ObjectItem oTarget, List<RoleObj> adels, List<ObjectItem> aodels, List<RoleObj> aadds, ref MergeCandList mergeCands, ParentStruct parentStruct, int parentIdx)
        {
            bool isSource = (AssociationRole.Empty == role);
            ObjectItem mergeTo = null;

            RoleObj tmpObj = null;
            if (!isSource)
            {
                tmpObj = new RoleObj();
                tmpObj.Item = obj;
                tmpObj.Role = role;

                adels.Add(tmpObj);
            }

            if (aodels.Contains(obj))
            {
                return;
            }

            if (MergeDevice(isSource, obj, oTarget, map, mergeCands, parentStruct, out mergeTo))
            {
                // The copy is queued for deletion, and the merge target is taken off that queue in
                // case an earlier step had queued it.
                aodels.Add(obj);

                if (aodels.Contains(mergeTo))
                    aodels.Remove(mergeTo);

                if (!isSource)
                {
                    tmpObj.Item = mergeTo;
                    aadds.Add(tmpObj);
                }
            }
            else
            {
                if (!isSource)
                    aadds.Add(tmpObj);

                if (obj.Kind == ObjectKind.Device)
                {
                    // A device without a name is named "-W." followed by the target's full name.
                    if (obj.Attributes.FindById(AttributeId.Name).IsEmptyValue)
                    {
                        obj.Attributes.SetAttributeValue(AttributeId.Name, "-W." + sCopyDstFullName);
                        obj.Store();
                    }

                    // A "$Function" placeholder, 9 characters long, is replaced by the target's
                    // full name: "X$Function.Y" in a target named "=A1" becomes "X=A1.Y". Only the
                    // first occurrence is replaced.
                    int index = -1;
                    index = obj.Attributes.GetAttributeValue(AttributeId.Name).IndexOf("$Function");

                    if (index >= 0)
                    {
                        string strResult = "";
                        string strTag = obj.Attributes.GetAttributeValue(AttributeId.Name);
                        strResult = strTag.Substring(0, index) + sCopyDstFullName + strTag.Substring(index + 9);
                        obj.Attributes.SetAttributeValue(AttributeId.Name, strResult);
                        obj.Store();
                    }
                }

                mergeTo = ResetOID(isSource, obj, parentStruct);
            }

            // For a source object, the result is passed on to the next ParentList entry, or after
            // the last entry to TargetOfAssociatedObject.
            if (isSource && mergeTo != null)
            {
                if (parentIdx < parentStruct.ParentList.Count - 1)
                {
                    parentStruct.ParentList.ElementAt(parentIdx + 1).TargetItem = mergeTo;
                }
                else if(parentIdx == parentStruct.ParentList.Count - 1)
                {
                    parentStruct.TargetOfAssociatedObject = mergeTo;
                }
            }
        }

        /// <summary>
        /// Merges the parent at parentIdx of an associated object into the target tree and stores
        /// the result as the target of the next level. A parent already handled returns its earlier
        /// result. Otherwise its container is found: at level 0 through its comment suffix and
        /// mapMove, at higher levels as the TargetItem the previous level left. A same-named child
        /// there absorbs the parent, or the parent is rebuilt there. Without a container, merging
        /// by name can take a same-named candidate. Every handled parent is queued for
        /// CheckAndRemoveParents.
        /// </summary>
        private void MergeParent(ParentStruct parentStruct, int parentIdx, List<ObjTypeCount> map, ObjectItem oTarget, List<RoleObj> adels, List<ObjectItem> aodels, List<RoleObj> aadds, ref MergeCandList mergeCands)
        {
            ObjectItem oOrg = null;
            ObjectItem newObj = null;
            bool bFound = false;
            bool bFound2 = false;
            string strID = "";
            ObjectItem oTargLoc = null;
            string checkName = "";
            string name = "";
            string oOrgGUID = "";
            MergeCandList.MergeCand cand = null;
            int index = -1;
            string oAlreadyMergedID = "";
            
            oOrg = parentStruct.ParentList.ElementAt(parentIdx).Item;
            checkName = Globals.GetObjAttributeVal(oOrg, AttributeId.Name);
            oOrgGUID = Globals.GetObjAttributeValLog(oOrg, AttributeId.Comment);

            if (mergedObjects.ContainsKey(oOrg.Id))
            {
                mergedObjects.TryGetValue(oOrg.Id, out oAlreadyMergedID);

                if(oAlreadyMergedID != "")
                {
                    newObj = Globals.myApp.Utils.GetSingleObjectByID(oAlreadyMergedID);
                }

                if(newObj != null)
                {
                    // an existing object that was merged into never had the id appended to its comment
                    if (!aodels.Exists(x => x.Id == oOrg.Id) && !a2Reset.Contains(newObj.Id))
                    {
                        a2Reset.Add(newObj.Id);
                    }

                    if (parentIdx < parentStruct.ParentList.Count - 1)
                    {
                        parentStruct.ParentList.ElementAt(parentIdx + 1).TargetItem = newObj;
                    }
                    else if (parentIdx == parentStruct.ParentList.Count - 1)
                    {
                        parentStruct.TargetOfAssociatedObject = newObj;
                    }
                }

                return;
            }

            if (oOrgGUID.Length < lIDSize) //no original id
            {

            }
            else
            {
                //get location associd
                strID = oOrgGUID.Substring(0, Math.Min(oOrgGUID.Length - lIDSize, oOrgGUID.Length));
                oOrgGUID = oOrgGUID.Substring(oOrgGUID.Length - lIDSize);

                if (parentIdx == 0)
                {
                    if (mapMove.ContainsKey(oOrgGUID))
                    {
                        mapMove.TryGetValue(oOrgGUID, out oTargLoc);
                    }
                }
                else
                {
                    oTargLoc = parentStruct.ParentList.ElementAt(parentIdx).TargetItem;
                }
            }

            if (oTargLoc != null)
            {
                // Every child of the container with the same kind, type and name is used. Each one
                // other than oOrg absorbs its attributes and associations, and the last match
                // becomes newObj. A match that is oOrg itself means the parent already sits there
                // and must not be deleted.
                foreach (ObjectItem oEqui in oTargLoc.Children)
                {
                    if (oEqui.Kind == oOrg.Kind && oEqui.TypeId == oOrg.TypeId)
                    {
                        name = Globals.GetObjAttributeVal(oEqui, AttributeId.Name);

                        if (name == checkName)
                        {
                            if (oEqui.Id == oOrg.Id)
                            {
                                bFound2 = true;
                            }
                            else
                            {
                                MergeAttributes(oOrg, oEqui, true);

                                MergeAssocs(oOrg, oEqui);
                            }
                            bFound = true;
                            newObj = oEqui;
                        }
                    }
                }
            }
            else
            {
                // Merging by name picks the first candidate whose Name equals oOrg's.
                if (Globals.bMergeByObjectName)
                {
                    cand = mergeCands.FindItemByAttribute(AttributeId.Name, checkName, out index);

                    if (cand != null)
                        oTargLoc = cand.Obj;

                    if(oTargLoc != null)
                    {
                        MergeAttributes(oOrg, oTargLoc, true);

                        MergeLocationAssoc(oOrg, oTargLoc);

                        MergeAssocs(oOrg, oTargLoc);

                        bFound = true;
                        newObj = oTargLoc;

                        aParentsToCheckForDelete.Add(oOrg.Id);
                    }
                }
            }

            // With no container and no candidate, the parent stays untouched and nothing is passed
            // down.
            if (oTargLoc == null)
                return;

            // A match other than oOrg itself queues oOrg for deletion.
            if (bFound)
            {
                if (!bFound2)
                {
                    aodels.Add(oOrg);
                    mergedObjects.Add(oOrg.Id, newObj.Id);
                }
            }
            else
            {
                // With no match, oOrg's path is rebuilt under the container, and the new object
                // gets oOrg's associations and location.
                newObj = CreateStructure(oOrg.Parent, oOrg, oTargLoc);

                MergeAssocs(oOrg, newObj);
                MergeLocationAssoc(oOrg, newObj);
                mergedObjects.Add(oOrg.Id, newObj.Id);
            }

            aParentsToCheckForDelete.Add(oOrg.Id);

            if (newObj != null)
            {
                // an existing object that was merged into never had the id appended to its comment
                if (!aodels.Exists(x => x.Id == oOrg.Id) && !a2Reset.Contains(newObj.Id))
                {
                    a2Reset.Add(newObj.Id);
                }

                if (parentIdx < parentStruct.ParentList.Count - 1)
                {
                    parentStruct.ParentList.ElementAt(parentIdx + 1).TargetItem = newObj;
                }
                else if(parentIdx == parentStruct.ParentList.Count - 1)
                {
                    parentStruct.TargetOfAssociatedObject = newObj;
                }
            }
        }

        /// <summary>
        /// Merges a copied function or function assembly o into oTarget; other kinds return at
        /// once. For a function, its sheets are gathered and each non-sheet associated object is
        /// merged together with its parents, after which the collected association changes are
        /// applied. Then each child of o is merged into a same-named child of oTarget or moved
        /// there, recursing into functions.
        /// </summary>
        private void MergePotentialFunction(ObjectItem o, ObjectItem oTarget, List<ObjectItem> associatedSheets)
        {
            bool bIsEqu = false;
            bool bIsFct = false;

            if (o.Kind == ObjectKind.FunctionAssembly)
            {
                bIsEqu = true;
            }
            else if (o.Kind == ObjectKind.Function)
            {
                bIsFct = true;
            }

            if (bIsEqu == false && bIsFct == false)
                return;

            // The location association of o goes to oTarget first.
            MergeLocationAssoc(o, oTarget);

            if(bIsFct == true)
            {
                foreach (AssociationItem assocObj in o.SourceAssociations)
                {
                    if (assocObj.RelatedObject.Kind == ObjectKind.Sheet)
                        associatedSheets.Add(assocObj.RelatedObject);
                }

                List<ObjTypeCount> map = new List<ObjTypeCount>();

                // With smooth merging, live associated objects are counted per kind and type.
                // MergeDevice accepts a lone candidate directly only when its kind and type occur
                // once.
                if (Globals.bSmoothMerging)
                {
                    foreach (AssociationItem sassc in o.SourceAssociations.OrderBy(e => e.RelatedObject.FullName))
                    {
                        int cache = o.Timestamp;
                        o.Refresh();

                        if (sassc.RelatedObject != null)
                        {
                            if (sassc.RelatedObject.IsDeleted == false)
                            {
                                bool bFound = false;
                                ObjTypeCount memberCount;

                                foreach (ObjTypeCount item in map)
                                {
                                    memberCount = item;

                                    if (memberCount.Kind == sassc.RelatedObject.Kind && memberCount.Type == sassc.RelatedObject.TypeId)
                                    {
                                        memberCount.IncrementMemberCount();
                                        bFound = true;
                                        break;
                                    }
                                }

                                if (bFound == false)
                                {
                                    memberCount = new ObjTypeCount();
                                    memberCount.Init(sassc.RelatedObject.Kind, sassc.RelatedObject.TypeId);

                                    map.Add(memberCount);
                                }
                            }

                        }
                    }
                }

                List<RoleObj> adels = new List<RoleObj>();
                List<RoleObj> aadds = new List<RoleObj>();

                // Sorted by full name, so the merge order does not depend on the order of the
                // associations.
                foreach (AssociationItem sassc in o.SourceAssociations.OrderBy(e => e.RelatedObject.FullName))
                {
                    if (sassc.RelatedObject != null)
                    {
                        if (sassc.RelatedObject.Kind != ObjectKind.Sheet)
                        {
                            // Uses the same force flag that BuildMoveMap chose, so the parent list
                            // matches the mapping.
                            bool forceForChildStruct = aObjectsWithForceMergeParentStruct.Contains(sassc.RelatedObject.Id);

                            ParentStruct parentStruct = new ParentStruct(sassc.RelatedObject, GetTempFolder(sassc.RelatedObject), forceForChildStruct);

                            MergeCandList mergeCands = new MergeCandList();

                            // Parents are handled outermost first, because each level reads the
                            // TargetItem left by the level before. Merging by name refreshes the
                            // candidate list for each parent.
                            for (int parentcnt = 0; parentcnt < parentStruct.ParentList.Count; parentcnt++)
                            {
                                ParentStruct.ParentItem parentItem = parentStruct.ParentList.ElementAt(parentcnt);
                                if(Globals.bMergeByObjectName)
                                    mergeCands = GetMergeCandsParent(parentItem.Item, oTarget, parentStruct);

                                MergeParent(parentStruct, parentcnt, map, oTarget, adels, aodels, aadds, ref mergeCands);
                            }

                            // A fresh candidate list for the object itself; parentIdx -1 marks
                            // that it is not a parent.
                            mergeCands = GetMergeCands(sassc.RelatedObject, oTarget, parentStruct);
                            MergeObject(sassc.RelatedObject, sassc.Role, map, oTarget, adels, aodels, aadds, ref mergeCands, parentStruct, -1);
                        }
                    }

                }

                // The queued links are removed from o only if they are still present;
                // overview-document links are left in place.
                for (int cnt = 0; cnt < adels.Count; cnt++)
                {
                    ObjectItem obj = adels.ElementAt(cnt).Item;

                    if(adels.ElementAt(cnt).Role == AssociationRole.IsPartOfOverviewDocument)
                    {
                        continue; 
                    }

                    if (null == adels.ElementAt(cnt).Item)
                        continue;
                    if (adels.ElementAt(cnt).Item.IsDeleted)
                        continue;

                    List<AssociationItem> assoctest = o.SourceAssociations.Where(assoc => assoc.Role == adels.ElementAt(cnt).Role && assoc.RelatedObject.Id == adels.ElementAt(cnt).Item.Id).ToList();

                    if (assoctest.Count > 0)
                        Globals.DeleteSourceAssociation(o, adels.ElementAt(cnt).Role, adels.ElementAt(cnt).Item);
                }

                // Overview-document links are not added to oTarget here; they stay on o.
                for (int cnt = 0; cnt < aadds.Count; cnt++)
                {
                    ObjectItem obj = aadds.ElementAt(cnt).Item;

                    if (aadds.ElementAt(cnt).Role == AssociationRole.IsPartOfOverviewDocument)
                    {

                    }
                    else
                        Globals.AddSourceAssociation(oTarget, aadds.ElementAt(cnt).Role, aadds.ElementAt(cnt).Item);
                }

                map = null;
                adels = null;
                aadds = null;
            }

            ObjectItemCollection oColl = Globals.myApp.CreateObjectItemCollection();
            ObjectItemCollection oldids = Globals.myApp.CreateObjectItemCollection();

            // A snapshot, because children are moved away during the loop.
            List<ObjectItem> oChildren = o.Children.ToList();

            foreach (ObjectItem oChild in oChildren)
            {
                List<ObjectItem> oTestItems = new List<ObjectItem>();

                ObjectItem oTestItem = null;

                // Only live target children of the same kind and type are compared, and the first
                // with the same name is used.
                foreach (ObjectItem oTest in oTarget.Children)
                {
                    if (!oTest.IsDeleted)
                    {
                        if (oTest.Kind == oChild.Kind && oTest.TypeId == oChild.TypeId)
                        {
                            oTestItems.Add(oTest);
                        }
                    }
                }

                string checkName = Globals.GetObjAttributeVal(oChild, AttributeId.Name);

                for (int i = 0; i < oTestItems.Count; i++)
                {
                    if (Globals.GetObjAttributeVal(oTestItems.ElementAt(i), AttributeId.Name) == checkName)
                    {
                        oTestItem = oTestItems.ElementAt(i);
                        break;
                    }
                }

                if (oTestItem != null)
                {
                    MergeAttributes(oChild, oTestItem, true);

                    AttributeItem attr;

                    // Both sides get LDH_IsFolder set to false before a function is merged
                    // further.
                    if (oTestItem.Attributes.TryFindById(AttributeId.LDH_IsFolder, out attr))
                        attr.Value = false;

                    oTestItem.Store();

                    if (oChild.Kind == ObjectKind.Function)
                    {
                        if (oChild.Attributes.TryFindById(AttributeId.LDH_IsFolder, out attr))
                            attr.Value = false;

                        oChild.Store();

                        MergePotentialFunction(oChild, oTestItem, associatedSheets);
                    }
                }
                else
                {
                    // An unmatched function is moved whole and then merged into itself, so its own
                    // associations and children are still processed.
                    if (oChild.Kind == ObjectKind.Function)
                    {
                        oChild.MoveTo(oTarget);
                        Globals.messages.NewMessage(false, "LOC_MsgCopied", oChild, oTarget);

                        MergePotentialFunction(oChild, oChild, associatedSheets);
                    }
                    else
                    {
                        // Cables are copied and the originals deleted afterwards; other unmatched
                        // children are moved as one batch. The associated objects of each child
                        // are placed by ResetOID without parent information.
                        if (oChild.Kind == ObjectKind.Cable)
                        {
                            oldids.Add(oChild);
                        }
                        else
                        {
                            oColl.Add(oChild);
                        }
                        foreach (AssociationItem item in oChild.SourceAssociations)
                        {
                            ResetOID(false, item.RelatedObject, null);
                        }
                    }
                }

                oTestItems = null;
                oTestItem = null;
            }

            if (oColl.Count > 0)
            {
                oColl.MoveTo(oTarget);

                foreach (ObjectItem item in oColl)
                {
                    Globals.messages.NewMessage(false, "LOC_MsgCopied", item, oTarget);
                }
            }

            if (oldids.Count > 0)
            {
                oldids.CopyTo(oTarget);

                foreach (ObjectItem item in oldids)
                {
                    Globals.messages.NewMessage(false, "LOC_MsgCopied", item, oTarget);
                }

                oldids.Delete(false);
            }

            oColl = null;

            oldids = null;

            oChildren = null;

        }

        /// <summary>
        /// Moves o to the place that mapMove or its ParentStruct gives, and returns o when it
        /// moved, null otherwise. With an id suffix in the comment, the comment is also reset to
        /// the part before the suffix, whether or not o moves. Sheets and descriptions are never
        /// moved here.
        /// </summary>
        private ObjectItem ResetOID(bool bIsParent, ObjectItem o, ParentStruct parentStruct)
        {
            string strID = Globals.GetObjAttributeValLog(o, AttributeId.Comment);
            string id = "";
            ObjectItem oTargLoc = null;
            ObjectItem retVal = null;

            if (strID.Length >= lIDSize)
            {
                //get location associd
                id = strID.Substring(0, Math.Min(strID.Length - lIDSize, strID.Length));
                strID = strID.Substring(strID.Length - lIDSize);

                //don't take headers
                if ((o.Kind != ObjectKind.Sheet) && (o.Kind != ObjectKind.Description))
                {
                    // Without parent information, the suffix is looked up in mapMove, and o moves
                    // only if it is not already under that target.
                    if(parentStruct == null || parentStruct.ParentList.Count == 0)
                    {
                        if (mapMove.ContainsKey(strID))
                        {
                            if (mapMove.TryGetValue(strID, out oTargLoc))
                            {
                                if (oTargLoc != null && o.Parent.Id != oTargLoc.Id)
                                {
                                    UnlockDevice(o, true);

                                    UnlockDevice(oTargLoc, false);

                                    o.MoveTo(oTargLoc);
                                    retVal = o;

                                    Globals.messages.NewMessage(false, "LOC_MsgCopied", o, oTargLoc);
                                }
                            }
                        }
                    }
                    else
                    {
                        // With parents, the associated object goes to TargetOfAssociatedObject.
                        // For any other object the loop looks at most at two entries: a mapMove
                        // hit for the suffix at entry 0 decides; otherwise entry 1 gives its
                        // TargetItem when that entry is o.
                        if (o == parentStruct.AssociatedObject)
                        {
                            oTargLoc = parentStruct.TargetOfAssociatedObject;
                        }
                        else
                        {
                            for (int cnt = 0; cnt < parentStruct.ParentList.Count(); cnt++)
                            {
                                ParentStruct.ParentItem parentItem = parentStruct.ParentList.ElementAt(cnt);

                                if(cnt == 0)
                                {
                                    if (mapMove.ContainsKey(strID))
                                    {
                                        if (mapMove.TryGetValue(strID, out oTargLoc))
                                        {

                                        }
                                        break;
                                    }
                                }
                                else
                                {
                                    if (parentItem.Item == o)
                                        oTargLoc = parentItem.TargetItem;
                                    break;
                                }
                            }
                        }

                        if (oTargLoc != null)
                        {
                            // Both sides are unlocked before the move, o together with its
                            // parents.
                            UnlockDevice(o, true);

                            UnlockDevice(oTargLoc, false);

                            o.MoveTo(oTargLoc);
                            retVal = o;

                            Globals.messages.NewMessage(false, "LOC_MsgCopied", o, oTargLoc);
                        }
                    }
                }

                Globals.OvwComment(o, id);
            }
            else
            {
                // Without a suffix, only merging by name can move o, using the same parent rules;
                // the whole comment then serves as the mapMove key.
                if (Globals.bMergeByObjectName)
                {
                    //don't take headers
                    if ((o.Kind != ObjectKind.Sheet) && (o.Kind != ObjectKind.Description))
                    {
                        if (parentStruct != null)
                        {
                            if (o == parentStruct.AssociatedObject)
                            {
                                oTargLoc = parentStruct.TargetOfAssociatedObject;
                            }
                            else
                            {
                                for (int cnt = 0; cnt < parentStruct.ParentList.Count(); cnt++)
                                {
                                    ParentStruct.ParentItem parentItem = parentStruct.ParentList.ElementAt(cnt);

                                    if (cnt == 0)
                                    {
                                        if (mapMove.ContainsKey(strID))
                                        {
                                            if (mapMove.TryGetValue(strID, out oTargLoc))
                                            {

                                            }
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        if (parentItem.Item == o)
                                            oTargLoc = parentItem.TargetItem;
                                        break;
                                    }
                                }
                            }
                        }

                        if (oTargLoc != null)
                        {
                            UnlockDevice(o, true);

                            UnlockDevice(oTargLoc, false);

                            o.MoveTo(oTargLoc);
                            retVal = o;

                            Globals.messages.NewMessage(false, "LOC_MsgCopied", o, oTargLoc);
                        }
                    }
                }
            }

            oTargLoc = null;

            return retVal;
        }

        /// <summary>
        /// Sets LDH_IsFolder to false on o and stores it. With bWithParents, the same is done for
        /// each ancestor up to, but not including, the first equipment or plant. Each object is
        /// stored even when it has no such attribute.
        /// </summary>
        private void UnlockDevice(ObjectItem o, bool bWithParents)
        {
            AttributeItem attr = null;

            if (o.Attributes.TryFindById(AttributeId.LDH_IsFolder, out attr))
                attr.Value = false;
            o.Store();

            if (bWithParents)
            {
                ObjectItem o2 = o.Parent;

                for (; o2 != null; o2 = o2.Parent)
                {
                    if (o2.Kind == ObjectKind.Equipment || o2.Kind == ObjectKind.Plant)
                        break;

                    if (o2.Attributes.TryFindById(AttributeId.LDH_IsFolder, out attr))
                        attr.Value = false;

                    o2.Store();
                }
            }
            attr = null;
        }
        
        /// <summary>
        /// Tries to merge o into one of mergeCands and returns true with the partner in mcObj. Only
        /// instruments, devices, wires, equipment and folders qualify, and an empty list gives
        /// false. The partner absorbs o's attributes and location; for a non-source object it also
        /// takes o's children and associations and is marked merged. The partner is then moved to
        /// the place o was meant for, and a parent candidate of equipment or folder kind is taken
        /// off the list so it is used only once.
        /// </summary>
        private bool MergeDevice(bool bIsParent, ObjectItem o, ObjectItem oTarget, List<ObjTypeCount> map, MergeCandList mergeCands, ParentStruct parentStruct, out ObjectItem mcObj)
        {
            bool bMerged = false;
            ObjectItem oMergeTest = null;
            bool bIsInst = false;
            bool bIsIO = false;
            bool bIsWire = false;
            bool bIsLink = false;
            bool bIsFolder = false;
            MergeCandList.MergeCand cand = null;
            int index = -1;
            bool aMergeWasDone = false;

            mcObj = null;

            switch (o.Kind)
            {
                case ObjectKind.Instrument:
                    bIsInst = true;
                    break;
                case ObjectKind.Device:
                    bIsIO = true;
                    break;
                case ObjectKind.Wire:
                    bIsWire = true;
                    break;
                case ObjectKind.Equipment:
                    bIsLink = true;
                    break;
                case ObjectKind.Folder:
                    bIsFolder = true;
                    break;
            }

            if (!(bIsInst || bIsIO || bIsWire || bIsLink || bIsFolder))
                return false;

            if (mergeCands.Count == 0)
                return false;

            // Smooth merging takes a single candidate without comparing attributes when its kind
            // and type occur only once among the function's associations.
            if (Globals.bSmoothMerging)
            {
                if (mergeCands.Count == 1)
                {
                    ObjectItem item = mergeCands.Item(0).Obj;

                    foreach (ObjTypeCount memberCount in map)
                    {
                        if (item.Kind == memberCount.Kind && item.TypeId == memberCount.Type)
                        {
                            if (memberCount.MemberCount == 1)
                            {
                                oMergeTest = item;
                                break;
                            }
                        }
                    }
                }
            }

            if (oMergeTest == null)
            {
                String strVendorTag = "";
                String strOrgID = "";

                strOrgID = Globals.GetObjAttributeVal(o, AttributeId.Name);

                String strLoopIdentTyp = "";
                String strSigConSource = "";

                //mission: identify io and instrument unambiguous
                if (bIsInst)
                {
                    // The attribute to compare is chosen by which value o has, in this order: loop
                    // identifier (only with SpecialIO), signal conditioner source, machine mark,
                    // then name when merging by name. Once a value is present, only that attribute
                    // is tried. For example, an instrument with a machine mark that no candidate
                    // shares is not compared by name.
                    strLoopIdentTyp = Globals.GetObjAttributeVal(o, AttributeId.LDH_LoopIdentifierPos5);

                    strSigConSource = Globals.GetObjAttributeVal(o, AttributeId.LDH_SignalConditionerSource);

                    strVendorTag = Globals.GetObjAttributeVal(o, AttributeId.LDH_MachineMark);                    

                    if (strLoopIdentTyp.Length > 0 && Globals.optionData.SpecialIO)
                    {
                        cand = mergeCands.FindItemByAttribute(AttributeId.LDH_LoopIdentifierPos5, strLoopIdentTyp, out index);
                        if(cand != null)
                            oMergeTest = cand.Obj;
                    }
                    else if(strSigConSource.Length > 0)
                    {
                        cand = mergeCands.FindItemByAttribute(AttributeId.LDH_SignalConditionerSource, strSigConSource, out index);
                        if (cand != null)
                            oMergeTest = cand.Obj;
                    }
                    else if (strVendorTag.Length > 0)
                    {
                        cand = mergeCands.FindItemByAttribute(AttributeId.LDH_MachineMark, strVendorTag, out index);
                        if (cand != null)
                            oMergeTest = cand.Obj;
                    }
                    else if (strVendorTag.Length > 0)
                    {
                        cand = mergeCands.FindItemByAttribute(AttributeId.LDH_MachineMark, strVendorTag, out index);
                        if (cand != null)
                            oMergeTest = cand.Obj;
                    }
                    else if(Globals.bMergeByObjectName && strOrgID.Length > 0)
                    {
                        cand = mergeCands.FindItemByAttribute(AttributeId.Name, strOrgID, out index);
                        if (cand != null)
                            oMergeTest = cand.Obj;
                    }
                }
                else if (bIsIO)
                {
                    // Devices: signal conditioner source, then machine mark, then name when
                    // merging by name.
                    strSigConSource = Globals.GetObjAttributeVal(o, AttributeId.LDH_SignalConditionerSource);

                    strVendorTag = Globals.GetObjAttributeVal(o, AttributeId.LDH_MachineMark);

                    if (strSigConSource.Length > 0)
                    {
                        cand = mergeCands.FindItemByAttribute(AttributeId.LDH_SignalConditionerSource, strSigConSource, out index);
                        if (cand != null)
                            oMergeTest = cand.Obj;
                    }
                    else if (strVendorTag.Length > 0)
                    {
                        cand = mergeCands.FindItemByAttribute(AttributeId.LDH_MachineMark, strVendorTag, out index);
                        if (cand != null)
                            oMergeTest = cand.Obj;
                    }
                    else if (Globals.bMergeByObjectName && strOrgID.Length > 0)
                    {
                        cand = mergeCands.FindItemByAttribute(AttributeId.Name, strOrgID, out index);
                        if (cand != null)
                            oMergeTest = cand.Obj;
                    }
                }
                else if (bIsWire)
                {
                    // Wires: the same order, but the name is compared whatever the merge-by-name
                    // option says.
                    strSigConSource = Globals.GetObjAttributeVal(o, AttributeId.LDH_SignalConditionerSource);

                    strVendorTag = Globals.GetObjAttributeVal(o, AttributeId.LDH_MachineMark);

                    if (strSigConSource.Length > 0)
                    {
                        cand = mergeCands.FindItemByAttribute(AttributeId.LDH_SignalConditionerSource, strSigConSource, out index);
                        if (cand != null)
                            oMergeTest = cand.Obj;
                    }
                    else if (strVendorTag.Length > 0)
                    {
                        cand = mergeCands.FindItemByAttribute(AttributeId.LDH_MachineMark, strVendorTag, out index);
                        if (cand != null)
                            oMergeTest = cand.Obj;
                    }
                    else if (strOrgID.Length > 0)
                    {
                        cand = mergeCands.FindItemByAttribute(AttributeId.Name, strOrgID, out index);
                        if (cand != null)
                            oMergeTest = cand.Obj;
                    }
                }
                else if (bIsLink)
                {
                    // Equipment: signal conditioner source, then name.
                    strSigConSource = Globals.GetObjAttributeVal(o, AttributeId.LDH_SignalConditionerSource);

                    if (strSigConSource.Length > 0)
                    {
                        cand = mergeCands.FindItemByAttribute(AttributeId.LDH_SignalConditionerSource, strSigConSource, out index);
                        if (cand != null)
                            oMergeTest = cand.Obj;
                    }
                    else if (strOrgID.Length > 0)
                    {
                        cand = mergeCands.FindItemByAttribute(AttributeId.Name, strOrgID, out index);
                        if (cand != null)
                            oMergeTest = cand.Obj;
                    }
                }
                else if (bIsFolder)
                {
                    // Folders use the same order as equipment.
                    strSigConSource = Globals.GetObjAttributeVal(o, AttributeId.LDH_SignalConditionerSource);

                    if (strSigConSource.Length > 0)
                    {
                        cand = mergeCands.FindItemByAttribute(AttributeId.LDH_SignalConditionerSource, strSigConSource, out index);
                        if (cand != null)
                            oMergeTest = cand.Obj;
                    }
                    else if (strOrgID.Length > 0)
                    {
                        cand = mergeCands.FindItemByAttribute(AttributeId.Name, strOrgID, out index);
                        if (cand != null)
                            oMergeTest = cand.Obj;
                    }
                }

                // A partner found by attribute drops any mapping of o into the rebuilt temp
                // structure.
                if (oMergeTest != null)
                {
                    aMergeWasDone = true;

                    if (m_onlyTmpMapping.Contains(o.Id) && mapMove.ContainsKey(o.Id))
                        mapMove.Remove(o.Id);
                }
            }

            if (oMergeTest != null)
            {
                MergeAttributes(o, oMergeTest, true);
                MergeLocationAssoc(o, oMergeTest);

                AttributeItem attr;

                if (oMergeTest.Attributes.TryFindById(AttributeId.LDH_IsFolder, out attr))
                    attr.Value = false;

                oMergeTest.Store();

                // Children, associations and the merged mark are handled only when o is not a
                // source object.
                if (bIsParent == false)
                {
                    MergeChildren(o, oMergeTest);

                    MergeAssocs(o, oMergeTest);

                    if (!mapMerged.ContainsKey(oMergeTest.Id))
                        mapMerged.Add(oMergeTest.Id, null);
                }                

                bMerged = true;

                mcObj = oMergeTest;

                Globals.messages.NewMessage(false, "LOC_MsgMerged", oMergeTest, null);

                // An associated object with parents moves its partner to TargetOfAssociatedObject,
                // but only when the partner came from the smooth path; a partner found by
                // attribute stays where it is.
                if (parentStruct != null && parentStruct.ParentList.Count > 0 && o == parentStruct.AssociatedObject)
                {
                    if (parentStruct.TargetOfAssociatedObject != null && aMergeWasDone == false)
                    {
                        UnlockDevice(oMergeTest, true);
                        oMergeTest.MoveTo(parentStruct.TargetOfAssociatedObject);
                        Globals.messages.NewMessage(false, "LOC_MsgMoved", oMergeTest, parentStruct.TargetOfAssociatedObject);
                    }
                }
                else
                {

                    //oMergeTest.Parent *could* be changed from oTargLoc to more preferable Parent
                    ObjectItem oTargLoc = null;

                    // For any other object, its comment suffix is looked up in mapMove, and the
                    // partner moves there unless it is already there.
                    string comment = Globals.GetObjAttributeValLog(o, AttributeId.Comment);
                    string sComment, sTargLoc;

                    if (comment.Length >= lIDSize)
                    {
                        sTargLoc = comment.Substring(0, comment.Length - lIDSize);
                        sComment = comment.Substring(comment.Length - lIDSize);

                        if (mapMove.ContainsKey(sComment))
                        {
                            if (mapMove.TryGetValue(sComment, out oTargLoc))
                            {
                                if (oTargLoc != null && oMergeTest.Parent.Id != oTargLoc.Id)
                                {
                                    UnlockDevice(oMergeTest, true);

                                    UnlockDevice(oTargLoc, false);

                                    oMergeTest.MoveTo(oTargLoc);
                                    Globals.messages.NewMessage(false, "LOC_MsgMoved", oMergeTest, oTargLoc);
                                }
                            }
                        }
                    }
                }

                // A parent candidate of equipment or folder kind is used only once: it is removed
                // at the index that FindItemByAttribute reported. A partner from the smooth path
                // has no cand and stays on the list.
                if (cand != null && cand.IsParent && (cand.Kind == ObjectKind.Equipment || cand.Kind == ObjectKind.Folder))
                {
                    if (index >= 0)
                    {
                        mergeCands.RemoveItem(index);
                    }
                }
            }

            return bMerged;
        }

        /// <summary>
        /// Merges the children of copied object o into its merge partner. For instruments, cables
        /// are matched by LDH_ConnectFrom and copied when unmatched. Sub-instruments are matched by
        /// signal conditioner source, machine mark or name; unmatched ones are moved, matched ones
        /// are queued for deletion and merged recursively. For devices, wires and devices are
        /// matched by machine mark when the child has one, else by name (devices also by type), and
        /// unmatched ones are moved. Other kinds do nothing.
        /// </summary>
        private void MergeChildren(ObjectItem o, ObjectItem oMerge)
        {
            AttributeItem attr;
            bool bMrg = true;

            if (o == null || oMerge == null)
                return;

            if (o.Kind == ObjectKind.Instrument)
            {
                List<ObjectItem> ocAdds = new List<ObjectItem>();
                List<ObjectItem> ocAddsWire = new List<ObjectItem>();

                ocAddsWire = oMerge.Children.Where(child => child.Kind == ObjectKind.Cable).ToList();

                ocAdds = oMerge.Children.Where(child => child.Kind == ObjectKind.Instrument).ToList();

                if (o.Attributes.TryFindById(AttributeId.LDH_IsFolder, out attr))
                    attr.Value = false;
                o.Store();

                // Children are copied into a collection first because some of them are moved away
                // during the loop.
                ObjectItemCollection oci = Globals.myApp.CreateObjectItemCollection();

                oci.AddRange(o.Children);

                foreach (ObjectItem child in oci)
                {
                    ObjectItem other = null;
                    bMrg = true;

                    if (child.Kind == ObjectKind.Cable)
                    {
                        if (ocAddsWire.Count > 0)
                        {
                            bMrg = !MergeSubItem(child, ocAddsWire, AttributeId.LDH_ConnectFrom, out other);
                        }

                        if (bMrg)
                        {
                            ObjectItem renew = child.CopyTo(oMerge);
                            MergeLocationAssoc(child, renew);
                            Globals.messages.NewMessage(false, "LOC_MsgCopied", child, oMerge);
                        }
                        continue;
                    }
                    else if (child.Kind == ObjectKind.Instrument)
                    {
                        if (ocAdds.Count > 0)
                        {
                            bMrg = !MergeSubItem2(child, ocAdds, AttributeId.LDH_SignalConditionerSource, AttributeId.LDH_MachineMark, out other);
                        }

                        if (bMrg)
                        {
                            child.MoveTo(oMerge);
                            Globals.messages.NewMessage(false, "LOC_MsgCopied", child, oMerge);
                            continue;
                        }
                        else
                        {
                            aodels.Add(child);
                            if(other != null)
                                MergeChildren(child, other);
                        }
                        continue;
                    }
                }

                oMerge.Store();
            }
            else if (o.Kind == ObjectKind.Device)
            {
                List<ObjectItem> ocAdds = new List<ObjectItem>();
                List<ObjectItem> ocAddsWire = new List<ObjectItem>();

                ocAddsWire = oMerge.Children.Where(child => child.Kind == ObjectKind.Wire).ToList();

                ocAdds = oMerge.Children.Where(child => child.Kind == ObjectKind.Device).ToList();

                if (o.Attributes.TryFindById(AttributeId.LDH_IsFolder, out attr))
                    attr.Value = false;
                o.Store();

                foreach (ObjectItem child in o.Children)
                {
                    bMrg = true;

                    string strVendorTag = "";
                    string strCheckVendTag = "";

                    // The child's machine mark picks the comparison: when present, machine marks
                    // are compared; when absent, names are.
                    if (child.Attributes.TryFindById(AttributeId.LDH_MachineMark, out attr)) 
                        if (!(null == attr.Value)) 
                            strVendorTag = attr.Value.ToString();

                    if (child.Kind == ObjectKind.Wire)    
                    {
                        if (ocAddsWire.Count > 0)
                        {
                            if (strVendorTag.Length > 0)
                            {
                                foreach (ObjectItem baseObj in ocAddsWire)
                                {

                                    if (baseObj.Attributes.TryFindById(AttributeId.LDH_MachineMark, out attr))
                                        if (!(null == attr.Value))
                                            strCheckVendTag = attr.Value.ToString();

                                    if (strVendorTag == strCheckVendTag)
                                    {
                                        bMrg = false;
                                        MergeAttributes(child, baseObj, false);
                                        MergeAssocs(child, baseObj);
                                        Globals.messages.NewMessage(false, "LOC_MsgMerged", baseObj, null);
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                foreach (ObjectItem baseObj in ocAddsWire)
                                {
                                    if (baseObj.Attributes.GetAttributeValue(AttributeId.Name) == child.Attributes.GetAttributeValue(AttributeId.Name))
                                    {
                                        bMrg = false;
                                        MergeAttributes(child, baseObj, false);
                                        MergeAssocs(child, baseObj);
                                        Globals.messages.NewMessage(false, "LOC_MsgMerged", baseObj, null);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else if (child.Kind == ObjectKind.Device)
                    {
                        if (ocAdds.Count > 0)
                        {
                            if (strVendorTag.Length > 0)
                            {
                                foreach (ObjectItem baseObj in ocAdds)
                                {

                                    if (baseObj.Attributes.TryFindById(AttributeId.LDH_MachineMark, out attr))
                                        if (!(null == attr.Value))
                                            strCheckVendTag = attr.Value.ToString();

                                    if (strVendorTag == strCheckVendTag && baseObj.TypeId == child.TypeId)
                                    {
                                        bMrg = false;
                                        MergeAttributes(child, baseObj, false);
                                        MergeAssocs(child, baseObj);
                                        MergeWires(child, baseObj);
                                        Globals.messages.NewMessage(false, "LOC_MsgMerged", baseObj, null);
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                foreach (ObjectItem baseObj in ocAdds)
                                {
                                    if (baseObj.Attributes.GetAttributeValue(AttributeId.Name) == child.Attributes.GetAttributeValue(AttributeId.Name) && baseObj.TypeId == child.TypeId)
                                    {
                                        bMrg = false;
                                        MergeAttributes(child, baseObj, false);
                                        MergeAssocs(child, baseObj);
                                        MergeWires(child, baseObj);
                                        Globals.messages.NewMessage(false, "LOC_MsgMerged", baseObj, null);
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if (bMrg == true)
                    {
                        child.MoveTo(oMerge);

                        Globals.messages.NewMessage(false, "LOC_MsgCopied", child, oMerge);
                    }
                }

                oMerge.Store();
            }
        }

        /// <summary>
        /// Merges the wires below device o into the wires of om. A wire with a machine mark matches
        /// a wire with the same mark; otherwise names are compared. Every other child, and every
        /// unmatched wire, is copied to om and gets its location association.
        /// </summary>
        private void MergeWires(ObjectItem o, ObjectItem om)
        {
            List<ObjectItem> ocAdds = om.Children.Where(child => child.Kind == ObjectKind.Wire).ToList();

            bool bMrg = true;
            AttributeItem attr = null;
            AttributeItem attr2 = null;

            if (o.Attributes.TryFindById(AttributeId.LDH_IsFolder, out attr))
            {
                attr.Value = false;
                o.Store();
            }

            foreach (ObjectItem child in o.Children)
            {
                bMrg = true;

                if (child.Kind == ObjectKind.Wire)
                {
                    if (ocAdds.Count > 0)
                    {
                        string strVendorTag = "";

                        if (child.Attributes.TryFindById(AttributeId.LDH_MachineMark, out attr))
                            if ((attr != null) && (attr.Value != null))
                                strVendorTag = attr.Value.ToString();

                        if (strVendorTag.Length > 0)
                        {
                            foreach (ObjectItem baseObj in ocAdds)
                            {
                                if (baseObj.Attributes.TryFindById(AttributeId.LDH_MachineMark, out attr))
                                {
                                    if ((attr != null) && (attr.Value != null) && (attr.Value.ToString() == strVendorTag))
                                    {
                                        bMrg = false;
                                        MergeAttributes(child, baseObj, false);
                                        MergeAssocs(child, baseObj);
                                        Globals.messages.NewMessage(false, "LOC_MsgMerged", baseObj, null);
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (child.Attributes.TryFindById(AttributeId.Name, out attr))
                            {
                                if ((attr != null) && (attr.Value != null))
                                {
                                    foreach (ObjectItem baseObj in ocAdds)
                                    {
                                        if (baseObj.Attributes.TryFindById(AttributeId.Name, out attr2))
                                        {
                                            if ((attr2 != null) && (attr2.Value != null))
                                            {
                                                if (attr2.Value.ToString() == attr.Value.ToString())
                                                {
                                                    bMrg = false;
                                                    MergeAttributes(child, baseObj, false);
                                                    MergeAssocs(child, baseObj);
                                                    Globals.messages.NewMessage(false, "LOC_MsgMerged", baseObj, null);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (bMrg == true)
                {
                    ObjectItem retVal = child.CopyTo(om,true);

                    MergeLocationAssoc(child, retVal);

                    Globals.messages.NewMessage(false, "LOC_MsgCopied", child, om);
                }
            }
        }

        /// <summary>
        /// Gives dst the installation location that src has. src's first IsInstalledAt target
        /// replaces dst's only one, or is added beside them when dst has none or several. Does
        /// nothing unless locations are copied, or when src and dst are the same object, and errors
        /// while changing dst are ignored.
        /// </summary>
        private void MergeLocationAssoc(ObjectItem src, ObjectItem dst)
        {
            ObjectItem srcLoc = null;

            //Accelerator, leave, if no Locations should be copied.
            if (Globals.bCopyLocations == false)
                return;

            if (src == dst)
                return;

            foreach (AssociationItem srcLocAssoc in src.TargetAssociations)
            {
                if (srcLocAssoc.Role == AssociationRole.IsInstalledAt)
                {
                    srcLoc = srcLocAssoc.RelatedObject;
                    break;
                }
            }

            if (srcLoc != null)
            {
                try
                {
                    List<AssociationItem> dstLocs = dst.TargetAssociations.Where(assoc => assoc.Role == AssociationRole.IsInstalledAt).ToList();

                    if (dstLocs.Count == 1)
                        Globals.DeleteTargetAssociation(dst, AssociationRole.IsInstalledAt, dstLocs[0].RelatedObject);

                    Globals.AddTargetAssociation(dst, AssociationRole.IsInstalledAt, srcLoc);
                    dst.Store();
                }
                catch
                { }
            }

            srcLoc = null;
        }

        /// <summary>
        /// Tries attrid, then attrid2, then the Name attribute when merging by name, stopping at
        /// the first that merges.
        /// </summary>
        private bool MergeSubItem2(ObjectItem o, List<ObjectItem> cands, AttributeId attrid, AttributeId attrid2, out ObjectItem oMergeTo)
        {
            oMergeTo = null;
            bool bMerged = MergeSubItem(o, cands, attrid, out oMergeTo);
            if (!bMerged)
            {
                bMerged = MergeSubItem(o, cands, attrid2, out oMergeTo);
            }

            if(!bMerged && Globals.bMergeByObjectName)
            {
                bMerged = MergeSubItem(o, cands, AttributeId.Name, out oMergeTo);
            }

            return bMerged;
        }

        /// <summary>
        /// Merges o into the first candidate of the same type whose attrid value, as text, equals
        /// o's; o needs a non-empty value. The partner takes o's attributes (with the comment kept
        /// whole), associations and location.
        /// </summary>
        private bool MergeSubItem(ObjectItem o, List<ObjectItem> cands, AttributeId attrid, out ObjectItem oMergeTo)
        {
            bool bMerged = false;
            AttributeItem oldAttr = null;
            AttributeItem newAttr = null;
            oMergeTo = null;

            if (o.Attributes.TryFindById(attrid, out oldAttr))
            {
                if (oldAttr != null && oldAttr.Value != null && oldAttr.Value.ToString().Length > 0)
                {
                    foreach (ObjectItem baseObj in cands)
                    {

                        if (o.TypeId == baseObj.TypeId)
                        {
                            if (baseObj.Attributes.TryFindById(attrid, out newAttr))
                            {
                                if (newAttr != null && newAttr.Value != null)
                                {
                                    if (newAttr.Value.ToString() == oldAttr.Value.ToString())
                                    {
                                        MergeAttributes(o, baseObj, false);
                                        MergeAssocs(o, baseObj);
                                        MergeLocationAssoc(o, baseObj);
                                        oMergeTo = baseObj;
                                        bMerged = true;
                                        Globals.messages.NewMessage(false, "LOC_MsgMerged", baseObj, null);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return bMerged;
        }

        private void MergeAssocs(ObjectItem objc, ObjectItem om)
        {
            List<RoleObj> sourceAssocs = new List<RoleObj>();

            RoleObj roleObject;

            // The associations are collected first, so they can change while the copies are made.
            foreach (AssociationItem sassc in objc.SourceAssociations)
            {
                int cache = objc.Timestamp;
                objc.Refresh();

                if (sassc.RelatedObject != null)
                {
                    if (sassc.RelatedObject.IsDeleted == false)
                    {
                        roleObject = new RoleObj();
                        roleObject.Item = sassc.RelatedObject;
                        roleObject.Role = sassc.Role;

                        sourceAssocs.Add(roleObject);
                    }
                }
            }

            foreach (RoleObj r in sourceAssocs)
            {
                if (r.Role == AssociationRole.HasAsStandInPlan || r.Role == AssociationRole.HasAsStandInSchematic)
                {
                    continue;
                }

                if (null == r.Item)
                    continue;
                if (r.Item.IsDeleted)
                    continue;

                List<AssociationItem> assoctest = objc.SourceAssociations.Where(assoc => assoc.Role == r.Role && assoc.RelatedObject.Id == r.Item.Id).ToList();

                if (assoctest.Count > 0)
                {
                    assoctest = r.Item.TargetAssociations.Where(assoc => assoc.Role == r.Role && assoc.RelatedObject.Id == objc.Id).ToList();

                    if (assoctest.Count > 0)
                        Globals.DeleteSourceAssociation(objc, r.Role, r.Item);
                }

                try
                {
                    Globals.AddSourceAssociation(om, r.Role, r.Item);
                }
                catch (Exception)
                {
                }
            }

            om.Store();

            sourceAssocs = null;
        }

        /// <summary>
        /// Hands the sorted sheets to Globals.gRnwSheets and returns true only when there is at
        /// least one. Every entry must be a Sheet.
        /// </summary>
        public bool PrepareRnw()
        {
            bool ret = false;

            if (aSheets != null)
            {
                if (aSheets.Count > 0)
                {
                    Globals.gRnwSheets = new List<Sheet>();

                    foreach (Sheet sh in aSheets)
                    {
                        Globals.gRnwSheets.Add(sh);
                    }

                    ret = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// With RefreshWiringOnSheet set, runs a sheet operation with qualifier 1008 and value 0 on
        /// each sorted sheet. Alerts are answered with yes. Closed sheets are opened in the
        /// background and closed again, while sheets already open stay open. The global list is
        /// cleared afterwards.
        /// </summary>
        private void UpdateSheets()
        {
            if (Globals.optionData.RefreshWiringOnSheet == true)
            {
                if (PrepareRnw())
                {
                    if (Globals.gRnwSheets != null)
                    {
                        if (Globals.gRnwSheets.Count() > 0)
                        {
                            foreach (Sheet sh in Globals.gRnwSheets)
                            {
                                IList<ExecuteSheetRecordData> newShtRecords = new List<ExecuteSheetRecordData>();
                                bool bShtOpened = false;
                                newShtRecords.Add(new ExecuteSheetRecordData() { Qualifier = 1008, Value = 0 });
                                Globals.myApp.AlertResponse = AlertResponse.ResponseYes;
                                if (!sh.IsOpened) { sh.Open(SheetOpenBehavior.Background); bShtOpened = true; }
                                Globals.myApp.ExtendedUtils.ExecuteSheetOperation(sh, ref newShtRecords);
                                if (bShtOpened) sh.Close();
                            }
                        }
                    }

                    Globals.gRnwSheets = null;
                }
            }
        }

    }
}
