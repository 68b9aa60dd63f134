// Stand-in for the host's sheet symbol queries (Obdatra Engineering Base is not rebuilt here).
using System.Linq;
using Obdatra.EngineeringBase.Client.Runtime;

namespace Obdatra.EngineeringBase.Client.Common
{
    public class QMObject
    {
        /// <summary>The symbols of the given kinds on a sheet; here every child of those kinds counts as unassociated.</summary>
        public ObjectCollection FindUnassociatedSymbols(Sheet sheet, ObjectKind[] kinds)
        {
            return new ObjectCollection(sheet.Children.Where(o => kinds.Contains(o.Kind)));
        }
    }
}
