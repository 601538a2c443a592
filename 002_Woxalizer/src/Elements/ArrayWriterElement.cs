/*
 * Writes an array as an "object" element with type "array". Arrays of the listed primitive types
 * and Type arrays put all their values in one space-separated text. Any other array writes one
 * child element per entry through the shared base. The id attribute comes from the shared object
 * map, so the array must already be registered there before WriteElement runs.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Xml;
using Woxalizer.Utils;

namespace Woxalizer.Elements
{
    class ArrayWriterElement : ArrayWriterElementBase
    {
        private readonly Array _array;

        /// <summary>
        /// Matched against the exact runtime type name, so only these array types take the inline
        /// text form; System.Byte[] and System.String[], for example, are written with child
        /// elements.
        /// </summary>
        private static readonly string[] PrimitiveArrays =
                                                       {
                                                           "System.Int32[]",
                                                           "System.Boolean[]",
                                                           "System.SByte[]",
                                                           "System.Int16[]",
                                                           "System.Int64[]",
                                                           "System.Char[]",
                                                           "System.Single[]",
                                                           "System.Double[]",
                                                           "System.Type[]"
                                                       };

        internal ArrayWriterElement(Array array, Hashtable map, Action<object, XmlWriter> writeAction) : base(map, writeAction)
        {
            _array = array;
        }

        internal override void WriteElement(XmlWriter writer)
        {
            if (IsPrimitiveArray(_array.GetType().ToString()))
            {
                WritePrimitiveArray(_array, writer);
            }
            else
            {
                WriteObjectArray(_array, writer);
            }
        }

        private static bool IsPrimitiveArray(string c)
        {
            return PrimitiveArrays.Any(t => c.Equals(t));
        }

        private void WritePrimitiveArray(Array array, XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("object");
            xmlWriter.WriteAttributeString("type", "array");
            // The element type maps to its Wox name, for example System.Int32 to "int", and the
            // reader maps that name back.
            var type = (string)MapCSharpToWox[array.GetType().GetElementType().ToString()];
            xmlWriter.WriteAttributeString("elementType", type);
            var length = array.GetLength(0);

            xmlWriter.WriteAttributeString("length", string.Empty + length);
            // For new int[] {1, 2, 3} registered as 0, this writes type="array" elementType="int"
            // length="3" id="0" with the text "1 2 3".
            xmlWriter.WriteAttributeString("id", Map[array].ToString());

            xmlWriter.WriteString(ArrayString(array, length));
            xmlWriter.WriteEndElement();
        }

        private void WriteObjectArray(object ob, XmlWriter writer)
        {
            // Only the start tag and the type attribute are written here; WriteObjectArrayGeneric
            // adds the other attributes and closes the element.
            writer.WriteStartElement("object");
            writer.WriteAttributeString("type", "array");
            WriteObjectArrayGeneric(ob, ob, writer);
        }

        /// <summary>
        /// Builds the space-separated text for the first len entries, turning each value into the
        /// token form the reader parses.
        /// </summary>
        private static string ArrayString(Array obArray, int len)
        {
            var sb = new StringBuilder();
            for (var i = 0; i < len; i++)
            {
                if(i>0)
                    sb.Append(" ");

                // A null entry stays "null", and the reader's type parser turns that back into
                // null.
                var r = "null";
                if (obArray is Type[])
                {
                    var t = (Type) obArray.GetValue(i);
                    if (t != null)
                    {
                        // A Type entry uses its Wox scalar name first, then its Wox array name,
                        // then its full name; typeof(int[]) becomes "int[]".
                        var value = (string)MapCSharpToWox[t.ToString()];
                        if (value != null)
                        {
                            r = value;
                        }
                        else
                        {
                            value = (string)MapArrayCSharpToWox[t.ToString()];
                            if (value != null)
                                r = value;
                            else
                                r = t.ToString();
                        }
                    }
                }
                else if (obArray is char[])
                {
                    var o = obArray.GetValue(i);
                    if (o != null)
                    {
                        r = ConversionUtils.GetUnicodeValue((char) o);
                    }
                }
                else if (obArray is bool[])
                {
                    var o = obArray.GetValue(i);
                    if (o != null)
                    {
                        var b = (bool) o;
                        if (b.ToString().Equals("True"))
                            r = "true";
                        else if (b.ToString().Equals("False"))
                            r = "false";
                        else
                            r = String.Empty;
                    }
                }
                else
                {
                    var o = obArray.GetValue(i);
                    if (o != null)
                    {
                        // Numbers use the invariant culture, with round-trip format for float and
                        // double.
                        r = ConversionUtils.GetInvariantString(o);
                    }
                }
                sb.Append(r);
            }
            return sb.ToString();
        }

    }
}
