/*
 * Persistable contract for a list of slave devices that can be rebuilt from imported device infos,
 * reduced by id, and compared against a fresh import to see whether anything changed.
 */
using System.Collections.Generic;
using MELSALIO.FXM.ConfigurationModel.ParameterModel.TopologyModel.SlaveDevice;
using MELSALIO.FXM.Interfaces.Interfaces;

namespace MELSALIO.FXM.ConfigurationModel.ParameterModel.TopologyModel
{
    public interface ITopology : IPersistable
    {
        IEnumerable<SlaveDeviceModel> SlaveDevices { get; }
        void UpdateTopology(IEnumerable<DeviceIoInfo> deviceIoInfos, bool needSorting);
        void RemoveSlaves(IEnumerable<string> slaveIds);
        string LastCreatedAssemblies { get; set; }
        bool IsDifferentFromCurrentTopology(IList<DeviceIoInfo> deviceIoInfos);
    }
}
