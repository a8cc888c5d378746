/*
 * Forwards SendMessage calls to a callback supplied when the pipe is built, which for pipes from
 * MessageBox enqueues into that box. After Dispose the callback reference is dropped, so later
 * sends do nothing instead of reaching the box.
 */
using System;
using Cyrotor.Interop.Steamworks;

namespace Cyrotor.Unity.Messaging
{
    public class MessagePipe : IDisposable
    {
        private SendMessageCallback sendMessageCallback;

        private bool disposed;

        internal MessagePipe(SendMessageCallback sendMessageCallback)
        {
            Diagnostics.Assert(sendMessageCallback != null, "the send message callback is null.");
            this.sendMessageCallback = sendMessageCallback;
        }

        ~MessagePipe()
        {
            this.Dispose(false);
        }

        #region IDisposable Members

        public void Dispose()
        {
            this.Dispose(true);
        }

        #endregion

        #region Public Methods and Operators

        public void SendMessage(ref Message message, SteamID steamIDRemote)
        {
            // The null check keeps sends after Dispose as silent no-ops.
            if (this.sendMessageCallback != null)
            {
                this.sendMessageCallback(ref message, steamIDRemote);
            }
        }

        #endregion Public Methods and Operators

        #region Methods

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                this.sendMessageCallback = null;
                this.disposed = true;
            }
        }

        #endregion Methods

        /// <summary>
        /// The message is passed by ref to match MessageBox.SendMessage and PushMessage, which take
        /// it the same way.
        /// </summary>
        internal delegate void SendMessageCallback(ref Message message, SteamID steamIDRemote);
    }
}
