using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ServiceModel;

namespace PackageAdvicesService.Services
{
    // Mono hands out a new callback channel for each request, and it equals no other, itself included:
    // subscribers are told apart by their session. A channel keeps the session id it first had,
    // since Mono gives one whose client is gone another id.
    internal class SessionComparer : IEqualityComparer<IPAServiceCallback>
    {
        /// <summary>
        /// Keys are held weakly and matched by reference, so a dropped channel loses its entry and
        /// its own Equals is never used.
        /// </summary>
        private readonly ConditionalWeakTable<IPAServiceCallback, string> sessionIds = new ConditionalWeakTable<IPAServiceCallback, string>();

        public bool Equals(IPAServiceCallback x, IPAServiceCallback y)
        {
            return SessionId(x) == SessionId(y);
        }

        public int GetHashCode(IPAServiceCallback callback)
        {
            return SessionId(callback).GetHashCode();
        }

        private string SessionId(IPAServiceCallback callback)
        {
            // Throws InvalidCastException for a callback that is not an IContextChannel.
            return sessionIds.GetValue(callback, channel => ((IContextChannel)channel).SessionId);
        }
    }
}
