/*
 * Bit flags naming the sources of an incremental modification; zero means no valid source is set.
 */
using System;

namespace MELSALIO.FXM.ConfigurationModel.ParameterModel.ModificationManagementModel
{
    [Flags]
    public enum IncrementalModificationSource : uint
    {
        InvalidFlag = 0x00
        , CetControlParameters = 0x01
        , CetConfiguration = 0x02
        , CetProcessImage = 0x04
    }
}
