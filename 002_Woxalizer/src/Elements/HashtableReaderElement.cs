/*
 * Rebuilds a "map" element as a Hashtable from its "entry" children; each entry holds a key
 * element followed by a value element.
 */
using System;
using System.Collections;
using System.Xml;

namespace Woxalizer.Elements
{
    internal class HashtableReaderElement : ReaderElementBase
    {
        internal HashtableReaderElement(Hashtable map, Func<XmlReader, object> readFunc) : base(map, readFunc)
        {
        }

        internal override object ReadElement(XmlReader reader, object id)
        {
            var map = new Hashtable();
            // The map is registered before its entries are read, so an idref inside an entry that
            // points back at this map resolves to it.
            Map.Add(id, map);
            var subtreeReader = reader.ReadSubtree();
            subtreeReader.Read();
            while (subtreeReader.Read())
            {
                if (subtreeReader.NodeType == XmlNodeType.Element)
                {
                    // Moves from the entry element onto its first child, the key; the Read after
                    // it moves on to the value.
                    subtreeReader.Read();
                    var key = ReadFunc.Invoke(subtreeReader);
                    subtreeReader.Read();
                    var value = ReadFunc.Invoke(subtreeReader);
                    map.Add(key, value);
                }
            }

            return map;
        }
    }
}
