// Stand-in for the vendor's Common API (Seldavik.Api.Common.Core.Streaming): hands out the session IDs of the native
// streaming library, unique in the process.
using System;
using System.Threading;

namespace Seldavik.Api.Common.Core.Streaming
{
    public static class StreamingIDGenerator
    {
        static int s_LastID;

        [ThreadStatic]
        static int t_LastID;

        public static int NewID()
        {
            t_LastID = Interlocked.Increment(ref s_LastID);
            return t_LastID;
        }

        /// <summary>The ID NewID last handed out on this thread (so a host can read the session a plug-in's class opened).</summary>
        public static int LastID
        {
            get { return t_LastID; }
        }
    }
}
