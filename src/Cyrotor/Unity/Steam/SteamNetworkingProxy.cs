/*
 * Sends Message objects to Steam peers through one networking interface and tags the proxy with a
 * role flag, where true is the authority role. SendP2PMessage packs the message, pins the bytes
 * for the native send call and unpins them afterwards.
 */
namespace Cyrotor.Unity.Steam
{
    using System;
    using System.Runtime.InteropServices;
    using Cyrotor.Interop.Steamworks;
    using Cyrotor.Unity.Messaging;

    [Diagnostics.Tag("Steam")]
    public class SteamNetworkingProxy
    {
        public const bool RoleAuthority = true;
        private byte[] bytes;
        private GCHandle handle;

        public SteamNetworkingProxy(SteamNetworking steamNetworking, bool role)
        {
            this.Role = role;
            this.SteamNetworking = steamNetworking;
        }

        public bool Role { get; private set; }

        internal SteamNetworking SteamNetworking { get; private set; }

        public void CloseP2PSessionWithUser(SteamID steamID)
        {
            this.SteamNetworking.CloseP2PSessionWithUser((ulong)steamID);
        }

        /// <summary>
        /// Throws when no interface is set. Sends on channel 0, reliable by default; a failed send
        /// trips a diagnostics assertion and returns false.
        /// </summary>
        public bool SendP2PMessage(SteamID steamIDRemote, Message message, SteamNetworking.EP2PSend sendMode = SteamNetworking.EP2PSend.k_EP2PSendReliable)
        {
            if (this.SteamNetworking == null)
            {
                throw new InvalidOperationException("The steam networking is null.");
            }

            bool returnResult = false;
            // Reset so the finally block frees only a handle allocated in this call; if Pack
            // throws, nothing is allocated and nothing is freed.
            this.handle = default(GCHandle);
            try
            {
                this.bytes = message.Pack();
                this.handle = GCHandle.Alloc(this.bytes, GCHandleType.Pinned);
                returnResult = this.SteamNetworking.SendP2PPacket((ulong)steamIDRemote, this.handle.AddrOfPinnedObject(), (uint)this.bytes.Length, sendMode, 0);
                Diagnostics.Assert(returnResult, "[SteamNetworkingProxy] SendP2PMessage failed.");
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (this.handle.IsAllocated)
                {
                    this.handle.Free();
                }
            }
            return returnResult;
        }
    }
}
