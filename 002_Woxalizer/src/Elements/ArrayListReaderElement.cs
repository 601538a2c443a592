/*
 * Rebuilds a "list" element as an ArrayList. Its children are first read into a typed array by the
 * shared array reader, then copied in order into the list, and only the list is registered under
 * the element's id.
 */
using System;
using System.Collections;
using System.Xml;

namespace Woxalizer.Elements
{
    class ArrayListReaderElement : ArrayReaderElementBase
    {
        internal ArrayListReaderElement(Hashtable map, Func<XmlReader, object> readFunc) : base(map, readFunc)
        {
        }

        internal override object ReadElement(XmlReader reader, object id)
        {
            var array = (Array) ReadObjectArrayGeneric(reader, id);
            var arrayList = new ArrayList();
            for (var i = 0; i < array.GetLength(0); i++)
            {
                arrayList.Add(array.GetValue(i));
            }

            Map.Add(id, arrayList);
            return arrayList;
        }
    }
}
