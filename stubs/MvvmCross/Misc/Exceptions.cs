// Stand-in for MvvmCross's exception type (MvvmCross.Exceptions), which callers only import.
using System;

namespace MvvmCross.Exceptions
{
    public class MvxException : Exception
    {
        public MvxException()
        {
        }

        public MvxException(string message)
            : base(message)
        {
        }

        public MvxException(Exception innerException, string message)
            : base(message, innerException)
        {
        }
    }
}
