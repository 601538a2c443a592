/*
 * Writes an object graph as nested "object" elements. Each new object gets the next integer id,
 * and any later occurrence is written as an idref element.
 */
using System.Collections;
using System.Xml;
using Woxalizer.Elements;

namespace Woxalizer
{
    class WoxWriter
    {
        private readonly Hashtable _map;

        private int _count;

        internal WoxWriter()
        {
            _count = 0;
            _map = new Hashtable();
        }

        internal void Write(object obj, XmlWriter writer)
        {
            if (obj == null)
            {
                writer.WriteElementString("object", null);
            }
            else if (_map.ContainsKey(obj))
            {
                writer.WriteStartElement("object");
                writer.WriteAttributeString("idref", _map[obj].ToString());
                writer.WriteEndElement();
            }
            else
            {
                // The id is assigned before the contents are written, so a cycle back to this
                // object ends in an idref. Hashtable compares keys with Equals, so equal strings
                // or boxed numbers share one id.
                _map.Add(obj, _count++);
                var welem = WriterElementBase.GetWriterElement(obj, _map, Write);

                welem.WriteElement(writer);
            }

        }
    }
}
