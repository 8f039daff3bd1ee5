/*
 * An exception type whose constructors hand a message, and optionally its cause, straight to
 * Exception.
 */
using System;

namespace MELSALIO.FXM.Exceptions
{
    public class FxmException : Exception
    {
        public FxmException(string message) : base(message)
        {
        }

        public FxmException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
