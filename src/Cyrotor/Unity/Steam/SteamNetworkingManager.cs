/*
 * Polls Steam peer-to-peer networking every frame, turns each received packet into a registered
 * Message subclass and raises it as an event. Callers register Message subclasses first; a fresh
 * instance of each supplies the ID that maps to that class. UpdateReceivedMessages runs from
 * either FixedUpdate or Update, drains the client interface into MessageReceived and, while a game
 * server exists, the game server interface into GameServerMessageReceived. All reads share one
 * pinned buffer that grows to the largest packet seen and is unpinned in OnDestroy. Until
 * BindServices assigns the client interface, only the game server side can be polled.
 */
namespace Cyrotor.Unity.Steam
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Net;
    using System.Runtime.InteropServices;
    using Cyrotor;
    using Cyrotor.Interop.Steamworks;
    using Cyrotor.Unity.Framework;
    using Cyrotor.Unity.Messaging;
    using UnityEngine;

    [Diagnostics.Tag("Steam")]
    public class SteamNetworkingManager : Manager, IService, ISteamNetworkingService
    {
        /// <summary>
        /// Starting capacity of the receive buffer in bytes; a larger packet makes ReceiveMessages
        /// replace the buffer with one of that packet's size.
        /// </summary>
        internal const uint ReceiveMessagesDefaultBufferSize = 1024u;
        [SerializeField]
        private bool receivedMessagesOnUpdate = false;
        /// <summary>
        /// Shared by every read from both interfaces; it only grows and never shrinks.
        /// </summary>
        private byte[] receiveMessagesBuffer = null;
        /// <summary>
        /// Pins receiveMessagesBuffer so the native read can write into it; it must be freed and
        /// reallocated whenever the buffer is replaced.
        /// </summary>
        private GCHandle receiveMessagesBufferHandle;
        /// <summary>
        /// Sender of the most recently read packet, filled by ReadP2PPacket and passed into the
        /// event.
        /// </summary>
        private SteamID steamIDRemote;
        /// <summary>
        /// Maps the two-byte message ID at the start of a packet to the Message subclass created
        /// for it.
        /// </summary>
        private Dictionary<int, Type> registeredMessageClassesByMessageIDs = new Dictionary<int, Type>();

        /// <summary>
        /// Raised for packets read from the client networking interface.
        /// </summary>
        public event EventHandler<SteamNetworkingMessageReceivedEventArgs> MessageReceived;

        /// <summary>
        /// Raised for packets read from the game server networking interface.
        /// </summary>
        public event EventHandler<SteamNetworkingMessageReceivedEventArgs> GameServerMessageReceived;

        /// <summary>
        /// Initializes a new instance of the <see cref="SteamNetworkingManager"/> class.
        /// </summary>
        public SteamNetworkingManager()
        {
            // The buffer is allocated and pinned at construction, so the first read needs no
            // allocation; OnDestroy releases the pin.
            this.receiveMessagesBuffer = new byte[ReceiveMessagesDefaultBufferSize];
            this.receiveMessagesBufferHandle = GCHandle.Alloc(this.receiveMessagesBuffer, GCHandleType.Pinned);
        }

        protected ISteamService SteamService { get; private set; }

        protected ISteamServerService SteamServerService { get; private set; }

        protected SteamNetworking SteamNetworking { get; private set; }

        protected SteamNetworking SteamGameServerNetworking { get; private set; }

        /// <summary>
        /// Binds to required inmportant services.
        /// </summary>
        /// <returns>The <see cref="IEnumerator"/> to iterate across frames.</returns>
        public override IEnumerator BindServices()
        {
            // Coroutine: each yield waits for the base bindings and then for each Steam service in
            // turn, so the networking interfaces below are read only after both services are
            // bound.
            yield return base.BindServices();
            this.SetLastError((int)Error.None, "Waiting for service dependencies...");
            yield return this.BindService<ISteamService>(delegate(ISteamService service) { this.SteamService = service; });
            yield return this.BindService<ISteamServerService>(delegate(ISteamServerService service) { this.SteamServerService = service; });

            this.SteamNetworking = SteamAPI.SteamNetworking;
            this.SteamGameServerNetworking = SteamAPI.SteamGameServerNetworking;

            // Registered last, after both networking interfaces are assigned.
            Services.AddService<ISteamNetworkingService>(this);
        }

        /// <summary>
        /// Requires a Message subclass with a public parameterless constructor, because an instance
        /// is created just to read its ID.
        /// </summary>
        public void RegisterMessageClass<T>() where T : Message, new()
        {
            this.RegisterMessageClass(typeof(T));
        }

        public void UnregisterMessageClass<T>() where T : Message, new()
        {
            this.UnregisterMessageClass(typeof(T));
        }

        protected virtual void FixedUpdate()
        {
            if (!this.receivedMessagesOnUpdate)
            {
                this.UpdateReceivedMessages();
            }
        }

        protected virtual void Update()
        {
            if (this.receivedMessagesOnUpdate)
            {
                this.UpdateReceivedMessages();
            }
        }

        /// <summary>
        /// Releases the pin on the current buffer; no read may use it after this.
        /// </summary>
        protected virtual void OnDestroy()
        {
            this.receiveMessagesBufferHandle.Free();
        }

        /// <summary>
        /// Packets shorter than two bytes are dropped because they cannot hold the message ID.
        /// Unknown IDs are also dropped without notice, and the event is raised only for translated
        /// messages that have at least one subscriber.
        /// </summary>
        private void ProcessMessage(ref byte[] bytes, uint length, SteamID steamIDRemote, EventHandler<SteamNetworkingMessageReceivedEventArgs> callback)
        {
            if (length < 2)
            {
                return;
            }

            Message message;
            if (this.TranslateMessage(ref bytes, out message))
            {
                if (callback != null)
                {
                    callback(this, new SteamNetworkingMessageReceivedEventArgs(message, steamIDRemote));
                }
            }
        }

        /// <summary>
        /// Polls the client interface when it is assigned, and the game server interface only while
        /// a game server exists; the latter is read from SteamAPI on each call, not from the cached
        /// property.
        /// </summary>
        private void UpdateReceivedMessages()
        {
            if (this.SteamNetworking != null)
            {
                this.ReceiveMessages(this.SteamNetworking, this.MessageReceived);
            }

            if (SteamAPI.SteamGameServer != null &&
                SteamAPI.SteamGameServerNetworking != null)
            {
                this.ReceiveMessages(SteamAPI.SteamGameServerNetworking, this.GameServerMessageReceived);
            }
        }

        private void ReceiveMessages(SteamNetworking steamNetworking, EventHandler<SteamNetworkingMessageReceivedEventArgs> callback)
        {
            // length goes in as the buffer capacity and comes back from IsP2PPacketAvailable as
            // the size of the packet waiting on channel 0.
            uint length = (uint)this.receiveMessagesBuffer.Length;
            while (steamNetworking.IsP2PPacketAvailable(ref length, 0))
            {
                // Example: with the 1024-byte buffer and a 1500-byte packet, the old pin is freed
                // first, then a 1500-byte buffer is allocated and pinned before the read.
                if (this.receiveMessagesBuffer.Length < length)
                {
                    this.receiveMessagesBufferHandle.Free();
                    this.receiveMessagesBuffer = new byte[length];
                    this.receiveMessagesBufferHandle = GCHandle.Alloc(this.receiveMessagesBuffer, GCHandleType.Pinned);
                }

                // The read overwrites length with the bytes received and steamIDRemote with the
                // sender. A failed read stops draining for this call and leaves any remaining
                // packets for the next one.
                if (!steamNetworking.ReadP2PPacket(ref this.receiveMessagesBufferHandle, (uint)this.receiveMessagesBuffer.Length, out length, out this.steamIDRemote, 0))
                {
                    break;
                }

                // length is used only for the two-byte minimum check; the whole buffer is handed
                // on for unpacking.
                this.ProcessMessage(ref this.receiveMessagesBuffer, length, this.steamIDRemote, callback);
            }
        }

        /// <summary>
        /// Types that are not Message subclasses are ignored without error. ID zero, or an ID
        /// already held by a different class, throws ArgumentException, while registering the same
        /// class twice changes nothing. Any other exception, such as a failing constructor, is
        /// logged and swallowed.
        /// </summary>
        private void RegisterMessageClass(Type messageClass)
        {
            if (messageClass == null)
            {
                throw new ArgumentNullException();
            }

            try
            {
                if (messageClass.IsSubclassOf(typeof(Message)))
                {
                    Message message = System.Activator.CreateInstance(messageClass) as Message;
                    if (message != null)
                    {
                        if (message.ID == 0)
                        {
                            throw new ArgumentException("Cannot register a message class when the message id is left at zero.");
                        }

                        if (this.registeredMessageClassesByMessageIDs.ContainsKey(message.ID))
                        {
                            if (this.registeredMessageClassesByMessageIDs[message.ID] != messageClass)
                            {
                                throw new ArgumentException(string.Format("Cannot register a message class when a different message class ('{0}') is already registered for the same message id ({1}).", this.registeredMessageClassesByMessageIDs[message.ID].ToString(), message.ID));
                            }
                        }
                        else
                        {
                            this.registeredMessageClassesByMessageIDs.Add(message.ID, messageClass);
                        }
                    }
                }
            }
            catch (ArgumentException)
            {
                throw;
            }
            catch (Exception exception)
            {
                Diagnostics.LogError("Exception caught: {0}", exception.Message);
            }
        }

        private bool TranslateMessage(ref byte[] bytes, out Message message)
        {
            // Reads the first two bytes as a big-endian 16-bit ID: the bytes 00 07 give ID 7 after
            // NetworkToHostOrder.
            short messageID = IPAddress.NetworkToHostOrder(BitConverter.ToInt16(bytes, 0));
            Type messageClass;
            if (this.registeredMessageClassesByMessageIDs.TryGetValue(messageID, out messageClass))
            {
                // A new instance is created for each packet, and Unpack receives the entire
                // buffer.
                message = Activator.CreateInstance(messageClass) as Message;
                if (message != null)
                {
                    message.Unpack(bytes);
                    return true;
                }
            }

            message = null;
            return false;
        }

        /// <summary>
        /// Creates an instance only to read its ID, then removes whatever class is registered under
        /// that ID; an ID that is not registered is ignored.
        /// </summary>
        private void UnregisterMessageClass(Type messageClass)
        {
            if (messageClass == null)
            {
                throw new ArgumentNullException();
            }

            Message message = Activator.CreateInstance(messageClass) as Message;
            if (message != null)
            {
                this.registeredMessageClassesByMessageIDs.Remove(message.ID);
            }
        }
    }
}
