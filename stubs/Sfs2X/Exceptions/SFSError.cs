// Stand-in for the SmartFoxServer 2X C# client API: the error raised when an SFSObject or SFSArray value cannot be
// read as the type asked for (no value, or a value of another kind).
using System;

namespace Sfs2X.Exceptions
{
    public class SFSError : Exception
    {
        public SFSError(string message) : base(message)
        {
        }
    }
}
