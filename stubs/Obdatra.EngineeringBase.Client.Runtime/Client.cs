// Stand-in for the host's plug-in base class and error type (Obdatra Engineering Base is not rebuilt here).
using System;

namespace Obdatra.EngineeringBase.Client
{
    /// <summary>
    /// Base of an add-in: the host calls Run with its application.
    /// </summary>
    public abstract class PlugInWizard
    {
        public abstract void Run(Runtime.Application app);
    }

    /// <summary>
    /// An error the host reports, with its result code.
    /// </summary>
    public class ApplicationErrorException : Exception
    {
        public ApplicationErrorException(string message, int obdatraResult)
            : base(message)
        {
            ObdatraResult = obdatraResult;
        }

        public int ObdatraResult { get; private set; }
    }
}
