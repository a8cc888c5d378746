/*
 * Checks OrderProcessorInfo: given a target object and an OrderProcessorAttribute for an order
 * type, it finds the target's preprocessor and processor and calls them. A target without either
 * method makes Initialize fail and log. Also checks that an Order packs its Serial and
 * TicketNumber.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Cyrotor.Unity.Game.Orders;

using Xunit;

namespace Cyrotor.Tests.Game
{
	public class OrderTests
	{
		[Fact]
		public void OrderProcessorInfoFindsThePreprocessorAndProcessorOnTheTargetAndCallsThem()
		{
			// A DerivedAgency is used, so the methods must also be found when they are declared on
			// a base class.
			Agency agency = new DerivedAgency();
			OrderProcessorInfo info = new OrderProcessorInfo();
			MoveOrder order = new MoveOrder();

			Assert.True(info.Initialize(agency, new OrderProcessorAttribute(typeof(MoveOrder))));
			Assert.True(info.Preprocess(order));
			new Coroutine(info.Process(order), null).RunUntilIsFinished();

			Assert.Equal(new[] { "Preprocess", "Process" }, agency.Calls);
		}

		[Fact]
		public void OrderProcessorInfoReportsATargetWithoutEitherMethod()
		{
			TestEngine.Reset();
			List<string> log = SteamBoot.CaptureLog();
			new UnityEngine.GameObject("Application").AddComponent<Cyrotor.Unity.Framework.Application>();
			OrderProcessorInfo info = new OrderProcessorInfo();

			// With the order name Jump the target has no matching methods: Initialize returns
			// false and logs a message naming the order, seen after a frame, yet Preprocess still
			// returns true.
			Assert.False(info.Initialize(new Agency(), new OrderProcessorAttribute(typeof(MoveOrder), "Jump")));
			Assert.True(info.Preprocess(new MoveOrder()));
			UnityEngine.EngineLoop.Frame();

			Assert.Contains(log, message => message.Contains("order 'Jump'"));
		}

		[Fact]
		public void AnOrderPacksItsSerialAndTicketNumberInNetworkOrder()
		{
			MoveOrder order = new MoveOrder { Serial = 0x0102030405060708UL, TicketNumber = 42UL };
			MemoryStream stream = new MemoryStream();
			order.Pack(new BinaryWriter(stream));
			byte[] bytes = stream.ToArray();

			MoveOrder unpacked = new MoveOrder();
			unpacked.Unpack(new BinaryReader(new MemoryStream(bytes)));

			// Serial 0x0102030405060708 appears as bytes 1 to 8 in that order, and ticket 42 as
			// seven zeros and then 42, most significant byte first.
			Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 0, 0, 0, 0, 0, 0, 0, 42 }, bytes);
			Assert.Equal(order.Serial, unpacked.Serial);
			Assert.Equal(order.TicketNumber, unpacked.TicketNumber);
		}

		public class MoveOrder : Order
		{
			public override StaticString Path
			{
				get { return "Move"; }
			}
		}

		public class Agency
		{
			public readonly List<string> Calls = new List<string>();

			public bool MoveOrderPreprocessor(MoveOrder order)
			{
				this.Calls.Add("Preprocess");
				return true;
			}

			public IEnumerator MoveOrderProcessor(MoveOrder order)
			{
				this.Calls.Add("Process");
				yield break;
			}
		}

		public class DerivedAgency : Agency
		{
		}
	}
}
