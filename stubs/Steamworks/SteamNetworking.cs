// Stand-in for the Steam client: peer-to-peer packets between the accounts on this machine. A
// packet sent to a SteamID is delivered in this process to that SteamID's reader; packets from a
// user whose session the reader has not accepted wait, and the first one posts P2PSessionRequest.
namespace Cyrotor.Interop.Steamworks
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    public class SteamNetworking
    {
        private readonly HashSet<SteamID> acceptedUsers = new HashSet<SteamID>();

        private readonly List<Packet> packets = new List<Packet>();

        private readonly SteamID steamID;

        internal SteamNetworking(SteamID steamID)
        {
            this.steamID = steamID;
        }

        public enum EP2PSend
        {
            k_EP2PSendUnreliable = 0,
            k_EP2PSendUnreliableNoDelay = 1,
            k_EP2PSendReliable = 2,
            k_EP2PSendReliableWithBuffering = 3,
        }

        public bool AcceptP2PSessionWithUser(SteamID steamIDRemote)
        {
            return this.acceptedUsers.Add(steamIDRemote);
        }

        public bool CloseP2PSessionWithUser(ulong steamIDRemote)
        {
            SteamID remote = new SteamID(steamIDRemote);
            this.packets.RemoveAll(packet => packet.Sender == remote);
            return this.acceptedUsers.Remove(remote);
        }

        public bool IsP2PPacketAvailable(ref uint length, int channel)
        {
            int index = this.FindPacket(channel);
            if (index < 0)
            {
                return false;
            }

            length = (uint)this.packets[index].Bytes.Length;
            return true;
        }

        public bool ReadP2PPacket(ref GCHandle buffer, uint bufferSize, out uint length, out SteamID steamIDRemote, int channel)
        {
            length = 0;
            steamIDRemote = SteamID.Zero;
            int index = this.FindPacket(channel);
            byte[] target = buffer.Target as byte[];
            if (index < 0 || target == null || this.packets[index].Bytes.Length > Math.Min(bufferSize, target.Length))
            {
                return false;
            }

            Packet packet = this.packets[index];
            this.packets.RemoveAt(index);
            Buffer.BlockCopy(packet.Bytes, 0, target, 0, packet.Bytes.Length);
            length = (uint)packet.Bytes.Length;
            steamIDRemote = packet.Sender;
            return true;
        }

        /// <summary>
        /// Only a packet addressed to the local user's own SteamID is delivered; sending to any
        /// other account returns false, where Steam would send it over the network. The send type
        /// is ignored.
        /// </summary>
        public bool SendP2PPacket(ulong steamIDRemote, IntPtr data, uint length, EP2PSend sendType, int channel)
        {
            SteamNetworking reader = SteamAPI.SteamNetworking;
            if (reader == null || (ulong)reader.steamID != steamIDRemote)
            {
                return false;
            }

            byte[] bytes = new byte[length];
            Marshal.Copy(data, bytes, 0, (int)length);
            if (!reader.acceptedUsers.Contains(this.steamID) && !reader.packets.Exists(packet => packet.Sender == this.steamID))
            {
                SteamAPI.Post(new P2PSessionRequest { m_steamIDRemote = this.steamID });
            }

            reader.packets.Add(new Packet { Sender = this.steamID, Bytes = bytes, Channel = channel });
            return true;
        }

        private int FindPacket(int channel)
        {
            return this.packets.FindIndex(packet => packet.Channel == channel && this.acceptedUsers.Contains(packet.Sender));
        }

        private struct Packet
        {
            public SteamID Sender;
            public byte[] Bytes;
            public int Channel;
        }
    }
}
