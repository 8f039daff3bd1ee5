using System;
using System.Collections.Generic;
using System.IO;
using MELSALIO.FXM.ConfigurationModel.ParameterModel;
using MELSALIO.FXM.ConfigurationModel.ParameterModel.TopologyModel.SlaveDevice;
using MELSALIO.FXM.Interfaces.DataTypes;
using MELSALIO.FXM.Interfaces.Interfaces;
using MELSALIO.FXM.VariableEditor.DataModel;
using MmSoftware.DtmManager.Parameter.Types;
using Xunit;

// The settings reader is one static link, so tests that initialize a model run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MELSALIO.FXM.ConfigurationModel.Tests
{
    internal static class TestSupport
    {
        /// <summary>
        /// The file is read from the test output directory, so it must be copied there with the
        /// build.
        /// </summary>
        public static readonly string ConfigFile = Path.Combine(AppContext.BaseDirectory, "App.config");

        public static ConfigurationParameterModel NewModel(string configFile = null)
        {
            var model = new ConfigurationParameterModel();
            // Initialize reads the settings file. A test can pass its own copy to change a
            // setting.
            model.Initialize(configFile ?? ConfigFile);
            return model;
        }

        /// <summary>
        /// Saves the part and loads its record into the target, as the part that holds them does.
        /// </summary>
        public static void Reload(IPersistable source, IPersistable target)
        {
            var stream = new PersistenceStream();
            source.Save(stream);
            // Loading from a new stream over the bytes reads from the start, as a separately
            // stored record would be read.
            Load(stream.ToArray(), target);
        }

        public static void Load(byte[] data, IPersistable target)
        {
            var stream = new PersistenceStream(data);
            // The header is read first, and the target gets its id and version with the stream
            // placed at the data.
            target.Load(stream, stream.ReadPersistenceHeader());
        }

        /// <summary>
        /// The working value of the model's parameter, as the views read it
        /// </summary>
        public static object Value(BaseViewModel model, string parameterId)
        {
            // Reading through the working copy shows edits that were not applied yet.
            return ParameterProvider.Instance.GetValue(model.GetWorkingCopy().ParameterAccess, parameterId);
        }

        /// <summary>
        /// A device as the DTM imports it, with one input page of one variable.
        /// </summary>
        public static DeviceIoInfo Device(string id, uint address, string name, string variableName = "Value")
        {
            return new DeviceIoInfo
            {
                DeviceInfo = new DeviceInfo(null) { Id = id, Address = address, DeviceName = name, InputSize = 4 },
                VariablePageInfos = new List<VariablePageInfo> { Page(VariablePageType.Input, variableName) }
            };
        }

        public static VariablePageInfo Page(VariablePageType pageType, string variableName)
        {
            return new VariablePageInfo
            {
                PageType = pageType,
                TotalSize = 4,
                Variables = new List<VariableInfo> { new VariableInfo { Id = "ParameterInputByte.0", Name = variableName, Type = VarTypes.Integer } }
            };
        }
    }
}
