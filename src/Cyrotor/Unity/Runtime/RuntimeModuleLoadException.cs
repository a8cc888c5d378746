/*
 * Signals that a module failed to load, and can be caught as the more general module error it
 * extends.
 */
using System;

namespace Cyrotor.Unity.Runtime
{
    public class RuntimeModuleLoadException : RuntimeModuleException
    {
        public RuntimeModuleLoadException(string message) : base(message)
        {
        }

        public RuntimeModuleLoadException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
