/*
 * Maps each object kind name to a list of distinct integer attributes, with lookups that return
 * false or null for kinds never added.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obdatra.EngineeringBase.Client.Shared.ExcelReport
{
    class ExcelReportTableObjectAttributes
    {
        // Objectkind , Attributes
        private Dictionary<string, List<int>> m_ObjectAttributes;
        /// <summary>
        /// The setter swaps in another dictionary as is, so Add and the lookups then work on that
        /// instance.
        /// </summary>
        internal Dictionary<string, List<int>> ObjectAttributes
        {
            get { return m_ObjectAttributes; }
            set { m_ObjectAttributes = value; }
        }

        private ExcelReportTable m_Table;

        internal ExcelReportTableObjectAttributes(ExcelReportTable ert)
        {
            m_ObjectAttributes = new Dictionary<string, List<int>>();
            m_Table = ert;
        }

        internal bool ContainsObjectKind(string objectKind)
        {
            if (m_ObjectAttributes.ContainsKey(objectKind))
                return true;
            return false;
        }

        /// <summary>
        /// Creates the list for a new kind and ignores an attribute already present, so adding
        /// ("Cable", 5) twice leaves one entry.
        /// </summary>
        internal void Add(string objectKind,int  Attribute)
        {
            if (!m_ObjectAttributes.ContainsKey(objectKind)) 
                m_ObjectAttributes.Add(objectKind, new List<int>());
            if (!m_ObjectAttributes[objectKind].Contains(Attribute))
                m_ObjectAttributes[objectKind].Add(Attribute);
        }

        /// <summary>
        /// Returns the stored list itself, so changes made by the caller show up here; an unknown
        /// kind gives null.
        /// </summary>
        internal List<int> GetAttributeList(string objectKind)
        {
            if (m_ObjectAttributes.ContainsKey(objectKind))
            {
                return m_ObjectAttributes[objectKind];
            }
            return null;
        }

    }
 }
