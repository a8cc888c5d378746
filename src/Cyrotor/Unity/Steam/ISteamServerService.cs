/*
 * A service with no members; SteamManager registers itself under it.
 */
namespace Cyrotor.Unity.Steam
{
    using Cyrotor.Unity.Framework;

    public interface ISteamServerService : IService
    {
    }
}
