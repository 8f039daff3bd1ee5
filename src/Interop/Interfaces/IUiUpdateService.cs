/*
 * Declares an interface with no members, so implementing it requires nothing.
 */
namespace MELSALIO.FXM.Interop.Interfaces
{
    public interface IUiUpdateService
    {
    }
}
