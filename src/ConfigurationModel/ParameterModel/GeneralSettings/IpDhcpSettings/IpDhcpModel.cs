/*
 * Holds the IP address, subnet mask, default gateway, device name and DHCP switch parameters and
 * persists them as one block. Save writes a header with the IpDhcpSettings id and version 1, then
 * the byte count of the serialized parameters and the bytes themselves. Load is handed the header
 * its caller has already read, and then reads the count and the bytes in the same order.
 */
using System.IO;
using MELSALIO.FXM.ConfigurationModel.Common;
using MELSALIO.FXM.Interfaces.DataTypes;

namespace MELSALIO.FXM.ConfigurationModel.ParameterModel.GeneralSettings.IpDhcpSettings
{
    public class IpDhcpModel : BaseViewModel
    {
        private const byte PersistenceVersion = 1;

        public override void Save(PersistenceStream persistenceStream)
        {
            var persistenceMetaInformation = new PersistenceMetaInformation(MetaInformationId.IpDhcpSettings, PersistenceVersion);

            persistenceStream.WriteHeaderInformation(persistenceMetaInformation);

            // The parameters are first serialized into memory so that their byte count is known
            // and can be written ahead of them.
            var stream = new MemoryStream();
            SaveAllParameters(stream);
            var parameterData = stream.ToArray();
            persistenceStream.WriteDataLength(parameterData.Length);
            persistenceStream.Write(parameterData, 0, parameterData.Length);
        }

        public override void Load(PersistenceStream persistenceStream, PersistenceMetaInformation ipDhcpMetaInformation)
        {
            var version = ipDhcpMetaInformation.Version;
            // A block written with any other version is ignored, because the method returns before
            // reading anything from the stream.
            if (version != PersistenceVersion)
            {
                return;
            }

            int dataLength = persistenceStream.ReadDataLength();
            var data = new byte[dataLength];
            persistenceStream.Read(data, 0, data.Length);
            var stream = new MemoryStream(data);
            LoadAllParameters(stream);
        }

        public override void Initialize()
        {
            AddStringParameter(Constants.ParameterIpAddress, T("CONFIG_IP_ADDRESS"), "", T("UNIT_EMPTY"), true);
            AddStringParameter(Constants.ParameterSubnetMask, T("CONFIG_SUBNET_MASK"), "", T("UNIT_EMPTY"), true);
            AddStringParameter(Constants.ParameterDefaultGateway, T("CONFIG_DEFAULT_GATEWAY"), "", T("UNIT_EMPTY"), true);
            AddStringParameter(Constants.ParameterDeviceName, T("CONFIG_DEVICE_NAME"), "", T("UNIT_EMPTY"), true);
            AddSwitchParameter(Constants.ParameterDhcpEnabled, T("CONFIG_DHCP_ENABLED"));

            base.Initialize();
        }
    }
}
