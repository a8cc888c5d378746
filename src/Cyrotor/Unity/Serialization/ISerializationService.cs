/*
 * Declares a service handing out XML serializers for a generic or given type, optionally with
 * extra types.
 */
using System;
using System.Xml.Serialization;

using Cyrotor.Unity.Framework;

namespace Cyrotor.Unity.Serialization
{
	public interface ISerializationService : IService
	{
		XmlSerializer GetXmlSerializer<T>();

		XmlSerializer GetXmlSerializer<T>(Type[] extraTypes);

		XmlSerializer GetXmlSerializerForType(Type type);

		XmlSerializer GetXmlSerializerForType(Type type, Type[] extraTypes);
	}
}
