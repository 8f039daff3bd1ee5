// Stand-in for the dtmManager parameter framework: one entry of the authorized clients list.
using System.IO;
using System.Net;
using System.Net.Sockets;
using MmSoftware.DtmManager.Parameter.Types;

namespace MmSoftware.DtmManager.Parameter.SEFXMParameters
{
    public class AuthedAddressOfflineParameter : OfflineParameter
    {
        public AuthedAddressOfflineParameter(string id) : base(id, new AuthedAddress(string.Empty, false, string.Empty))
        {
        }

        public string IpAddress
        {
            get { return Address.IpAddress; }
            set { WorkingValue = Address with { IpAddress = value }; }
        }

        public bool Subnet
        {
            get { return Address.Subnet; }
            set { WorkingValue = Address with { Subnet = value }; }
        }

        public string SubnetMask
        {
            get { return Address.SubnetMask; }
            set { WorkingValue = Address with { SubnetMask = value }; }
        }

        /// <summary>
        /// Why the entry is not valid, or null when it is.
        /// </summary>
        public string ValidationError
        {
            get
            {
                if (!IsIpV4Address(IpAddress))
                {
                    return "The IP address is not valid.";
                }

                return Subnet && !IsIpV4Address(SubnetMask) ? "The subnet mask is not valid." : null;
            }
        }

        private AuthedAddress Address
        {
            get { return (AuthedAddress)WorkingValue; }
        }

        private static bool IsIpV4Address(string text)
        {
            return IPAddress.TryParse(text, out var address) && address.AddressFamily == AddressFamily.InterNetwork && text.Split('.').Length == 4;
        }

        protected override void Write(BinaryWriter writer, object value)
        {
            var address = (AuthedAddress)value;
            writer.Write(address.IpAddress);
            writer.Write(address.Subnet);
            writer.Write(address.SubnetMask);
        }

        protected override object Read(BinaryReader reader)
        {
            return new AuthedAddress(reader.ReadString(), reader.ReadBoolean(), reader.ReadString());
        }

        private record AuthedAddress(string IpAddress, bool Subnet, string SubnetMask);
    }
}
