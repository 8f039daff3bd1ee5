/*
 * Builds a configuration model from the settings file, edits its network settings, an authorized
 * client, the CAN baud rate, a two-device topology and a CET modification record, and saves it all
 * as one string. It then loads that string into a second model, initialized the same way, and
 * prints the values read back. Each model is initialized before any other use, and the network
 * edits are applied before Save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MELSALIO.FXM.ConfigurationModel.Common;
using MELSALIO.FXM.ConfigurationModel.ParameterModel;
using MELSALIO.FXM.ConfigurationModel.ParameterModel.ModificationManagementModel;
using MELSALIO.FXM.ConfigurationModel.ParameterModel.TopologyModel.SlaveDevice;
using MELSALIO.FXM.Interfaces.DataTypes;
using MELSALIO.FXM.VariableEditor.DataModel;
using MmSoftware.DtmManager.Parameter.SEFXMParameters;
using MmSoftware.DtmManager.Parameter.Types;

namespace MELSALIO.FXM.ConfigurationModel.Example
{
    /// <summary>
    /// Drives the configuration model as the DTM framework and its views do: edit, save, load into a new model.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The file is looked up next to the running program, not in the working directory, so both
        /// models read the same settings wherever the example starts.
        /// </summary>
        private static readonly string ConfigFile = Path.Combine(AppContext.BaseDirectory, "App.config");

        public static void Main()
        {
            var model = new ConfigurationParameterModel();
            model.Initialize(ConfigFile);

            var settings = model.EipNetworkSettings;
            // The three IP/DHCP values are passed as strings; DHCP is switched on with "1".
            settings.SetParameterValue("ViewIpDhcp", Constants.ParameterIpAddress, "192.168.1.20");
            settings.SetParameterValue("ViewIpDhcp", Constants.ParameterSubnetMask, "255.255.255.0");
            settings.SetParameterValue("ViewIpDhcp", Constants.ParameterDhcpEnabled, "1");
            // The cast expects AddParameter to return an instance of the type named in its second
            // argument; any other type throws InvalidCastException.
            var client = (AuthedAddressOfflineParameter)settings.GetSecurityModel().GetAuthedAddressGroupWorkingCopy()
                .ParameterAccess.AddParameter("AuthedAddress1", nameof(AuthedAddressOfflineParameter));
            client.IpAddress = "192.168.1.100";
            // Apply comes after every network edit and before Save.
            settings.Apply();

            model.HeadBusAndSlavesConfiguration.BaudRate = 500;
            // Devices are passed with address 2 before address 1.
            model.TopologyConfiguration.UpdateTopology(new[] { Device("valve-2", 2, "Valve", "Position"), Device("pump-1", 1, "Pump", "Speed") }, true);
            // The XML is stored under its modification source and read back under the same source
            // at the end.
            model.LastModification.SetIncrementalModificationXml(IncrementalModificationSource.CetConfiguration, "<CetConfiguration version='1'/>");

            // Save returns the whole configuration as one string; its length is printed as a quick
            // check.
            var saved = model.Save();
            Console.WriteLine($"Saved configuration: {saved.Length} characters");

            var restored = new ConfigurationParameterModel();
            restored.Initialize(ConfigFile);
            // The new model gets its values only from the saved string, so everything printed
            // below has gone through persistence.
            restored.Load(saved);

            var ipDhcp = restored.EipNetworkSettings.GetIpDhcpModel().GetWorkingCopy().ParameterAccess;
            foreach (var parameterId in new[] { Constants.ParameterIpAddress, Constants.ParameterSubnetMask, Constants.ParameterDhcpEnabled })
            {
                Console.WriteLine($"{parameterId}: {ParameterProvider.Instance.GetValue(ipDhcp, parameterId)}");
            }

            // The loop casts every entry of AllParameters to AuthedAddressOfflineParameter; an
            // entry of another type would throw.
            foreach (AuthedAddressOfflineParameter authorizedClient in restored.EipNetworkSettings.GetSecurityModel().GetAuthedAddressGroupWorkingCopy().ParameterAccess.AllParameters)
            {
                Console.WriteLine($"Authorized client: {authorizedClient.IpAddress}");
            }

            Console.WriteLine($"CAN baud rate: {restored.HeadBusAndSlavesConfiguration.BaudRate}");
            foreach (var device in restored.TopologyConfiguration.SlaveDevices)
            {
                // The parameter id is the structure-name prefix followed by the IO model's Id, so
                // each device is looked up under its own key.
                var structureName = ParameterProvider.Instance.GetValue(device.IoModel.GetWorkingCopy().ParameterAccess, Constants.ParameterStructureName + device.IoModel.Id);
                var inputPage = device.VariableEditorController.GetVariablesInfo(VariablePageType.Input);
                // Variables[0] needs at least one input variable; each device built by the Device
                // helper has exactly one.
                Console.WriteLine($"Device {device.DeviceInfo.Address} {device.DeviceInfo.DeviceName}: structure {structureName}, input variable {inputPage.Variables[0].Name}");
            }

            Console.WriteLine($"CET configuration: {restored.LastModification.GetIncrementalModificationXml(IncrementalModificationSource.CetConfiguration)}");
        }

        /// <summary>
        /// Builds a device with one input page of 2 bytes holding a single unsigned short, so
        /// InputSize, TotalSize and the variable's type all describe the same 2 bytes.
        /// </summary>
        private static DeviceIoInfo Device(string id, uint address, string name, string variableName)
        {
            // The id is the input-byte prefix followed by ".0", and every device built here reuses
            // it.
            var variable = new VariableInfo { Id = Constants.ParameterInputBytePrefix + ".0", Name = variableName, Type = VarTypes.UnsignedShort };
            return new DeviceIoInfo
            {
                DeviceInfo = new DeviceInfo(null) { Id = id, Address = address, DeviceName = name, InputSize = 2 },
                VariablePageInfos = new List<VariablePageInfo>
                {
                    new VariablePageInfo { PageType = VariablePageType.Input, TotalSize = 2, Variables = new List<VariableInfo> { variable } }
                }
            };
        }
    }
}
