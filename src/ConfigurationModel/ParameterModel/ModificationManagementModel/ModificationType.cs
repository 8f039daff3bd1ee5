/*
 * Bit flags for the kinds of modification that can be recorded, from variable renames up to local
 * slave changes. Each member is one bit so several kinds combine with OR, and zero marks an
 * invalid or empty set.
 */
using System;

namespace MELSALIO.FXM.ConfigurationModel.ParameterModel.ModificationManagementModel
{
    [Flags]
    public enum ModificationTypeEnum : uint
    {
        InvalidFlag = 0x00
        , IoVariableTagRename = 0x01
        , IoVariableLayoutChange = 0x02
        , ProcessImagesizeChange = 0x04
        , ProcessImageLayoutChange = 0x08
        , ConfigurationParameterChange = 0x10
        , InternalParameterChange = 0x20
        , EthernetParametersChange = 0x40
        , EthernetServicesChange = 0x80
        , LocalSlaveChange = 0x100
    }
}
