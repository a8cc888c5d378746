namespace Cyrotor.Xml.Serialization
{
	/// <summary>
	/// A type that reads and writes itself through the framework's XML reader and writer.
	/// </summary>
	public interface IXmlSerializable
	{
		void ReadXml(Cyrotor.Xml.XmlReader reader);

		void WriteXml(Cyrotor.Xml.XmlWriter writer);
	}
}
