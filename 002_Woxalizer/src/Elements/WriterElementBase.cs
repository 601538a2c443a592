/*
 * Base for the classes that write one object as XML. Each holds the shared object-to-id map and
 * the recursive write callback for nested objects. GetWriterElement picks the concrete writer from
 * the object's runtime type. The table translates .NET type names into the Wox names that the
 * reader maps back.
 */
using System;
using System.Collections;
using System.Xml;

namespace Woxalizer.Elements
{
    internal abstract class WriterElementBase
    {
        /// <summary>
        /// Shared with the top-level writer: the keys are objects already written and the values
        /// are their integer ids, which become the id attributes.
        /// </summary>
        protected readonly Hashtable Map;
        protected readonly Action<object, XmlWriter> WriteAction;

        internal abstract void WriteElement(XmlWriter writer);

        protected WriterElementBase(Hashtable map, Action<object, XmlWriter> writeAction)
        {
            Map = map;
            WriteAction = writeAction;
        }

        /// <summary>
        /// Keys are Type.ToString names. Type instances have the runtime type System.RuntimeType,
        /// so both entries lead to "class".
        /// </summary>
        protected static readonly Hashtable MapCSharpToWox = new Hashtable
                                                 {
                                                     {"System.SByte", "byte"},
                                                     {"System.Int16", "short"},
                                                     {"System.Int32", "int"},
                                                     {"System.Int64", "long"},
                                                     {"System.Single", "float"},
                                                     {"System.Double", "double"},
                                                     {"System.Char", "char"},
                                                     {"System.Boolean", "boolean"},
                                                     {"System.String", "string"},
                                                     {"System.Type", "class"},
                                                     {"System.RuntimeType", "class"},
                                                     {"System.Array", "array"}
                                                 };

        private static bool IsStringable(object o)
        {
            // Only these types are written as attribute values; System.Byte, for example, is not
            // in the list and goes to the object writer.
            return o is SByte || o is Double || o is Single || o is Int32 || o is Int64 || o is Int16 || o is Boolean || o is Char || o is Type || o is String;
        }

        /// <summary>
        /// Scalars are checked first, then Array, ArrayList and Hashtable. Anything else, including
        /// other collections, goes to the object writer.
        /// </summary>
        internal static WriterElementBase GetWriterElement(object obj, Hashtable map, Action<object, XmlWriter> writeAction)
        {
            WriterElementBase writerElement;
            if (IsStringable(obj))
            {
                writerElement = new StringableWriterElement(obj, map, writeAction);
            }
            else if (obj is Array)
            {
                writerElement = new ArrayWriterElement((Array)obj, map, writeAction);
            }
            else if (obj is ArrayList)
            {
                writerElement = new ArrayListWriterElement((ArrayList)obj, map, writeAction);
            }
            else if (obj is Hashtable)
            {
                writerElement = new HashtableWriterElement((Hashtable)obj, map, writeAction);
            }
            else
            {
                writerElement = new ObjectWriterElement(obj, map, writeAction);
            }
            return writerElement;
        }
    }
}
