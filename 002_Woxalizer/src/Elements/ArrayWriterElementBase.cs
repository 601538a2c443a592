/*
 * Shared writer for arrays emitted with one child element per entry. The caller opens the "object"
 * element. This code adds the elementType, length and id attributes, writes each entry through the
 * recursive write callback and closes the element. That callback also handles null entries and
 * references to objects already written. The C#-to-Wox array name table lets jagged arrays of
 * primitives be named in Wox form.
 */
using System;
using System.Collections;
using System.Xml;

namespace Woxalizer.Elements
{
    abstract class ArrayWriterElementBase : WriterElementBase
    {
        protected ArrayWriterElementBase(Hashtable map, Action<object, XmlWriter> writeAction) : base(map, writeAction)
        {
        }

        /// <summary>
        /// The id is looked up by obStored, while the entries and element type come from ob. A
        /// caller can therefore register one object and write the contents of another array under
        /// its id.
        /// </summary>
        protected void WriteObjectArrayGeneric(object obStored, object ob, XmlWriter writer)
        {
            // Element types are named in this order: the Wox scalar name (System.String gives
            // "string"), then the Wox array name (int[][] has element type System.Int32[], written
            // as "int[]"), then "Object" for object, and otherwise the full type name, which the
            // reader resolves with Type.GetType or the entry assembly.
            var componentType = (string)MapCSharpToWox[ob.GetType().GetElementType().ToString()];
            if (componentType == null)
            {
                componentType = (string)MapArrayCSharpToWox[ob.GetType().GetElementType().ToString()];
                if (componentType != null)
                {
                    writer.WriteAttributeString("elementType", componentType);
                }
                else
                {
                    if (ob.GetType().GetElementType().ToString().Equals("System.Object"))
                    {
                        writer.WriteAttributeString("elementType", "Object");
                    }
                    else
                    {
                        writer.WriteAttributeString("elementType", ob.GetType().GetElementType().ToString());
                    }
                }
            }
            else
            {
                writer.WriteAttributeString("elementType", componentType);
            }
            var subOb = (Array)ob;
            // GetLength(0) is the entry count of a single-dimension array, which is what
            // GetValue(el) below indexes.
            var length = subOb.GetLength(0);
            writer.WriteAttributeString("length", "" + length);
            writer.WriteAttributeString("id", Map[obStored].ToString());

            for (var el = 0; el < length; el++)
            {
                WriteAction.Invoke(subOb.GetValue(el), writer);
            }

            // This closes the element the caller opened, so the caller must not close it again.
            writer.WriteEndElement();
        }

        /// <summary>
        /// Keys are the Type.ToString forms of arrays up to three levels deep. The values match the
        /// keys of the reader's Wox-to-C# array table, so every name written here resolves on
        /// reading.
        /// </summary>
        protected static readonly Hashtable MapArrayCSharpToWox = new Hashtable
                                              {
                                                  {"System.SByte[]", "byte[]"},
                                                  {"System.SByte[][]", "byte[][]"},
                                                  {"System.SByte[][][]", "byte[][][]"},
                                                  {"System.Int16[]", "short[]"},
                                                  {"System.Int16[][]", "short[][]"},
                                                  {"System.Int16[][][]", "short[][][]"},
                                                  {"System.Int32[]", "int[]"},
                                                  {"System.Int32[][]", "int[][]"},
                                                  {"System.Int32[][][]", "int[][][]"},
                                                  {"System.Int64[]", "long[]"},
                                                  {"System.Int64[][]", "long[][]"},
                                                  {"System.Int64[][][]", "long[][][]"},
                                                  {"System.Single[]", "float[]"},
                                                  {"System.Single[][]", "float[][]"},
                                                  {"System.Single[][][]", "float[][][]"},
                                                  {"System.Double[]", "double[]"},
                                                  {"System.Double[][]", "double[][]"},
                                                  {"System.Double[][][]", "double[][][]"},
                                                  {"System.Char[]", "char[]"},
                                                  {"System.Char[][]", "char[][]"},
                                                  {"System.Char[][][]", "char[][][]"},
                                                  {"System.Boolean[]", "boolean[]"},
                                                  {"System.Boolean[][]", "boolean[][]"},
                                                  {"System.Boolean[][][]", "boolean[][][]"},
                                                  {"System.Type[]", "class[]"},
                                                  {"System.Type[][]", "class[][]"},
                                                  {"System.Type[][][]", "class[][][]"},
                                                  {"System.String[]", "string[]"},
                                                  {"System.String[][]", "string[][]"},
                                                  {"System.String[][][]", "string[][][]"}
                                              };
    }
}
