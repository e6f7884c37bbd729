/*
 * Defines the exception for a failed inspection save, with the usual three constructors forwarding
 * to Exception.
 */
using System;

namespace Belvabex.ToolboxTouch.Domain.Exceptions
{
    /// <summary>
    /// The inspection could not be saved.
    /// </summary>
    public class InspectionException : Exception
    {
        /// <summary>
        /// With no arguments the message is fixed, so callers need not supply text.
        /// </summary>
        public InspectionException() : base("The inspection could not be saved.")
        {
        }

        public InspectionException(string message) : base(message)
        {
        }

        public InspectionException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
