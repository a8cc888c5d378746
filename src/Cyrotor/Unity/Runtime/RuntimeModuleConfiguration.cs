/*
 * Takes a module reference string and keeps its first non-empty piece before any '?' as the module
 * name; a null or empty string leaves the name unset.
 */
using System;

namespace Cyrotor.Unity.Runtime
{
    public class RuntimeModuleConfiguration
    {
        public static char[] Separators = new char[] { '?' };

        public RuntimeModuleConfiguration(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                // Empty pieces are dropped, so both "?Core" and "Core?x" give Core.
                string[] strArray = url.Split(Separators, StringSplitOptions.RemoveEmptyEntries);
                this.ModuleName = (StaticString)strArray[0];
            }
        }

        public StaticString ModuleName { get; private set; }

        public static implicit operator RuntimeModuleConfiguration(string url)
        {
            return new RuntimeModuleConfiguration(url);
        }
    }
}
