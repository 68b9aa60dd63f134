/*
 * Builds fixed display names for ten unit and ten installation location attributes, numbered from
 * 1 in the order the attributes are listed.
 */
using System;
using System.Collections.Generic;
using Obdatra.EngineeringBase.Client.Runtime;

namespace Typical_Manager
{
    /// <summary>
    /// Names of the unit and installation location attributes, keyed by their attribute id (as int).
    /// </summary>
    public class MainWindowModel
    {
        public Dictionary<int, string> UnitNames { get; private set; }
        public Dictionary<int, string> LocationNames { get; private set; }

        public MainWindowModel()
        {
            AttributeId[] units = { AttributeId.ASSIGNMENT_EXT_3, AttributeId.ASSIGNMENT_EXT_4, AttributeId.ASSIGNMENT_EXT_5, AttributeId.ASSIGNMENT_EXT_6, AttributeId.ASSIGNMENT_EXT_7,
                AttributeId.ASSIGNMENT_EXT_8, AttributeId.ASSIGNMENT_EXT_9, AttributeId.ASSIGNMENT_EXT_10, AttributeId.ASSIGNMENT_EXT_11, AttributeId.ASSIGNMENT_EXT_12 };
            AttributeId[] locations = { AttributeId.INSTALLATIONS_EXT_1, AttributeId.INSTALLATIONS_EXT_2, AttributeId.INSTALLATIONS_EXT_3, AttributeId.INSTALLATIONS_EXT_4, AttributeId.INSTALLATIONS_EXT_5,
                AttributeId.INSTALLATIONS_EXT_6, AttributeId.INSTALLATIONS_EXT_7, AttributeId.INSTALLATIONS_EXT_8, AttributeId.INSTALLATIONS_EXT_9, AttributeId.INSTALLATIONS_EXT_10 };

            UnitNames = new Dictionary<int, string>();
            LocationNames = new Dictionary<int, string>();
            // The loop reads both arrays by the same index, so each must hold exactly ten
            // attributes.
            for (int i = 0; i < 10; i++)
            {
                // Names are 1-based: the first listed attribute, ASSIGNMENT_EXT_3, gets "Unit 1".
                UnitNames.Add((int)units[i], "Unit " + (i + 1));
                LocationNames.Add((int)locations[i], "Location " + (i + 1));
            }
        }
    }
}
