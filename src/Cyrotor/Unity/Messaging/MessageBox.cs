/*
 * Collects incoming (message, sender) pairs in one FIFO queue fed from three places. These are
 * Steam networking events, callbacks from the MessagePipe objects this box hands out, and
 * PushMessage. Consumers drain the queue with TryReceiveMessage. SendMessage routes each recipient
 * by Steam ID: first through a pipe registered with Connect, which enqueues into the box that
 * created the pipe, and otherwise through the proxy's SendP2PMessage. The constructor subscribes
 * to either the game-server or the client receive event, depending on the proxy's Role. Dispose
 * uses the same Role test to unsubscribe from that event.
 */
using System;
using System.Collections.Generic;
using Cyrotor.Interop.Steamworks;
using Cyrotor.Unity.Steam;

namespace Cyrotor.Unity.Messaging
{
    public class MessageBox : IDisposable
    {
        private ISteamNetworkingService steamNetworkingService;

        private bool disposed;
        
        /// <summary>
        /// Pipes that replace peer-to-peer sending for specific peers, keyed by the 64-bit Steam
        /// ID.
        /// </summary>
        private Dictionary<ulong, MessagePipe> pipes = new Dictionary<ulong, MessagePipe>();

		private Queue<KeyValuePair<Message, SteamID>> queue = new Queue<KeyValuePair<Message, SteamID>>();
        
        public MessageBox(SteamNetworkingProxy steamNetworkingProxy)
        {
            // Stays SteamID.Zero when Steam is not running.
            SteamIDUser = SteamID.Zero;

            ISteamService steamService = Cyrotor.Unity.Framework.Services.GetService<ISteamService>();
            if (steamService.IsSteamRunning)
            {
                SteamIDUser = steamService.SteamUser.SteamID;
            }

            SteamNetworkingProxy = steamNetworkingProxy;
            // Default mode for later SendMessage calls; the public setter can change it.
            SteamNetworkingSendMode = SteamNetworking.EP2PSend.k_EP2PSendReliableWithBuffering;
            
            this.steamNetworkingService = Cyrotor.Unity.Framework.Services.GetService<ISteamNetworkingService>();
            if (steamNetworkingProxy.Role)
            {
                steamNetworkingService.GameServerMessageReceived += SteamNetworkingService_MessageReceived;
            }
            else
            {
                steamNetworkingService.MessageReceived += SteamNetworkingService_MessageReceived;
            }
        }

        ~MessageBox()
        {
            // Also runs the event unsubscription, since Dispose(bool) does that whatever the
            // disposing flag is.
            this.Dispose(false);
        }

        #region Properties

        public MessagePipe MessagePipe
        {
            get
            {
                // Each access creates a new pipe whose callback enqueues into this box's queue.
                // Passing it to another box's Connect makes that box's sends to the given ID
                // arrive here.
                return new MessagePipe(new MessagePipe.SendMessageCallback(this.MessagePipe_SendMessageCallback));
            }
        }

        public SteamNetworking.EP2PSend SteamNetworkingSendMode { get; set; }

        private SteamID SteamIDUser { get; set; }
        private SteamNetworkingProxy SteamNetworkingProxy { get; set; }

        #endregion Properties
        
        #region IDisposable Members

        public void Dispose()
        {
            this.Dispose(true);
        }

        #endregion

        #region Public Methods and Operators

        public void Clear()
        {
            queue.Clear();
        }

        public void Connect(SteamID steamIDRemote, MessagePipe messagePipe)
        {
            // Removing first lets a second Connect replace the old pipe; passing null just removes
            // the mapping, so that ID falls back to peer-to-peer sending.
            this.pipes.Remove((ulong)steamIDRemote);
            
            if (messagePipe != null)
            {
                this.pipes.Add((ulong)steamIDRemote, messagePipe);
            }
        }

        public void PushMessage(ref Message message, SteamID steamIDRemote)
        {
			// Enqueued as though it had been received, so TryReceiveMessage returns it in arrival
			// order.
			queue.Enqueue(new KeyValuePair<Message, SteamID>(message, steamIDRemote));
        }

        public void SendMessage(ref Message message, params SteamID[] steamIDRemotes)
        {
            if (steamIDRemotes == null)
            {
                throw new System.ArgumentNullException();
            }

            MessagePipe messagePipe = null;

            // Null entries are skipped. An ID with no pipe is sent nothing when there is no proxy
            // either.
            for (int i = 0; i < steamIDRemotes.Length; i++)
            {
                if (steamIDRemotes[i] == null)
                {
                    continue;
                }

                SteamID steamIDRemote = steamIDRemotes[i];
                if (pipes.TryGetValue((ulong)steamIDRemote, out messagePipe))
                {
                    messagePipe.SendMessage(ref message, steamIDRemote);
                }
                else if (SteamNetworkingProxy != null)
                {
                    SteamNetworkingProxy.SendP2PMessage(steamIDRemote, message, this.SteamNetworkingSendMode); 
                }
            }
        }

        public bool TryReceiveMessage(out IMessage message, out SteamID steamIDRemote)
        {
			// Returns pairs oldest first; an empty queue yields false, a null message and
			// SteamID.Zero.
			if (queue.Count > 0)
            {
				KeyValuePair<Message, SteamID> pair = queue.Dequeue();
				message = pair.Key;
				steamIDRemote = pair.Value;
                return true;
            }

            message = null;
            steamIDRemote = SteamID.Zero;
            return false;
        }

        #endregion Public Methods and Operators

        #region Methods

        protected virtual void Dispose(bool disposing)
        {
            // The unsubscription runs on every call before the disposed check, while the state
            // below is cleared only once.
            if (SteamNetworkingProxy.Role)
            {
                steamNetworkingService.GameServerMessageReceived -= SteamNetworkingService_MessageReceived;
            }
            else
            {
                steamNetworkingService.MessageReceived -= SteamNetworkingService_MessageReceived;
            }
            
            if (!this.disposed)
            {
                this.SteamIDUser = SteamID.Zero;
                this.pipes.Clear();
                this.queue.Clear();
                this.disposed = true;
            }
        }

        private void MessagePipe_SendMessageCallback(ref Message message, SteamID steamIDRemote)
        {
			queue.Enqueue(new KeyValuePair<Message, SteamID>(message, steamIDRemote));
        }

        private void SteamNetworkingService_MessageReceived(object sender, SteamNetworkingMessageReceivedEventArgs e)
        {
			// Stores the message as delivered by the networking service, paired with its sender.
			queue.Enqueue(new KeyValuePair<Message, SteamID>(e.Message, e.SteamIDRemote));
        }

        #endregion Methods
    }
}
