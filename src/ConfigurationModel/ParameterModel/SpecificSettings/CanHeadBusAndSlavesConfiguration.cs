/*
 * Holds a CAN baud rate and a binary configuration string, and saves them as one versioned block.
 * Both setters raise StorageOfDataRequired only when the value actually changes.
 */
using System.IO;
using MELSALIO.FXM.Interfaces.DataTypes;
using MELSALIO.FXM.Interfaces.Interfaces;

namespace MELSALIO.FXM.ConfigurationModel.ParameterModel.SpecificSettings
{
    public class CanHeadBusAndSlavesConfiguration : IHeadBusAndSlavesConfiguration, IPersistable
    {
        /// <summary>
        /// The persistence version. Should be incremented when changes are done to the save and load functions.
        /// </summary>
        private const byte PersistenceVersion = 2;

        private ushort _baudRate;
        private string _binaryConfiguration = string.Empty;

        public string BinaryConfiguration
        {
            get { return _binaryConfiguration; }
            set
            {
                if (value != _binaryConfiguration)
                {
                    _binaryConfiguration = value;
                    StorageOfDataRequired = true;
                }
            }
        }
        public ushort BaudRate
        {
            get { return _baudRate; }
            set
            {
                if (_baudRate != value)
                {
                    _baudRate = value;
                    StorageOfDataRequired = true;
                }
            }
        }
        public bool StorageOfDataRequired { get; set; }

        public void Save(PersistenceStream persistenceStream)
        {
            var headerMetaInformation = new PersistenceMetaInformation(MetaInformationId.IOMasterSpecificStart, PersistenceVersion);
            persistenceStream.WriteHeaderInformation(headerMetaInformation);

            // Writes the version-2 layout: the ushort baud rate as 2 bytes, then the string with
            // its length prefix. Load case 2 must read the values in this same order.
            var resultStream = new BinaryWriter(persistenceStream);
            resultStream.Write(_baudRate);
            resultStream.Write(_binaryConfiguration);
        }

        public void Load(PersistenceStream persistenceStream, PersistenceMetaInformation metaInformation)
        {
            // Load assigns the fields directly, bypassing the setters, so loading never raises
            // StorageOfDataRequired.
            var resultStream = new BinaryReader(persistenceStream);

            switch (metaInformation.Version)
            {
                // Version-1 blocks hold only the string, so _baudRate keeps whatever value it had
                // before.
                case 1:
                    _binaryConfiguration = resultStream.ReadString();
                    break;
                case 2:
                    _baudRate = resultStream.ReadUInt16();
                    _binaryConfiguration = resultStream.ReadString();
                    break;
                // Any other version returns without reading, which leaves both fields unchanged.
                default:
                    return;
            }
        }
    }
}
