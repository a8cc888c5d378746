/*
 * Base for module plugins: the load hook receives the owning module, and both the load and unload
 * hooks do nothing by default.
 */
using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Runtime
{
    [Diagnostics.Tag("Runtime")]
    public abstract class RuntimePlugin
    {
        protected RuntimePlugin()
        {
        }

        public virtual void LoadPlugin(RuntimeModule runtimeModule)
        {
        }

        public virtual void UnloadPlugin()
        {
        }
    }
}
