/*
 * Holds SNMP settings: manager addresses, location, contact, three community strings and two
 * switches. Save writes a version 2 header followed by all serializable parameters as one
 * length-prefixed block. Load reads version 2 data directly. For version 1 data, where the
 * communities were enumerations, Load creates the old parameters temporarily, loads into them,
 * translates their selections into the new string parameters, and then removes them.
 * SetParameterValue also accepts a "value,caption" form for editable enumerations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MELSALIO.FXM.ConfigurationModel.Common;
using MmSoftware.DtmManager.Parameter;
using MmSoftware.DtmManager.Parameter.SEFXMParameters;
using MmSoftware.DtmManager.Parameter.Types;
using MELSALIO.FXM.Interfaces.DataTypes;

namespace MELSALIO.FXM.ConfigurationModel.ParameterModel.GeneralSettings.SnmpSettings
{
    public class SnmpModel : BaseViewModel
    {
        #region Constants
        /// <summary>
        /// Load handles versions 1 and 2. For any other version it reads nothing but still commits
        /// the working copy.
        /// </summary>
        private const byte PersistenceVersion = 2;
        #endregion Constants

        #region IPersistable Members

        /// <summary>
        /// This method will be called by SCM, if persistence is needed
        /// </summary>
        public override void Save(PersistenceStream persistenceStream)
        {
            PersistenceMetaInformation snmpInformation = new PersistenceMetaInformation(MetaInformationId.Snmp, PersistenceVersion);
            persistenceStream.WriteHeaderInformation(snmpInformation);

            // The parameters are buffered first so that their byte length can be written before
            // them.
            System.IO.MemoryStream tmpStream = new System.IO.MemoryStream();
            SaveAllParameters(tmpStream);

            byte[] tmpArray = tmpStream.ToArray();
            persistenceStream.WriteDataLength(tmpArray.Length);
            persistenceStream.Write(tmpArray, 0, tmpArray.Length);
        }

        /// <summary>
        /// Mirrors Save: reads the length prefix, reads that many bytes, and deserializes them
        /// through LoadAllParameters.
        /// </summary>
        private void LoadAllSavedSnmpParameters(PersistenceStream persistenceStream)
        {
            int tmpStreamLength = persistenceStream.ReadDataLength();
            byte[] tmpArray = new byte[tmpStreamLength];
            persistenceStream.Read(tmpArray, 0, tmpArray.Length);
            System.IO.MemoryStream tmpStream = new System.IO.MemoryStream(tmpArray);
            LoadAllParameters(tmpStream);
        }

        /// <summary>
        /// Maps the old selections to strings: "0" becomes "public", "1" becomes "private", and
        /// anything else becomes an empty string. For the trap community, "2" also becomes "alert"
        /// and "3" becomes the custom text. For example, an old CommunityGet value of "1" gives
        /// CommunityGetNew the value "private".
        /// </summary>
        private void CopyPersistentDataVersion1ToVersion2()
        {
            IParameter param1 = WorkingCopy.ParameterAccess.GetParameter("CommunitySetNew");
            IParameter param2 = WorkingCopy.ParameterAccess.GetParameter("CommunityGetNew");
            IParameter param3 = WorkingCopy.ParameterAccess.GetParameter("CommunityTrapNew");
            // The old values are read through ParameterProvider and compared as strings.
            string strParam1 = ParameterProvider.GetValue(WorkingCopy.ParameterAccess, "CommunitySet").ToString();
            string strParam2 = ParameterProvider.GetValue(WorkingCopy.ParameterAccess, "CommunityGet").ToString();
            string strParam3 = ParameterProvider.GetValue(WorkingCopy.ParameterAccess, "CommunityTrap").ToString();

            if (strParam1 == "0")
            {
                ParameterProvider.SetValue(ref param1, "public");
            }
            else if (strParam1 == "1")
            {
                ParameterProvider.SetValue(ref param1, "private");
            }
            else
            {
                ParameterProvider.SetValue(ref param1, "");
            }

            if (strParam2 == "0")
            {
                ParameterProvider.SetValue(ref param2, "public");
            }
            else if (strParam2 == "1")
            {
                ParameterProvider.SetValue(ref param2, "private");
            }
            else
            {
                ParameterProvider.SetValue(ref param2, "");
            }

            if (strParam3 == "0")
            {
                ParameterProvider.SetValue(ref param3, "public");
            }
            else if (strParam3 == "1")
            {
                ParameterProvider.SetValue(ref param3, "private");
            }
            else if (strParam3 == "2")
            {
                ParameterProvider.SetValue(ref param3, "alert");
            }
            else if (strParam3 == "3")
            {
                // For entry 3, the editable enumeration's EditValue holds the text that the user
                // typed.
                var enumParameter = WorkingCopy.ParameterAccess.GetParameter("CommunityTrap");
                var editableEnumParameter =
                    enumParameter as EditableEnumerationOfflineParameter;

                string custVal = editableEnumParameter.EditValue.ToString();

                ParameterProvider.SetValue(ref param3, custVal);
            }
            else
            {
                ParameterProvider.SetValue(ref param3, "");
            }

            // Commits the migrated values to the working copy before Load removes the old
            // parameters.
            WorkingCopy.CommitChanges();
        }

        /// <summary>
        /// Recreates the version 1 enumerations under their old ids so that LoadAllParameters finds
        /// a target for each old value, because ids it cannot find are skipped. Set and Get default
        /// to entry 0, and Trap defaults to entry 2. Entry 3 has a blank caption and is the slot
        /// for custom text.
        /// </summary>
        private void CreateTemporarilyOldParameters()
        {
            var enumEntries1 = new List<EnumerationEntry>
            {
                new EnumerationEntry(0, T("CONFIG_SNMP_PUBLIC")),
                new EnumerationEntry(1, T("CONFIG_SNMP_SECRET"))
            };
            AddEnumParameter("CommunitySet", T("CONFIG_SNMP_COMMUNITY_SET"), enumEntries1, enumEntries1[0], C(""), true);

            var enumEntries2 = new List<EnumerationEntry>
            {
                new EnumerationEntry(0, T("CONFIG_SNMP_PUBLIC")),
                new EnumerationEntry(1, T("CONFIG_SNMP_SECRET"))
            };
            AddEnumParameter("CommunityGet", T("CONFIG_SNMP_COMMUNITY_GET"), enumEntries2, enumEntries2[0], C(""), true);

            var enumEntries3 = new List<EnumerationEntry>
            {
                new EnumerationEntry(0, T("CONFIG_SNMP_PUBLIC")),
                new EnumerationEntry(1, T("CONFIG_SNMP_SECRET")),
                new EnumerationEntry(2, T("CONFIG_SNMP_ALERT")),
                new EnumerationEntry(3, C(" "))
            };
            AddEditableEnumParameter("CommunityTrap", T("CONFIG_SNMP_COMMUNITY_TRAP"), enumEntries3, enumEntries3[2], C(""), true);
        }

        /// <summary>
        /// This method will be called by SCM in the initialize phase to load the persisted model
        /// </summary>
        public override void Load(PersistenceStream persistenceStream, PersistenceMetaInformation snmpMetaInformation)
        {
            switch (snmpMetaInformation.Version)
            {
                case 1:
                    // The order is required: the old parameters must exist before loading, and the
                    // migration runs after loading and before they are removed.
                    CreateTemporarilyOldParameters();
                    LoadAllSavedSnmpParameters(persistenceStream);
                    CopyPersistentDataVersion1ToVersion2();
                    ParameterAccess.RemoveParameter("CommunitySet");
                    ParameterAccess.RemoveParameter("CommunityGet");
                    ParameterAccess.RemoveParameter("CommunityTrap");
                    break;
                case 2:
                    LoadAllSavedSnmpParameters(persistenceStream);
                    break;
            }

            // Commits after either version and also when the version is unknown.
            WorkingCopy.CommitChanges();
        }

        #endregion IPersistable Members

        /// <summary>
        /// Only the exact EditableEnumerationOfflineParameter type takes this path. A value such as
        /// "3,text" sets the caption of the last entry to "text" and selects "3". Empty parts are
        /// dropped, so "3," or a value without a comma is set as it is, and any parts after the
        /// second are ignored.
        /// </summary>
        public override void SetParameterValue(string parameterId, string value)
        {
            var lclParameter = WorkingCopy.ParameterAccess.GetParameter(parameterId);
            if (lclParameter.GetType() == typeof(EditableEnumerationOfflineParameter))
            {
                string[] entries = value.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                if (entries == null || entries.Length < 2)
                {
                    ParameterProvider.Instance.SetValue(ref lclParameter, value);
                    return;
                }

                var enumParameter =
                    lclParameter as EditableEnumerationOfflineParameter;

                if (enumParameter == null)
                    return;

                // The last entry gets the new caption, and the collection is assigned back to
                // Entries before the value is set.
                var displayValues = new System.Collections.ObjectModel.ReadOnlyCollection<EnumerationEntry>(enumParameter.Entries.ToList());
                displayValues.Last().Caption = C(entries[1]);

                enumParameter.Entries = displayValues;

                ParameterProvider.Instance.SetValue(ref lclParameter, entries[0]);
            }
            else
            {
                ParameterProvider.Instance.SetValue(ref lclParameter, value);
            }
        } 

        /// <summary>
        /// The community strings default to "public", "public" and "alert". base.Initialize runs
        /// last so that its defaults and working copy include all of these parameters.
        /// </summary>
        public override void Initialize()
        {
            AddStringParameter(Constants.IpAddressManager1, T("CONFIG_SNMP_IP_ADDRESS_MANAGER1"), "", T("UNIT_EMPTY"), true);
            AddStringParameter(Constants.IpAddressManager2, T("CONFIG_SNMP_IP_ADDRESS_MANAGER2"), "", T("UNIT_EMPTY"), true);
            AddStringParameter(Constants.Location, T("CONFIG_SNMP_LOCATION"), "", T("UNIT_EMPTY"), true);
            AddStringParameter(Constants.Contact, T("CONFIG_SNMP_CONTACT"), "", T("UNIT_EMPTY"), true);
            AddStringParameter(Constants.CommunitySetNew, T("CONFIG_SNMP_COMMUNITY_SET"), "public", T("UNIT_EMPTY"), true);
            AddStringParameter(Constants.CommunityGetNew, T("CONFIG_SNMP_COMMUNITY_GET"), "public", T("UNIT_EMPTY"), true);
            AddStringParameter(Constants.CommunityTrapNew, T("CONFIG_SNMP_COMMUNITY_TRAP"), "alert", T("UNIT_EMPTY"), true);
            AddSwitchParameter(Constants.EnableSnmpManager, T("CONFIG_SNMP_ENABLE_MANAGER"));
            AddSwitchParameter(Constants.EnableAuthFailureTrap, T("CONFIG_SNMP_ENABLE_AUTH_FAILURE_TRAP"));

            base.Initialize();
        }
    }
}
