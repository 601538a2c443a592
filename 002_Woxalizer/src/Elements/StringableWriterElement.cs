/*
 * Writes one scalar (a number, bool, char, string or Type) as an empty "object" element with type,
 * value and id attributes, for example type="int" value="42" id="3".
 */
using System;
using System.Collections;
using System.Xml;
using Woxalizer.Utils;

namespace Woxalizer.Elements
{
    internal class StringableWriterElement : WriterElementBase
    {
        private readonly object _stringable;
        internal StringableWriterElement(object stringable, Hashtable map,
                                        Action<object,XmlWriter> writeAction)
            : base(map, writeAction)
        {
            _stringable = stringable;
        }

        internal override void WriteElement(XmlWriter writer)
        {
            writer.WriteStartElement("object");
            // A Type's runtime type is System.RuntimeType, and the table also maps that name to
            // "class".
            var type = (string) MapCSharpToWox[_stringable.GetType().ToString()];
            writer.WriteAttributeString("type", type);
            writer.WriteAttributeString("value", Stringify());
            writer.WriteAttributeString("id", Map[_stringable].ToString());
            writer.WriteEndElement();
        }

        string Stringify()
        {
            if (_stringable is Type)
            {
                var type = (Type) _stringable;
                var value = (string) MapCSharpToWox[type.ToString()];
                return value ?? type.ToString();
            }
            if (_stringable is char)
            {
                return ConversionUtils.GetUnicodeValue((char) _stringable);
            }
            if (_stringable is bool)
            {
                return _stringable.ToString().Equals("True") ? "true" : "false";
            }
            return ConversionUtils.GetInvariantString(_stringable);
        }
    }
}
