/*
 * Base error type for module failures, with an optional inner exception for the underlying cause.
 */
using System;

namespace Cyrotor.Unity.Runtime
{
    public class RuntimeModuleException : RuntimeException
    {
        public RuntimeModuleException(string message) : base(message)
        {
        }

        public RuntimeModuleException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
