// Stand-in for the host's application object (Obdatra Engineering Base is not rebuilt here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obdatra.EngineeringBase.Client.Runtime
{
    /// <summary>
    /// The host application as the add-in gets it.
    /// </summary>
    public class Application
    {
    }

    /// <summary>
    /// The host application with its extended interfaces.
    /// </summary>
    public class ExApplication : Application
    {
        public InternalInterfaces InternalInterfaces { get; } = new InternalInterfaces();
    }

    /// <summary>
    /// The host's internal (COM) interfaces: the objects registered here, looked up by interface type.
    /// </summary>
    public class InternalInterfaces
    {
        public List<object> Objects { get; } = new List<object>();

        public object GetInterface(Type type)
        {
            return Objects.FirstOrDefault(type.IsInstanceOfType);
        }
    }
}
