/*
 * Checks that Diagnostics queues log and assert messages instead of delivering them at the call.
 * Listeners receive them after a frame runs with an Application component present, and a failed
 * assert goes to AssertionFailed and not to MessageLogged. Both handlers are detached in finally
 * because the events are reached through the type and would outlive the test.
 */
using System.Collections.Generic;

using UnityEngine;
using Xunit;

namespace Cyrotor.Tests.Framework
{
	public class DiagnosticsTests
	{
		[Fact]
		public void ALogAndAFailedAssertReachTheirListenersOnceTheApplicationUpdates()
		{
			TestEngine.Reset();
			List<string> messages = new List<string>();
			List<string> assertions = new List<string>();
			Diagnostics.MessageLoggedEventHandler logged = message => messages.Add(message.Message);
			Diagnostics.AssertionFailedEventHandler failed = message => assertions.Add(message.Message);
			Diagnostics.MessageLogged += logged;
			Diagnostics.AssertionFailed += failed;
			Diagnostics.BreakOnAssert = false;
			try
			{
				new GameObject("Application").AddComponent<Cyrotor.Unity.Framework.Application>();
				Diagnostics.Log("Logged {0}.", 1);
				Diagnostics.Assert(false, "Asserted.");
				// Before EngineLoop.Frame nothing has been delivered yet.
				Assert.DoesNotContain("Logged 1.", messages);

				EngineLoop.Frame();

				Assert.Contains("Logged 1.", messages);
				Assert.Contains("Asserted.", assertions);
				Assert.DoesNotContain("Asserted.", messages);
			}
			finally
			{
				Diagnostics.MessageLogged -= logged;
				Diagnostics.AssertionFailed -= failed;
			}
		}
	}
}
