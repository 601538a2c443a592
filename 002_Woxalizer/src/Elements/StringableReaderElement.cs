namespace Woxalizer.Elements
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.Reflection;
    using System.Xml;

    using Woxalizer.Utils;

    /// <summary>
    /// Reader object for stringable types like int, float, double, type, etc.
    /// </summary>
    internal class StringableReaderElement : ReaderElementBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StringableReaderElement"/> class. 
        /// </summary>
        /// <param name="map">The map</param>
        /// <param name="readFunc">The read function</param>
        internal StringableReaderElement(Hashtable map, Func<XmlReader, Object> readFunc)
            : base(map, readFunc)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Read a stringable object (int, float, bool, etc.) and save it into map with its id
        /// </summary>
        /// <param name="reader">The XML reader</param>
        /// <param name="id">The id of the element</param>
        /// <returns>Returns the stringable object</returns>
        internal override Object ReadElement(XmlReader reader, Object id)
        {
            // The value is parsed first and stored afterwards, so a failed parse adds nothing to
            // the map.
            var value = ReadValue(reader);
            // Hashtable.Add throws on a duplicate id. That error is not wrapped here.
            Map.Add(id, value);
            return value;
        }

        /// <summary>
        /// Read a stringable object (int, float, bool, etc.)
        /// </summary>
        /// <param name="reader">The XML reader</param>
        /// <returns>Returns the stringable object</returns>
        private static Object ReadValue(XmlReader reader)
        {
            // Every failure is rethrown as ArgumentException with the original inside. The "byte"
            // tag parses as SByte, so values outside -128 to 127 fail.
            try
            {
                // reads the type of the object
                Type singleObjectType = (Type)MapWoxToCSharp[reader.GetAttribute("type")];

                // An unknown type tag gives null from the Hashtable indexer, and Equals on it
                // throws. A missing type attribute throws for a null key.
                if (singleObjectType.Equals(typeof(Type)))
                {
                    // if the type is class, reads its type with another method
                    Type ctype = (Type)MapWoxToCSharp[reader.GetAttribute("value")];
                    // The value is tried first as a Wox tag, then as an array tag, and only then
                    // as a CLR type name. A tag therefore wins over a CLR name with the same
                    // spelling.
                    if (ctype == null)
                    {
                        ctype = (Type)MapArrayWoxToCSharp[reader.GetAttribute("value")];
                        if (ctype == null)
                        {
                            // if the class is custom defined, reload it
                            ctype = Type.GetType(reader.GetAttribute("value"));

                            Assembly entryAssembly;
                            if (ctype == null)
                            {
                                entryAssembly = Assembly.GetEntryAssembly();
                                ctype = entryAssembly.GetType(reader.GetAttribute("value"));
                            }

                            if (ctype == null)
                            {
                                throw new TypeLoadException(string.Format("Failed to load the {0} type.", reader.GetAttribute("value")));
                            }
                        }
                    }

                    return ctype;
                }

                // Characters are handled before the null check below, so a missing value goes
                // straight to GetCharacterValue.
                if (singleObjectType.Equals(typeof(char)))
                {
                    // if the object type is character, read it with another method
                    return ConversionUtils.GetCharacterValue(reader.GetAttribute("value"));
                }

                // reading the object
                string objectValue = reader.GetAttribute("value");

                // check the object value
                if(objectValue == null)
                    throw new ArgumentException("Value is null");

                // decide the type
                if (singleObjectType.Equals(typeof(SByte)))
                {
                    // byte
                    return SByte.Parse(objectValue);
                }

                if (singleObjectType.Equals(typeof(Int16)))
                {
                    // short
                    return Int16.Parse(objectValue);
                }

                if (singleObjectType.Equals(typeof(Int32)))
                {
                    // int
                    return Int32.Parse(objectValue);
                }

                if (singleObjectType.Equals(typeof(Int64)))
                {
                    // long
                    return Int64.Parse(objectValue);
                }

                // Float and double use the invariant culture, matching the writer's invariant
                // strings. Integer parses use the current culture.
                if (singleObjectType.Equals(typeof(Single)))
                {
                    // float
                    return Single.Parse(objectValue, CultureInfo.InvariantCulture);
                }

                if (singleObjectType.Equals(typeof(Double)))
                {
                    // double
                    return Double.Parse(objectValue, CultureInfo.InvariantCulture);
                }

                if (singleObjectType.Equals(typeof(Boolean)))
                {
                    // boolean
                    return Boolean.Parse(objectValue);
                }

                if (singleObjectType.Equals(typeof(String)))
                {
                    // string
                    return objectValue;
                }

                // A mapped type with no branch here returns null, and ReadElement still stores
                // that null under the id.
                return null;
            }
            catch (Exception e)
            {
                throw new ArgumentException("Reader error", e);
            }
        }

        #endregion
    }
}
