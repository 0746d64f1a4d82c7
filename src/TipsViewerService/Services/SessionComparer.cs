using System.Collections.Generic;
using System.ServiceModel;

namespace PackageAdvicesService.Services
{
    // Mono hands out a new callback channel for each request, and it equals no other, itself included:
    // subscribers are told apart by their session.
    internal class SessionComparer : IEqualityComparer<IPAServiceCallback>
    {
        public bool Equals(IPAServiceCallback x, IPAServiceCallback y)
        {
            return ((IContextChannel)x).SessionId == ((IContextChannel)y).SessionId;
        }

        public int GetHashCode(IPAServiceCallback callback)
        {
            return ((IContextChannel)callback).SessionId.GetHashCode();
        }
    }
}
