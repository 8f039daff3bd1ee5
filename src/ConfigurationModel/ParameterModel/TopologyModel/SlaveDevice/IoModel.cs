/*
 * Models the I/O variable settings of one slave device. It registers variable name, structure
 * name, import mode and default name parameters whose ids end with this model's Id. It saves two
 * flags plus the serialized parameter set. When the device name changes, it rewrites the names,
 * but the variable name only if the user has not edited it. SetEngineeringValue and
 * HandleDeviceNameChanged share the VariableNameModifiedByUser and
 * NotifiedSystemModifiedVariableName flags. The other members look parameters up under the ids
 * that Initialize registers.
 */
using System;
using System.Reflection;
using MmSoftware.DtmManager.Parameter;
using MmSoftware.DtmManager.Parameter.ParameterAccess;
using MmSoftware.DtmManager.Parameter.Rules;
using MmSoftware.DtmManager.Parameter.Types;
using MELSALIO.FXM.ConfigurationModel.Common;
using System.Collections.Generic;
using System.IO;
using MELSALIO.FXM.ConfigurationModel.ParameterModel.SpecificSettings;
using MELSALIO.FXM.Interfaces.DataTypes;
using MELSALIO.FXM.Exceptions;
using MELSALIO.FXM.UtilityLib;
using static MELSALIO.FXM.ConfigurationModel.SettingFileAccess;

namespace MELSALIO.FXM.ConfigurationModel.ParameterModel.TopologyModel.SlaveDevice
{
    public class IoModel : BaseViewModel, IDeviceNameUpdater
    {
        /// <summary>
        /// The persistence version. Should be incremented when changes are done to the save and load functions.
        /// </summary>
        private const byte PersistanceVersion = 1;

        /// <summary>
        /// Block layout: header, then two booleans of one byte each, then a length followed by the
        /// parameter bytes.
        /// </summary>
        public override void Save(PersistenceStream persistenceStream)
        {
            var ioModelMetaInformation = new PersistenceMetaInformation(MetaInformationId.IoModelStart, PersistanceVersion);
            persistenceStream.WriteHeaderInformation(ioModelMetaInformation);

            var resultStream = new BinaryWriter(persistenceStream);
            resultStream.Write(VariableNameModifiedByUser);
            resultStream.Write(NotifiedSystemModifiedVariableName);

            // The parameters are serialized into a memory buffer first, so that their byte count
            // can be written ahead of them and Load knows exactly how many bytes to take.
            var modelStream = new MemoryStream();
            SaveAllParameters(modelStream);
            var streamByteArray = modelStream.ToArray();
            persistenceStream.WriteDataLength(streamByteArray.Length);
            persistenceStream.Write(streamByteArray, 0, streamByteArray.Length);
        }

        public override void Load(PersistenceStream persistenceStream, PersistenceMetaInformation ioModelMetaInformation)
        {
            try
            {
                // Only version 1 is read; any other version leaves the model unchanged.
                switch (ioModelMetaInformation.Version)
                {
                    case 1:
                        var resultStream = new BinaryReader(persistenceStream);
                        VariableNameModifiedByUser = resultStream.ReadBoolean();
                        NotifiedSystemModifiedVariableName = resultStream.ReadBoolean();
                        var length = persistenceStream.ReadDataLength();
                        var streamByteArray = new byte[length];
                        persistenceStream.Read(streamByteArray, 0, streamByteArray.Length);
                        var parameterStream = new MemoryStream(streamByteArray);
                        LoadAllParameters(parameterStream);
                        break;
                }
            }

            catch (Exception exception)
            {
                var fxmException = new FxmException("Failed to load persistent data", exception);
                FxmExceptionHandler.LogException(fxmException);
            }
            
        }

        public IoModel(string id)
        {
            // Every parameter id ends with this Id. For example, id "3" gives Id "ViewDeviceIo3"
            // and the variable-name parameter "ParameterVariableNameViewDeviceIo3".
            Id = "ViewDeviceIo" + id;
            EnableDeviceNameUpdater = true;
            NotifiedSystemModifiedVariableName = true;
            VariableNameResetToDefault = false;
        }

        public string Id { get; private set; }
        public bool EnableDeviceNameUpdater { get; set; }
        public bool VariableNameModifiedByUser { get; set; }
        public bool VariableNameResetToDefault { get; set; }
        public bool NotifiedSystemModifiedVariableName { get; set; }

        /// <summary>
        /// Returns Automatic when the import-mode parameter is missing or is not an enumeration
        /// parameter. Otherwise the stored numeric value is cast to ImportMode.
        /// </summary>
        public ImportMode ImportMode
        {
            get
            {
                var variableBrowser = (IParameterBrowser)GetWorkingCopy().ParameterAccess;
                var name = "ParameterImportMode" + this.Id;
                var importMode = variableBrowser.GetParameter(name) as EnumerationOfflineParameter;

                if (importMode == null) return ImportMode.Automatic;
                else return (ImportMode)Enum.ToObject(typeof(ImportMode), importMode.Value);
            }
        }

        public override void Initialize()
        {   
            AddStringParameter("ParameterVariableName" + Id, T("CONFIG_IO_VARIABLE_NAME"), "", T("UNIT_EMPTY"), true);
            AddStringParameter("ParameterStructureName" + Id, T("CONFIG_IO_STRUCTURE_NAME"), "", T("UNIT_EMPTY"), false);

            var entalList = new List<EnumerationEntry>
            {
                new EnumerationEntry(0, T("CONFIG_IO_IMPORT_MODE_AUTO")),
            };

            // The manual entry (value 1) is offered only when the setting reads exactly "1";
            // otherwise Automatic (value 0) is the only choice.
            string manualModeAccess = SettingsReader.GetProperty("DebugSettings", "EnableManualModeVariableEditor");
            if (manualModeAccess == "1")
            {
                entalList.Add(new EnumerationEntry(1, T("CONFIG_IO_IMPORT_MODE_MANUAL")));
            }

            // entalList[0], Automatic, is always the default entry.
            AddEnumParameter("ParameterImportMode" + Id, T("CONFIG_IO_IMPORT_MODE"), entalList, entalList[0], T("UNIT_EMPTY"), true);

            AddStringParameter("ParameterDefaultName" + Id, T("CONFIG_IO_DEFAULT_NAME"), "", T("UNIT_EMPTY"), true);

            EnableRules(EnableRulesFlags.Offline);

            // The storage flag is cleared after base initialization, so the freshly registered
            // defaults do not count as data to store.
            base.Initialize();
            StorageOfDataRequired = false;
        }

        public void SetEngineeringValue(string parameterId, string value)
        {
            IParameter xParameter = GetWorkingCopy().ParameterAccess.GetParameter(parameterId);
            // Any id that starts with ParameterVariableName marks the name as user-modified, even
            // when the value does not change. NotifiedSystemModifiedVariableName is cleared only
            // when the new value differs from the current working-copy value.
            if (parameterId.StartsWith("ParameterVariableName"))
            {
                VariableNameModifiedByUser = true;
                if (!ParameterProvider.Instance.GetValue(GetWorkingCopy().ParameterAccess, parameterId).Equals(value))
                {
                    NotifiedSystemModifiedVariableName = false;
                }
            }
            ParameterProvider.Instance.SetValue(ref xParameter, value);
        }

        /// <summary>
        /// Does nothing without a working copy or when updating is disabled. For example,
        /// deviceName "Pump" with suffix "_1" sets the structure name to "T_Pump" and the default
        /// name to "Pump_1". It sets the variable name to "Pump_1" only if the user has not
        /// modified it.
        /// </summary>
        public void HandleDeviceNameChanged(string deviceName,string VariableNameSuffixNumber)
        {
            if (WorkingCopy != null && EnableDeviceNameUpdater)
            {
                if (WorkingCopy.ParameterAccess.GetParameter("ParameterStructureName" + Id) is StringOfflineParameter xStructNameParameter)
                    xStructNameParameter.SetValue("T_" + deviceName);
                if (!VariableNameModifiedByUser)
                {
                    if (WorkingCopy.ParameterAccess.GetParameter("ParameterVariableName" + Id) is StringOfflineParameter xVarNameParameter)
                        xVarNameParameter.SetValue(deviceName + VariableNameSuffixNumber);
                }
                if (WorkingCopy.ParameterAccess.GetParameter("ParameterDefaultName" + Id) is StringOfflineParameter xDefaultNameParameter)
                    xDefaultNameParameter.SetValue(deviceName + VariableNameSuffixNumber);   
            }
        }
    }
}
