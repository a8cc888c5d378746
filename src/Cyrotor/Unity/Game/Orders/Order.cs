namespace Cyrotor.Unity.Game.Orders
{
	using System;
	using System.IO;
	using System.Xml.Serialization;

	using Cyrotor;
	using Cyrotor.Unity.Serialization;
	using System.Net;

	public abstract class Order
	{
		#region Nested Types

		protected class Flow : Attribute
		{
			#region Fields

			#endregion

			#region Constructors

			public Flow(Control control)
			{
				this.Control = control;
			}

			#endregion

			#region Properties

			public Control Control { get; set; }

			#endregion
		}

		protected enum Control
		{
			Internal = 0x00, // inserted by the platform logic
			SetByClient = 0x01, // property should always be set by the client
			SetByServer = 0x02, // property is always set by the server
			SetByServerPreprocessor = 0x03, // property is set by the server preprocessor
			Mixed = 0x04,
			// Property is set, as an example, by a client, but verified and finaly set by the server. Example: client decides how many points he want to invest on a particular technology, but the server only allow him to invest a maximum of that reminaing to reach 100%.
		}

		#endregion

		public abstract StaticString Path { get; }

		#region Constructors

		public Order()
		{
		}

		~Order()
		{
		}

		#endregion

		#region Properties
		
		[Flow(Control.Internal)]
		public ulong Serial { get; set; }

		[Flow(Control.Internal)]
		public ulong TicketNumber { get; set; }

		#endregion

		#region Methods

		public virtual void Pack(BinaryWriter writer)
		{
			writer.Write(IPAddress.HostToNetworkOrder((long)this.Serial));
			writer.Write(IPAddress.HostToNetworkOrder((long)this.TicketNumber));
		}

		public virtual void Unpack(BinaryReader reader)
		{
			this.Serial = (ulong)IPAddress.NetworkToHostOrder(reader.ReadInt64());
			this.TicketNumber = (ulong)IPAddress.NetworkToHostOrder(reader.ReadInt64());
		}

		public override string ToString()
		{
			if (this.TicketNumber != 0)
			{
				return string.Format("[Order] {0}::{1}#{2:X8}, Ticket: {3:X8}", this.GetType().ToString(), this.Path, this.Serial, this.TicketNumber);
			}
			return string.Format("[Order] {0}::{1}#{2:X8}", this.GetType().ToString(), this.Path, this.Serial);
		}

		#endregion
	}
}
