/*
 * Callback contract told when a device name changes, receiving the new name and a variable-name
 * suffix.
 */
using MELSALIO.FXM.VariableEditor.DataModel;

namespace MELSALIO.FXM.ConfigurationModel.ParameterModel.TopologyModel.SlaveDevice
{
    public interface IDeviceNameUpdater
    {
        void HandleDeviceNameChanged(string deviceName, string variableNameSuffix);
    }
}
