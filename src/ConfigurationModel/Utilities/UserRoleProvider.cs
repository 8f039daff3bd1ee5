/*
 * An empty class that declares no members and has no behaviour.
 */
namespace MELSALIO.FXM.ConfigurationModel.Utilities
{
    public class UserRoleProvider
    {
    }
}
