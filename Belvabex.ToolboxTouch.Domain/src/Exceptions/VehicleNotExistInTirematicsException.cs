/*
 * Defines the exception for a vehicle unknown to Tirematics; its three constructors forward to
 * Exception, and the parameterless one supplies a fixed message.
 */
using System;

namespace Belvabex.ToolboxTouch.Domain.Exceptions
{
    /// <summary>
    /// The vehicle does not exist in Tirematics.
    /// </summary>
    public class VehicleNotExistInTirematicsException : Exception
    {
        public VehicleNotExistInTirematicsException() : base("The vehicle does not exist in Tirematics.")
        {
        }

        public VehicleNotExistInTirematicsException(string message) : base(message)
        {
        }

        /// <summary>
        /// The inner exception, if given, is kept for the caller's diagnostics.
        /// </summary>
        public VehicleNotExistInTirematicsException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
