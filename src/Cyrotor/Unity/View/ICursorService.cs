/*
 * A service with no members beyond those of IService.
 */
using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.View
{
    public interface ICursorService : IService
    {
    }
}
