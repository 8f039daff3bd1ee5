/*
 * Checks that the last-modification part keeps its XML per source, its modification type flags,
 * its unknown-impact flag and its process images when it is saved into a stream and loaded into
 * the part of a second model. It also checks that only the setter which marks data dirty turns on
 * StorageOfDataRequired.
 */
using MELSALIO.FXM.ConfigurationModel.ParameterModel.ModificationManagementModel;
using MELSALIO.FXM.GeneratedDataModel.CetModificationNotification;
using Xunit;
using static MELSALIO.FXM.ConfigurationModel.Tests.TestSupport;

namespace MELSALIO.FXM.ConfigurationModel.Tests
{
    public class ModificationManagementTests
    {
        [Fact]
        public void ModificationXmlsTypesImpactAndProcessImages_AreStoredSavedAndLoaded()
        {
            var modification = NewModel().LastModification;

            // This setter stores the XML but leaves StorageOfDataRequired false; the plain setter
            // below turns it on.
            modification.SetIncrementalModificationXmlWithoutSettingDirtyFlag(IncrementalModificationSource.CetProcessImage, "<ProcessImage/>");
            Assert.False(modification.StorageOfDataRequired);
            modification.SetIncrementalModificationXml(IncrementalModificationSource.CetConfiguration, "<Configuration/>");
            Assert.True(modification.StorageOfDataRequired);
            // Two flags are OR-ed, so the load must keep the whole bit set, not just one value.
            modification.LastModificationTypes = ModificationTypeEnum.IoVariableTagRename | ModificationTypeEnum.LocalSlaveChange;
            modification.LastUnknownImpact = true;
            modification.LastProcessImages.Add(new ProcessImage());

            var loaded = NewModel().LastModification;
            Reload(modification, loaded);

            Assert.Equal("<Configuration/>", loaded.GetIncrementalModificationXml(IncrementalModificationSource.CetConfiguration));
            Assert.Equal("<ProcessImage/>", loaded.GetIncrementalModificationXml(IncrementalModificationSource.CetProcessImage));
            // Sources never set, InvalidFlag among them, must read back as an empty string rather
            // than null.
            Assert.Equal("", loaded.GetIncrementalModificationXml(IncrementalModificationSource.CetControlParameters));
            Assert.Equal(string.Empty, loaded.GetIncrementalModificationXml(IncrementalModificationSource.InvalidFlag));
            Assert.Equal(ModificationTypeEnum.IoVariableTagRename | ModificationTypeEnum.LocalSlaveChange, loaded.LastModificationTypes);
            Assert.True(loaded.LastUnknownImpact);
            Assert.Single(loaded.LastProcessImages);
        }
    }
}
