/*
 * Serializes an arbitrary object as an object element carrying its type name and the id the shared
 * map holds for it. The element contains one field element per instance field, including private
 * fields declared on base classes. Fields whose type name is in MapCSharpToWox are written inline
 * as type and value attributes. Any other field value is passed to WriteAction, which writes it
 * nested inside that field element.
 */
namespace Woxalizer.Elements
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Xml;

    using Woxalizer.Utils;

    /// <summary>
    /// Write a custom object in Wox format
    /// </summary>
    internal class ObjectWriterElement : WriterElementBase
    {
        #region Fields

        /// <summary>
        /// The object to write
        /// </summary>
        private readonly object _object;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectWriterElement"/> class. 
        /// </summary>
        /// <param name="obj">The un-marshalled object</param>
        /// <param name="map">The map</param>
        /// <param name="writeAction">The write function</param>
        internal ObjectWriterElement(object obj, Hashtable map, Action<object, XmlWriter> writeAction) : base(map, writeAction)
        {
            _object = obj;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Write the corresponded object into a file
        /// </summary>
        /// <param name="writer">The XML writer, destination file</param>
        internal override void WriteElement(XmlWriter writer)
        {
            writer.WriteStartElement("object");
            // Type.ToString yields the full name without an assembly, which the reader resolves by
            // name or in the entry assembly.
            writer.WriteAttributeString("type", _object.GetType().ToString());
            // The object must already be in the map; a missing key yields null and ToString
            // throws.
            writer.WriteAttributeString("id", Map[_object].ToString());

            WriteFields(_object, writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Write class fields
        /// </summary>
        /// <param name="o">The object</param>
        /// <param name="parent">The XML writer, destination file</param>
        private void WriteFields(object o, XmlWriter parent)
        {
            var type = o.GetType();
            var fields = GetFields(type);

            foreach (var f in fields)
            {
                var attr = f.GetValue(o);
                parent.WriteStartElement("field");
                parent.WriteAttributeString("name", f.Name);

                // The lookup key is the full CLR type name, such as System.Int32.
                if (MapCSharpToWox.ContainsKey(f.FieldType.ToString()))
                {
                    parent.WriteAttributeString("type", (string)MapCSharpToWox[f.FieldType.ToString()]);

                    var objectAttribute = string.Empty;
                    // A char is written through GetUnicodeValue, matching the reader's
                    // GetCharacterValue.
                    if (f.FieldType.ToString().Equals("System.Char"))
                    {
                        objectAttribute = ConversionUtils.GetUnicodeValue((char) attr);
                    }
                    else if (f.FieldType.ToString().Equals("System.Boolean"))
                    {
                        if (attr != null)
                        {
                            // bool.ToString gives True or False, which is written lowercased as
                            // true or false.
                            if (attr.ToString().Equals("True"))
                                objectAttribute = "true";
                            else if (attr.ToString().Equals("False"))
                                objectAttribute = "false";
                        }
                    }
                    else if (attr != null)
                    {
                        // Invariant formatting keeps 1.5 as 1.5 on every culture. A null value,
                        // such as a null string, leaves value as the empty string.
                        objectAttribute = ConversionUtils.GetInvariantString(attr);
                    }
                    parent.WriteAttributeString("value", objectAttribute);
                    parent.WriteEndElement();
                }
                else
                {
                    // WriteAction writes the value inside the open field element, which the next
                    // line closes.
                    WriteAction(attr, parent);
                    parent.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Get fields from a class
        /// </summary>
        /// <param name="c">The class</param>
        /// <returns>Returns the fields</returns>
        private static IEnumerable<FieldInfo> GetFields(Type c)
        {
            var fields = new ArrayList();
            // The loop walks from the runtime type up through each base type until BaseType is
            // null.
            while (c != null)
            {
                // DeclaredOnly lists each level's own fields, private ones included, exactly once.
                // For D deriving from B, D's fields come first, then B's, and object adds none.
                var declaredFields = c.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                foreach (var field in declaredFields)
                {
                    fields.Add(field);
                }

                c = c.BaseType;
            }

            var fi = new FieldInfo[fields.Count];
            
            for (int i = 0; i < fi.Length; i++)
            {
                fi[i] = (FieldInfo)fields[i];
            }

            return fi;
        }

        #endregion
    }
}
