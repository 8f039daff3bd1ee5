using System.Collections.Generic;
using System.IO;
using MmSoftware.DtmManager.Globalization;
using MELSALIO.FXM.Interfaces;
using MELSALIO.FXM.Interfaces.DataTypes;
using MmSoftware.DtmManager.Parameter.ParameterAccess;
using MmSoftware.DtmManager.Parameter.Types;
using MELSALIO.FXM.GeneratedDataModel.CetModificationNotification;
using MELSALIO.FXM.UtilityLib;

namespace MELSALIO.FXM.ConfigurationModel.ParameterModel.ModificationManagementModel
{
    /// <summary>
    /// Model for management of changes since save was executed the most recent time.
    /// </summary>
    public class ModificationManagement : BaseViewModel
    {
        /// <summary>
        /// Persistence version
        /// </summary>
        private const byte PersistenceVersion = 1;

        /// <summary>
        /// Save modification settings
        /// </summary>
        /// <param name="persistenceStream">Stream for persistence</param>
        public override void Save(PersistenceStream persistenceStream)
        {
            // Layout is header, uint modification types, bool unknown impact, process images, then
            // the length-prefixed parameter block. HandlePersistenceVersionOne reads in exactly
            // this order.
            var metaInformation = new PersistenceMetaInformation(MetaInformationId.ModificationManagement, PersistenceVersion);
            persistenceStream.WriteHeaderInformation(metaInformation);

            var writer = new BinaryWriter(persistenceStream);
            // Stored as uint and cast back from ReadUInt32, so the enum values must fit in 32
            // unsigned bits.
            writer.Write((uint)LastModificationTypes);
            writer.Write(LastUnknownImpact);

            WriteProcessImages(writer);

            SaveModelParameters(writer);
        }

        /// <summary>
        /// Load modification settings.
        /// </summary>
        /// <param name="persistenceStream">Stream for persistence</param>
        /// <param name="metaInformation">Metainformation</param>
        public override void Load(PersistenceStream persistenceStream, PersistenceMetaInformation metaInformation)
        {
            var version = metaInformation.Version;

            // Other versions read nothing and keep the constructor defaults.
            if (version != PersistenceVersion)
            {
                return;
            }

            HandlePersistenceVersionOne(persistenceStream);
        }

        private void HandlePersistenceVersionOne(PersistenceStream persistenceStream)
        {
            var reader = new BinaryReader(persistenceStream);

            LastModificationTypes = (ModificationTypeEnum)reader.ReadUInt32();
            LastUnknownImpact = reader.ReadBoolean();

            ReadProcessImages(reader);

            LoadModelParameters(reader);
        }

        private void SaveModelParameters(BinaryWriter writer)
        {
            var memoryStream = new MemoryStream();

            DefaultParameterGroup.Save(memoryStream);
            var parameterData = memoryStream.ToArray();
            // An int length is written before the bytes, so LoadModelParameters reads exactly the
            // group's data and no more.
            writer.Write(parameterData.Length);
            writer.Write(parameterData);
        }

        private void LoadModelParameters(BinaryReader reader)
        {
            var parameterDataLength = reader.ReadInt32();
            var parameterData = reader.ReadBytes(parameterDataLength);
            var memoryStream = new MemoryStream(parameterData);

            DefaultParameterGroup.Load(memoryStream);
        }

        /// <summary>
        /// Persist the last process images.
        /// </summary>
        /// <param name="writer">writer to the stream</param>
        private void WriteProcessImages(BinaryWriter writer)
        {
            // The count is written as an int, which matches ReadInt32 in ReadProcessImages. A
            // count of 0 writes no images.
            writer.Write(LastProcessImages.Count);

            foreach (var processImage in LastProcessImages)
            {
                var serializedProcessImage = FxmXmlSerializer.Serialize(processImage);
                // BinaryWriter.Write(string) writes a length-prefixed UTF-8 string, which
                // ReadString reads back.
                writer.Write(serializedProcessImage);
            }
        }

        /// <summary>
        /// Read the last process images.
        /// </summary>
        /// <param name="reader">reader of the stream</param>
        private void ReadProcessImages(BinaryReader reader)
        {
            var numberOfProcessImages = reader.ReadInt32();

            for (var i = 0; i < numberOfProcessImages; i++)
            {
                var serializedProcessImage = reader.ReadString();
                var processImage =
                    (ProcessImage)FxmXmlSerializer.Deserialize(typeof(ProcessImage), serializedProcessImage);

                // Loaded images are appended to whatever LastProcessImages already holds.
                LastProcessImages.Add(processImage);
            }
        }

		/// <summary>
        /// Constructor
        /// </summary>
        public ModificationManagement()
        {
            // Defaults used when nothing is loaded or the stored version differs.
            LastModificationTypes = ModificationTypeEnum.InvalidFlag;
            LastUnknownImpact = false;
            LastProcessImages = new List<ProcessImage>();
            // Registered in the constructor, so the three XML parameters exist before any Set or
            // Get call.
            InitializeParameters();
        }

        /// <summary>
        /// Last modification types.
        /// </summary>
        public ModificationTypeEnum LastModificationTypes { get; set; }

        /// <summary>
        /// Last modification has unknown impact.
        /// </summary>
        public bool LastUnknownImpact { get; set; }

        /// <summary>
        /// Last process images.
        /// </summary>
        public List<ProcessImage> LastProcessImages { get; private set; }

        /// <summary>
        /// Stores the CET communication XML.
        /// </summary>
        /// <param name="incrementalModificationSourceFlag">
        /// Represents where the Xml comes from.</param>
        /// <param name="cetXml">the parameter XML</param>
        public void SetIncrementalModificationXml(IncrementalModificationSource incrementalModificationSourceFlag, string cetXml)
        {
            // Use this variant when the stored XML should count as a modification. The
            // WithoutSettingDirtyFlag variant stores the same value without that.
            SetParameterValue(incrementalModificationSourceFlag.ToString(), cetXml);
            CommitChanges();
        }

        /// <summary>
        /// Stores the CET communication XML.
        /// </summary>
        /// <param name="incrementalModificationSourceFlag">the XML source</param>
        /// <param name="cetXml">the parameter XML</param>
        /// <remarks>This method should be invoked instead of SetIncrementalModificationXml when the XML doesn't change the working copy</remarks>
        public void SetIncrementalModificationXmlWithoutSettingDirtyFlag(IncrementalModificationSource incrementalModificationSourceFlag, string cetXml)
        {
            SetParameterValue(incrementalModificationSourceFlag.ToString(), cetXml);
            CommitChangesWithoutSettingDirtyFlag();
        }

        /// <summary>
        /// Read back the current value of the incremental modification XML of the given type.
        /// </summary>
        /// <param name="incrementalModificationSourceFlag">Which source XML?</param>
        /// <returns>the stored XML, or an empty string if there is none</returns>
        public string GetIncrementalModificationXml(IncrementalModificationSource incrementalModificationSourceFlag)
        {
            // Reads from the working copy, so a value that has been set is seen. A missing or
            // non-string parameter gives string.Empty.
            var parameter = GetWorkingCopy().ParameterAccess.GetParameter(incrementalModificationSourceFlag.ToString()) as StringOfflineParameter;
            if (parameter == null)
            {
                return string.Empty;
            }
            return parameter.Value;
        }

        /// <summary>
        /// Add parameters to the parameter group.
        /// </summary>
        private void InitializeParameters()
        {
            // The parameter ids are the enum member names. Renaming a member changes the id that
            // Set and Get use.
            AddStringParameter(IncrementalModificationSource.CetControlParameters.ToString(), new ResourceToken(""), "", new ResourceToken(""), true);
            AddStringParameter(IncrementalModificationSource.CetConfiguration.ToString(), new ResourceToken(""), "", new ResourceToken(""), true);
            AddStringParameter(IncrementalModificationSource.CetProcessImage.ToString(), new ResourceToken(""), "", new ResourceToken(""), true);
        }
    }
}
