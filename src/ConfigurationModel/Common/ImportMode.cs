/*
 * Two-valued setting that chooses between automatic and manual import.
 */
namespace MELSALIO.FXM.ConfigurationModel.Common
{
    public enum ImportMode
    {
        Automatic,
        Manual
    }
}
