/*
 * Event data wrapping the ValidateAuthTicketResponse message returned when an authentication
 * ticket is validated.
 */
namespace Cyrotor.Unity.Steam
{
    using System;
    using Cyrotor.Interop.Steamworks;

    public class ValidateAuthTicketResponseEventArgs : EventArgs
    {
        public ValidateAuthTicketResponseEventArgs(ValidateAuthTicketResponse message)
        {
            this.Message = message;
        }

        public ValidateAuthTicketResponse Message { get; private set; }
    }
}
