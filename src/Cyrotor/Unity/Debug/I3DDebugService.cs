using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Debug
{
    public interface I3DDebugService : IService
    {
    }
}
