/*
 * Checks the network settings model through the entry points the views use: SetParameterValue by
 * view name, Apply, Cancel, the dirty and validity flags, Ethernet IO parameters that depend on
 * the selected task, and default values. It also covers loading version 1 SNMP communities into
 * their newer string parameters, and the rules the security model applies to authorized clients
 * when it commits. The helpers at the end add clients and version 1 communities to a group's
 * working copy by type name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MELSALIO.FXM.ConfigurationModel.Common;
using MELSALIO.FXM.ConfigurationModel.ParameterModel.GeneralSettings.SnmpSettings;
using MELSALIO.FXM.Interfaces.DataTypes;
using MmSoftware.DtmManager.Globalization;
using MmSoftware.DtmManager.Parameter.Groups;
using MmSoftware.DtmManager.Parameter.SEFXMParameters;
using MmSoftware.DtmManager.Parameter.Types;
using Xunit;
using static MELSALIO.FXM.ConfigurationModel.Tests.TestSupport;

namespace MELSALIO.FXM.ConfigurationModel.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void NetworkSettings_AreSetByViewAppliedAndCancelled_AndAnInvalidValueIsSeen()
        {
            var settings = NewModel().EipNetworkSettings;
            // The parameter object is fetched once and read again after Cancel, so the asserts
            // show that this same object holds the applied value.
            var ipAddress = (StringOfflineParameter)settings.GetIpDhcpModel().GetParameter(Constants.ParameterIpAddress);

            settings.SetParameterValue("ViewIpDhcp", Constants.ParameterIpAddress, "10.1.2.3");
            // A set makes the settings dirty. Apply clears IsDirty but leaves
            // StorageOfDataRequired true.
            Assert.True(settings.IsDirty);
            settings.Apply();
            Assert.False(settings.IsDirty);
            Assert.True(settings.StorageOfDataRequired);

            // The address is changed through another view name, ViewGeneral, and Cancel still
            // restores the applied 10.1.2.3.
            settings.SetParameterValue("ViewGeneral", Constants.ParameterIpAddress, "10.9.9.9");
            settings.Cancel();
            Assert.Equal("10.1.2.3", ipAddress.Value);
            Assert.False(settings.IsDirty);

            // NTP setting 5 makes AllModifiedParametersValid false and 1 makes it true again, so
            // validity follows the latest value.
            settings.SetParameterValue("ViewNtpClientConfiguration", Constants.NtpSetting, "5");
            Assert.False(settings.AllModifiedParametersValid);
            settings.SetParameterValue("ViewNtpClientConfiguration", Constants.NtpSetting, "1");
            Assert.True(settings.AllModifiedParametersValid);
        }

        [Fact]
        public void EthernetIo_ReachesTheParameterOfTheSelectedTaskOrOfTheModel_AndAppliesDefaults()
        {
            var settings = NewModel().EipNetworkSettings;
            var ethernetIo = settings.GetEthernetIoModel();

            // A fresh model has MAST as its task, so PeriodTime resolves to the parameter whose id
            // is PeriodTime followed by MAST, and the set by view lands there.
            settings.SetParameterValue("ViewEthernetIo", CetControlParameterConstants.PeriodTime, "10");

            var period = ethernetIo.GetActualParameter(CetControlParameterConstants.PeriodTime);
            Assert.Same(ethernetIo.GetParameter(CetControlParameterConstants.PeriodTime + "MAST"), period);
            Assert.Equal("10", ((StringOfflineParameter)period).Value);
            // ParameterTask does not depend on the task, so GetActualParameter returns the model's
            // own parameter for it.
            Assert.Same(ethernetIo.GetParameter(CetControlParameterConstants.ParameterTask), ethernetIo.GetActualParameter(CetControlParameterConstants.ParameterTask));
            settings.SetParameterValue("ViewEthernetIo", Constants.BridgePriority, "4096");
            Assert.Equal("4096", Value(ethernetIo, Constants.BridgePriority));

            // ApplyDefaultValue puts the task period back to the empty string.
            ethernetIo.ApplyDefaultValue();
            Assert.Equal("", ((StringOfflineParameter)period).Value);
        }

        [Fact]
        public void Snmp_LoadsVersion1Communities_AndTakesValueAndCaptionOfAnEditableEnumeration()
        {
            var snmp = NewModel().EipNetworkSettings.GetSnmpModel();
            // The version 1 record is built from a separate SnmpModel's default group holding the
            // old community enumerations. The group is committed before Save, then wrapped as a
            // header, a data length and the group's bytes.
            var version1 = new SnmpModel().DefaultParameterGroup;
            AddCommunity(version1, nameof(EnumerationOfflineParameter), Constants.CommunitySet, 0);
            AddCommunity(version1, nameof(EnumerationOfflineParameter), Constants.CommunityGet, 1);
            AddCommunity(version1, nameof(EditableEnumerationOfflineParameter), Constants.CommunityTrap, 3);
            version1.CommitChanges();
            var records = new MemoryStream();
            version1.Save(records);
            var data = new PersistenceStream();
            data.WriteHeaderInformation(new PersistenceMetaInformation(MetaInformationId.Snmp, 1));
            data.WriteDataLength((int)records.Length);
            records.WriteTo(data);

            Load(data.ToArray(), snmp);

            // Loading turns the old enumerations into string parameters with the New ids. Values 0
            // and 1 come back as public and private, and the editable trap takes operators, the
            // caption of its entry. The old trap parameter is gone.
            Assert.Equal("public", ((StringOfflineParameter)snmp.GetParameter(Constants.CommunitySetNew)).Value);
            Assert.Equal("private", ((StringOfflineParameter)snmp.GetParameter(Constants.CommunityGetNew)).Value);
            Assert.Equal("operators", ((StringOfflineParameter)snmp.GetParameter(Constants.CommunityTrapNew)).Value);
            Assert.Null(snmp.GetParameter(Constants.CommunityTrap));

            var trap = (EditableEnumerationOfflineParameter)snmp.ParameterAccess.AddParameter(Constants.CommunityTrap, nameof(EditableEnumerationOfflineParameter));
            trap.Entries = new List<EnumerationEntry> { new EnumerationEntry(2, new ResourceToken("alert")), new EnumerationEntry(3, new ResourceToken(" ")) };
            // An editable enumeration takes "value,text": 3 selects the entry with value 3 and
            // guests becomes its EditValue.
            snmp.SetParameterValue(Constants.CommunityTrap, "3,guests");
            Assert.Equal(3, trap.Value);
            Assert.Equal("guests", trap.EditValue);
        }

        [Fact]
        public void Security_CommitDropsClientsWithoutAddress_AndRejectsInvalidDuplicateOrOverlappingEntries()
        {
            var security = NewModel().EipNetworkSettings.GetSecurityModel();
            var clients = security.GetAuthedAddressGroupWorkingCopy();
            // Client1 has an address and Empty has none; the commit keeps Client1, drops Empty and
            // leaves the model clean.
            Client(clients, "Client1", "192.168.0.10");
            Client(clients, "Empty", "");
            Assert.True(security.IsDirty);
            security.CommitChanges();
            Assert.Equal(new[] { "Client1" }, clients.ParameterAccess.AllParameters.Select(client => client.Id));
            Assert.False(security.IsDirty);

            Client(clients, "Invalid", "300.1.2.3");
            security.CommitChanges();
            Client(clients, "Same", "192.168.0.10");
            security.CommitChanges();
            Client(clients, "Net1", "10.1.0.0", "255.0.0.0");
            Client(clients, "Net2", "10.2.0.0", "255.0.0.0");
            security.CommitChanges();

            Assert.Equal(new[] { "Client1" }, clients.ParameterAccess.AllParameters.Select(client => client.Id));

            Client(clients, "Net3", "10.2.0.0", "255.255.0.0");
            security.CommitChanges();
            Assert.Equal(new[] { "Client1", "Net3" }, clients.ParameterAccess.AllParameters.Select(client => client.Id));
        }

        private static void Client(IParameterGroupWorkingCopy clients, string id, string ipAddress, string subnetMask = null)
        {
            var client = (AuthedAddressOfflineParameter)clients.ParameterAccess.AddParameter(id, nameof(AuthedAddressOfflineParameter));
            client.IpAddress = ipAddress;
            // Subnet is on only when a mask is given; otherwise the mask is the empty string.
            client.Subnet = subnetMask != null;
            client.SubnetMask = subnetMask ?? string.Empty;
        }

        /// <summary>
        /// A version 1 community enumeration: its value, and the caption of its last entry.
        /// </summary>
        private static void AddCommunity(IParameterGroupWorkingCopy group, string typeName, string parameterId, int value)
        {
            // The cast to EnumerationOfflineParameter is taken for both type names passed in. The
            // single entry has the given value, so SetValue selects it, and the last entry's
            // caption is always operators.
            var parameter = (EnumerationOfflineParameter)group.ParameterAccess.AddParameter(parameterId, typeName);
            parameter.Entries = new List<EnumerationEntry> { new EnumerationEntry(value, new ResourceToken("operators")) };
            parameter.SetValue(value);
        }
    }
}
