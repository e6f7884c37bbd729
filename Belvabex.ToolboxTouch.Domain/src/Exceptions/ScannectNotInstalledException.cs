/*
 * Defines the exception for the absent Scannect app; each constructor forwards to Exception, and
 * the parameterless one supplies a fixed message.
 */
using System;

namespace Belvabex.ToolboxTouch.Domain.Exceptions
{
    /// <summary>
    /// The Scannect app is not installed.
    /// </summary>
    public class ScannectNotInstalledException : Exception
    {
        public ScannectNotInstalledException() : base("The Scannect app is not installed.")
        {
        }

        /// <summary>
        /// A custom message replaces the default one entirely.
        /// </summary>
        public ScannectNotInstalledException(string message) : base(message)
        {
        }

        public ScannectNotInstalledException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
