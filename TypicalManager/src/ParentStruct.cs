using System;
using System.Collections.Generic;
using System.Linq;
using Obdatra.EngineeringBase.Client.Runtime;
using Obdatra.EngineeringBase.Client.Shared;


namespace Typical_Manager
{
    /// <summary>
    /// Holds an object and the chain of its parents. Each ParentItem pairs a parent with a target
    /// item, and both the struct's target and each item's target start null.
    /// </summary>
    class ParentStruct
    {
        private List<ParentItem> m_ParentList;
        private ObjectItem m_associatedObject = null;
        private ObjectItem m_targetOfAssociatedObject = null;

        
        public List<ParentItem> ParentList
        {
            get { return m_ParentList; }
            set { m_ParentList = value; }
        }

        public ObjectItem AssociatedObject
        {
            get { return m_associatedObject; }
            set { m_associatedObject = value; }
        }


        public ObjectItem TargetOfAssociatedObject
        {
            get { return m_targetOfAssociatedObject; }
            set { m_targetOfAssociatedObject = value; }
        }


        public class ParentItem
        {
            private ObjectItem m_Item;
            private ObjectItem m_TargetItem = null;

            public ObjectItem Item
            {
                get { return m_Item; }
                set { m_Item = value; }
            }

            public ObjectItem TargetItem
            {
                get { return m_TargetItem; }
                set { m_TargetItem = value; }
            }

            public ParentItem(ObjectItem item)
            {
                Item = item;
                TargetItem = null;
            }
        }


        /// <summary>
        /// Collects obj's ancestors with the outermost first. The walk ends just below top, at a
        /// project or system instance, or at an engineering object whose parent is neither an
        /// engineering object nor a subfolder. If neither the merge option nor bForceParentStruct
        /// is set, ParentList stays empty.
        /// </summary>
        public ParentStruct(ObjectItem obj, ObjectItem top, bool bForceParentStruct = false)
        {
            ObjectItem p = null;
            ParentList = new List<ParentItem>();

            AssociatedObject = obj;
            TargetOfAssociatedObject = null;

            //if object is selected, create parent for object automatically!
            if (Globals.optionData.MergeParentStruct || bForceParentStruct)
            {
                p = obj.Parent;
                while (p != null)
                {
                    //we did reach top!
                    if (top != null && p.Parent.Id == top.Id)
                    {
                        break;
                    }

                    //don't call NewParent for engi-obj 'under' engi-obj!
                    if (p.Kind == ObjectKind.EngineeringObject)
                    {
                        // An engineering object is added only when its parent is an engineering
                        // object or a subfolder. Otherwise the walk stops before adding it.
                        if (p.Parent.Kind != ObjectKind.EngineeringObject && p.Parent.Kind != ObjectKind.SubFolder)
                        {
                            break;
                        }
                    }

                    //don't call NewParent for project or engi-obj!
                    if (p.Kind == ObjectKind.SystemInstance || p.Kind == ObjectKind.Project)
                    {
                        break;
                    }

                    ParentItem parentItem = new ParentItem(p);

                    //put new parent at the beginning of list!
                    //NOTE: if we add parent at end of list we get wrong order on call of:
                    //TypFunUtils_TypicalParentObjectInsert_UIMenu_Commands_ToTypicalItemFolder
                    //if folder has no parents!
                    //since we assing here item->target p!!! we need same order!
                    //correct order is: top ... obj
                    if (ParentList.Count() == 0)
                    {
                        // Both branches put the new item at index 0, so each step up the tree
                        // lands in front of the nearer parents.
                        ParentList.Add(parentItem);
                    }
                    else
                    {
                        ParentList.Insert(0, parentItem);
                    }
                    
                    p = p.Parent;
                }
            }
        }
    }
}
