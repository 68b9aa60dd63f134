/*
 * Holds target objects a copied object may merge with, in the order added, each flagged as parent
 * or not; callers add candidates, search them by attribute value and remove them by index.
 */
using System;
using System.Collections.Generic;
using Obdatra.EngineeringBase.Client.Runtime;

namespace Typical_Manager
{
    /// <summary>
    /// Objects of the target that a copied object can be merged with.
    /// </summary>
    class MergeCandList
    {
        public class MergeCand
        {
            private ObjectItem m_obj;
            private bool m_isParent;

            public ObjectItem Obj
            {
                get { return m_obj; }
            }

            // Candidate is a parent of the copied object
            public bool IsParent
            {
                get { return m_isParent; }
            }

            /// <summary>
            /// Read from the object on each access.
            /// </summary>
            public ObjectKind Kind
            {
                get { return m_obj.Kind; }
            }

            public MergeCand(ObjectItem obj, bool isParent)
            {
                m_obj = obj;
                m_isParent = isParent;
            }
        }

        private List<MergeCand> m_cands = new List<MergeCand>();

        public int Count
        {
            get { return m_cands.Count; }
        }

        public void Add(ObjectItem obj, bool isParent)
        {
            m_cands.Add(new MergeCand(obj, isParent));
        }

        /// <summary>
        /// An index outside 0 to Count - 1 throws, as for the list it wraps.
        /// </summary>
        public MergeCand Item(int index)
        {
            return m_cands[index];
        }

        public void RemoveItem(int index)
        {
            m_cands.RemoveAt(index);
        }

        // First candidate whose attribute has the value, else null (index -1)
        public MergeCand FindItemByAttribute(AttributeId attrID, string value, out int index)
        {
            // Compares each candidate's attribute text with the value as strings; the first match
            // wins, and index holds its position.
            for (index = 0; index < m_cands.Count; index++)
            {
                if (Globals.GetObjAttributeVal(m_cands[index].Obj, attrID) == value)
                {
                    return m_cands[index];
                }
            }
            // Index -1 marks that no candidate matched; it is not a valid index for Item or
            // RemoveItem.
            index = -1;
            return null;
        }
    }
}
