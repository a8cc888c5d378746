/*
 * Keeps AI messages indexed two ways: by a unique ulong ID in one dictionary and by layer in lists
 * of the other. Every add and remove updates both maps so they stay in step. AddMessage stamps IDs
 * from a counter that starts at 1, because 0 marks a message that is not on a board. Callers post,
 * query by layer and type, then call Tick once per turn to count TimeOut down and drop expired
 * messages. The whole board, IDs and counter included, round-trips through WriteXml and ReadXml.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrotor.Xml;
using Cyrotor.Xml.Serialization;

namespace Cyrotor.Unity.AI
{
    public class Blackboard<TID, TMsg> : IXmlSerializable
        where TMsg : BlackboardMessage<TID>
    {
        /// <summary>
        /// Never handed out as an ID. RemoveMessage resets a message's ID to this value, so later
        /// cancel or remove calls on that object are refused.
        /// </summary>
        public const ulong InvalidMessageID = 0ul;

        private readonly Dictionary<TID, List<TMsg>> blackboard = new Dictionary<TID, List<TMsg>>();

        private readonly Dictionary<ulong, TMsg> messages = new Dictionary<ulong, TMsg>();

        /// <summary>
        /// Scratch list reused by Tick to collect expired messages, because removing them while
        /// enumerating the messages dictionary would break that enumeration.
        /// </summary>
        private readonly List<TMsg> outdatedMessages = new List<TMsg>();

        /// <summary>
        /// Next ID to hand out. Clear resets it to 1, and ReadXml restores the saved value so new
        /// IDs don't collide with loaded ones.
        /// </summary>
        private ulong nextMessageId = 1ul;

        public Blackboard()
        {
        }

        /// <summary>
        /// Expects the layout WriteXml produces: NextMessageId, then a Messages element whose Count
        /// attribute says how many message elements follow. Loaded messages keep their saved IDs
        /// because they go through RegisterMessage rather than AddMessage. They are added to
        /// whatever the board already holds.
        /// </summary>
        public virtual void ReadXml(XmlReader reader)
        {
            reader.ReadStartElement();
            this.nextMessageId = reader.ReadElementString<ulong>("NextMessageId");
            int count = reader.GetAttribute<int>("Count");
            reader.ReadStartElement("Messages");
            for (int i = 0; i < count; i++)
            {
                // The type named by the attribute that BlackboardMessage.WriteXml writes is
                // recreated with Activator.CreateInstance, which needs a public parameterless
                // constructor. If the name, type or cast fails, the element is logged and skipped,
                // so the loop still consumes Count elements.
                string assemblyQualifiedName = reader.GetAttribute("AssemblyQualifiedName");
                if (assemblyQualifiedName != null)
                {
                    Type type = Type.GetType(assemblyQualifiedName);
                    if (type != null)
                    {
                        TMsg tmsg = Activator.CreateInstance(type) as TMsg;
                        if (tmsg != null)
                        {
                            reader.ReadElementSerializable(ref tmsg);
                            this.RegisterMessage(tmsg);
                            continue;
                        }
                    }
                }

                Diagnostics.LogError("Blackboard can't deserialize a message of type {0}", assemblyQualifiedName);
                reader.Skip();
            }

            reader.ReadEndElement();
        }

        public virtual void WriteXml(XmlWriter writer)
        {
            writer.WriteElementString<ulong>("NextMessageId", this.nextMessageId);
            writer.WriteStartElement("Messages");
            Diagnostics.Assert(this.messages != null);
            // Count comes from the ID dictionary, the same collection the loop below writes, so it
            // matches the number of elements ReadXml will read.
            writer.WriteAttributeString("Count", this.messages.Count);
            foreach (TMsg tmsg in this.messages.Values)
            {
                IXmlSerializable xmlSerializable = tmsg;
                writer.WriteElementSerializable(ref xmlSerializable);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Overwrites any ID the message already had with the next counter value, so re-adding a
        /// message gives it a new ID. On a fresh board the first two messages get 1 and 2.
        /// </summary>
        public ulong AddMessage(TMsg message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            message.ID = this.nextMessageId;
            this.RegisterMessage(message);
            this.nextMessageId += 1ul;
            return message.ID;
        }

        public bool CancelMessage(ulong messageID)
        {
            // GetMessage throws for ID 0 rather than returning null; an unknown ID yields false.
            TMsg message = this.GetMessage(messageID);
            return message != null && this.CancelMessage(message);
        }

        public virtual bool CancelMessage(TMsg message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            if (message.ID == 0ul)
            {
                return false;
            }

            // The message is not removed now. With TimeOut 1, the next Tick lowers it to 0 and the
            // Tick after that removes it. This also makes a never-expiring message (TimeOut
            // int.MinValue) expire.
            message.TimeOut = 1;
            return true;
        }

        public void Clear()
        {
            // Every message is released before the maps are emptied, and the counter goes back to
            // 1. The released objects keep their old ID values.
            foreach (TMsg tmsg in this.messages.Values)
            {
                if (tmsg != null)
                {
                    tmsg.Release();
                }
            }

            this.messages.Clear();
            this.outdatedMessages.Clear();
            this.blackboard.Clear();
            this.nextMessageId = 1ul;
        }

        public T FindFirst<T>(TID layerID)
            where T : TMsg
        {
            // For a value-type TID this null check never fires. Querying an unknown layer adds an
            // empty list for it, so reads as well as posts grow the layer map, here and in the
            // other query methods.
            if (layerID == null)
            {
                throw new ArgumentNullException("layerID");
            }

            Diagnostics.Assert(this.blackboard != null);
            if (!this.blackboard.ContainsKey(layerID))
            {
                this.blackboard.Add(layerID, new List<TMsg>());
            }

            Diagnostics.Assert(this.blackboard[layerID] != null);
            // Returns the first message of type T in posting order, or null when none matches.
            for (int i = 0; i < this.blackboard[layerID].Count; i++)
            {
                if (!(this.blackboard[layerID][i] is T))
                {
                    continue;
                }

                T result = this.blackboard[layerID][i] as T;
                return result;
            }

            return default(T);
        }

        public T FindFirst<T>(TID layerID, Predicate<T> filter)
            where T : TMsg
        {
            if (layerID == null)
            {
                throw new ArgumentNullException("layerID");
            }

            if (filter == null)
            {
                throw new ArgumentNullException("filter");
            }

            Diagnostics.Assert(this.blackboard != null);
            if (!this.blackboard.ContainsKey(layerID))
            {
                this.blackboard.Add(layerID, new List<TMsg>());
            }

            Diagnostics.Assert(this.blackboard[layerID] != null);
            for (int i = 0; i < this.blackboard[layerID].Count; i++)
            {
                if (!(this.blackboard[layerID][i] is T))
                {
                    continue;
                }

                T t = this.blackboard[layerID][i] as T;
                if (filter(t))
                {
                    return t;
                }
            }

            return default(T);
        }

        public void Merge(Blackboard<TID, TMsg> blackboard)
        {
            if (blackboard == null)
            {
                throw new ArgumentNullException("blackboard");
            }

            Diagnostics.Assert(blackboard.messages != null);
            // Each message object of the other board is added here as the same instance.
            // AddMessage gives it a new ID from this board's counter.
            foreach (TMsg message in blackboard.messages.Values)
            {
                this.AddMessage(message);
            }
        }

        public TMsg GetMessage(ulong messageID)
        {
            // ID 0 is the invalid marker and throws; an unknown ID returns null.
            if (messageID == 0ul)
            {
                throw new ArgumentOutOfRangeException("messageID");
            }

            Diagnostics.Assert(this.messages != null);
            if (!this.messages.ContainsKey(messageID))
            {
                return default(TMsg);
            }

            return this.messages[messageID];
        }

        public IEnumerable<T> GetMessages<T>(TID layerID)
            where T : TMsg
        {
            if (layerID == null)
            {
                throw new ArgumentNullException("layerID");
            }

            Diagnostics.Assert(this.blackboard != null);
            if (!this.blackboard.ContainsKey(layerID))
            {
                this.blackboard.Add(layerID, new List<TMsg>());
            }

            Diagnostics.Assert(this.blackboard[layerID] != null);
            // OfType runs lazily over the layer's live list, so posting to or removing from this
            // layer while enumerating the result throws.
            return this.blackboard[layerID].OfType<T>();
        }

        /// <summary>
        /// Because this is an iterator, the null check and layer creation run only when enumeration
        /// starts, not at the call. Walking by index means changes to the layer during enumeration
        /// don't throw, though a removal can make it skip the next message.
        /// </summary>
        public IEnumerable<T> GetMessages<T>(TID layerID, Func<T, bool> filter)
            where T : TMsg
        {
            if (layerID == null)
            {
                throw new ArgumentNullException("layerID");
            }

            Diagnostics.Assert(this.blackboard != null);
            if (!this.blackboard.ContainsKey(layerID))
            {
                this.blackboard.Add(layerID, new List<TMsg>());
            }

            Diagnostics.Assert(this.blackboard[layerID] != null);
            int index = 0;
            while (index < this.blackboard[layerID].Count)
            {
                if (this.blackboard[layerID][index] is T)
                {
                    T message = this.blackboard[layerID][index] as T;
                    if (filter(message))
                    {
                        yield return message;
                    }
                }

                index++;
            }

            yield break;
        }

        public T GetFirstMessage<T>(TID layerID, Func<T, bool> filter)
            where T : TMsg
        {
            if (layerID == null)
            {
                throw new ArgumentNullException("layerID");
            }

            Diagnostics.Assert(this.blackboard != null);
            if (!this.blackboard.ContainsKey(layerID))
            {
                this.blackboard.Add(layerID, new List<TMsg>());
            }

            Diagnostics.Assert(this.blackboard[layerID] != null);
            for (int i = 0; i < this.blackboard[layerID].Count; i++)
            {
                if (this.blackboard[layerID][i] is T)
                {
                    T t = this.blackboard[layerID][i] as T;
                    if (filter(t))
                    {
                        return t;
                    }
                }
            }

            return default(T);
        }

        public List<TMsg> GetMessages(TID layerID)
        {
            if (layerID == null)
            {
                throw new ArgumentNullException("layerID");
            }

            Diagnostics.Assert(this.blackboard != null);
            if (!this.blackboard.ContainsKey(layerID))
            {
                this.blackboard.Add(layerID, new List<TMsg>());
            }

            // Returns the board's own list, not a copy. It reflects later posts and expiries, and
            // editing it changes the layer without touching the ID map.
            return this.blackboard[layerID];
        }

        public List<TMsg> GetMessages(TID layerID, Func<TMsg, bool> filter)
        {
            if (layerID == null)
            {
                throw new ArgumentNullException("layerID");
            }

            Diagnostics.Assert(this.blackboard != null);
            if (!this.blackboard.ContainsKey(layerID))
            {
                this.blackboard.Add(layerID, new List<TMsg>());
            }

            // FindAll builds a new list, so this result is a snapshot of the layer.
            return this.blackboard[layerID].FindAll((TMsg match) => filter(match));
        }

        public bool IsMessage<T>(TID layerID)
            where T : TMsg
        {
            if (layerID == null)
            {
                throw new ArgumentNullException("layerID");
            }

            Diagnostics.Assert(this.blackboard != null);
            if (!this.blackboard.ContainsKey(layerID))
            {
                this.blackboard.Add(layerID, new List<TMsg>());
            }

            // True when any message on the layer is of type T or derives from it.
            return this.blackboard[layerID].Exists((TMsg message) => message is T);
        }

        public void Tick()
        {
            Diagnostics.Assert(this.outdatedMessages != null);
            this.outdatedMessages.Clear();
            Diagnostics.Assert(this.messages != null);
            foreach (TMsg tmsg in this.messages.Values)
            {
                Diagnostics.Assert(tmsg != null);
                // TimeOut int.MinValue marks a message that never expires, and it is not counted
                // down. Any other message is collected when its TimeOut is already 0 or less at
                // the start of a Tick. For example, TimeOut 2 goes 2 to 1, then 1 to 0, and is
                // removed on the third Tick.
                if (tmsg.TimeOut == -2147483648)
                {
                    continue;
                }

                if (tmsg.TimeOut <= 0)
                {
                    this.outdatedMessages.Add(tmsg);
                }

                tmsg.TimeOut--;
            }

            Diagnostics.Assert(this.outdatedMessages != null);
            foreach (TMsg message in this.outdatedMessages)
            {
                // Expired messages leave through RemoveMessage(TMsg), which does not call Release;
                // only the ID overload does.
                this.RemoveMessage(message);
            }
        }

        public bool TryGetMessage(ulong messageID, out TMsg message)
        {
            message = default(TMsg);
            // Unlike GetMessage, ID 0 gives false instead of an exception.
            if (messageID == 0ul)
            {
                return false;
            }

            Diagnostics.Assert(this.messages != null);
            if (!this.messages.ContainsKey(messageID))
            {
                return false;
            }

            message = this.messages[messageID];
            return true;
        }

        public bool TryGetMessage<T>(ulong messageID, out T message)
            where T : TMsg
        {
            message = default(T);
            if (messageID == 0ul)
            {
                return false;
            }

            Diagnostics.Assert(this.messages != null);
            if (!this.messages.ContainsKey(messageID))
            {
                return false;
            }

            message = (this.messages[messageID] as T);
            // A message that exists but is not of type T also gives false, with message left null.
            return message != null;
        }

        protected bool RemoveMessage(ulong messageID)
        {
            TMsg tmsg = this.GetMessage(messageID);
            if (tmsg == null)
            {
                return false;
            }

            // Release runs before the message is taken off both maps.
            tmsg.Release();
            return this.RemoveMessage(tmsg);
        }

        protected bool RemoveMessage(TMsg message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            if (message.ID == 0ul)
            {
                throw new ArgumentException("The message has an invalid id.", "message");
            }

            Diagnostics.Assert(this.messages != null);
            if (!this.messages.ContainsKey(message.ID))
            {
                return false;
            }

            Diagnostics.Assert(message.LayerID != null);
            this.messages.Remove(message.ID);
            // With its ID reset to 0, this object makes later CancelMessage calls return false and
            // RemoveMessage calls throw.
            message.ID = 0ul;
            Diagnostics.Assert(this.blackboard != null && this.blackboard.ContainsKey(message.LayerID) && this.blackboard[message.LayerID] != null);
            // The result reports whether the layer list held the message; it is already gone from
            // the ID map either way.
            return this.blackboard[message.LayerID].Remove(message);
        }

        private void RegisterMessage(TMsg message)
        {
            if (message == null)
            {
                throw new ArgumentNullException("message");
            }

            // LayerID must be set because it keys the layer list. The message ID must not already
            // be registered, or the assert fires and Dictionary.Add throws.
            if (message.LayerID == null)
            {
                throw new ArgumentException("The message must have a valid ID.", "message");
            }

            Diagnostics.Assert(this.blackboard != null);
            if (!this.blackboard.ContainsKey(message.LayerID))
            {
                this.blackboard.Add(message.LayerID, new List<TMsg>());
            }

            Diagnostics.Assert(this.blackboard[message.LayerID] != null);
            this.blackboard[message.LayerID].Add(message);
            Diagnostics.Assert(this.messages != null && !this.messages.ContainsKey(message.ID));
            this.messages.Add(message.ID, message);
        }
    }
} // !namespace Cyrotor.Unity.AI
