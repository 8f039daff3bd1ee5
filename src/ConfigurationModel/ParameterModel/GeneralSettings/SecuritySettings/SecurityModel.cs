/*
 * Manages security settings in two parameter groups, each edited through its own working copy: a
 * general group of six switches and an authorized-address list. Save writes a Security header with
 * version 1 and then two length-prefixed blocks, the general group first and the address list
 * second. Load reads them back in that order and uses a custom record reader for the address list,
 * which creates entries that are not yet present. CommitChanges and UndoChanges act on both
 * copies. A commit of the address list only goes through when the list passes every check in
 * IsAclInErrorState.
 */
using System;
using System.IO;
using System.Linq;
using MELSALIO.FXM.ConfigurationModel.Common;
using MmSoftware.DtmManager.Parameter;
using MmSoftware.DtmManager.Parameter.Groups;
using MmSoftware.DtmManager.Parameter.SEFXMParameters;
using MmSoftware.DtmManager.Parameter.Rules;
using MmSoftware.DtmManager.Parameter.Types;
using MmSoftware.DtmManager.Utilities;
using MELSALIO.FXM.Interfaces.DataTypes;

namespace MELSALIO.FXM.ConfigurationModel.ParameterModel.GeneralSettings.SecuritySettings
{
    public class SecurityModel : BaseViewModel
    {
        /// <summary>
        /// These working copies are created in the constructor, and IsDirty, Save, Load, commit and
        /// undo all go through them.
        /// </summary>
        private readonly IParameterGroupWorkingCopy _authedAddressGroupWorkingCopy;
        private readonly IParameterGroupWorkingCopy _generalGroupWorkingCopy;

        private const byte PersistenceVersion = 1;

        public override void Save(PersistenceStream persistenceStream)
        {
            var persistenceMetaInformation = new PersistenceMetaInformation(MetaInformationId.Security, PersistenceVersion);

            persistenceStream.WriteHeaderInformation(persistenceMetaInformation);

            // Each group is serialized into memory first so that its length can be written ahead
            // of its bytes; Load depends on this framing and on the general-then-address order.
            var generalStream = new MemoryStream();
            _generalGroupWorkingCopy.Save(generalStream);
            var generalParameterData = generalStream.ToArray();
            persistenceStream.WriteDataLength(generalParameterData.Length);
            persistenceStream.Write(generalParameterData, 0, generalParameterData.Length);

            var authedAddressStream = new MemoryStream();
            _authedAddressGroupWorkingCopy.Save(authedAddressStream);
            var authedAddressParameterData = authedAddressStream.ToArray();
            persistenceStream.WriteDataLength(authedAddressParameterData.Length);
            persistenceStream.Write(authedAddressParameterData, 0, authedAddressParameterData.Length);
        }

        public override void Load(PersistenceStream persistenceStream, PersistenceMetaInformation securityMetaInformation)
        {
            var version = securityMetaInformation.Version;
            if (version != PersistenceVersion)
            {
                return;
            }

            // Rules stay in Import mode for the whole import and are only switched to
            // ForceDeviceConfiguration after the loaded values have been committed.
            EnableRules(EnableRulesFlags.Import);

            int generalStreamLength = persistenceStream.ReadDataLength();
            var generalStreamData = new byte[generalStreamLength];
            persistenceStream.Read(generalStreamData, 0, generalStreamData.Length);
            var generalStream = new MemoryStream(generalStreamData);
            _generalGroupWorkingCopy.Load(generalStream);

            int authedAddressStreamLength = persistenceStream.ReadDataLength();
            var authedAddressStreamData = new byte[authedAddressStreamLength];
            persistenceStream.Read(authedAddressStreamData, 0, authedAddressStreamData.Length);
            var authedAddressStream = new MemoryStream(authedAddressStreamData);
            // The address list goes through the record reader below instead of the working copy's
            // own Load, because that reader adds entries the group does not contain yet.
            Load(authedAddressStream, _authedAddressGroupWorkingCopy);

            // Committing runs the empty-entry removal and the list checks, so an invalid loaded
            // address list is undone rather than kept.
            CommitChanges();

            EnableRules(EnableRulesFlags.ForceDeviceConfiguration);
        }

        /// <summary>
        /// Reads records of the form [4-byte id length][UTF-16 id][4-byte data length][data] until
        /// a read comes up short or a length is negative or too large, and then returns without
        /// error. The lengths are decoded with BitConverter, so they use the machine's byte order.
        /// For example, an id of two characters is stored with the length prefix 4.
        /// </summary>
        void Load(Stream stream, IParameterGroup parameterGroup)
        {
            if (parameterGroup == null)
            {
                return;
            }

            while (true)
            {
                byte[] lengthArray = new byte[4];
                long length = stream.Read(lengthArray, 0, lengthArray.Length);
                if (length < lengthArray.Length)
                {
                    return;
                }

                int stringLength = BitConverter.ToInt32(lengthArray, 0);
                // A length larger than the bytes left in the stream ends the loop before a buffer
                // of that size is allocated.
                if (stringLength < 0 || stringLength > stream.Length - stream.Position)
                {
                    return;
                }

                byte[] idArray = new byte[stringLength];
                length = stream.Read(idArray, 0, idArray.Length);
                if (length < idArray.Length)
                {
                    return;
                }

                string parameterId = System.Text.Encoding.Unicode.GetString(idArray);

                byte[] lenthArraydata = new byte[4];
                length = stream.Read(lenthArraydata, 0, lenthArraydata.Length);
                if (length < lenthArraydata.Length)
                {
                    return;
                }

                int dataLength = BitConverter.ToInt32(lenthArraydata, 0);
                if (dataLength < 0 || dataLength > stream.Length - stream.Position)
                {
                    return;
                }

                byte[] loadData = new byte[dataLength];
                length = stream.Read(loadData, 0, dataLength);
                if (length < loadData.Length)
                {
                    return;
                }

                // A parameter that already exists with this id simply takes the data. Otherwise a
                // non-empty id creates a new AuthedAddressOfflineParameter through the model's
                // ParameterAccess, fills it and adds it to the group.
                ISerializableParameter param = parameterGroup.ParameterAccess.GetParameter(parameterId) as ISerializableParameter;
                if (param != null)
                {
                    param.Deserialize(loadData);
                }
                else
                {
                    if (!string.IsNullOrEmpty(parameterId))
                    {
                        var authedParam =
                            ParameterAccess.AddParameter(parameterId, typeof(AuthedAddressOfflineParameter).Name) as
                                AuthedAddressOfflineParameter;
                        if (authedParam != null)
                        {
                            authedParam.Deserialize(loadData);
                            parameterGroup.AddParameter(authedParam, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both groups and their working copies are created here, so the fields are set before
        /// Initialize, Save or Load can use them.
        /// </summary>
        public SecurityModel()
        {
            var authedAddressGroup = GroupAccess.CreateGroup("AuthedAddressList");
            var generalGroup = GroupAccess.CreateGroup("SecurityGeneralGroup");

            _authedAddressGroupWorkingCopy = authedAddressGroup.CreateWorkingCopy();
            _generalGroupWorkingCopy = generalGroup.CreateWorkingCopy();
        }

        public override bool IsDirty => _authedAddressGroupWorkingCopy.IsDirty || _generalGroupWorkingCopy.IsDirty;

        public override void Initialize()
        {
            // Each id becomes a switch whose label key is CONFIG_SECURITY_ followed by the id in
            // upper case, and each switch is also added to the general working copy.
            foreach (var parameterId in new[] { Constants.Ftp, Constants.Snmp, Constants.Http, Constants.Ntp, Constants.Eip, Constants.AccessControl })
            {
                _generalGroupWorkingCopy.AddParameter(AddSwitchParameter(parameterId, T("CONFIG_SECURITY_" + parameterId.ToUpperInvariant())), true);
            }

            base.Initialize();

            // The general copy is committed after base.Initialize, so the newly added switches
            // become its committed state.
            _generalGroupWorkingCopy.CommitChanges();
        }

        /// <summary>
        /// Returns a working copy of the group, containing the Authorized Clients Table configuration
        /// </summary>
        public IParameterGroupWorkingCopy GetAuthedAddressGroupWorkingCopy()
        {
            return _authedAddressGroupWorkingCopy;
        }

        /// <summary>
        /// Returns a working copy of the group, containing the general security settings
        /// </summary>
        public IParameterGroupWorkingCopy GetGeneralGroupWorkingCopy()
        {
            return _generalGroupWorkingCopy;
        }

        public override void CommitChanges()
        {
            // Entries with an empty IP address are dropped first so that they neither fail the
            // checks nor get committed.
            RemoveEmptyAclParameters();
            _generalGroupWorkingCopy.CommitChanges();

            // The general group is always committed, while the address list is committed only if
            // it passes every check; otherwise all of its pending edits are undone.
            if (IsAclInErrorState())
            {
                _authedAddressGroupWorkingCopy.UndoChanges();
            }
            else
            {
                _authedAddressGroupWorkingCopy.CommitChanges();                
            }

            StorageOfDataRequired = true;
        }

        public override void UndoChanges()
        {
            _generalGroupWorkingCopy.UndoChanges();
            _authedAddressGroupWorkingCopy.UndoChanges();
        }

        /// <summary>
        /// This method removes all parameters of type "AuthedAddressOfflineParameter" which have an empty IpAddress 
        /// in the given parameter group.
        /// </summary>
        private void RemoveEmptyAclParameters()
        {
            // The ids are collected into a list first so the group is not changed while its
            // parameters are being enumerated; parameters of any other type are never removed.
            var parameterIdsToRemove =
                _authedAddressGroupWorkingCopy.ParameterAccess.AllParameters.Select(parameter =>
                    parameter as AuthedAddressOfflineParameter).Where(authedAddrParam =>
                        {
                            bool result = authedAddrParam != null &&
                                          string.IsNullOrEmpty(authedAddrParam.IpAddress);
                            return result;
                        }).Select(authedAddrParam => authedAddrParam.Id).ToList();

            foreach (var parameterId in parameterIdsToRemove)
            {
                _authedAddressGroupWorkingCopy.ParameterAccess.RemoveParameter(parameterId);
            }
        }

        private bool IsAclInErrorState()
        {
            // Returns true on the first failure found among three checks: an entry with a
            // validation error, two different entries with the same IpAddress, or two different
            // subnet entries with equal masks whose addresses lie in the same subnet.
            if ((from IParameter parameter in _authedAddressGroupWorkingCopy.ParameterAccess.AllParameters select parameter as AuthedAddressOfflineParameter into authedAddrParam where authedAddrParam != null where authedAddrParam.ValidationError != null select authedAddrParam).Any())
            {
                return true;
            }

            // Every pair is compared in both orders, so a duplicate address is detected from
            // either entry.
            if ((from IParameter parameter in _authedAddressGroupWorkingCopy.ParameterAccess.AllParameters select parameter as AuthedAddressOfflineParameter into authedAddrParam from IParameter parameter2 in _authedAddressGroupWorkingCopy.ParameterAccess.AllParameters let authedAddrParam2 = parameter2 as AuthedAddressOfflineParameter where authedAddrParam.Id != authedAddrParam2.Id && authedAddrParam.IpAddress == authedAddrParam2.IpAddress where authedAddrParam2 != null select authedAddrParam2).Any())
            {
                return true;
            }

            // IPAddress.Parse runs only for pairs that are both subnet entries with equal masks,
            // because the earlier && conditions short-circuit before the parse calls.
            if ((from IParameter parameter in _authedAddressGroupWorkingCopy.ParameterAccess.AllParameters select parameter as AuthedAddressOfflineParameter into authedAddrParam from IParameter parameter2 in _authedAddressGroupWorkingCopy.ParameterAccess.AllParameters let authedAddrParam2 = parameter2 as AuthedAddressOfflineParameter where authedAddrParam.Id != authedAddrParam2.Id && authedAddrParam.Subnet && authedAddrParam2.Subnet && authedAddrParam.SubnetMask.Equals(authedAddrParam2.SubnetMask) && System.Net.IPAddress.Parse(authedAddrParam.IpAddress).IsInSameSubnet(System.Net.IPAddress.Parse(authedAddrParam2.IpAddress), System.Net.IPAddress.Parse(authedAddrParam.SubnetMask)) where authedAddrParam2 != null select authedAddrParam2).Any())
            {
                return true;
            }

            return false;
        }
    }
}
