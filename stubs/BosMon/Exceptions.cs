// Stand-in for the host program's API (exceptions): only the members the plug-in calls.
using System;

namespace BosMon.Exceptions
{
    public class BosMonException : Exception
    {
        public BosMonException() { }
        public BosMonException(string message) : base(message) { }
        public BosMonException(string message, Exception inner) : base(message, inner) { }
    }

    public class BosMonArgumentNullException : BosMonException
    {
        public BosMonArgumentNullException() { }
        public BosMonArgumentNullException(string message) : base(message) { }
    }

    public class BosMonInternalException : BosMonException
    {
        public BosMonInternalException() { }
        public BosMonInternalException(string message) : base(message) { }
    }

    public class BosMonArgumentException : BosMonException
    {
        public BosMonArgumentException() { }
        public BosMonArgumentException(string message) : base(message) { }
    }

    public class BosMonFormatException : BosMonException
    {
        public BosMonFormatException() { }
    }

    public class BosMonIOException : BosMonException
    {
        public BosMonIOException() { }
        public BosMonIOException(string message) : base(message) { }
    }
}
