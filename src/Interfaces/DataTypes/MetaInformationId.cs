/*
 * Numbers the kinds of persisted record, one byte each, matching the single id byte that
 * PersistenceStream writes before each record. Paired names share one value, so IpDhcpStart and
 * IpDhcpSettings are both 7, and a record written under one name is read under the other.
 */
namespace MELSALIO.FXM.Interfaces.DataTypes
{
    /// <summary>
    /// Id of a persisted record. A record is written under one name and read under the other of its pair.
    /// </summary>
    public enum MetaInformationId : byte
    {
        /// <summary>
        /// Zero also marks the end of a stream, because ReadPersistenceHeader turns a missing byte
        /// into 0.
        /// </summary>
        EndTag = 0,
        GeneralSettings = 1,
        EthernetIpNetworkSettingsStart = GeneralSettings,
        EthernetIpNetworkSettingsEnd = 2,
        ModelInformationStart = 3,
        TopologyManager = 4,
        HeadBusAndSlavesConfiguration = 5,
        /// <summary>
        /// This name adds no new id; it shares 5 with HeadBusAndSlavesConfiguration.
        /// </summary>
        IOMasterSpecificStart = HeadBusAndSlavesConfiguration,
        ModificationManagement = 6,
        IpDhcpStart = 7,
        IpDhcpSettings = IpDhcpStart,
        EthernetIoSettingsStart = 8,
        EthernetIo = EthernetIoSettingsStart,
        SecurityStart = 9,
        Security = SecurityStart,
        SnmpStart = 10,
        Snmp = SnmpStart,
        CetDtmInformationStart = 11,
        CetDtmInformation = CetDtmInformationStart,
        PrmExtendParameterStart = 12,
        PrmExtendParameters = PrmExtendParameterStart,
        NtpClientConfigurationStart = 13,
        Ntp = NtpClientConfigurationStart,
        CanSlaveDeviceModel = 14,
        SlaveDevice = CanSlaveDeviceModel,
        DeviceInfo = 15,
        DeviceInfoStart = DeviceInfo,
        IOModel = 16,
        IoModelStart = IOModel,
        VariableEditor = 17,
        DtmSelectedProfile = 18
    }
}
