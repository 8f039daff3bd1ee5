/*
 * Keeps the NTP switch, the primary and secondary server addresses and the polling period. It
 * stores them as a header with the Ntp id and version 1, followed by a length-prefixed block of
 * parameter bytes. Load receives the header its caller has already read, then reads the length and
 * the block back in the order Save wrote them.
 */
using System.IO;
using MELSALIO.FXM.ConfigurationModel.Common;
using MELSALIO.FXM.Interfaces.DataTypes;

namespace MELSALIO.FXM.ConfigurationModel.ParameterModel.GeneralSettings.NtpClientConfiguration
{
    public class NtpClientConfigurationModel : BaseViewModel
    {
        private const byte PersistenceVersion = 1;

        public override void Save(PersistenceStream persistenceStream)
        {
            var persistenceMetaInformation = new PersistenceMetaInformation(MetaInformationId.Ntp, PersistenceVersion);

            persistenceStream.WriteHeaderInformation(persistenceMetaInformation);

            // Serializing to a MemoryStream first gives the byte count that must precede the data.
            var stream = new MemoryStream();
            SaveAllParameters(stream);
            var parameterData = stream.ToArray();
            persistenceStream.WriteDataLength(parameterData.Length);
            persistenceStream.Write(parameterData, 0, parameterData.Length);
        }

        public override void Load(PersistenceStream persistenceStream, PersistenceMetaInformation metaInformation)
        {
            var version = metaInformation.Version;
            // A header whose version is not 1 leaves the model untouched and reads nothing more
            // from the stream.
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
            AddSwitchParameter(Constants.NtpSetting, T("CONFIG_NTP_SETTING"));
            AddStringParameter(Constants.PrimaryNtpSvrIpAddress, T("CONFIG_NTP_PRIMARY_SERVER"), "", T("UNIT_EMPTY"), true);
            AddStringParameter(Constants.SecondaryNtpSvrIpAddress, T("CONFIG_NTP_SECONDARY_SERVER"), "", T("UNIT_EMPTY"), true);
            // All four parameters are registered before base.Initialize is called.
            AddStringParameter(Constants.PollingPeriod, T("CONFIG_NTP_POLLING_PERIOD"), "", T("UNIT_EMPTY"), true);

            base.Initialize();
        }
    }
}
