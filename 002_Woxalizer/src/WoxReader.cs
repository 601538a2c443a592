/*
 * Rebuilds an object graph from XML, starting at the element the reader is on. Each instance keeps
 * one id map, which lets idref elements return objects already read.
 */
using System.Collections;
using System.Xml;
using Woxalizer.Elements;

namespace Woxalizer
{
    class WoxReader
    {
        private readonly Hashtable Map = new Hashtable();

        internal object Read(XmlReader xmlReader)
        {
            // An empty element with no attributes, the form written for null, reads as null.
            if (IsEmpty(xmlReader))
            {
                return null;
            }
            if (IsReference(xmlReader))
            {
                // Ids are compared as strings, and an idref with no matching id gives null.
                return Map[xmlReader.GetAttribute("idref")];
            }
            
            string id = xmlReader.GetAttribute("id");

            var readerElement = ReaderElementBase.GetReaderElement(xmlReader, Map, Read);
            return readerElement.ReadElement(xmlReader, id);
        }

        private static bool IsEmpty(XmlReader xob)
        {
            return !xob.HasAttributes && xob.IsEmptyElement;
        }

        private static bool IsReference(XmlReader xob)
        {
            return xob.GetAttribute("idref") != null;
        }
    }
}
