/*
 * Tests the generic Blackboard that holds messages by layer: IDs handed out from 1 in the order
 * messages are added, lookups by type, layer and ID, expiry through Tick, cancellation, Merge,
 * Clear and an XML round trip. Message and Order are the test's own message types; Order derives
 * from Message, so typed lookups can tell them apart.
 */
using System.IO;
using System.Linq;

using Cyrotor.Unity.AI;
using Cyrotor.Xml;

using Xunit;

namespace Cyrotor.Tests.AI
{
	public class BlackboardTests
	{
		[Fact]
		public void MessagesArePostedFoundCancelledAndExpire()
		{
			Blackboard<string, Message> blackboard = new Blackboard<string, Message>();
			Message attack = new Message("Military", 2);
			// Timeout int.MinValue: this message outlives every Tick below until it is cancelled.
			Order build = new Order("Economy", int.MinValue);
			// IDs start at 1; ID 0 is never handed out, so TryGetMessage(0) fails and
			// GetMessage(0) throws.
			Assert.Equal(1ul, blackboard.AddMessage(attack));
			Assert.Equal(2ul, blackboard.AddMessage(build));

			// FindFirst matches by type, so the plain Message in Military is not an Order.
			Assert.Same(build, blackboard.FindFirst<Order>("Economy"));
			Assert.Null(blackboard.FindFirst<Order>("Military"));
			Assert.Same(attack, blackboard.GetFirstMessage<Message>("Military", message => message.TimeOut == 2));
			Assert.True(blackboard.IsMessage<Order>("Economy"));
			Assert.Same(attack, blackboard.GetMessage(1ul));
			Message found;
			Assert.False(blackboard.TryGetMessage(0ul, out found));
			Assert.Throws<System.ArgumentOutOfRangeException>(() => blackboard.GetMessage(0ul));

			// Timeout 2: the message survives two ticks and is removed on the third; its ID
			// becomes 0, GetMessage(1) then gives null, cancelling it again fails and its layer is
			// empty.
			blackboard.Tick();
			blackboard.Tick();
			Assert.Same(attack, blackboard.GetMessage(1ul));
			blackboard.Tick();
			Assert.Null(blackboard.GetMessage(1ul));
			Assert.Equal(0ul, attack.ID);
			Assert.False(blackboard.CancelMessage(attack));
			Assert.Empty(blackboard.GetMessages("Military"));

			// A cancelled message is still found after the next Tick and is gone after the one
			// after that.
			Assert.True(blackboard.CancelMessage(2ul));
			blackboard.Tick();
			Assert.Same(build, blackboard.GetMessage(2ul));
			blackboard.Tick();
			Assert.False(blackboard.TryGetMessage(2ul, out found));
		}

		[Fact]
		public void MergeRenumbersAndClearStartsOver()
		{
			Blackboard<string, Message> blackboard = new Blackboard<string, Message>();
			blackboard.AddMessage(new Message("Military", 5));
			Blackboard<string, Message> other = new Blackboard<string, Message>();
			Order order = new Order("Economy", 5);
			other.AddMessage(order);

			// Merged messages get the next IDs here: the other board's first message becomes 2.
			blackboard.Merge(other);
			Assert.Equal(2ul, order.ID);
			Assert.Same(order, blackboard.GetMessages<Order>("Economy").Single());

			// Clear empties every layer and restarts the ID counter at 1.
			blackboard.Clear();
			Assert.Empty(blackboard.GetMessages("Economy"));
			Assert.Equal(1ul, blackboard.AddMessage(new Message("Military", 5)));
		}

		[Fact]
		public void XmlRoundTripKeepsMessagesAndCounter()
		{
			Blackboard<string, Message> blackboard = new Blackboard<string, Message>();
			blackboard.AddMessage(new Message("Military", 3));
			blackboard.AddMessage(new Order("Economy", 7));

			// The board is written inside a Blackboard element, and the inner writer is flushed
			// before the stream is read back.
			MemoryStream stream = new MemoryStream();
			using (XmlWriter writer = XmlWriter.Create(stream))
			{
				writer.WriteStartElement("Blackboard");
				blackboard.WriteXml(writer);
				writer.WriteEndElement();
				writer.Writer.Flush();
			}

			Blackboard<string, Message> loaded = new Blackboard<string, Message>();
			using (XmlReader reader = XmlReader.Create(new MemoryStream(stream.ToArray())))
			{
				loaded.ReadXml(reader);
			}

			// The round trip keeps the Order type, the IDs and the timeouts, and the counter
			// carries on at 3.
			Order order = loaded.FindFirst<Order>("Economy");
			Assert.Equal(2ul, order.ID);
			Assert.Equal(7, order.TimeOut);
			Assert.Equal(3, loaded.GetMessage(1ul).TimeOut);
			Assert.Equal(3ul, loaded.AddMessage(new Message("Military", 1)));
		}

		public class Message : BlackboardMessage<string>
		{
			public Message() : base(null, 0)
			{
			}

			public Message(string layerID, int timeOut) : base(layerID, timeOut)
			{
			}
		}

		public class Order : Message
		{
			public Order()
			{
			}

			public Order(string layerID, int timeOut) : base(layerID, timeOut)
			{
			}
		}
	}
}
