/*
 * Groups the EthernetIo, IpDhcp, Security, Snmp, CetDtmInformation, PrmExtendParameter and
 * NtpClientConfiguration sub-models behind one persistable object. The constructor creates them,
 * and the object then passes Initialize, Save, Load, commit and undo calls on to them and combines
 * their dirty, validity and storage flags. Save frames their blocks between a start header and an
 * end header. Load reads headers until the end header arrives, so the sub-model blocks may come in
 * any order. SetParameterValue sends a view id to the matching sub-model, and the Get accessors
 * hand out the sub-models themselves.
 */
using System.Xml.Serialization;
using MmSoftware.DtmManager.Parameter;
using MmSoftware.DtmManager.Parameter.ParameterAccess;
using MmSoftware.DtmManager.Parameter.Types;
using MELSALIO.FXM.ConfigurationModel.Common;
using MELSALIO.FXM.ConfigurationModel.ParameterModel.GeneralSettings.CetDtmInformation;
using MELSALIO.FXM.ConfigurationModel.ParameterModel.GeneralSettings.EthernetIoSettings;
using MELSALIO.FXM.ConfigurationModel.ParameterModel.GeneralSettings.IpDhcpSettings;
using MELSALIO.FXM.ConfigurationModel.ParameterModel.GeneralSettings.NtpClientConfiguration;
using MELSALIO.FXM.ConfigurationModel.ParameterModel.GeneralSettings.PrmExtendParameters;
using MELSALIO.FXM.ConfigurationModel.ParameterModel.GeneralSettings.SecuritySettings;
using MELSALIO.FXM.ConfigurationModel.ParameterModel.GeneralSettings.SnmpSettings;
using MELSALIO.FXM.Interfaces.DataTypes;
using MELSALIO.FXM.Interfaces.Interfaces;

namespace MELSALIO.FXM.ConfigurationModel.ParameterModel.GeneralSettings
{
    public class EthernetIpNetworkSettings : IPersistable
    {
        /// <summary>
        /// The persistence version. Should be incremented when changes are done to the save and load functions.
        /// </summary>
        private const byte PersistenceVersion = 1;
        /// <summary>
        /// Sub-models, assigned only in the constructor; Save writes them in the order they are
        /// declared here.
        /// </summary>
        private readonly EthernetIoModel _ethernetIo;
        private readonly IpDhcpModel _ipDhcp;
        private readonly SecurityModel _security;
        private readonly SnmpModel _snmp;
        private readonly CetDtmInformationModel _cetControl;
        private readonly PrmExtendParameterModel _prmExtendParameter;
        private readonly NtpClientConfigurationModel _ntpClientConfiguration;
        /// <summary>
        /// Covers only five sub-models: the CetDtmInformation and PrmExtendParameter models are
        /// neither read nor written here. For example, if only _snmp reports true, the getter
        /// returns true, and setting false clears the flag on all five.
        /// </summary>
        public bool StorageOfDataRequired
        {
            get
            {
                return _ethernetIo.StorageOfDataRequired ||
                       _ipDhcp.StorageOfDataRequired ||
                       _security.StorageOfDataRequired ||
                       _snmp.StorageOfDataRequired ||
                       _ntpClientConfiguration.StorageOfDataRequired;
            }
            set
            {
                _ethernetIo.StorageOfDataRequired = value;
                _ipDhcp.StorageOfDataRequired = value;
                _security.StorageOfDataRequired = value;
                _snmp.StorageOfDataRequired = value;
                _ntpClientConfiguration.StorageOfDataRequired = value;
            }
        }

        /// <summary>
        /// The same meta object is reused for the end header with only its id changed, so the start
        /// header and the end header both carry PersistenceVersion.
        /// </summary>
        public void Save(PersistenceStream persistenceStream)
        {
            var ethernetIpNetworkSettingsMetaInformation = new PersistenceMetaInformation(MetaInformationId.EthernetIpNetworkSettingsStart, PersistenceVersion);
            persistenceStream.WriteHeaderInformation(ethernetIpNetworkSettingsMetaInformation);

            // Each sub-model writes its own start header and data, which
            // HandlePersistenceVersionOne later uses to dispatch by id.
            _ethernetIo.Save(persistenceStream);
            _ipDhcp.Save(persistenceStream);
            _security.Save(persistenceStream);
            _snmp.Save(persistenceStream);
            _cetControl.Save(persistenceStream);
            _prmExtendParameter.Save(persistenceStream);
            _ntpClientConfiguration.Save(persistenceStream);

            ethernetIpNetworkSettingsMetaInformation.MetaInformationId = MetaInformationId.EthernetIpNetworkSettingsEnd;
            persistenceStream.WriteHeaderInformation(ethernetIpNetworkSettingsMetaInformation);
        }

        /// <summary>
        /// Only version 1 is read; any other version returns without consuming anything from the
        /// stream.
        /// </summary>
        public void Load(PersistenceStream persistenceStream, PersistenceMetaInformation ethernetIpNetworkSettingsMetaInformation)
        {
            switch (ethernetIpNetworkSettingsMetaInformation.Version)
            {
                case 1:
                    HandlePersistenceVersionOne(persistenceStream);
                    break;

                default:
                    return;
            }
        }

        /// <summary>
        /// Reads one header at a time, and the matching sub-model's Load consumes the data that
        /// follows it. The loop stops only at the EthernetIpNetworkSettingsEnd header.
        /// ModelInformationStart and any id not listed are ignored, and the next header is read.
        /// </summary>
        private void HandlePersistenceVersionOne(PersistenceStream persistenceStream)
        {
            var endOfEthernetIpNetworkLoading = false;
            while (!endOfEthernetIpNetworkLoading)
            {
                var nextMetaInformation = persistenceStream.ReadPersistenceHeader();
                switch (nextMetaInformation.MetaInformationId)
                {
                    case (MetaInformationId.IpDhcpStart):
                        _ipDhcp.Load(persistenceStream, nextMetaInformation);
                        break;
                    case (MetaInformationId.EthernetIoSettingsStart):
                        _ethernetIo.Load(persistenceStream, nextMetaInformation);
                        break;
                    case (MetaInformationId.SecurityStart):
                        _security.Load(persistenceStream, nextMetaInformation);
                        break;
                    case (MetaInformationId.SnmpStart):
                        _snmp.Load(persistenceStream, nextMetaInformation);
                        break;
                    case (MetaInformationId.CetDtmInformationStart):
                        _cetControl.Load(persistenceStream, nextMetaInformation);
                        break;
                    case (MetaInformationId.PrmExtendParameterStart):
                        _prmExtendParameter.Load(persistenceStream, nextMetaInformation);
                        break;
                    case (MetaInformationId.NtpClientConfigurationStart):
                        _ntpClientConfiguration.Load(persistenceStream, nextMetaInformation);
                        break;
                    case (MetaInformationId.EthernetIpNetworkSettingsEnd):
                        endOfEthernetIpNetworkLoading = true;
                        break;
                    case (MetaInformationId.ModelInformationStart):
                        // This can happen since it was written for the device. Just ignore it.
                        break;
                }
            }
        }

        /// <summary>
        /// True as soon as any one of the five sub-models is dirty; the CetDtmInformation and
        /// PrmExtendParameter models are not consulted.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return _ethernetIo.IsDirty ||
                        _ipDhcp.IsDirty ||
                        _security.IsDirty ||
                        _snmp.IsDirty ||
                        _ntpClientConfiguration.IsDirty;
            }
        }

        /// <summary>
        /// True only when all five sub-models agree; the &amp;&amp; chain stops at the first one
        /// that returns false.
        /// </summary>
        public bool AllModifiedParametersValid
        {
            get
            {
                return _ethernetIo.AllModifiedParametersValid &&
                       _ipDhcp.AllModifiedParametersValid &&
                       _security.AllModifiedParametersValid &&
                       _snmp.AllModifiedParametersValid &&
                       _ntpClientConfiguration.AllModifiedParametersValid;
            }
        }

        public EthernetIpNetworkSettings()
        {
            _ethernetIo = new EthernetIoModel();
            _ipDhcp = new IpDhcpModel();
            _security = new SecurityModel();
            _snmp = new SnmpModel();
            _cetControl = new CetDtmInformationModel();
            _prmExtendParameter = new PrmExtendParameterModel();
            _ntpClientConfiguration = new NtpClientConfigurationModel();

            // Goes through the property setter, so the false value reaches the five sub-models
            // that the flag covers.
            StorageOfDataRequired = false;
        }

        public EthernetIoModel GetEthernetIoModel()
        {
            return _ethernetIo;
        }

        public CetDtmInformationModel GetCetDtmInfoModel()
        {
            return _cetControl;
        }

        public IpDhcpModel GetIpDhcpModel()
        {
            return _ipDhcp;
        }

        public SnmpModel GetSnmpModel()
        {
            return _snmp;
        }

        public SecurityModel GetSecurityModel()
        {
            return _security;
        }

        public PrmExtendParameterModel GetPrmExtendParameterModel()
        {
            return _prmExtendParameter;
        }

        public NtpClientConfigurationModel GetNtpClientConfigurationModel()
        {
            return _ntpClientConfiguration;
        }

        /// <summary>
        /// Commits six sub-models (all but _cetControl), then raises StorageOfDataRequired on the
        /// five it covers, which makes the committed state count as needing storage.
        /// </summary>
        public void Apply()
        {
            _ethernetIo.CommitChanges();
            _ipDhcp.CommitChanges();
            _security.CommitChanges();
            _snmp.CommitChanges();            
            _ntpClientConfiguration.CommitChanges();
            _prmExtendParameter.CommitChanges();
            StorageOfDataRequired = true;
        }

        /// <summary>
        /// Undoes the same six sub-models that Apply commits, and always reports true.
        /// </summary>
        public bool Cancel()
        {
            _ethernetIo.UndoChanges();
            _ipDhcp.UndoChanges();
            _security.UndoChanges();
            _snmp.UndoChanges();
            _ntpClientConfiguration.UndoChanges();
            _prmExtendParameter.UndoChanges();

            return true;
        }

        public void SetParameterValue(string viewId, string parameterId, string value)
        {
            // View ids are compared exactly and with case sensitivity. "ViewIpDhcp" and
            // "ViewGeneral" both go to _ipDhcp, and an unmatched id is ignored. For example,
            // ("ViewSnmp", p, v) reaches only _snmp.SetParameterValue(p, v).
            if (string.Equals(viewId, "ViewEthernetIo"))
                _ethernetIo.SetParameterValue(parameterId, value);
            else if (string.Equals(viewId, "ViewIpDhcp") || string.Equals(viewId, "ViewGeneral"))
                _ipDhcp.SetParameterValue(parameterId, value);
            else if (string.Equals(viewId, "ViewSecurity"))
                _security.SetParameterValue(parameterId, value);
            else if (string.Equals(viewId, "ViewSnmp"))
                _snmp.SetParameterValue(parameterId, value);
            else if (string.Equals(viewId, "ViewNtpClientConfiguration"))
                _ntpClientConfiguration.SetParameterValue(parameterId, value);
        }

        /// <summary>
        /// Passes the call to all seven sub-models, in the same order Save uses.
        /// </summary>
        public void Initialize()
        {
            _ethernetIo.Initialize();
            _ipDhcp.Initialize();
            _security.Initialize();
            _snmp.Initialize();
            _cetControl.Initialize();
            _prmExtendParameter.Initialize();
            _ntpClientConfiguration.Initialize();
        }
    }
}
