/*
 * Holds the string keys, group ids and fixed values that the configuration model uses for
 * parameters, groups and persisted settings, spread over four classes of constants. A setting can
 * appear in more than one class under a different literal, for example Constants.RstpEnabled is
 * "RSTPEnabled" while CetControlParameterConstants.RstpEnabled is "EnableRSTP", so a lookup works
 * only with the class that matches the data being read. Every member is a const, so its value is
 * copied into each calling assembly at compile time, and changing one requires rebuilding those
 * assemblies.
 */
namespace MELSALIO.FXM.ConfigurationModel.Common
{
    public class Constants
    {
        /// <summary>
        /// Two-character literal "T_" including the underscore; code that adds or strips it has to
        /// handle exactly these two characters.
        /// </summary>
        public const string ParameterStructurePrefix = "T_";
        /// <summary>
        /// Declared uint, so a product with it stays uint: any factor of 4,294,968 or more gives
        /// more than uint.MaxValue (4,294,967,295), which wraps in an unchecked context and throws
        /// in a checked one.
        /// </summary>
        public const uint RpiMultiplyer = 1000u;
        public const string ActionAdd = "Add";
        public const string ActionEdit = "Edit";
        public const string ActionDelete = "Delete";
        /// <summary>
        /// For the Parameter keys below, the literal equals the member name except for
        /// ParameterDhcpEnabled, whose literal is "ParameterDHCPEnabled"; matching must use the
        /// literal.
        /// </summary>
        public const string ParameterIpAddress = "ParameterIpAddress";
        public const string ParameterSubnetMask = "ParameterSubnetMask";
        public const string ParameterDefaultGateway = "ParameterDefaultGateway";
        public const string ParameterRackIdentification = "ParameterRackIdentification";
        public const string ParameterRackNumber = "ParameterRackNumber";
        public const string ParameterSlotNumber = "ParameterSlotNumber";
        public const string ParameterDeviceName = "ParameterDeviceName";
        public const string ParameterDhcpEnabled = "ParameterDHCPEnabled";
        public const string ParameterRpiT2O = "ParameterRpiT2O";
        public const string ParameterRpiO2T = "ParameterRpiO2T";
        public const string ParameterHoldUpTime = "ParameterHoldUpTime";
        public const string ParameterDeviceList = "ParameterDeviceList";
        public const string ParameterStructureName = "ParameterStructureName";
        public const string ParameterVariableName = "ParameterVariableName";
        public const string ParameterImportMode = "ParameterImportMode";
        public const string ParameterDefaultName = "ParameterDefaultName";
        /// <summary>
        /// None of these four prefixes starts another one ("Byte" and "Bit" already differ after
        /// the "B"), so a StartsWith test matches at most one of them.
        /// </summary>
        public const string ParameterInputBytePrefix = "ParameterInputByte";
        public const string ParameterInputBitPrefix = "ParameterInputBit";
        public const string ParameterOutputBytePrefix = "ParameterOutputByte";
        public const string ParameterOutputBitPrefix = "ParameterOutputBit";
        /// <summary>
        /// Several keys from here on share a member name with CetControlParameterConstants but not
        /// its literal, for example BridgePriority here against "RSTPBridgePriority" there.
        /// </summary>
        public const string RstpEnabled = "RSTPEnabled";
        public const string BridgePriority = "BridgePriority";
        public const string QosEnable = "QosEnable";
        /// <summary>
        /// One key covers both directions here, while CetControlParameterConstants splits it into
        /// QoSPriorityForInput and QoSPriorityForOutput.
        /// </summary>
        public const string PriorityForInOut = "PriorityForInOut";
        public const string PrpEnabled = "PRPEnabled";
        public const string RedundantOwner = "RedundantOwner";
        public const string CcotfEnabled = "CCOTFEnabled";
        public const string MasterMode = "MasterMode";
        /// <summary>
        /// Of the members named alike in both classes, only ConnectionSignature, RedundantOwner and
        /// MasterMode have the same literal in each.
        /// </summary>
        public const string ConnectionSignature = "ConnectionSignature";
        public const string DefaultIpForPrimaryNtpServer = "DefaultIpForPrimaryNTPServer";
        public const string DtmTag = "DtmTag";
        public const string DtmSystemTag = "DtmSystemTag";
        public const string DtmDescriptor = "DtmDescriptor";
        public const string DtmProtocol = "DtmProtocol";
        public const string IpAddressManagers = "IpAddressMangers";
        public const string IpAddressManager1 = "IpAddressManager1";
        public const string IpAddressManager2 = "IpAddressManager2";
        public const string Agent = "Agent";
        public const string Location = "Location";
        public const string Contact = "Contact";
        public const string EnableSnmpManager = "EnableSnmpManager";
        public const string CommunityNames = "CommunityNames";
        public const string CommunitySet = "CommunitySet";
        public const string CommunityGet = "CommunityGet";
        public const string CommunityTrap = "CommunityTrap";
        public const string CommunitySetNew = "CommunitySetNew";
        public const string CommunityGetNew = "CommunityGetNew";
        public const string CommunityTrapNew = "CommunityTrapNew";
        public const string Security = "Security";
        public const string EnableAuthFailureTrap = "EnableAuthFailureTrap";
        /// <summary>
        /// The service keys Ftp through Eip use mixed case ("Ftp", not "FTP"), so a case-sensitive
        /// match against an upper-case name does not find them.
        /// </summary>
        public const string Ftp = "Ftp";
        public const string Snmp = "Snmp";
        public const string Http = "Http";
        public const string Ntp = "Ntp";
        public const string Eip = "Eip";
        public const string AccessControl = "AccessControl";
        public const string EnforceSecurity = "EnforceSecurity";
        public const string UnlockSecurity = "UnlockSecurity";
        public const string AuthedAddress = "AuthedAddress";
        public const string AuthedAddressList = "AuthedAddressList";
        public const string SecurityGeneralGroup = "SecurityGeneralGroup";
        public const string NtpClientConfig = "NtpClientConfig";
        public const string NtpSetting = "NTPSetting";
        public const string PrimaryNtpSvrIpAddress = "PrimaryNtpSvrIpAddress";
        public const string SecondaryNtpSvrIpAddress = "SecondaryNtpSvrIpAddress";
        public const string PollingPeriod = "PollingPeriod";
        public const string PortNumber = "PortNumber";
        public const string TransportLayerProtocol = "TransportLayerProtocol";
        public const string GroupIoStructure = "GroupIoStructure";
        public const string GroupIoVariable = "GroupIoVariable";
        /// <summary>
        /// Typed int so it can be compared with string.Length without a cast.
        /// </summary>
        public const int ValidatorIoStructureNameLength = 32;
        /// <summary>
        /// A complete XML document in one literal. Its attributes use single quotes, so no escaping
        /// is needed inside the C# string. It lists two Profile entries with ids 8 and 32, and
        /// DtmProfile copies it into SupportedProfile when it is constructed.
        /// </summary>
        public const string SupportedDtmProfilesXmlString = "<?xml version='1.0' encoding='UTF-8'?><CetControlProfileDescription xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xsi:noNamespaceSchemaLocation='CetControlProfileDescription.xsd' version='1.0'><ProfileSupported><Profile id='8' name='DIMR profile' comment='Data Integrated Ready Module profile'/><Profile id='32' name='CIMR profile' comment='Control Integrated Ready Module profile '/></ProfileSupported></CetControlProfileDescription>";
    }

    public class PrmParameterConstants
    {
        public const string AssemblyIoSignature = "AssemblyIoSignature";
        public const string CcotfCounter = "CcotfCounter";
        public const string BaudRate = "BaudRate";
        public const string FallbackStrategy = "FallbackStrategy";
    }

    public class CetControlProfileConstants
    {
        public const string GroupProfile = "GroupProfile";
        public const string ParameterProfile = "ParameterProfile";
    }

    /// <summary>
    /// Literals here often differ from the matching keys in Constants, for example IpAddress is
    /// "IPAddress" and Gateway is "GatewayAddress", so keys from the two classes must not be mixed.
    /// </summary>
    public class CetControlParameterConstants
    {
        public const string EthernetParametersGroup = "EthernetParameters";
        public const string IpAddress = "IPAddress";
        public const string Gateway = "GatewayAddress";
        public const string Subnet = "SubnetMask";
        public const string DeviceName = "DeviceName";
        public const string DhcpEnabled = "DHCPEnabled";
        public const string EthernetServicesGroup = "EthernetServices";
        public const string RstpEnabled = "EnableRSTP";
        public const string BridgePriority = "RSTPBridgePriority";
        public const string QosEnable = "EnableQoS";
        public const string QoSPriorityForInput = "QoSPriorityForInput";
        public const string QoSPriorityForOutput = "QoSPriorityForOutput";
        public const string PrpEnabled = "EnablePRP";
        public const string ConnectionSignature = "ConnectionSignature";
        /// <summary>
        /// The member is spelled SyslogEnabled, but its literal "SysLogEnabled" uses the same
        /// "SysLog" casing as the other three SysLog keys.
        /// </summary>
        public const string SysLogAddress = "SysLogAddress";
        public const string SyslogEnabled = "SysLogEnabled";
        public const string SysLogPortNumber = "SysLogPortNumber";
        public const string SysLogProtocol = "SysLogProtocol";
        public const string CcotfEnabled = "EnableCCOTF";
        public const string RedundantOwner = "RedundantOwner";
        public const string MasterMode = "MasterMode";
        public const string RackId = "RackId";
        public const string SlotNumber = "SlotNumber";
        public const string DefaultNtpIpAddress1 = "DefaultNTPIPAddress1";
        public const string CpuStateBehavior = "CPUStateBehavior";
        public const string FirmwareSaltPwd = "FirmwareSaltPwd";
        public const string ParameterTask = "ParameterTask";
        public const string GroupTask = "GroupTask";
        /// <summary>
        /// The member name and the literal differ in this group: PeriodTime is "Period", WatchDog
        /// is "Watchdog" and TaskMode is "IsCyclic", and any lookup goes by the literal.
        /// </summary>
        public const string PeriodTime = "Period";
        public const string WatchDog = "Watchdog";
        public const string TaskMode = "IsCyclic";
        public const string StartingMode = "StartingMode";
        public const string TaskParameterGroupId = "TaskParameters";
    }
}
