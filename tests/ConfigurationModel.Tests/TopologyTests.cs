/*
 * Checks the topology part: how UpdateTopology adds, updates, removes and orders slave devices,
 * and how IsDifferentFromCurrentTopology compares a device list. It also checks how renaming a
 * device carries into the names of its IO model, how the settings file decides which import modes
 * are offered, and how variable pages are applied, cancelled, saved and loaded with the topology.
 * Devices come from TestSupport.Device, each with one input page of one integer variable.
 */
using System.IO;
using System.Linq;
using MELSALIO.FXM.ConfigurationModel.Common;
using MELSALIO.FXM.ConfigurationModel.ParameterModel.TopologyModel;
using MELSALIO.FXM.ConfigurationModel.ParameterModel.TopologyModel.SlaveDevice;
using MELSALIO.FXM.VariableEditor.DataModel;
using MmSoftware.DtmManager.Parameter.Types;
using Xunit;
using static MELSALIO.FXM.ConfigurationModel.Tests.TestSupport;

namespace MELSALIO.FXM.ConfigurationModel.Tests
{
    public class TopologyTests
    {
        [Fact]
        public void UpdateTopology_AddsUpdatesRemovesAndSortsDevices()
        {
            var topology = NewModel().TopologyConfiguration;

            // With true the list comes back as b, a, matching their addresses 2 and 5.
            topology.UpdateTopology(new[] { Device("a", 5, "A"), Device("b", 2, "B") }, true);
            Assert.Equal(new[] { "b", "a" }, topology.SlaveDevices.Select(device => device.DeviceInfo.Id));

            // The second update drops b, takes a's new address and name from the incoming device,
            // and adds c. With false the order comes out a, c, although c has address 1.
            topology.UpdateTopology(new[] { Device("c", 1, "C"), Device("a", 7, "A2") }, false);

            Assert.Equal(new[] { "a", "c" }, topology.SlaveDevices.Select(device => device.DeviceInfo.Id));
            Assert.Equal(7u, topology.SlaveDevices.First().DeviceInfo.Address);
            Assert.Equal("A2", topology.SlaveDevices.First().DeviceInfo.DeviceName);
            Assert.True(topology.StorageOfDataRequired);
        }

        [Fact]
        public void IsDifferentFromCurrentTopology_SeesEachKindOfChange_AndRemoveSlavesRemovesById()
        {
            var topology = NewModel().TopologyConfiguration;
            topology.UpdateTopology(new[] { Device("a", 1, "A"), Device("b", 2, "B") }, false);

            // The identical list gives false. Each other list differs from the current a, b
            // topology in one way: a missing device, another id, another address, or another
            // variable name.
            Assert.False(topology.IsDifferentFromCurrentTopology(new[] { Device("a", 1, "A"), Device("b", 2, "B") }));
            Assert.True(topology.IsDifferentFromCurrentTopology(new[] { Device("a", 1, "A") }));
            Assert.True(topology.IsDifferentFromCurrentTopology(new[] { Device("a", 1, "A"), Device("x", 2, "B") }));
            Assert.True(topology.IsDifferentFromCurrentTopology(new[] { Device("a", 1, "A"), Device("b", 3, "B") }));
            Assert.True(topology.IsDifferentFromCurrentTopology(new[] { Device("a", 1, "A"), Device("b", 2, "B", "Other") }));

            // RemoveSlaves takes device ids, not devices.
            topology.RemoveSlaves(new[] { "a" });

            Assert.Equal("b", Assert.Single(topology.SlaveDevices).DeviceInfo.Id);
        }

        [Fact]
        public void DeviceRename_RenamesStructureAndVariable_ButNotAVariableNameTheUserSet()
        {
            var topology = NewModel().TopologyConfiguration;
            topology.UpdateTopology(new[] { Device("a", 1, "Pump") }, false);
            var ioModel = topology.SlaveDevices.Single().IoModel;

            // The ids of IO model parameters end with the IO model's Id. A new device gets the
            // structure name T_ followed by its device name, and a variable name equal to the
            // device name.
            Assert.Equal("T_Pump", Value(ioModel, Constants.ParameterStructureName + ioModel.Id));
            Assert.Equal("Pump", Value(ioModel, Constants.ParameterVariableName + ioModel.Id));

            // After the user sets the variable name to MyPump, renaming the device to Valve
            // updates the structure name and the default name but keeps MyPump.
            ioModel.SetEngineeringValue(Constants.ParameterVariableName + ioModel.Id, "MyPump");
            topology.UpdateTopology(new[] { Device("a", 1, "Valve") }, false);

            Assert.Equal("T_Valve", Value(ioModel, Constants.ParameterStructureName + ioModel.Id));
            Assert.Equal("MyPump", Value(ioModel, Constants.ParameterVariableName + ioModel.Id));
            Assert.Equal("Valve", Value(ioModel, Constants.ParameterDefaultName + ioModel.Id));
        }

        [Fact]
        public void ImportMode_OffersManualOnlyWhenTheSettingsFileEnablesIt()
        {
            var topology = NewModel().TopologyConfiguration;
            topology.UpdateTopology(new[] { Device("a", 1, "A") }, false);
            var automaticOnly = topology.SlaveDevices.Single().IoModel;
            // With the default settings file, only entry 0 is offered.
            var importMode = (EnumerationOfflineParameter)automaticOnly.GetParameter(Constants.ParameterImportMode + automaticOnly.Id);
            Assert.Equal(new[] { 0 }, importMode.Entries.Select(entry => entry.Value));

            // Replace changes every value="0" attribute in the copy, not only the one that enables
            // the manual mode.
            var configFile = Path.GetTempFileName();
            File.WriteAllText(configFile, File.ReadAllText(ConfigFile).Replace("value=\"0\"", "value=\"1\""));
            topology = NewModel(configFile).TopologyConfiguration;
            topology.UpdateTopology(new[] { Device("a", 1, "A") }, false);
            var ioModel = topology.SlaveDevices.Single().IoModel;

            // Automatic stays the starting mode; engineering value 1 switches ImportMode to
            // Manual, and that value counts as valid.
            Assert.Equal(ImportMode.Automatic, ioModel.ImportMode);
            ioModel.SetEngineeringValue(Constants.ParameterImportMode + ioModel.Id, "1");
            Assert.Equal(ImportMode.Manual, ioModel.ImportMode);
            Assert.True(ioModel.AllModifiedParametersValid);
        }

        [Fact]
        public void VariablePages_AreAppliedCancelledSavedAndLoadedWithTheTopology()
        {
            var topology = NewModel().TopologyConfiguration;
            // The cast gives the test the manager's Cancel and Apply.
            var manager = (TopologyManager)topology;
            topology.UpdateTopology(new[] { Device("a", 1, "A") }, false);
            var controller = topology.SlaveDevices.Single().VariableEditorController;

            // Adding a page of one variable makes two input variables, and Cancel drops the added
            // one.
            controller.AddVariables(Page(VariablePageType.Input, "Added"));
            Assert.Equal(2, controller.GetVariablesInfo(VariablePageType.Input).Variables.Count);
            manager.Cancel();
            Assert.Single(controller.GetVariablesInfo(VariablePageType.Input).Variables);
            // An in-place edit of a variable's name is also undone by Cancel, back to Value as
            // Device set it.
            controller.GetVariablesInfo(VariablePageType.Input).Variables.Single().Name = "Edited";
            manager.Cancel();
            Assert.Equal("Value", controller.GetVariablesInfo(VariablePageType.Input).Variables.Single().Name);

            // The output page is applied before the save, so the loaded manager must have it.
            controller.AddVariables(Page(VariablePageType.Output, "Out"));
            manager.Apply();
            ITopology loaded = new TopologyManager();
            Reload(manager, loaded);

            var device = loaded.SlaveDevices.Single();
            // The loaded device must match the source in device info and input page, keep the
            // output variable and rebuild the structure name T_A. The device list it came from
            // must not count as a different topology.
            Assert.Equal(topology.SlaveDevices.Single().DeviceInfo, device.DeviceInfo);
            Assert.Equal(controller.GetVariablesInfo(VariablePageType.Input), device.VariableEditorController.GetVariablesInfo(VariablePageType.Input));
            Assert.Equal("Out", device.VariableEditorController.GetVariablesInfo(VariablePageType.Output).Variables.Single().Name);
            Assert.Equal("T_A", Value(device.IoModel, Constants.ParameterStructureName + device.IoModel.Id));
            Assert.False(loaded.IsDifferentFromCurrentTopology(new[] { Device("a", 1, "A") }));
        }
    }
}
