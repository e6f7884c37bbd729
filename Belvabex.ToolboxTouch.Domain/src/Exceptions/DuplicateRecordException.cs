using System;

namespace Belvabex.ToolboxTouch.Domain.Exceptions
{
    /// <summary>
    /// A record with the same key or name already exists.
    /// </summary>
    public class DuplicateRecordException : Exception
    {
        public DuplicateRecordException() : base("A record with the same key or name already exists.")
        {
        }

        public DuplicateRecordException(string message) : base(message)
        {
        }

        public DuplicateRecordException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
