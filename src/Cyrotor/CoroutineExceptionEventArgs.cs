/*
 * Carries the exception raised by a coroutine to event handlers as an EventArgs payload.
 */
namespace Cyrotor
{
    using System;

    public class CoroutineExceptionEventArgs : EventArgs
    {
        public CoroutineExceptionEventArgs(Exception exception)
        {
            this.Exception = exception;
        }

        public Exception Exception { get; private set; }
    }
}
