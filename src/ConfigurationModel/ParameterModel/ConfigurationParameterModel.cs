/*
 * Bundles one DTM's settings, namely network settings, topology, the CAN head bus configuration
 * and modification tracking, and turns them into a single Base64 string and back. Save appends
 * each part's block to one PersistenceStream and ends it with an end tag, then gzip-compresses and
 * Base64-encodes the bytes. Load reverses that encoding and passes each header it reads to the
 * part that owns that id. Initialize prepares the network settings and modification tracking and
 * installs the settings reader for the given config file. The dirty flag is shared: reading it ORs
 * three parts, and writing it sets all three.
 */
using System;
using System.IO;
using System.IO.Compression;
using MELSALIO.FXM.ConfigurationModel.ParameterModel.GeneralSettings;
using MELSALIO.FXM.ConfigurationModel.ParameterModel.ModificationManagementModel;
using MELSALIO.FXM.Exceptions;
using MELSALIO.FXM.Interfaces.DataTypes;
using MELSALIO.FXM.Interfaces.Interfaces;
using MELSALIO.FXM.ConfigurationModel.ParameterModel.SpecificSettings;
using MELSALIO.FXM.ConfigurationModel.ParameterModel.TopologyModel;
using MELSALIO.FXM.UtilityLib;

namespace MELSALIO.FXM.ConfigurationModel.ParameterModel
{
    /// <summary>
    /// All settings of one DTM
    /// </summary>
    public class ConfigurationParameterModel : IDtmManagerPersistenceAdapter
    {
        /// <summary>
        /// Manage general settings, e.g. ServicePort.
        /// </summary>
        private readonly EthernetIpNetworkSettings _ethernetIpNetworkSettings = new EthernetIpNetworkSettings();

        /// <summary>
        /// Manage topology including management of IOStructures.
        /// </summary>
        private readonly TopologyManager _topologyConfiguration = new TopologyManager();

        /// <summary>
        /// Store configuration of a CAN head station with all CAN connected devices.
        /// </summary>
        private IHeadBusAndSlavesConfiguration _headBusAndSlavesConfiguration = new CanHeadBusAndSlavesConfiguration();
        
        /// <summary>
        /// Configuration of one CAN master with its CAN devices
        /// </summary>
        public IHeadBusAndSlavesConfiguration HeadBusAndSlavesConfiguration
        {
            get { return _headBusAndSlavesConfiguration; }
            // Replacing this object changes which configuration Save writes and Load fills. With
            // null, Save fails with a NullReferenceException, and Load fails once it reads a
            // HeadBusAndSlavesConfiguration block.
            set { _headBusAndSlavesConfiguration = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ConfigurationParameterModel()
        {
            // Created in the constructor, so StorageOfDataRequired and Save do not hit a null
            // reference when called before Initialize.
            LastModification = new ModificationManagement();
        }

        /// <summary>
        /// Topology Configuration
        /// </summary>
        public ITopology TopologyConfiguration
        {
            get { return _topologyConfiguration; }
        }

        /// <summary>
        /// Ethernet network settings (IP, Subnet, Gateway, FTP, SNMP, ...
        /// </summary>
        public EthernetIpNetworkSettings EipNetworkSettings
        {
            get { return _ethernetIpNetworkSettings; }
        }

        public ModificationManagement LastModification { get; private set; }



        /// <summary>
        /// Initialize the configuration parameter model.
        /// </summary>
        /// <param name="configFile">configuration file (App.config)</param>
        public void Initialize(string configFile)
        {
            _ethernetIpNetworkSettings.Initialize();
            LastModification.Initialize();

            // SettingsReader is set on the SettingFileAccess type, so it applies to every user of
            // SettingFileAccess, not only this model, and a later Initialize with another file
            // replaces it.
            SettingFileAccess.SettingsReader = new DtmSettingsReader(configFile);
        }

        /// <summary>
        /// Storage of data required flag.
        /// </summary>
        public bool StorageOfDataRequired
        {
            // Only these three parts take part: with only LastModification dirty the getter
            // returns true, and setting false clears all three.
            get { return (_ethernetIpNetworkSettings.StorageOfDataRequired || _topologyConfiguration.StorageOfDataRequired || LastModification.StorageOfDataRequired); }
            set
            {
                _ethernetIpNetworkSettings.StorageOfDataRequired = value;
                _topologyConfiguration.StorageOfDataRequired = value;
                LastModification.StorageOfDataRequired = value;
            }
        }

        /// <summary>
        /// Save the configuration parameter model
        /// </summary>
        public string Save()
        {
            var persistenceStream = new PersistenceStream();

            // Blocks are written in a fixed order (network settings, topology, CAN head bus
            // configuration, modification tracking), but Load accepts any order because it
            // dispatches on each header id.
            EipNetworkSettings.Save(persistenceStream);

            var topologyManager = TopologyConfiguration as TopologyManager;
            if (topologyManager != null)
            {
                topologyManager.Save(persistenceStream);
            }

            HeadBusAndSlavesConfiguration.Save(persistenceStream);

            LastModification.Save(persistenceStream);

            // Version 0 end tag; Load throws if it never reads a header with this id.
            var dtmConfigurationModelData = new PersistenceMetaInformation(MetaInformationId.EndTag, 0);
            persistenceStream.WriteHeaderInformation(dtmConfigurationModelData); //end tag for this dtm

            // If compression fails, SerializeData logs the error and returns an empty string, so
            // Save returns "" instead of throwing.
            var serializedData = SerializeData(persistenceStream);


            // Closed only after SerializeData has copied the bytes out with ToArray.
            persistenceStream.Close();

            return serializedData;
        }



        /// <summary>
        /// Load the configuration parameter model
        /// </summary>
        /// <param name="serializedData">string wich hold the configuration parameter model</param>
        public void Load(string serializedData)
        {
            // A failed Base64 decode or decompression gives a one-byte array holding zero here,
            // not an exception.
            var serializedByte = DeserializeString(serializedData);

            var persistenceStream = new PersistenceStream(serializedByte);

            var endTagFound = false;


            // Reads headers until the stream is exhausted, not until the end tag, so blocks after
            // an end tag are still processed. Each part's Load must consume exactly its own
            // payload, because the next header is read as soon as it returns.
            while (persistenceStream.Position < persistenceStream.Length)
            {
                var metaInformation = persistenceStream.ReadPersistenceHeader();

                switch (metaInformation.MetaInformationId)
                {
                    case MetaInformationId.GeneralSettings:
                        {
                            //Use Load Method instead of a Constructor.
                            //If no data are available e.g. in case of file version is 0, the method should create an empty model.
                            EipNetworkSettings.Load(persistenceStream, metaInformation);
                            break;
                        }

                    case MetaInformationId.TopologyManager:
                        {
                            TopologyConfiguration.Load(persistenceStream, metaInformation);
                            break;
                        }

                    case MetaInformationId.HeadBusAndSlavesConfiguration:
                        {
                            HeadBusAndSlavesConfiguration.Load(persistenceStream, metaInformation);
                            break;
                        }

                    case MetaInformationId.ModificationManagement:
                        {
                            LastModification.Load(persistenceStream, metaInformation);
                            break;
                        }

                    case MetaInformationId.EndTag:
                        {
                            endTagFound = true;
                            break;
                        }

                    default:
                        {
                            // Any id not handled above aborts the whole load, for example a
                            // SlaveDevice header at this level.
                            throw new FxmException("Not supported meta information Id specified!");
                        }

                }
            }

            if (!endTagFound)
            {
                throw new FxmException("Loading the persistent data did not read the end tag. Data is inconsistent!");
            }
        }

        /// <summary>
        /// Deserialize binary serialized string
        /// </summary>
        /// <param name="serializedData">serialized data as string</param>
        /// <returns>binary data</returns>
        private static byte[] DeserializeString(string serializedData)
        {
            byte[] persistentByte;
            try
            {
                //convert the data from Base64 and decompress it
                var byteArray = Convert.FromBase64String(serializedData);
                var serializedDataStream = new MemoryStream(byteArray);
                var uncompressedStream = new MemoryStream();
                var gzip = new GZipStream(serializedDataStream, CompressionMode.Decompress);

                int nRead;
                // Copies in 4096-byte chunks until Read returns 0, which marks the end of the
                // decompressed data, so the output size is not limited by the buffer.
                var buffer = new byte[4096];
                while ((nRead = gzip.Read(buffer, 0, buffer.Length)) != 0)
                {
                    uncompressedStream.Write(buffer, 0, nRead);
                }

                gzip.Close();

                persistentByte = uncompressedStream.ToArray();
            }
            catch (Exception ex)
            {
                var exception = new FxmException("Failed to decompress data from serialized stream.", ex);
                FxmExceptionHandler.LogException(exception);
                // The exception is only logged, not rethrown, and a one-element zero array stands
                // in for the data.
                persistentByte = new byte[1];
            }

            return persistentByte;
        }

        /// <summary>
        /// Serialize binary serialized string
        /// </summary>
        /// <param name="persistenceStream"></param>
        /// <returns>string</returns>
        private static string SerializeData(PersistenceStream persistenceStream)
        {
            // Stays empty if anything in the try block fails, because the catch only logs.
            var serializedString = "";
            try
            {
                var finalOutputStream = new MemoryStream();
                var compressedStream = new GZipStream(finalOutputStream, CompressionMode.Compress);

                var byteArray = persistenceStream.ToArray();
                compressedStream.Write(byteArray, 0, byteArray.Length);
                // GZipStream writes its final block only on Close, so Close has to come before
                // finalOutputStream.ToArray. Closing it also closes finalOutputStream, and
                // MemoryStream.ToArray still works on a closed stream.
                compressedStream.Close();

                serializedString = Convert.ToBase64String(finalOutputStream.ToArray());
                finalOutputStream.Close();
            }
            catch (Exception exception)
            {
                var fxmException = new FxmException("Failed to compress persisted configuration model.", exception);
                FxmExceptionHandler.LogException(fxmException);
            }

            return serializedString;
        }
    }
}
