using System.Diagnostics;

namespace MELSALIO.FXM.Exceptions
{
    public static class FxmExceptionHandler
    {
        /// <summary>
        /// Writes the exception to the trace listeners.
        /// </summary>
        public static void LogException(FxmException exception)
        {
            Trace.TraceError(exception.ToString());
        }
    }
}
