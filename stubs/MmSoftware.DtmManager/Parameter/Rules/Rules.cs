// Stand-in for the dtmManager parameter framework: rule modes and rule actions.
using MmSoftware.DtmManager.Parameter.Types;

namespace MmSoftware.DtmManager.Parameter.Rules
{
    /// <summary>
    /// How rules run; Import suspends them.
    /// </summary>
    public enum EnableRulesFlags
    {
        Offline,
        Import,
        Normal,
        ForceDeviceConfiguration
    }

    /// <summary>
    /// Returns the value that a reference rule writes into the target's property.
    /// </summary>
    public delegate object ReferenceAction(IParameter source, IParameter target, object actionState);

    /// <summary>
    /// Returns whether the source's value is valid in view of the target.
    /// </summary>
    public delegate bool PostValidateAction(IParameter source, IParameter target, object actionState);
}
