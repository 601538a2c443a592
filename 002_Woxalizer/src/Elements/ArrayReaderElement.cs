/*
 * Reads an element whose type attribute is "array". When the element type is primitive or class,
 * all values sit in one space-separated text that is parsed straight into a typed array. Any other
 * element type has one child element per entry, read through the shared array reader. Either way
 * the finished array is registered in the id map, so later idref elements resolve to it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using Woxalizer.Utils;

namespace Woxalizer.Elements
{
    class ArrayReaderElement : ArrayReaderElementBase
    {
        /// <summary>
        /// Wox element type names whose arrays are written inline as text rather than as child
        /// elements; "class" means an array of Type values.
        /// </summary>
        private static readonly string[] PrimitiveArraysWOX =
                                             {
                                                 "int",
                                                 "boolean",
                                                 "byte",
                                                 "short",
                                                 "long",
                                                 "char",
                                                 "float",
                                                 "double",
                                                 "class"
                                             };

        internal ArrayReaderElement(System.Collections.Hashtable map, Func<XmlReader, object> readFunc) : base(map, readFunc)
        {
        }

        internal override object ReadElement(XmlReader reader, object id)
        {
            object readElement;
            // The primitive path registers the array inside its helper; the object path registers
            // it here, after all the children are read.
            if (IsPrimitiveArray(reader))
            {
                readElement = ReadPrimitiveArray(reader, id);
            }
            else
            {
                readElement = ReadObjectArrayGeneric(reader, id);
                Map.Add(id, readElement);
            }
            return readElement;
        }

        private static bool IsPrimitiveArray(XmlReader xob)
        {
            if (!xob.GetAttribute("type").Equals("array"))
            {
                return false;
            }
            var arrayType = xob.GetAttribute("elementType");
            return PrimitiveArraysWOX.Any(t => t.Equals(arrayType));
        }

        private object ReadPrimitiveArray(XmlReader xob, object id)
        {
            try
            {
                // "byte" maps to sbyte, so a byte array comes back as sbyte[].
                var type = (Type) MapWoxToCSharp[xob.GetAttribute("elementType")];
                // The length attribute fixes the array size: length="3" with the text "4 5 6"
                // gives an int[] {4, 5, 6}.
                var length = int.Parse(xob.GetAttribute("length"));
                var array = Array.CreateInstance(type, length);

                var readString = xob.ReadString();
                // Tokens are split on single spaces and only the first length tokens are used. Too
                // few tokens make the indexing throw, which the catch turns into
                // ArgumentException. With length 0 the loop never runs.
                var arrayElements = readString.Split(' ');

                object arrReturn;

                if (type.Equals(typeof (sbyte)))
                    arrReturn = ReadArray((sbyte[]) array, arrayElements, sbyte.Parse);
                else if (type.Equals(typeof (short)))
                    arrReturn = ReadArray((short[]) array, arrayElements, short.Parse);
                else if (type.Equals(typeof (int)))
                    arrReturn = ReadArray((int[]) array, arrayElements, int.Parse);
                else if (type.Equals(typeof (long)))
                    arrReturn = ReadArray((long[]) array, arrayElements, long.Parse);
                else if (type.Equals(typeof (float)))
                    arrReturn = ReadArray((float[]) array, arrayElements, s => float.Parse(s, CultureInfo.InvariantCulture));
                else if (type.Equals(typeof (double)))
                    arrReturn = ReadArray((double[]) array, arrayElements, s => double.Parse(s, CultureInfo.InvariantCulture));
                else if (type.Equals(typeof (char)))
                    arrReturn = ReadArray((char[]) array, arrayElements, ConversionUtils.GetCharacterValue);
                else if (type.Equals(typeof (bool)))
                    arrReturn = ReadArray((bool[]) array, arrayElements, bool.Parse);
                else if (type.Equals(typeof (Type)))
                    arrReturn = ReadArray((Type[]) array, arrayElements, ParseType);
                else
                    return null;

                // Registering after parsing means the id only ever points at a complete array. A
                // duplicate id makes Hashtable.Add throw, and that exception is wrapped below too.
                Map.Add(id, arrReturn);

                return arrReturn;
            }
            catch (Exception e)
            {
                throw new ArgumentException("Reader error", e);
            }
        }

        /// <summary>
        /// Fills the array in place and returns it as object, so every branch above can assign the
        /// result to the same variable.
        /// </summary>
        private static object ReadArray<T>(T[] array, IList<string> strings, Func<string, T> parseFunc)
        {
            for (var i = 0; i < array.Length; i++)
                array[i] = parseFunc(strings[i]);
            return array;
        }

        /// <summary>
        /// Tries the names in the forms the writer produces: a Wox scalar name, then a Wox array
        /// name such as "int[]", then a full type name. The literal "null" yields null, and a name
        /// found nowhere throws TypeLoadException, which is rethrown as ArgumentException.
        /// </summary>
        private static Type ParseType(string value)
        {
            Type returnType = null;
            if (!value.Equals("null"))
            {
                returnType = (Type)MapWoxToCSharp[value];
                if (returnType == null)
                {
                    returnType = (Type)MapArrayWoxToCSharp[value];
                    if (returnType == null)
                    {
                        try
                        {
                            returnType = Type.GetType(value);
                            if (returnType == null)
                            {
                                // Without an assembly-qualified name, Type.GetType searches only
                                // the calling assembly and the core library, so the application's
                                // entry assembly is tried next.
                                var assembly = Assembly.GetEntryAssembly();
                                returnType = assembly.GetType(value);

                            }
                            if (returnType == null)
                            {
                                throw new TypeLoadException(string.Format("Failed to load the {0} type.", value));
                            }
                        }
                        catch (Exception e)
                        {
                            throw new ArgumentException("Reader error", e);

                        }
                    }
                }
            }
            return returnType;
        }
    }
}
