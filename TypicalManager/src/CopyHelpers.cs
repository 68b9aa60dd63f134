using System;
using Obdatra.EngineeringBase.Client.Runtime;

namespace Typical_Manager
{
    // An association role with its related object, to delete or add after merging
    class RoleObj
    {
        public ObjectItem Item { get; set; }
        public AssociationRole Role { get; set; }
    }

    // Count of the associated objects of one kind and type
    class ObjTypeCount
    {
        /// <summary>
        /// Init starts the count at 1, so the object that creates the entry is already counted;
        /// call IncrementMemberCount only for each further object of the same kind and type.
        /// </summary>
        public ObjectKind Kind { get; private set; }
        public ObjectType Type { get; private set; }
        public int MemberCount { get; private set; }

        public void Init(ObjectKind kind, ObjectType type)
        {
            Kind = kind;
            Type = type;
            MemberCount = 1;
        }

        public void IncrementMemberCount()
        {
            MemberCount++;
        }
    }

    // One level of a folder hierarchy: kind and name
    class HierarchyItem
    {
        public ObjectKind HLType { get; set; }
        public string HLName { get; set; }
    }

    // An associated object with the string it is sorted by
    public class AssocObject
    {
        public ObjectItem RelatedObject { get; private set; }
        public AssociationRole Role { get; private set; }
        public string SortString { get; private set; }

        /// <summary>
        /// All three values are set only here and cannot change afterwards, so the sort key of an
        /// entry stays fixed.
        /// </summary>
        public AssocObject(ObjectItem relatedObject, AssociationRole role, string sortString)
        {
            RelatedObject = relatedObject;
            Role = role;
            SortString = sortString;
        }
    }

    // A location before or after the copy
    class LocationObj
    {
    }
}
