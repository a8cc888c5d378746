/*
 * Covers the Message byte format and its delivery paths. Messages pack to bytes and translate back
 * to their class. A MessageBox connected to its own MessagePipe delivers locally, while
 * SteamNetworkingManager raises MessageReceived only for classes registered with a non-zero ID.
 * Subclasses add fields by extending Pack and Unpack after the base call.
 */
using System;
using System.Collections.Generic;

using Cyrotor.Interop.Steamworks;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Messaging;
using Cyrotor.Unity.Steam;

using Xunit;

namespace Cyrotor.Tests.Game
{
	public class MessagingTests
	{
		[Fact]
		public void AMessagePacksBigEndianAndUnpacksWithTheDebugNetworkMarkerWhenSet()
		{
			Message message = new TimeSynchronizationResponseMessage(1.0, -2.0);
			// Packed with DebugNetwork off, as the baseline for the marked packing below.
			Assert.Equal(new byte[] { 0x01, 0x91, 0x3F, 0xF0, 0, 0, 0, 0, 0, 0, 0xC0, 0, 0, 0, 0, 0, 0, 0 }, message.Pack());

			Cyrotor.Unity.Framework.Application.DebugNetwork = true;
			// DebugNetwork is a static flag, so finally turns it off again to keep it from
			// reaching other tests.
			try
			{
				byte[] bytes = message.Pack();
				TimeSynchronizationResponseMessage unpacked = Message.TranslateMessage<TimeSynchronizationResponseMessage>(ref bytes);

				// bytes is passed by ref; its six leading bytes as they stand after translation
				// must keep the first two bytes and then carry 0xEF four times.
				Assert.Equal(new byte[] { 0x01, 0x91, 0xEF, 0xEF, 0xEF, 0xEF }, new List<byte>(bytes).GetRange(0, 6));
				Assert.Equal(401, unpacked.ID);
				Assert.Equal(1.0, unpacked.SendTime);
				Assert.Equal(-2.0, unpacked.ReplyTime);
			}
			finally
			{
				Cyrotor.Unity.Framework.Application.DebugNetwork = false;
			}
		}

		[Fact]
		public void AMessageBoxDeliversThroughItsMessagePipeLocally()
		{
			SteamBoot.Boot<SteamNetworkingManager>(false);
			MessageBox messageBox = new MessageBox(new SteamNetworkingProxy(SteamAPI.SteamNetworking, false));
			SteamID steamIDRemote = new SteamID(7UL);
			// Connecting the remote ID to the box's own MessagePipe makes SendMessage loop back.
			// TryReceiveMessage then yields the very same instance with the remote ID as sender,
			// and nothing on the next call.
			messageBox.Connect(steamIDRemote, messageBox.MessagePipe);
			Message message = new TimeSynchronizationRequestMessage(3.0);

			messageBox.SendMessage(ref message, steamIDRemote);

			IMessage received;
			SteamID steamIDSender;
			Assert.True(messageBox.TryReceiveMessage(out received, out steamIDSender));
			Assert.Same(message, received);
			Assert.Equal(steamIDRemote, steamIDSender);
			Assert.False(messageBox.TryReceiveMessage(out received, out steamIDSender));
		}

		[Fact]
		public void TheSteamNetworkingManagerRaisesARegisteredMessageSentThroughTheProxyWithItsSender()
		{
			SteamNetworkingManager steamNetworkingManager = SteamBoot.Boot<SteamNetworkingManager>(true);
			List<SteamNetworkingMessageReceivedEventArgs> received = new List<SteamNetworkingMessageReceivedEventArgs>();
			steamNetworkingManager.MessageReceived += (sender, e) => received.Add(e);
			SteamID steamIDUser = Services.GetService<ISteamService>().SteamUser.SteamID;

			steamNetworkingManager.RegisterMessageClass<ChatMessage>();
			// The message goes to the local user's own Steam ID and arrives on a later frame, so
			// RunUntil waits up to 100 frames.
			Assert.True(new SteamNetworkingProxy(SteamAPI.SteamNetworking, false).SendP2PMessage(steamIDUser, new ChatMessage { Text = "hello" }));
			Assert.True(SteamBoot.RunUntil(() => received.Count > 0));

			ChatMessage message = Assert.IsType<ChatMessage>(Assert.Single(received).Message);
			Assert.Equal("hello", message.Text);
			Assert.Equal(steamIDUser, received[0].SteamIDRemote);
		}

		[Fact]
		public void AMessageClassWithoutAnIDIsRefusedAndAnUnregisteredMessageIsNotRaised()
		{
			SteamNetworkingManager steamNetworkingManager = SteamBoot.Boot<SteamNetworkingManager>(true);
			int received = 0;
			steamNetworkingManager.MessageReceived += (sender, e) => received++;

			ArgumentException exception = Assert.Throws<ArgumentException>(() => steamNetworkingManager.RegisterMessageClass<NoIDMessage>());
			// This ChatMessage class is never registered here, so after five frames
			// MessageReceived must not have fired.
			new SteamNetworkingProxy(SteamAPI.SteamNetworking, false).SendP2PMessage(Services.GetService<ISteamService>().SteamUser.SteamID, new ChatMessage());
			UnityEngine.EngineLoop.Run(5);

			Assert.Equal("Cannot register a message class when the message id is left at zero.", exception.Message);
			Assert.Equal(0, received);
		}

		[Fact]
		public void AStringIsReadFromAStreamThatCannotSeekAndALengthPastItsBytesEndsTheStream()
		{
			string text = new string('x', 10000);
			System.IO.MemoryStream written = new System.IO.MemoryStream();
			new BinaryWriter(written).Write(text);
			// The 10000-character string is read back through a stream that reports CanSeek false.
			Assert.Equal(text, new BinaryReader(new UnseekableStream(written.ToArray())).ReadString());

			BinaryReader reader = new BinaryReader(new UnseekableStream(new byte[] { 0x7F, 0xFF, 0xFF, 0xFF, 0x61 }));
			// Reading a string from these five bytes must end in EndOfStreamException rather than
			// return a short string.
			Assert.Throws<System.IO.EndOfStreamException>(() => reader.ReadString());
		}

		public class UnseekableStream : System.IO.MemoryStream
		{
			public UnseekableStream(byte[] bytes)
				: base(bytes)
			{
			}

			public override bool CanSeek
			{
				get { return false; }
			}
		}

		public class ChatMessage : Message
		{
			public ChatMessage()
				: base(77)
			{
			}

			public string Text { get; set; }

			/// <summary>
			/// Writes the base fields first and Text after them; Unpack reads them back in that
			/// same order.
			/// </summary>
			protected override void Pack(BinaryWriter writer)
			{
				base.Pack(writer);
				writer.Write(this.Text);
			}

			protected override void Unpack(BinaryReader reader)
			{
				base.Unpack(reader);
				this.Text = reader.ReadString();
			}
		}

		public class NoIDMessage : Message
		{
			/// <summary>
			/// An ID of zero makes RegisterMessageClass throw ArgumentException.
			/// </summary>
			public NoIDMessage()
				: base(0)
			{
			}
		}
	}
}
