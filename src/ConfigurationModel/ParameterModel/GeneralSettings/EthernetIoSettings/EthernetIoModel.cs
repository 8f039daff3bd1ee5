/*
 * Keeps Ethernet I/O settings in a parameter model where each task is a subgroup of the task
 * group, with a fixed MAST task and further task subgroups recreated from saved data. An
 * enumeration parameter lists the tasks, and its selected entry decides which subgroup receives
 * task-specific reads and writes. Save writes a header, then an XML description of the task
 * subgroups, then the serialized parameter values, each block prefixed with its byte length. Load
 * reads these blocks in the same order and rebuilds the task subgroups and the enumeration's
 * entries before the parameter values are read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MmSoftware.DtmManager.Globalization;
using MmSoftware.DtmManager.Parameter.Groups;
using MmSoftware.DtmManager.Parameter.Rules;
using MmSoftware.DtmManager.Parameter.Types;
using MmSoftware.DtmManager.Utilities;
using MELSALIO.FXM.ConfigurationModel.Common;
using MELSALIO.FXM.ConfigurationModel.ParameterModel.PersistenceModel;
using MELSALIO.FXM.Interfaces.DataTypes;
using MELSALIO.FXM.UtilityLib;

namespace MELSALIO.FXM.ConfigurationModel.ParameterModel.GeneralSettings.EthernetIoSettings
{
    public class EthernetIoModel : BaseViewModel
    {
        #region Constants

        /// <summary>
        /// Written into the header by Save. Load leaves the model unchanged for any other version.
        /// </summary>
        private const byte PersistenceVersion = 1;

        #endregion Constants

        #region IPersistable Methods

        /// <summary>
        /// This method will be called by SCM, if persistence is needed
        /// </summary>
        public override void Save(PersistenceStream persistenceStream)
        {
            PersistenceMetaInformation ethernetIoMetaInformation = new PersistenceMetaInformation(MetaInformationId.EthernetIo, PersistenceVersion);
            persistenceStream.WriteHeaderInformation(ethernetIoMetaInformation);

            // The task structure is written before the parameter values, and Load reads it back in
            // that order, so the two methods must stay in step.
            SaveDynamicTaskInformation(persistenceStream);

            // The parameters go to a memory buffer first so that their total byte length can be
            // written before them. Load uses that length to read exactly this block.
            MemoryStream tmpStream = new MemoryStream();
            SaveAllParameters(tmpStream);

            byte[] tmpArray = tmpStream.ToArray();
            persistenceStream.WriteDataLength(tmpArray.Length);
            persistenceStream.Write(tmpArray, 0, tmpArray.Length);
        }

        /// <summary>
        /// This method will be called by SCM in the initialize phase to load the persisted model
        /// </summary>
        public override void Load(PersistenceStream persistenceStream, PersistenceMetaInformation ethernetIoMetaInformation)
        {
            // On a version mismatch nothing is read from the stream.
            if (ethernetIoMetaInformation.Version != PersistenceVersion)
                return;

            // Rules are switched to import mode only while the task subgroups are recreated, and
            // they are back to normal before the parameter values are loaded.
            EnableRules(EnableRulesFlags.Import);
            LoadDynamicTaskInformation(persistenceStream);
            EnableRules(EnableRulesFlags.Normal);

            // Reads the length prefix written by Save, then that many bytes, and hands them to
            // LoadAllParameters as a memory stream.
            int tmpStreamLength = persistenceStream.ReadDataLength();
            byte[] tmpArray = new byte[tmpStreamLength];
            persistenceStream.Read(tmpArray, 0, tmpArray.Length);
            MemoryStream tmpStream = new MemoryStream(tmpArray);
            LoadAllParameters(tmpStream);
        }

        #endregion IPersistable Methods

        /// <summary>
        /// Records the id of every root subgroup of "GroupTask", with each of its parameters' id
        /// and runtime type name, and writes the result as length-prefixed UTF-8 XML.
        /// </summary>
        private void SaveDynamicTaskInformation(PersistenceStream persistenceStream)
        {
            PersistenceDataModel tmpDataModel = new PersistenceDataModel();

            var tmpTaskGroup = GroupAccess.GetGroup("GroupTask");
            foreach (var itemGroup in tmpTaskGroup.GroupAccess.GetRootGroups())
            {
                PersistenceGroup tmpPersistenceGroup = new PersistenceGroup
                    {
                        GroupId = itemGroup.Id
                    };
                foreach (var tmpParameter in itemGroup.ParameterAccess.AllParameters)
                {
                    tmpPersistenceGroup.Parameters.Add(new ParameterInfo{ParameterId = tmpParameter.Id, 
                                                                         ParameterType = tmpParameter.GetType().Name});
                }

                tmpDataModel.ChildGroups.Add(tmpPersistenceGroup);
            }

            string tmpStringValue = FxmXmlSerializer.Serialize(tmpDataModel);
            char[] tmpCharArray = tmpStringValue.ToCharArray();
            // The prefix is the UTF-8 byte count, not the character count. For example, "é" is one
            // character but two bytes, and the reader needs the byte count.
            persistenceStream.WriteDataLength(Encoding.UTF8.GetByteCount(tmpCharArray));

            byte[] tmpByteArray = Encoding.UTF8.GetBytes(tmpCharArray);
            persistenceStream.Write(tmpByteArray, 0, tmpByteArray.Length);
        }


        /// <summary>
        /// Rebuilds the task enumeration. Entry 0 is always MAST, and the following entries are
        /// numbered in order, one for each saved subgroup that did not exist yet. For example, if
        /// the saved groups are MAST, T1 and T2 and MAST already exists, the entries become MAST=0,
        /// T1=1 and T2=2.
        /// </summary>
        private void LoadDynamicTaskInformation(PersistenceStream persistenceStream)
        {
            int tmpStreamLength = persistenceStream.ReadDataLength();
            byte[] tmpArray = new byte[tmpStreamLength];
            persistenceStream.Read(tmpArray, 0, tmpArray.Length);
            string tmpString = Encoding.UTF8.GetString(tmpArray);

            PersistenceDataModel tmpDataModel = (PersistenceDataModel)FxmXmlSerializer.Deserialize(typeof(PersistenceDataModel), tmpString);
            EnumerationOfflineParameter userTaskParameter = null;

            List<EnumerationEntry> enumerationEntries = new List<EnumerationEntry>();
            int entryIndex = 0;

            {
                //Constant Group Task        
                enumerationEntries.Add(new EnumerationEntry(entryIndex, new ResourceToken("MAST")) { Tag = "MAST" });
                // The fixed MAST entry, tagged with the same id as the group that Initialize
                // creates.
                entryIndex++;
            }

            var tmpTaskGroup = GroupAccess.GetGroup("GroupTask");
            foreach (var itemGroup in tmpDataModel.ChildGroups)
            {
                IParameterGroup tmpTaskSubGroup = tmpTaskGroup.GroupAccess.GetGroup(itemGroup.GroupId);
                // Only subgroups that are missing are created and given an entry, so a group that
                // already exists, such as MAST, is not listed twice.
                if (tmpTaskSubGroup == null)
                {
                    tmpTaskSubGroup = tmpTaskGroup.GroupAccess.CreateGroup(itemGroup.GroupId);
                    // The label is a resource token built from the group id itself.
                    tmpTaskSubGroup.Label = new ResourceToken(itemGroup.GroupId);
                    foreach (var itemParameter in itemGroup.Parameters)
                    {
                        IParameter tmpModelParameter = ParameterAccess.GetParameter(itemParameter.ParameterId);
                        // A parameter is added to the subgroup, by its saved id and type name,
                        // only when the model has no parameter with that id yet.
                        if (tmpModelParameter == null)
                        {
                            tmpTaskSubGroup.ParameterAccess.AddParameter(itemParameter.ParameterId, itemParameter.ParameterType);
                        }
                    }

                    // The tag carries the subgroup id, and GetSelectedTaskGroup uses it to find
                    // the group again.
                    EnumerationEntry enumerationCaption = new EnumerationEntry(entryIndex, tmpTaskSubGroup.Label) { Tag = tmpTaskSubGroup.Id };
                    enumerationEntries.Add(enumerationCaption);
                    entryIndex++;
                }
            }

            // If "ParameterTask" is missing or is not an enumeration, the entries are not applied,
            // but the subgroups created above remain.
            if ((userTaskParameter = ParameterAccess.GetParameter("ParameterTask") as EnumerationOfflineParameter) == null)
            {
                return;
            }

            userTaskParameter.Entries = enumerationEntries;
        }

        /// <summary>
        /// "ParameterTask", "StartingMode" and "FallbackStrategy" are model-wide and are taken
        /// directly. Any other id P is first looked up in the selected task subgroup as P plus the
        /// group id, so with MAST selected that is P + "MAST". If no such parameter exists, the
        /// plain P from the working copy is used.
        /// </summary>
        public IParameter GetActualParameter(string parameterId)
        {
            IParameter parameter;
            if(parameterId == "ParameterTask" || parameterId == "StartingMode" || parameterId == "FallbackStrategy")
            {
                parameter = WorkingCopy.ParameterAccess.GetParameter(parameterId);

            }
            else
            {
                var enumParameter = WorkingCopy.ParameterAccess.GetParameter("ParameterTask") as EnumerationOfflineParameter;

                var selectedTaskGroup = GetSelectedTaskGroup(enumParameter);

                parameter = selectedTaskGroup.ParameterAccess.GetParameter(parameterId + selectedTaskGroup.Id) ?? WorkingCopy.ParameterAccess.GetParameter(parameterId);
            }

            return parameter;
        }

        /// <summary>
        /// Writes through GetActualParameter, so an edit lands in the copy of the parameter that
        /// belongs to the selected task.
        /// </summary>
        public override void SetParameterValue(string parameterId, string value)
        {
            var lclParameter = GetActualParameter(parameterId);
            ParameterProvider.Instance.SetValue(ref lclParameter, value);
        }

        /// <summary>
        /// The selected entry's tag names a subgroup of "GroupTask", and it is looked up in the
        /// working copy rather than in the model.
        /// </summary>
        public IParameterGroup GetSelectedTaskGroup(EnumerationOfflineParameter taskPara)
        {
            return WorkingCopy.GroupAccess.GetGroup("GroupTask").GroupAccess.GetGroup(taskPara.SelectedEntry.Tag.ToString());
        }

        public void ApplyDefaultValue()
        {
            ApplyDefaultValues();
        }

        /// <summary>
        /// base.Initialize runs last so that the defaults it applies and the working copy it
        /// creates include every parameter added here.
        /// </summary>
        public override void Initialize()
        {
            // The MAST parameter ids get the group id appended, which is the naming scheme
            // GetActualParameter relies on.
            var mastGroup = CreateGroup(CetControlParameterConstants.GroupTask, T("CONFIG_TASK_GROUP")).GroupAccess.CreateGroup("MAST");
            mastGroup.Label = new ResourceToken("MAST");
            AddStringParameter(CetControlParameterConstants.PeriodTime + mastGroup.Id, T("CONFIG_TASK_PERIOD"), "", T("UNIT_EMPTY"), true);
            AddStringParameter(CetControlParameterConstants.WatchDog + mastGroup.Id, T("CONFIG_TASK_WATCHDOG"), "", T("UNIT_EMPTY"), true);
            // The parameters are first added to the model and then linked into the MAST group.
            mastGroup.AddParameter(GetParameter(CetControlParameterConstants.PeriodTime + mastGroup.Id), true);
            mastGroup.AddParameter(GetParameter(CetControlParameterConstants.WatchDog + mastGroup.Id), true);
            mastGroup.AddParameter(AddSwitchParameter(CetControlParameterConstants.TaskMode + mastGroup.Id, T("CONFIG_TASK_MODE")), true);

            // At first the task enumeration holds only MAST. Load replaces these entries when
            // saved tasks exist.
            var taskEntries = new List<EnumerationEntry> { new EnumerationEntry(0, mastGroup.Label) { Tag = mastGroup.Id } };
            AddEnumParameter(CetControlParameterConstants.ParameterTask, T("CONFIG_TASK"), taskEntries, taskEntries[0], T("UNIT_EMPTY"), true);

            foreach (var parameterId in new[] { CetControlParameterConstants.StartingMode, PrmParameterConstants.FallbackStrategy, Constants.BridgePriority,
                                                Constants.PriorityForInOut, Constants.RedundantOwner, Constants.MasterMode, Constants.ConnectionSignature })
            {
                // The label key is derived from the id, so an id "abc" gets the key "CONFIG_ABC".
                AddStringParameter(parameterId, T("CONFIG_" + parameterId.ToUpperInvariant()), "", T("UNIT_EMPTY"), true);
            }

            foreach (var parameterId in new[] { Constants.RstpEnabled, Constants.QosEnable, Constants.PrpEnabled, Constants.CcotfEnabled })
            {
                // On/off switches that start in the disabled entry.
                AddSwitchParameter(parameterId, T("CONFIG_" + parameterId.ToUpperInvariant()));
            }

            base.Initialize();
        }
    }
}
