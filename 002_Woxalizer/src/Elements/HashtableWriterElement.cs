/*
 * Writes a Hashtable as an "object" element of type "map", with one "entry" child for each pair in
 * the table's enumeration order.
 */
using System;
using System.Collections;
using System.Xml;

namespace Woxalizer.Elements
{
    internal class HashtableWriterElement : WriterElementBase
    {
        private readonly Hashtable _hashtable;

        internal HashtableWriterElement(Hashtable hashtable, Hashtable map, Action<object, XmlWriter> writeAction)
            : base(map, writeAction)
        {
            _hashtable = hashtable;
        }

        internal override void WriteElement(XmlWriter writer)
        {
            writer.WriteStartElement("object");
            writer.WriteAttributeString("type", "map");
            // The id was assigned before this writer was built, so keys or values that refer back
            // to this table are written as idref elements.
            writer.WriteAttributeString("id", Map[_hashtable].ToString());
            var enumerator = _hashtable.GetEnumerator();
            while (enumerator.MoveNext())
            {
                WriteMapEntry(enumerator.Entry, writer);
            }
            writer.WriteEndElement();
        }

        private void WriteMapEntry(DictionaryEntry entry, XmlWriter writer)
        {
            writer.WriteStartElement("object");
            writer.WriteAttributeString("type", "entry");
            // The key comes before the value because the reader takes the first child of each
            // entry as the key and the next child as the value.
            WriteAction.Invoke(entry.Key, writer);
            WriteAction.Invoke(entry.Value, writer);
            writer.WriteEndElement();
        }
    }
}
