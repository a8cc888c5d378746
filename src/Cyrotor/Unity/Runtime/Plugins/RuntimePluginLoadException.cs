/*
 * Signals that a plugin failed to load; it extends the general runtime error directly rather than
 * the module error type.
 */
using System;

namespace Cyrotor.Unity.Runtime.Plugins
{
    public class RuntimePluginLoadException : RuntimeException
    {
        public RuntimePluginLoadException(string message) : base(message)
        {
        }

        public RuntimePluginLoadException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
