/*
 * Keeps the fixed supported-profile XML next to a settable ActiveProfile string and persists only
 * ActiveProfile, as one string after a DtmSelectedProfile header of version 1.
 */
using MELSALIO.FXM.ConfigurationModel.Common;
using MELSALIO.FXM.Interfaces;
using MELSALIO.FXM.Interfaces.DataTypes;
using MELSALIO.FXM.Interfaces.Interfaces;
using System.IO;

namespace MELSALIO.FXM.ConfigurationModel.ParameterModel.CetInterfaceModel
{
    public class DtmProfile : IPersistable
    {
        private const byte PersistenceVersion = 1;

        public string SupportedProfile { get; private set; }

        public string ActiveProfile { get; set; }

        public DtmProfile()
        {
            SupportedProfile = Constants.SupportedDtmProfilesXmlString;
            ActiveProfile = "";
        }

        public bool StorageOfDataRequired { get; set; }

        public void Save(PersistenceStream persistenceStream)
        {
            var dtmProfileMetaInformation = new PersistenceMetaInformation(MetaInformationId.DtmSelectedProfile, PersistenceVersion);
            persistenceStream.WriteHeaderInformation(dtmProfileMetaInformation);

            // The writer is not disposed, because disposing a BinaryWriter closes the underlying
            // stream. Write(string) stores a length prefix, and ReadString in Load depends on it.
            var writer = new BinaryWriter(persistenceStream);
            writer.Write(ActiveProfile);
        }

        public void Load(PersistenceStream persistenceStream, PersistenceMetaInformation dtmProfileMetaInformation)
        {
            var reader = new BinaryReader(persistenceStream);
            var metaInfoVersion = dtmProfileMetaInformation.Version;

            // Any other version reads nothing past the header and leaves ActiveProfile unchanged,
            // which is empty after construction.
            if (metaInfoVersion != PersistenceVersion)
            {
                return;
            }

            ActiveProfile = reader.ReadString();
        }
    }
}
