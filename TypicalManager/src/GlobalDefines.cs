using System;
using Obdatra.EngineeringBase.Client.Runtime;

namespace Typical_Manager
{
    public static class GlobalDefines
    {
        // State of a target function in the grid
        public enum State
        {
            /// <summary>
            /// NotDefined is the first member, so it is the default value of any State field;
            /// SetState also shows the NotDefined text for any unlisted value.
            /// </summary>
            NotDefined,
            Predefined,
            Copied,
            TypeMismatch,
            NotValid
        }

        // Column the target list is sorted by
        public enum SortField
        {
            Function,
            Comment,
            Type,
            Typical
        }

        public enum SortMode
        {
            Up,
            Down
        }

        // What the location selection lists: units or installation locations
        public enum LocationMode
        {
            Units,
            Locations
        }

        /// <summary>
        /// GENERIC_FUNCTION is a const, so its value is copied into every caller at compile time
        /// and all users must be rebuilt after changing it.
        /// </summary>
        public static class ObjectTypeID
        {
            // A generic function takes typicals of any type
            public const ObjectType GENERIC_FUNCTION = ObjectType.TYPFolder;
        }

        // Attributes of a function that name its typical
        public static readonly int[] TypicalAIDs = new int[] { (int)AttributeId.Typical };
    }
}
