// Stand-in for the vendor's Common API (Seldavik.Api.Common.Core.Streaming): hands out the session IDs of the native
// streaming library, unique in the process.
using System.Threading;

namespace Seldavik.Api.Common.Core.Streaming
{
    public static class StreamingIDGenerator
    {
        static int s_LastID;

        public static int NewID()
        {
            return Interlocked.Increment(ref s_LastID);
        }
    }
}
