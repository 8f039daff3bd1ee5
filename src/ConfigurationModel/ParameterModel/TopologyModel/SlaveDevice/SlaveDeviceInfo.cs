/*
 * Describes a slave device. DeviceIoInfo pairs a DeviceInfo with its variable pages. DeviceInfo
 * holds the address, identity strings and I/O sizes; it saves them as a versioned block, copies
 * them from another instance and compares them field by field. Assigning DeviceName calls an
 * optional IDeviceNameUpdater with the new name and the current VariableNameSuffixNumber, so the
 * order in which fields are set decides which suffix the updater sees.
 */
using System;
using MELSALIO.FXM.Interfaces.DataTypes;
using MELSALIO.FXM.Interfaces.Interfaces;
using MELSALIO.FXM.UtilityLib;
using MELSALIO.FXM.VariableEditor.DataModel;
using System.Collections.Generic;
using System.IO;

namespace MELSALIO.FXM.ConfigurationModel.ParameterModel.TopologyModel.SlaveDevice
{
    public class DeviceIoInfo
    {
        public DeviceInfo DeviceInfo { get; set; }
        public List<VariablePageInfo> VariablePageInfos { get; set; }
    }

    public class DeviceInfo : IPersistable, System.IEquatable<DeviceInfo>
    {
        /// <summary>
        /// The persistence version. Should be incremented when changes are done to the save and load functions.
        /// </summary>
        private const byte PersistenceVersion = 2;

        private IDeviceNameUpdater _deviceNameUpdater;
        private string _deviceName;

        public bool StorageOfDataRequired { get; set; }

        public void Save(PersistenceStream persistenceStream)
        {
            var deviceInfoMetaInformation = new PersistenceMetaInformation(MetaInformationId.DeviceInfoStart, PersistenceVersion);
            persistenceStream.WriteHeaderInformation(deviceInfoMetaInformation);

            var resultStream = new BinaryWriter(persistenceStream);
            // The address is written as the 4 raw bytes that BitConverter produces in machine byte
            // order, and Load reads exactly those 4 bytes back. The strings that follow carry
            // length prefixes and must stay in the order Load case 2 reads them.
            byte[] b = BitConverter.GetBytes(Address);
            resultStream.Write(b, 0, b.Length);
            resultStream.Write(DeviceName);
            resultStream.Write(PartNumber);
            resultStream.Write(Vendor);
            resultStream.Write(DeviceType);
            resultStream.Write(Version);
            resultStream.Write(Id);
            // VariableNameSuffixNumber and the updater are not saved; only the fields written here
            // survive a save and load.
            resultStream.Write(InputSize);
            resultStream.Write(OutputSize);
        }

        public void Load(PersistenceStream persistenceStream, PersistenceMetaInformation metaInformation)
        {
            var resultStream = new BinaryReader(persistenceStream);
            var data = new byte[4];
            switch (metaInformation.Version)
            {
                // Version-1 blocks have no PartNumber, so that property keeps its current value.
                case 1:
                    persistenceStream.Read(data, 0, data.Length);
                    Address = BitConverter.ToUInt32(data, 0);
                    // Assigning DeviceName here calls the updater with the suffix that is current
                    // at that moment, because the suffix is not stored in the block.
                    DeviceName = resultStream.ReadString();
                    Vendor = resultStream.ReadString();
                    DeviceType = resultStream.ReadString();
                    Version = resultStream.ReadString();
                    Id = resultStream.ReadString();
                    InputSize = resultStream.ReadUInt32();
                    OutputSize = resultStream.ReadUInt32();
                    break;
                case 2:
                    persistenceStream.Read(data, 0, data.Length);
                    Address = BitConverter.ToUInt32(data, 0);
                    DeviceName = resultStream.ReadString();
                    PartNumber = resultStream.ReadString();
                    Vendor = resultStream.ReadString();
                    DeviceType = resultStream.ReadString();
                    Version = resultStream.ReadString();
                    Id = resultStream.ReadString();
                    InputSize = resultStream.ReadUInt32();
                    OutputSize = resultStream.ReadUInt32();
                    break;
                // Unknown versions return without reading, leaving every property unchanged.
                default:
                    return;
            }
        }

        public DeviceInfo(IDeviceNameUpdater deviceNameUpdater)
        {
            _deviceNameUpdater = deviceNameUpdater;
            // DeviceName is set before VariableNameSuffixNumber, so the updater passed in is
            // called once here with an empty name and a null suffix.
            DeviceName = string.Empty;
            PartNumber = string.Empty;
            Vendor = string.Empty;
            DeviceType = string.Empty;
            Version = string.Empty;
            Id = string.Empty;
            VariableNameSuffixNumber = string.Empty;
        }

        #region Properties

        public uint Address { get; set; }

        public string VariableNameSuffixNumber { get; set; }

        /// <summary>
        /// The updater is called on every assignment, including one that repeats the current name.
        /// </summary>
        public string DeviceName
        {
            get { return _deviceName; }
            set
            {
                _deviceName = value;
                //Notify device name changed.
                if (_deviceNameUpdater != null)
                {
                    _deviceNameUpdater.HandleDeviceNameChanged(_deviceName, VariableNameSuffixNumber);
                }
            }
        }
        public string PartNumber { get; set; }
        public string Vendor { get; set; }
        public string DeviceType { get; set; }
        public string Version { get; set; }
        public string Id { get; set; }
        public uint InputSize { get; set; }
        public uint OutputSize { get; set; }
        public IDeviceNameUpdater DeviceNameUpdater
        {
            get { return _deviceNameUpdater; }
            set { _deviceNameUpdater = value; }
        }

        /// <summary>
        /// VariableNameSuffixNumber is copied before DeviceName, so the updater is called with the
        /// source's suffix. The updater reference itself is not copied.
        /// </summary>
        public void Load(DeviceInfo sourceDeviceInfo)
        {
            this.Id = sourceDeviceInfo.Id;
            this.Address = sourceDeviceInfo.Address;
            this.VariableNameSuffixNumber = sourceDeviceInfo.VariableNameSuffixNumber;
            this.DeviceName = sourceDeviceInfo.DeviceName;
            this.DeviceType = sourceDeviceInfo.DeviceType;
            this.InputSize = sourceDeviceInfo.InputSize;
            this.OutputSize = sourceDeviceInfo.OutputSize;
            this.Vendor = sourceDeviceInfo.Vendor;
            this.Version = sourceDeviceInfo.Version;
            this.PartNumber = sourceDeviceInfo.PartNumber;
        }

        #endregion

        /// <summary>
        /// Compares every persisted field, with strings compared by value. VariableNameSuffixNumber
        /// and the updater are left out, so two instances that differ only in those still count as
        /// equal.
        /// </summary>
        public bool Equals(DeviceInfo otherDeviceInfo)
        {
            if (otherDeviceInfo == null)
                return false;

            return Id == otherDeviceInfo.Id   
                && Address == otherDeviceInfo.Address   
                && DeviceName == otherDeviceInfo.DeviceName
                && DeviceType == otherDeviceInfo.DeviceType
                && InputSize == otherDeviceInfo.InputSize   
                && OutputSize == otherDeviceInfo.OutputSize   
                && Vendor == otherDeviceInfo.Vendor
                && Version == otherDeviceInfo.Version
                && PartNumber == otherDeviceInfo.PartNumber;
        }
    }
}
