/*
 * Checks the whole configuration model end to end. One test fills network settings of several
 * views, a security client, an added Ethernet IO task with its own period, a topology of two
 * devices, the head bus data and a modification XML. It saves the model to a string, loads that
 * string into a second model set up the same way, and reads every value back. The other test gives
 * Load text that is not compressed, compressed bytes the model refuses, and a compressed head bus
 * record with nothing after it. It expects a trace message in the first case and FxmException in
 * the other two.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using MELSALIO.FXM.ConfigurationModel.Common;
using MELSALIO.FXM.ConfigurationModel.ParameterModel;
using MELSALIO.FXM.ConfigurationModel.ParameterModel.ModificationManagementModel;
using MELSALIO.FXM.ConfigurationModel.ParameterModel.SpecificSettings;
using MELSALIO.FXM.Exceptions;
using MELSALIO.FXM.Interfaces.DataTypes;
using MmSoftware.DtmManager.Globalization;
using MmSoftware.DtmManager.Parameter.SEFXMParameters;
using MmSoftware.DtmManager.Parameter.Types;
using Xunit;
using static MELSALIO.FXM.ConfigurationModel.Tests.TestSupport;

namespace MELSALIO.FXM.ConfigurationModel.Tests
{
    public class ConfigurationTests
    {
        /// <summary>
        /// Gzips the bytes and returns them as Base64 text. This lets the failing Load cases get
        /// past decompression, so the record reading is what fails.
        /// </summary>
        private static string Compress(byte[] data)
        {
            var output = new MemoryStream();
            // The GZipStream must be disposed before ToArray, because disposing writes the last
            // compressed block and the gzip footer. ToArray still works on the MemoryStream that
            // the disposal closes.
            using (var gzip = new GZipStream(output, CompressionMode.Compress))
            {
                gzip.Write(data, 0, data.Length);
            }

            return Convert.ToBase64String(output.ToArray());
        }

        [Fact]
        public void WholeConfiguration_IsSavedAndLoadedIntoANewModel()
        {
            var model = NewModel();
            var settings = model.EipNetworkSettings;
            // Values go in as text by view name and parameter id, as a view passes them. The Ftp
            // flag is set as "1" but is expected back as the integer 1, so that parameter keeps a
            // typed working value rather than the text.
            settings.SetParameterValue("ViewIpDhcp", Constants.ParameterIpAddress, "10.1.2.3");
            settings.SetParameterValue("ViewEthernetIo", CetControlParameterConstants.StartingMode, "Warm");
            settings.SetParameterValue("ViewSecurity", Constants.Ftp, "1");
            settings.SetParameterValue("ViewSnmp", Constants.Location, "Hall 2");
            settings.SetParameterValue("ViewNtpClientConfiguration", Constants.PollingPeriod, "60");
            settings.GetPrmExtendParameterModel().SetParameterValue(PrmParameterConstants.BaudRate, "250");
            // The DTM tag is committed through its own model; the other edits are committed by
            // settings.Apply further down.
            settings.GetCetDtmInfoModel().SetParameterValue(Constants.DtmTag, "Head 1");
            settings.GetCetDtmInfoModel().CommitChanges();
            // The cast holds because AddParameter is asked for the AuthedAddressOfflineParameter
            // type by name; the client goes into the working copy of the authorized-address group.
            var client = (AuthedAddressOfflineParameter)settings.GetSecurityModel().GetAuthedAddressGroupWorkingCopy().ParameterAccess
                .AddParameter("Client1", nameof(AuthedAddressOfflineParameter));
            client.IpAddress = "192.168.0.10";

            var ethernetIo = settings.GetEthernetIoModel();
            // A second task is built in three steps that must agree: a group named RÁPIDA under
            // the task group, a period parameter whose id is the PeriodTime id followed by the
            // task name, and an entry with value 1 and tag RÁPIDA in the task enumeration. The
            // name has a non-ASCII letter, so the round trip must keep it intact for the tag
            // asserts to pass.
            var fast = ethernetIo.GetGroup(CetControlParameterConstants.GroupTask).GroupAccess.CreateGroup("RÁPIDA");
            fast.ParameterAccess.AddParameter(CetControlParameterConstants.PeriodTime + "RÁPIDA", nameof(StringOfflineParameter));
            var task = (EnumerationOfflineParameter)ethernetIo.GetActualParameter(CetControlParameterConstants.ParameterTask);
            task.Entries = task.Entries.Append(new EnumerationEntry(1, new ResourceToken("RÁPIDA")) { Tag = "RÁPIDA" }).ToList();
            // Order matters here: entry 1 is selected first, so GetActualParameter sends the "20"
            // to the RÁPIDA period parameter rather than to the MAST one.
            ethernetIo.SetParameterValue(CetControlParameterConstants.ParameterTask, "1");
            ethernetIo.SetParameterValue(CetControlParameterConstants.PeriodTime, "20");
            // Apply commits the working values of all views before the model is saved.
            settings.Apply();

            model.TopologyConfiguration.UpdateTopology(new[] { Device("a", 1, "A"), Device("b", 2, "B") }, false);
            // Head bus values and the configuration modification XML are set directly on their
            // parts, which the whole-model save also carries.
            model.HeadBusAndSlavesConfiguration.BaudRate = 250;
            model.HeadBusAndSlavesConfiguration.BinaryConfiguration = "CAFE";
            model.LastModification.SetIncrementalModificationXml(IncrementalModificationSource.CetConfiguration, "<Configuration/>");

            // The second model is initialized from the same settings file before it loads the
            // string that Save returned.
            var loaded = NewModel();
            loaded.Load(model.Save());

            var loadedSettings = loaded.EipNetworkSettings;
            Assert.Equal("10.1.2.3", Value(loadedSettings.GetIpDhcpModel(), Constants.ParameterIpAddress));
            Assert.Equal("Warm", Value(loadedSettings.GetEthernetIoModel(), CetControlParameterConstants.StartingMode));
            Assert.Equal(1, Value(loadedSettings.GetSecurityModel(), Constants.Ftp));
            Assert.Equal("Hall 2", Value(loadedSettings.GetSnmpModel(), Constants.Location));
            Assert.Equal("60", Value(loadedSettings.GetNtpClientConfigurationModel(), Constants.PollingPeriod));
            Assert.Equal("250", Value(loadedSettings.GetPrmExtendParameterModel(), PrmParameterConstants.BaudRate));
            Assert.Equal("Head 1", Value(loadedSettings.GetCetDtmInfoModel(), Constants.DtmTag));
            // Assert.Single also checks that the load neither duplicates the client nor adds
            // another entry.
            var loadedClient = Assert.Single(loadedSettings.GetSecurityModel().GetAuthedAddressGroupWorkingCopy().ParameterAccess.AllParameters);
            Assert.Equal("192.168.0.10", ((AuthedAddressOfflineParameter)loadedClient).IpAddress);

            var loadedEthernetIo = loadedSettings.GetEthernetIoModel();
            var loadedTask = (EnumerationOfflineParameter)loadedEthernetIo.GetActualParameter(CetControlParameterConstants.ParameterTask);
            // The loaded task enumeration must list MAST, which a fresh model already has,
            // followed by the added RÁPIDA entry, and RÁPIDA must still be selected.
            Assert.Equal(new[] { "MAST", "RÁPIDA" }, loadedTask.Entries.Select(entry => entry.Tag));
            Assert.Equal("RÁPIDA", loadedTask.SelectedEntry.Tag);
            Assert.Equal("20", ((StringOfflineParameter)loadedEthernetIo.GetActualParameter(CetControlParameterConstants.PeriodTime)).Value);

            // Slave devices come back in the order a, b, with the ids given to Device.
            Assert.Equal(new[] { "a", "b" }, loaded.TopologyConfiguration.SlaveDevices.Select(device => device.DeviceInfo.Id));
            Assert.Equal(250, loaded.HeadBusAndSlavesConfiguration.BaudRate);
            Assert.Equal("CAFE", loaded.HeadBusAndSlavesConfiguration.BinaryConfiguration);
            Assert.Equal("<Configuration/>", loaded.LastModification.GetIncrementalModificationXml(IncrementalModificationSource.CetConfiguration));
        }

        [Fact]
        public void Load_LogsDataThatIsNotCompressed_AndRejectsUnknownRecordsAndAMissingEndTag()
        {
            // The listener on the global Trace listeners captures the message Load writes for data
            // it cannot decompress. The finally block removes the listener even if Load throws, so
            // later tests do not write into this log.
            var log = new StringWriter();
            var listener = new TextWriterTraceListener(log);
            Trace.Listeners.Add(listener);
            var model = NewModel();
            try
            {
                model.Load("no compressed data");
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            // Flush makes sure all the listener wrote is in the StringWriter before it is read.
            listener.Flush();
            Assert.Contains("Failed to decompress", log.ToString());
            // This bad input is logged rather than thrown, and the model is left without slave
            // devices.
            Assert.Empty(model.TopologyConfiguration.SlaveDevices);

            // These bytes decompress, but Load is expected to refuse them with FxmException,
            // unlike the text above, which is only logged.
            Assert.Throws<FxmException>(() => NewModel().Load(Compress(new byte[] { 200, 1 })));

            // A head bus record saved alone, with nothing written after it, must also make Load
            // throw FxmException.
            var withoutEndTag = new PersistenceStream();
            new CanHeadBusAndSlavesConfiguration().Save(withoutEndTag);
            Assert.Throws<FxmException>(() => NewModel().Load(Compress(withoutEndTag.ToArray())));
        }
    }
}
