// Stand-in for the vendor's Common API (Seldavik.Api.Common.Exceptions): the exceptions its device plug-ins throw.
using System;

namespace Seldavik.Api.Common.Exceptions
{
    public class ConnectionFailedException : Exception
    {
        public ConnectionFailedException(string message) : base(message) { }
    }

    public class StreamingInitializationFailedException : Exception
    {
        public StreamingInitializationFailedException(string message) : base(message) { }
    }

    public class StreamingInvalidDataException : Exception
    {
        public StreamingInvalidDataException(string message) : base(message) { }
    }
}
