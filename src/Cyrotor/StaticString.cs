/*
 * Interns strings into a process-wide table and represents each one as an integer handle, so
 * equality and hashing compare ints instead of text. handles maps text to handle and strings maps
 * handle back to text. Handle 0 is the empty string and also stands for null input. Entries are
 * only ever added, under a lock on handles, by the string constructor and ReadXml. Compare and
 * CompareTo order by text ordinally; CompareHandleTo orders by interning order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using UnityEngine;


namespace Cyrotor {


    public class StaticString : IXmlSerializable, IComparable<StaticString> {


        /// <summary>
        /// Index into strings; equal texts always share one handle.
        /// </summary>
        internal int Handle;


        private static Dictionary<string, int> handles;

        private static List<string> strings;


        public static StaticString Empty { get; private set; }


        public StaticString() {
            this.Handle = 0;
        }


        /// <summary>
        /// Reuses the handle of a text already seen, otherwise appends it at the next index.
        /// Example: on a fresh table 'A' gets 1, 'B' gets 2, and a second 'A' gets 1 again.
        /// </summary>
        public StaticString(string x) {

            if (object.ReferenceEquals(x, null)) {
                this.Handle = 0;
            } else {
                lock (handles) {
                    int index;
                    if (handles.TryGetValue(x, out index)) {
                        this.Handle = index;
                    } else {
                        this.Handle = strings.Count;
                        strings.Add(x);
                        handles.Add(x, this.Handle);
                    }
                }
            }

        }


        public StaticString(StaticString x) {
            if (object.ReferenceEquals(x, null)) {
                this.Handle = 0;
            } else {
                this.Handle = x.Handle;
            }
        }


        static StaticString() {
            handles = new Dictionary<string, int>();
            // Handle 0 is reserved for the empty string, so new StaticString("") and new
            // StaticString() are equal.
            handles.Add(string.Empty, 0);

            strings = new List<string>();
            strings.Add(string.Empty);

            StaticString.Empty = new StaticString();

        }


        public static int Compare(StaticString x, StaticString y) {
            // Equal handles short-cut to 0. A null side compares as the empty string through the
            // implicit conversion.
            if (x == y) {
                return 0;
            }
            return string.CompareOrdinal((string)x, (string)y);
        }


        /// <summary>
        /// A null reference and any instance with handle 0, including one built from the empty
        /// string, count as empty.
        /// </summary>
        public static bool IsNullOrEmpty(StaticString x) {

            if (object.ReferenceEquals(x, null)) {
                return true;
            }
            if (x.Handle == 0) {
                return true;
            }
            return false;
        }


        public static string Join(string separator, StaticString[] collection) {

            if (collection == null) {
                throw new ArgumentNullException("collection");
            }

            if (collection.Length == 0) {
                return string.Empty;
            }

            if (collection.Length == 1) {
                return (string)collection[0];
            }

            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < collection.Length; i++) {
                if (i > 0) {
                    sb.Append(separator);
                }
                sb.Append((string)collection[i]);
            }

            return sb.ToString();
        }


        /// <summary>
        /// Checks interning without adding anything; null and empty count as existing.
        /// </summary>
        public static bool Exists(string x) {
            if (string.IsNullOrEmpty(x)) {
                return true;
            }
            return handles.ContainsKey(x);
        }


        /// <summary>
        /// Matches a StaticString by handle or a plain string by text; subclasses and other types
        /// never match.
        /// </summary>
        public override bool Equals(object x) {

            if (object.ReferenceEquals(x, null)) {
                return false;
            }
            if (x.GetType() == typeof(StaticString)) {
                return (x as StaticString).Handle == this.Handle;
            }
            if (x.GetType() == typeof(string)) {
                return (x as string).Equals((string)this);
            }

            return false;
        }


        public override int GetHashCode() {
            return this.Handle;
        }


        public int CompareTo(StaticString obj) {
            // Orders by text, unlike CompareHandleTo, which orders by when each text was first
            // interned.
            return string.CompareOrdinal(strings[this.Handle], strings[obj.Handle]);
        }


        public int CompareHandleTo(StaticString obj) {
            return this.Handle.CompareTo(obj.Handle);
        }


        public override string ToString() {
            return strings[this.Handle];
        }


        public XmlSchema GetSchema() {
            return null;
        }


        public void ReadXml(XmlReader reader) {

            string x = reader.ReadString();

            lock (handles) {

                int index;
                if (handles.TryGetValue(x, out index)) {
                    this.Handle = index;
                } else {
                    this.Handle = strings.Count;
                    strings.Add(x);
                    handles.Add(x, this.Handle);
            }
            }

        }


        public void WriteXml(XmlWriter writer) {
            writer.WriteString(this.ToString());
        }


        public static implicit operator string(StaticString x) {
            if (object.ReferenceEquals(x, null)) {
                return string.Empty;
            }
            return strings[x.Handle];
        }


        public static implicit operator StaticString(string x) {
            // Every conversion from a string interns it, adding any new text to the table
            // permanently.
            return new StaticString(x);
        }


        /// <summary>
        /// A null reference equals only null; it is not equal to Empty even though both convert to
        /// the empty string.
        /// </summary>
        public static bool operator ==(StaticString x, StaticString y) {
            if (object.ReferenceEquals(x, null) && object.ReferenceEquals(y, null)) {
                return true;
            }
            if (object.ReferenceEquals(x, null) || object.ReferenceEquals(y, null)) {
                return false;
            }

            return x.Handle == y.Handle;
        }


        public static bool operator !=(StaticString x, StaticString y) {

            if (object.ReferenceEquals(x, null) && object.ReferenceEquals(y, null)) {
                return false;
            }
            if (object.ReferenceEquals(x, null) || object.ReferenceEquals(y, null)) {
                return true;
            }

            return !(x.Handle == y.Handle);
        }

    }

}
