/*
 * Base for blackboard messages. It carries the layer a message is posted on, the board-assigned ID
 * and the TimeOut that Blackboard.Tick counts down. It saves these as XML attributes, along with
 * its concrete type name, which the board uses to rebuild the right subclass.
 */
using Cyrotor.Xml;
using Cyrotor.Xml.Serialization;

namespace Cyrotor.Unity.AI
{
    public class BlackboardMessage<T> : IXmlSerializable
    {
        public BlackboardMessage(T id, int timeOut)
        {
            this.LayerID = id;
            // Zero means the message is not yet on a board.
            this.ID = 0ul;
            this.TimeOut = timeOut;
        }

        public T LayerID { get; private set; }

        public ulong ID { get; internal set; }

        public int TimeOut { get; set; }

        public virtual void ReadXml(XmlReader reader)
        {
            this.ID = reader.GetAttribute<ulong>("ID");
            this.LayerID = reader.GetAttribute<T>("LayerID");
            this.TimeOut = reader.GetAttribute<int>("TimeOut");
            // Attributes are read before the start tag is consumed, so an override reads its own
            // content after calling this.
            reader.ReadStartElement();
        }

        public virtual void WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString<string>("AssemblyQualifiedName", base.GetType().AssemblyQualifiedName);
            writer.WriteAttributeString<ulong>("ID", this.ID);
            writer.WriteAttributeString<T>("LayerID", this.LayerID);
            writer.WriteAttributeString<int>("TimeOut", this.TimeOut);
        }

        public virtual bool Release()
        {
            return true;
        }

        public virtual void Canceled()
        {
        }
    }
} // !namespace Cyrotor.Unity.AI
