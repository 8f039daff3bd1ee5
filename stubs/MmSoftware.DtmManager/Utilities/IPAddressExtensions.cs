// Stand-in for the dtmManager parameter framework: IP address helpers.
using System.Linq;
using System.Net;

namespace MmSoftware.DtmManager.Utilities
{
    public static class IPAddressExtensions
    {
        /// <summary>
        /// True when both addresses lie in the same network of the given mask
        /// </summary>
        public static bool IsInSameSubnet(this IPAddress address, IPAddress other, IPAddress subnetMask)
        {
            var addressBytes = address.GetAddressBytes();
            var otherBytes = other.GetAddressBytes();
            var maskBytes = subnetMask.GetAddressBytes();

            return addressBytes.Length == otherBytes.Length && addressBytes.Length == maskBytes.Length &&
                   Enumerable.Range(0, maskBytes.Length).All(i => (addressBytes[i] & maskBytes[i]) == (otherBytes[i] & maskBytes[i]));
        }
    }
}
