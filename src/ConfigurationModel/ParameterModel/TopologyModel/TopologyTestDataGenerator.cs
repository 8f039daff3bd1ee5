/*
 * Builds sample slave device data. InitializeTopologyWithTestData returns ten CAN slave device
 * models with addresses 0 to 9, gives some of them input or output sizes, initializes each one and
 * then names it from its address. GenerateInputTestSlaveDevicesData fills one device with an input
 * page of scalar and two-element array variables plus a page of ten bit variables, then applies
 * them through the device's VariableEditorController. GenerateComment and GenerateTestBitVariables
 * are helpers for that method.
 */
using System;
using System.Collections.Generic;
using MELSALIO.FXM.ConfigurationModel.ParameterModel.TopologyModel.SlaveDevice;
using MELSALIO.FXM.ConfigurationModel.Utilities;
using MELSALIO.FXM.Interfaces.DataTypes;
using MELSALIO.FXM.Interop.Interfaces;
using MELSALIO.FXM.VariableEditor.DataModel;

namespace MELSALIO.FXM.ConfigurationModel.ParameterModel.TopologyModel
{
    internal class TopologyTestDataGenerator
    {
        internal List<SlaveDeviceModel> InitializeTopologyWithTestData(
            UserRoleProvider userRoleProvider, IUiUpdateService uiUpdateService)
        {
            var slaveDevices = new List<SlaveDeviceModel>();

            // There are ten devices, and each one uses the loop index as its DeviceInfo.Address.
            for (uint i = 0; i < 10; i++)
            {
                // Each device receives a new GUID string as its constructor argument, so the ids
                // differ from run to run.
                var slaveDeviceModel = new CanSlaveDeviceModel(Guid.NewGuid().ToString());

                slaveDeviceModel.DeviceInfo.Address = i;

                // Even addresses 0, 2, 4, 6 and 8 get an input size of 100, and addresses 0, 3, 6
                // and 9 below get an output size of 80. As a result, 0 and 6 get both, and 1, 5
                // and 7 get neither.
                if (i % 2 == 0)
                {
                    slaveDeviceModel.DeviceInfo.InputSize = 100;
                }

                if (i % 3 == 0)
                {
                    slaveDeviceModel.DeviceInfo.OutputSize = 80;
                }

                // The address and sizes are assigned before Initialize, while the name and
                // controller Id are set only after it has run.
                slaveDeviceModel.Initialize();

                // Address 3, for example, yields the DeviceName Device3 and the controller Id
                // ViewDeviceIoVariable3.
                slaveDeviceModel.DeviceInfo.DeviceName = "Device" + slaveDeviceModel.DeviceInfo.Address;
                slaveDeviceModel.VariableEditorController.Id = "ViewDeviceIoVariable" + slaveDeviceModel.DeviceInfo.Address;

                slaveDevices.Add(slaveDeviceModel);
            }

            return slaveDevices;
        }

        /// <summary>
        /// Sets the input size to 200, builds sixteen input variables (eight scalars and then eight
        /// two-element arrays) and a bit page, and then applies them.
        /// </summary>
        private static void GenerateInputTestSlaveDevicesData(CanSlaveDeviceModel slaveDevice)
        {
            slaveDevice.DeviceInfo.InputSize = 200;

            var variablePage = new VariablePageInfo();
            variablePage.PageType = VariablePageType.Input;
            // The page total is read from InputSize after InputSize has been set to 200 above.
            variablePage.TotalSize = slaveDevice.DeviceInfo.InputSize;
            variablePage.Variables = new List<VariableInfo>();

            // Each variable takes its Offset and Id suffix from currentOffset at the moment it is
            // built. Across the page the offsets run 0, 1, 3, 5, 9, 13, 17 and 21, and then rise
            // by 8 per array entry from 29 up to 85.
            var currentOffset = 0U;
            // The Id is the prefix, a dot and the offset, so this first entry gets
            // ParameterInputByte.0.
            var variableInfo = new VariableInfo
            {
                Offset = currentOffset,
                Id = "ParameterInputByte" + '.' + currentOffset,
                Type = VarTypes.Byte
            };
            // Name is set after the initializer because it reads the Type that the initializer
            // just assigned.
            variableInfo.Name = "Item_" + variableInfo.Type;
            // The comment is generated last because it embeds Name, Type, ArrayCount and Offset.
            variableInfo.Comment = GenerateComment(variableInfo);
            variablePage.Variables.Add(variableInfo);

            currentOffset++;
            variableInfo = new VariableInfo
            {
                Offset = currentOffset,
                Id = "ParameterInputByte" + '.' + currentOffset,
                Type = VarTypes.Short
            };
            variableInfo.Name = "Item_" + variableInfo.Type;
            variableInfo.Comment = GenerateComment(variableInfo);
            variablePage.Variables.Add(variableInfo);

            currentOffset += 2;
            variableInfo = new VariableInfo
            {
                Offset = currentOffset,
                Id = "ParameterInputByte" + '.' + currentOffset,
                Type = VarTypes.UnsignedShort
            };
            variableInfo.Name = "Item_" + variableInfo.Type;
            variableInfo.Comment = GenerateComment(variableInfo);
            variablePage.Variables.Add(variableInfo);

            currentOffset += 2;
            variableInfo = new VariableInfo
            {
                Offset = currentOffset,
                Id = "ParameterInputByte" + '.' + currentOffset,
                Type = VarTypes.Integer
            };
            variableInfo.Name = "Item_" + variableInfo.Type;
            variableInfo.Comment = GenerateComment(variableInfo);
            variablePage.Variables.Add(variableInfo);

            currentOffset += 4;
            variableInfo = new VariableInfo
            {
                Offset = currentOffset,
                Id = "ParameterInputByte" + '.' + currentOffset,
                Type = VarTypes.UnsignedInt
            };
            variableInfo.Name = "Item_" + variableInfo.Type;
            variableInfo.Comment = GenerateComment(variableInfo);
            variablePage.Variables.Add(variableInfo);

            currentOffset += 4;
            variableInfo = new VariableInfo
            {
                Offset = currentOffset,
                Id = "ParameterInputByte" + '.' + currentOffset,
                Type = VarTypes.Long
            };
            variableInfo.Name = "Item_" + variableInfo.Type;
            variableInfo.Comment = GenerateComment(variableInfo);
            variablePage.Variables.Add(variableInfo);

            currentOffset += 4;
            variableInfo = new VariableInfo
            {
                Offset = currentOffset,
                Id = "ParameterInputByte" + '.' + currentOffset,
                Type = VarTypes.UnsignedLong
            };
            variableInfo.Name = "Item_" + variableInfo.Type;
            variableInfo.Comment = GenerateComment(variableInfo);
            variablePage.Variables.Add(variableInfo);

            currentOffset += 4;
            variableInfo = new VariableInfo
            {
                Offset = currentOffset,
                Id = "ParameterInputByte" + '.' + currentOffset,
                Type = VarTypes.Float
            };
            variableInfo.Name = "Item_" + variableInfo.Type;
            variableInfo.Comment = GenerateComment(variableInfo);
            variablePage.Variables.Add(variableInfo);

            currentOffset += 8;
            variableInfo = new VariableInfo
            {
                Offset = currentOffset,
                Id = "ParameterInputByte" + '.' + currentOffset,
                Type = VarTypes.Byte
            };
            variableInfo.Name = "Item_" + variableInfo.Type;
            // ArrayCount is set before GenerateComment so that the comment shows the [2] suffix;
            // from this entry on, every variable is a two-element array.
            variableInfo.ArrayCount = 2;
            variableInfo.Comment = GenerateComment(variableInfo);
            variablePage.Variables.Add(variableInfo);

            currentOffset += 8;
            variableInfo = new VariableInfo
            {
                Offset = currentOffset,
                Id = "ParameterInputByte" + '.' + currentOffset,
                Type = VarTypes.Short
            };
            variableInfo.Name = "Item_" + variableInfo.Type;
            variableInfo.ArrayCount = 2;
            variableInfo.Comment = GenerateComment(variableInfo);
            variablePage.Variables.Add(variableInfo);

            currentOffset += 8;
            // From this entry on, ArrayCount is set in the initializer instead, which gives the
            // same result.
            variableInfo = new VariableInfo
            {
                Offset = currentOffset,
                Id = "ParameterInputByte" + '.' + currentOffset,
                Type = VarTypes.UnsignedShort,
                ArrayCount = 2
            };
            variableInfo.Name = "Item_" + variableInfo.Type;
            variableInfo.Comment = GenerateComment(variableInfo);
            variablePage.Variables.Add(variableInfo);

            currentOffset += 8;
            variableInfo = new VariableInfo
            {
                Offset = currentOffset,
                Id = "ParameterInputByte" + '.' + currentOffset,
                Type = VarTypes.Integer,
                ArrayCount = 2
            };
            variableInfo.Name = "Item_" + variableInfo.Type;
            variableInfo.Comment = GenerateComment(variableInfo);
            variablePage.Variables.Add(variableInfo);

            currentOffset += 8;
            variableInfo = new VariableInfo
            {
                Offset = currentOffset,
                Id = "ParameterInputByte" + '.' + currentOffset,
                Type = VarTypes.UnsignedInt,
                ArrayCount = 2
            };
            variableInfo.Name = "Item_" + variableInfo.Type;
            variableInfo.Comment = GenerateComment(variableInfo);
            variablePage.Variables.Add(variableInfo);

            currentOffset += 8;
            variableInfo = new VariableInfo
            {
                Offset = currentOffset,
                Id = "ParameterInputByte" + '.' + currentOffset,
                Type = VarTypes.Long,
                ArrayCount = 2
            };
            variableInfo.Name = "Item_" + variableInfo.Type;
            variableInfo.Comment = GenerateComment(variableInfo);
            variablePage.Variables.Add(variableInfo);

            currentOffset += 8;
            variableInfo = new VariableInfo
            {
                Offset = currentOffset,
                Id = "ParameterInputByte" + '.' + currentOffset,
                Type = VarTypes.UnsignedLong,
                ArrayCount = 2
            };
            variableInfo.Name = "Item_" + variableInfo.Type;
            variableInfo.Comment = GenerateComment(variableInfo);
            variablePage.Variables.Add(variableInfo);

            currentOffset += 8;
            variableInfo = new VariableInfo
            {
                Offset = currentOffset,
                Id = "ParameterInputByte" + '.' + currentOffset,
                Type = VarTypes.Float,
                ArrayCount = 2
            };
            variableInfo.Name = "Item_" + variableInfo.Type;
            variableInfo.Comment = GenerateComment(variableInfo);
            variablePage.Variables.Add(variableInfo);

            // The input page is added before the bit page, and Apply is called only after both
            // pages have been added.
            slaveDevice.VariableEditorController.AddVariables(variablePage);
            GenerateTestBitVariables(slaveDevice);

            slaveDevice.VariableEditorController.Apply();
        }

        private static string GenerateComment(VariableInfo variable)
        {
            return $"This is the variable {variable.Name} of type {variable.Type + (variable.ArrayCount > 0 ? $"[{variable.ArrayCount}]" : string.Empty)} @offset {variable.Offset}.";
        }

        private static void GenerateTestBitVariables(CanSlaveDeviceModel slaveDevice)
        {
            var variablePage = new VariablePageInfo();
            variablePage.PageType = VariablePageType.BitVariables;
            variablePage.Variables = new List<VariableInfo>();

            // The ten bits are packed eight to a byte, with Offset equal to i / 8 and Position
            // equal to i % 8, so bit 9 lands at offset 1, position 1.
            for (uint i = 0; i < 10; i++)
            {
                var bitVariableInfo = new BitVariableInfo
                {
                    Id = "ParameterInputBit" + '.' + i,
                    Type = VarTypes.Bit,
                    Offset = i / 8u,
                    Position = i % 8u
                };

                // The name ends with Position, which starts over after eight bits, so bits 1 and 9
                // both end in 1; the Id uses the loop index instead.
                bitVariableInfo.Name = "Item_" + bitVariableInfo.Type + bitVariableInfo.Position;

                variablePage.Variables.Add(bitVariableInfo);
            }

            // This method only adds the page, and the caller then calls Apply for both pages.
            slaveDevice.VariableEditorController.AddVariables(variablePage);
        }
    }
}
