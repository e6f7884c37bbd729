/*
 * Defines the exception for missing connectivity, using the standard three-constructor pattern;
 * its overloads forward the message and inner exception to Exception.
 */
using System;

namespace Belvabex.ToolboxTouch.Domain.Exceptions
{
    /// <summary>
    /// No internet connection is available.
    /// </summary>
    public class NoInternetConnectionException : Exception
    {
        public NoInternetConnectionException() : base("No internet connection is available.")
        {
        }

        public NoInternetConnectionException(string message) : base(message)
        {
        }

        /// <summary>
        /// Keeps the causing exception as InnerException.
        /// </summary>
        public NoInternetConnectionException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
