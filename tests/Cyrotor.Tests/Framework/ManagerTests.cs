/*
 * Boots the host scene for each test and checks three services reached through Services. The event
 * service hands a notified Event straight to EventRaise, and the resource service loads files
 * under Resources.Folder by a path without extension. The serialization service keeps one
 * XmlSerializer per root type and set of extra types.
 */
using System.Xml.Serialization;

using Cyrotor.Unity.Event;
using Cyrotor.Unity.Framework;
using Cyrotor.Unity.Resources;
using Cyrotor.Unity.Serialization;
using Cyrotor.Unity.Xml;

using UnityEngine;
using Xunit;

namespace Cyrotor.Tests.Framework
{
	public class ManagerTests
	{
		public ManagerTests()
		{
			TestEngine.Reset();
			Host.BootScene.Build();
			// The tests rely on the services being registered once the boot scene has run these
			// three frames.
			EngineLoop.Run(3);
		}

		[Fact]
		public void EventManagerNotifyRaisesEventRaise()
		{
			IEventService eventService = Services.GetService<IEventService>();
			Cyrotor.Unity.Event.Event raised = null;
			eventService.EventRaise += (sender, e) => raised = e.RaisedEvent;
			Cyrotor.Unity.Event.Event notification = new Cyrotor.Unity.Event.Event("Test", 1);

			eventService.Notify(notification);

			Assert.Same(notification, raised);
		}

		[Fact]
		public void ResourceManagerLoadsAResource()
		{
			// A random folder under the temp path keeps each run's files apart; the resource path
			// Texts/Welcome is served from Texts/Welcome.txt in it.
			Resources.Folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
			System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Resources.Folder, "Texts"));
			System.IO.File.WriteAllText(System.IO.Path.Combine(Resources.Folder, "Texts/Welcome.txt"), "Hello");
			IResourceManagementService resourceService = Services.GetService<IResourceManagementService>();

			TextAsset text = resourceService.Load("Texts/Welcome", typeof(TextAsset)) as TextAsset;

			Assert.Equal("Hello", text.text);
			// A path with no file returns null rather than throwing.
			Assert.Null(resourceService.Load("Texts/Missing"));
		}

		[Fact]
		public void SerializationManagerHandsOutCachedSerializers()
		{
			ISerializationService serializationService = Services.GetService<ISerializationService>();

			XmlSerializer serializer = serializationService.GetXmlSerializer<XmlColorPalette>();

			Assert.Same(serializer, serializationService.GetXmlSerializerForType(typeof(XmlColorPalette)));
			// An empty extra-type array counts as no extra types and gets the same cached
			// serializer; any different set of extra types gets a serializer of its own.
			Assert.Same(serializer, serializationService.GetXmlSerializer<XmlColorPalette>(new System.Type[0]));
			XmlSerializer extended = serializationService.GetXmlSerializer<XmlColorPalette>(new[] { typeof(XmlColorReference) });
			Assert.NotSame(serializer, extended);
			Assert.Same(extended, serializationService.GetXmlSerializerForType(typeof(XmlColorPalette), new[] { typeof(XmlColorReference) }));
			Assert.NotSame(extended, serializationService.GetXmlSerializer<XmlColorPalette>(new[] { typeof(XmlNamedReference) }));
		}
	}
}
