/*
 * A sorted set of StaticString tags, kept in a List and searched with BinarySearch. Order
 * therefore follows StaticString's comparison, and duplicates are never stored. String input is
 * split on commas (and also on semicolons for XML and the explicit cast), has all spaces removed,
 * and is added tag by tag. ReadXml and WriteXml let XmlSerializer store the whole set as one
 * element's text, e.g. "a,b". Add, remove, Contains and ToString lock the list, while Clear,
 * TrimExcess, the indexer and the enumerator do not.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Cyrotor
{
	public class Tags:System.Collections.IEnumerable, IXmlSerializable
	{
		const char Separator = ','; // ! Should NEVER be a space char, spaces are removed from the tags!
		/// <summary>
		/// Always sorted with no duplicates. AddTag inserts at the BinarySearch insertion point so
		/// that later searches stay valid.
		/// </summary>
		List<StaticString> tagsList = new List<StaticString>();

		public Tags()
		{

		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
            // Enumerates in sorted order. Changing the set during enumeration makes the List
            // enumerator throw.
            return this.tagsList.GetEnumerator();
		}

        /// <summary>
        /// Gets a value indicating whether this instance is null or empty.
        /// </summary>
        /// <value><c>true</c> if this instance is null or empty; otherwise, <c>false</c>.</value>
        public bool IsNullOrEmpty
        {
            get
            {
                // Only counts the tags; a null Tags reference has to be checked by the caller.
                return tagsList.Count == 0;
            }
        }

		public int Length
		{
			get
			{
				return tagsList.Count;
			}
		}

		public StaticString this[int index]
		{
			get
			{
				// The index is into the sorted order, not the order of insertion, and an
				// out-of-range index throws.
				return this.tagsList[index];
			}
		}

		/// <summary>
		/// Adds all the tag from a tags instance into the current instance
		/// </summary>
		/// <param name="tags">Tags.</param>
		public void AddTag(Tags tags)
		{
			for (int i = 0; i < tags.tagsList.Count; ++i)
			{
				// Goes through the StaticString overload, so duplicates are skipped and the sort
				// is kept. Passing this instance itself inserts nothing, so the loop is not
				// disturbed.
				this.AddTag(tags.tagsList[i]);
			}
		}

		/// <summary>
		/// Add a tag.
		/// </summary>
		/// <param name="tag">Tag.</param>
		public void AddTag(string tag)
		{
			// Trim spaces inside tag
			tag = tag.Replace(" ", string.Empty);
			// A piece made only of spaces adds no tag.
			if (tag.Length == 0)
			{
				return;
			}
			// The explicit cast receives the text with its spaces removed, so "Heavy Unit" becomes
			// the tag "HeavyUnit".
			this.AddTag((StaticString)tag);
		}

		/// <summary>
		/// Add a tag.
		/// </summary>
		/// <param name="tag">Tag.</param>
		public void AddTag(StaticString tag)
		{
			lock (this.tagsList)
			{
				// When the tag is absent, BinarySearch returns the complement of its insertion
				// point. In [a, c], searching b gives ~1 = -2, and b is inserted at index 1.
				int index = this.tagsList.BinarySearch(tag);
				// An existing tag leaves the list unchanged, so adding twice has the same effect
				// as adding once.
				if (index < 0)
				{
					// Complement the index, and insert the new tag
					index = ~index;
					this.tagsList.Insert(index, tag);
				}
			}
		}

		/// <summary>
		/// Clears the tag list
		/// </summary>
		public void Clear()
		{
			// Takes no lock, unlike the add, remove and search methods.
			this.tagsList.Clear();
		}

		/// <summary>
		/// Determines whether the tags list contains a tag, e.g. "basicUnitClass"
		/// </summary>
		/// <returns><c>true</c> if this instance contains the specified tag; otherwise, <c>false</c>.</returns>
		/// <param name="tag">Tag.</param>
		public bool Contains(StaticString tag)
		{
			lock (this.tagsList)
			{
				// A logarithmic lookup that is only correct because the list is always sorted.
				int index = this.tagsList.BinarySearch(tag);
				return index >= 0;
			}
		}

		/// <summary>
		/// Determines whether the current instance contains all the tags from an other Tags instance. This may not be optimized enough
		/// since we are going to check pair per pair if the two instances contains the same tags
		/// </summary>
		/// <returns><c>true</c> if this instance contains the specified tag; otherwise, <c>false</c>.</returns>
		/// <param name="tag">Tag.</param>
		public bool Contains (Tags tag)
		{
			// Each tag costs one binary search. An empty argument is contained in every instance,
			// so this returns true.
			for (int i = 0; i < tag.tagsList.Count; ++i)
			{
				if (!this.Contains(tag.tagsList[i]))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Gets the schema.
		/// </summary>
		/// <returns>The schema.</returns>
		public XmlSchema GetSchema()
		{
			// IXmlSerializable allows a null schema.
			return null;
		}

		/// <summary>
		/// Parses a string containing tags seperated by "," then add them into the current instance
		/// </summary>
		/// <param name="tags">Tags.</param>
		public void ParseTags(string tags)
		{
			// Empty pieces are dropped, so "a,,b," yields a and b.
			string[] values = tags.Split(new char[] { Tags.Separator }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < values.Length; ++i)
			{
				this.AddTag(values[i]);
			}
			// Shrinks the list capacity after a bulk add; later adds grow it again.
			this.TrimExcess();
		}

		/// <summary>
		/// Parses a string containing tags seperated by a specific separator, then add them into the current instance
		/// </summary>
		/// <param name="tags">Tags.</param>
		/// <param name="separator">Separator.</param>
		public void Parse(string tags, char separator)
		{
			// Works like ParseTags, but splits on the single separator the caller gives.
			string[] values = tags.Split(new char[] { separator }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < values.Length; ++i)
			{
				this.AddTag(values[i]);
			}
			this.TrimExcess();
		}

		/// <summary>
		/// Converts each value to a string tag and adds it into the current instance; values that cannot be converted are ignored
		/// </summary>
		/// <param name="tags">Tags.</param>
		public void ParseTags(params object[] tags)
		{
			foreach (object t in tags)
			{
				try
				{
					// Values that are null or not convertible to string throw, and the empty catch
					// skips them, so the remaining values are still added.
					string tagString = (string)System.Convert.ChangeType(t, typeof(string));
					this.AddTag(tagString);
				}
				catch
				{
				}
			}
			this.TrimExcess();
		}

		/// <summary>
		/// Removes a tag from this instance
		/// </summary>
		/// <param name="tag">Tag.</param>
		public void RemoveTag(StaticString tag)
		{
			lock (this.tagsList)
			{
				// Removing an item keeps the remaining items in order, so the list stays sorted.
				int indexOf = this.tagsList.BinarySearch(tag);
				if (indexOf >= 0)
				{
					this.tagsList.RemoveAt(indexOf);
				}
			}
		}

		/// <summary>
		/// Reads the xml attributes into Tags lists
		/// </summary>
		/// <param name="reader">Reader.</param>
		public void ReadXml(System.Xml.XmlReader reader)
		{
			// Tags are stored into one string, seperated by "," or ";"
			string readString = reader.ReadElementString();
			// ReadElementString consumes the whole element, and an empty element adds nothing. The
			// tags read are added to any already present rather than replacing them.
			if (!string.IsNullOrEmpty(readString))
			{
				string[] tags = readString.Split(new[] { Tags.Separator, ';' }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < tags.Length; ++i)
				{
					this.AddTag(tags[i]);
				}
			}
		}

		/// <summary>
		/// Turns the Tags list to a string, each element seperated by the "separator" string
		/// </summary>
		/// <returns>The string.</returns>
		/// <param name="separator">Separator.</param>
		public string ToString(string separator)
		{
			StringBuilder builder = new StringBuilder();
			lock (this.tagsList)
			{
				for (int i = 0; i < this.tagsList.Count; ++i)
				{
					if (i > 0)	// No seperator for the first element
					{
						builder.Append(separator);
					}
					// Explicit conversion from StaticString to string.
					builder.Append((string)this.tagsList[i]);
				}
			}
			return builder.ToString();
		}

		public override string ToString()
		{
			// The default form uses comma plus space, e.g. "a, b". ParseTags reads this back
			// because spaces are removed on add.
			return this.ToString(Tags.Separator + " ");
		}

		/// <summary>
		/// Trim excess space in static array. Should be called to save memory for already defined tags.
		/// </summary>
		public void TrimExcess()
		{
			this.tagsList.TrimExcess();
		}

		/// <summary>
		/// Writes the current tags list to xml writer
		/// </summary>
		/// <param name="writer">Writer.</param>
		public void WriteXml(System.Xml.XmlWriter writer)
		{
			// Writes only the text, without spaces, e.g. "a,b". The enclosing element comes from
			// the serializer.
			writer.WriteString(this.ToString(Tags.Separator.ToString()));
		}

		/// <summary>
		/// Explicit convert a string to Tags. The string should be a list of tags seperated by "," or ";"
		/// </summary>
		/// <param name="tags">Tags.</param>
		public static explicit operator Tags(string tags)
		{
			// Null or empty input gives an empty Tags, never null.
			Tags result = new Tags();
			if (!string.IsNullOrEmpty(tags))
			{
				string[] splittedTags = tags.Split(new[] { Tags.Separator, ';' }, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < splittedTags.Length; ++i)
				{
					result.AddTag(splittedTags[i]);
				}
			}
			return result;
		}
	}
}
