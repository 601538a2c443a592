/*
 * Base for the classes that rebuild one "object" element. Each holds the shared id map, which
 * links id attribute values to rebuilt objects, and the recursive read callback used for nested
 * elements. GetReaderElement picks the concrete reader from the element's type attribute. The two
 * tables translate Wox type names into .NET types, one for single values and one for arrays up to
 * three levels deep.
 */
using System;
using System.Collections;
using System.Xml;

namespace Woxalizer.Elements
{
    internal abstract class ReaderElementBase
    {
        /// <summary>
        /// Shared by every reader built for the same document. Keys are id strings from the XML and
        /// values are the rebuilt objects, so an idref read later returns the same instance.
        /// </summary>
        protected readonly Hashtable Map;
        /// <summary>
        /// Reads the element the given reader is on and returns the rebuilt object, going back
        /// through the dispatch for nested elements.
        /// </summary>
        protected readonly Func<XmlReader, object> ReadFunc;

        /// <summary>
        /// The array, list and map readers shown register their result in Map under id.
        /// </summary>
        internal abstract object ReadElement(XmlReader reader, object id);

        protected ReaderElementBase(Hashtable map, Func<XmlReader, object> readFunc)
        {
            Map = map;
            ReadFunc = readFunc;
        }

        /// <summary>
        /// Maps Wox scalar names to .NET types. "byte" is signed, so it maps to sbyte. Each
        /// "Wrapper" name maps to the same value type as its plain name, so a wrapped value reads
        /// back as the plain type.
        /// </summary>
        protected static readonly Hashtable MapWoxToCSharp = new Hashtable
                                                 {
                                                     {"byte", typeof (sbyte)},
                                                     {"short", typeof (short)},
                                                     {"int", typeof (int)},
                                                     {"long", typeof (long)},
                                                     {"float", typeof (float)},
                                                     {"double", typeof (double)},
                                                     {"char", typeof (char)},
                                                     {"boolean", typeof (bool)},
                                                     {"string", typeof (string)},
                                                     {"class", typeof (Type)},
                                                     {"byteWrapper", typeof (sbyte)},
                                                     {"shortWrapper", typeof (short)},
                                                     {"intWrapper", typeof (int)},
                                                     {"longWrapper", typeof (long)},
                                                     {"floatWrapper", typeof (float)},
                                                     {"doubleWrapper", typeof (double)},
                                                     {"charWrapper", typeof (char)},
                                                     {"booleanWrapper", typeof (bool)}
                                                 };

        /// <summary>
        /// Maps Wox array names to .NET array types; element type names of jagged arrays, such as
        /// "int[]", resolve here.
        /// </summary>
        protected static readonly Hashtable MapArrayWoxToCSharp = new Hashtable
                                              {
                                                  {"byte[]", typeof (sbyte[])},
                                                  {"byte[][]", typeof (sbyte[][])},
                                                  {"byte[][][]", typeof (sbyte[][][])},
                                                  {"short[]", typeof (short[])},
                                                  {"short[][]", typeof (short[][])},
                                                  {"short[][][]", typeof (short[][][])},
                                                  {"int[]", typeof (int[])},
                                                  {"int[][]", typeof (int[][])},
                                                  {"int[][][]", typeof (int[][][])},
                                                  {"long[]", typeof (long[])},
                                                  {"long[][]", typeof (long[][])},
                                                  {"long[][][]", typeof (long[][][])},
                                                  {"float[]", typeof (float[])},
                                                  {"float[][]", typeof (float[][])},
                                                  {"float[][][]", typeof (float[][][])},
                                                  {"double[]", typeof (double[])},
                                                  {"double[][]", typeof (double[][])},
                                                  {"double[][][]", typeof (double[][][])},
                                                  {"char[]", typeof (char[])},
                                                  {"char[][]", typeof (char[][])},
                                                  {"char[][][]", typeof (char[][][])},
                                                  {"boolean[]", typeof (bool[])},
                                                  {"boolean[][]", typeof (bool[][])},
                                                  {"boolean[][][]", typeof (bool[][][])},
                                                  {"class[]", typeof (Type[])},
                                                  {"class[][]", typeof (Type[][])},
                                                  {"class[][][]", typeof (Type[][][])},
                                                  {"string[]", typeof (string[])},
                                                  {"string[][]", typeof (string[][])},
                                                  {"string[][][]", typeof (string[][][])},
                                              };

        /// <summary>
        /// A name counts as stringable when the scalar table has an entry for it, such as "int" or
        /// "intWrapper". The indexer returns null for an unknown name, giving false. A null name
        /// throws, and that is wrapped in ArgumentException.
        /// </summary>
        private static bool IsStringable(string name)
        {
            try
            {
                return MapWoxToCSharp[name] != null;

            }
            catch (Exception e)
            {
                throw new ArgumentException("Reader error", e);
            }
        }

        /// <summary>
        /// These checks call Equals on the type attribute, so the element must carry one.
        /// </summary>
        private static bool IsArray(XmlReader reader)
        {
            return reader.GetAttribute("type").Equals("array");
        }

        private static bool IsArrayList(XmlReader reader)
        {
            return reader.GetAttribute("type").Equals("list");
        }

        private static bool IsMap(XmlReader reader)
        {
            return reader.GetAttribute("type").Equals("map");
        }

        /// <summary>
        /// The fixed names "array", "list" and "map" are tested before the scalar table. So
        /// type="int" gets the stringable reader, and any type not in the table, such as a class
        /// name, falls through to the object reader.
        /// </summary>
        internal static ReaderElementBase GetReaderElement(XmlReader xmlReader, Hashtable map, Func<XmlReader, object> readFunc)
        {
            ReaderElementBase readerElement;

            if (IsArray(xmlReader))
            {
                readerElement = new ArrayReaderElement(map, readFunc);
            }
            else if (IsArrayList(xmlReader))
            {
                readerElement = new ArrayListReaderElement(map, readFunc);
            }
            else if (IsMap(xmlReader))
            {
                readerElement = new HashtableReaderElement(map, readFunc);
            }
            else if (IsStringable(xmlReader.GetAttribute("type")))
            {
                readerElement = new StringableReaderElement(map, readFunc);
            }
            else
            {
                readerElement = new ObjectReaderElement(map, readFunc);
            }

            return readerElement;
        }
    }
}
