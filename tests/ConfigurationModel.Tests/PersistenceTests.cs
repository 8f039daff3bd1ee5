/*
 * Checks how single parts write and read their records. Each part is saved into a
 * PersistenceStream and loaded into a new instance. Older record versions are built by hand as a
 * header followed by raw fields in the order that version's reader takes them. The head bus
 * configuration and the device info are loaded from version 1 records, and the field such a record
 * lacks comes back as 0 or as an empty string.
 */
using System;
using System.IO;
using MELSALIO.FXM.ConfigurationModel.Common;
using MELSALIO.FXM.ConfigurationModel.ParameterModel.CetInterfaceModel;
using MELSALIO.FXM.ConfigurationModel.ParameterModel.SpecificSettings;
using MELSALIO.FXM.ConfigurationModel.ParameterModel.TopologyModel.SlaveDevice;
using MELSALIO.FXM.Interfaces.DataTypes;
using Xunit;
using static MELSALIO.FXM.ConfigurationModel.Tests.TestSupport;

namespace MELSALIO.FXM.ConfigurationModel.Tests
{
    public class PersistenceTests
    {
        /// <summary>
        /// A record as an older version wrote it: the header, then what the writer puts.
        /// </summary>
        private static byte[] Record(MetaInformationId id, byte version, Action<BinaryWriter> write)
        {
            // Only the header goes through PersistenceStream; the writer puts the rest raw, with
            // no data length, so the bytes after the header are exactly what the part's Load
            // reads.
            var stream = new PersistenceStream();
            stream.WriteHeaderInformation(new PersistenceMetaInformation(id, version));
            write(new BinaryWriter(stream));
            return stream.ToArray();
        }

        [Fact]
        public void CanHeadBusConfiguration_SavesVersion2_AndLoadsVersion1()
        {
            // Setting the values alone makes the part require storage, before any save.
            var configuration = new CanHeadBusAndSlavesConfiguration { BaudRate = 500, BinaryConfiguration = "01AF" };
            Assert.True(configuration.StorageOfDataRequired);

            var loaded = new CanHeadBusAndSlavesConfiguration();
            Reload(configuration, loaded);
            Assert.Equal(500, loaded.BaudRate);
            Assert.Equal("01AF", loaded.BinaryConfiguration);

            var version1 = new CanHeadBusAndSlavesConfiguration();
            // The version 1 record carries only the binary configuration string, so BaudRate must
            // come back as 0.
            Load(Record(MetaInformationId.HeadBusAndSlavesConfiguration, 1, writer => writer.Write("FF00")), version1);
            Assert.Equal(0, version1.BaudRate);
            Assert.Equal("FF00", version1.BinaryConfiguration);
        }

        [Fact]
        public void DtmProfile_OffersTheSupportedProfiles_AndSavesTheActiveOne()
        {
            // SupportedProfile is never set here; it must equal the constant XML of supported
            // profiles.
            var profile = new DtmProfile { ActiveProfile = "CIMR profile" };
            Assert.Equal(Constants.SupportedDtmProfilesXmlString, profile.SupportedProfile);

            var loaded = new DtmProfile();
            Reload(profile, loaded);

            Assert.Equal("CIMR profile", loaded.ActiveProfile);
        }

        [Fact]
        public void DeviceInfo_LoadsVersion1Data_WithoutPartNumber()
        {
            var data = Record(MetaInformationId.DeviceInfo, 1, writer =>
            {
                // Write(byte[]) puts the four bytes with no length prefix, so the address takes
                // four bytes, as a uint does.
                writer.Write(BitConverter.GetBytes(3u));
                // Each string gets BinaryWriter's length prefix; the order name, vendor, type,
                // version, id must match the order in which the load reads them.
                writer.Write("Pump");
                writer.Write("Vendor");
                writer.Write("Type");
                writer.Write("1.0");
                writer.Write("id-3");
                writer.Write(8u);
                writer.Write(2u);
            });
            var deviceInfo = new DeviceInfo(null);

            Load(data, deviceInfo);

            var expected = new DeviceInfo(null) { Address = 3, DeviceName = "Pump", Vendor = "Vendor", DeviceType = "Type", Version = "1.0", Id = "id-3", InputSize = 8, OutputSize = 2 };
            Assert.Equal(expected, deviceInfo);
            // PartNumber is checked on its own and must be empty for data without that field.
            Assert.Equal(string.Empty, deviceInfo.PartNumber);
        }
    }
}
