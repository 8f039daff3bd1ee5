/*
 * Flags enum whose members are each a distinct single bit, so profile types can be combined with
 * bitwise OR.
 */
using System;

namespace MELSALIO.FXM.ConfigurationModel.Common
{
    [Flags]
    public enum DtmProfileType
    {
        DID = 1,
        DIxR = 2,
        CIxR = 4,
        DIMR = 8,
        DIDR = 16,
        CIMR = 32,
        CIDR = 64,
        CMR = 128
    }
}
