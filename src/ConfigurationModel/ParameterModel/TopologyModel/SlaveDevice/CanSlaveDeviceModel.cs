/*
 * A CAN slave model that adds nothing to SlaveDeviceModel; it only passes the slave id to the base
 * constructor.
 */
using MmSoftware.DtmManager.Parameter.Groups;
using MELSALIO.FXM.VariableEditor;
using MELSALIO.FXM.VariableEditor.DataModel;
using MELSALIO.FXM.Interfaces.DataTypes;

namespace MELSALIO.FXM.ConfigurationModel.ParameterModel.TopologyModel.SlaveDevice
{
    public class CanSlaveDeviceModel : SlaveDeviceModel
    {
        public CanSlaveDeviceModel(string slaveId) : base(slaveId)
        {
        }
    }
}
