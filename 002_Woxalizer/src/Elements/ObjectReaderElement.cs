/*
 * Rebuilds a custom object from an object element. The type named in its type attribute is
 * resolved and created through its parameterless constructor, then stored in the shared map under
 * the given id. Each child field element is then applied to the matching instance field by
 * reflection. Fields whose declared type is in the Primitives list are parsed straight from the
 * element's type and value attributes. Any other field hands its nested element to ReadFunc, the
 * caller's read callback.
 */
namespace Woxalizer.Elements
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Xml;

    using Woxalizer.Utils;

    /// <summary>
    /// Read a custom object from Wox format
    /// </summary>
    internal class ObjectReaderElement : ReaderElementBase
    {
        #region Fields

        /// <summary>
        /// Flag types 
        /// </summary>
        private static readonly Type[] Primitives = new[] 
                                                        {
                                                            typeof(int), typeof(bool), typeof(sbyte), 
                                                            typeof(short), typeof(long), typeof(char), typeof(float),
                                                            typeof(double), typeof(Type), typeof(string)
                                                        };

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectReaderElement"/> class. 
        /// </summary>
        /// <param name="map">The map</param>
        /// <param name="readFunc">The read function</param>
        internal ObjectReaderElement(Hashtable map, Func<XmlReader, Object> readFunc)
            : base(map, readFunc)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads an element
        /// </summary>
        /// <param name="reader">The XML reader</param> 
        /// <param name="id">Element index</param>
        /// <returns>Returns a read object</returns>
        internal override Object ReadElement(XmlReader reader, Object id)
        {
            // Any exception in this method, including the TypeLoadException below, is rethrown as
            // an ArgumentException that carries the original as its inner exception.
            try
            {
                // The type attribute is expected to hold a full type name without an assembly, so
                // Type.GetType is tried first.
                Type objectType = Type.GetType(reader.GetAttribute("type"));
                Assembly entryAssembly;
                if (objectType == null)
                {
                    // If that lookup fails, the name is looked up again in the entry assembly,
                    // where the application's own types live.
                    entryAssembly = Assembly.GetEntryAssembly();
                    objectType = entryAssembly.GetType(reader.GetAttribute("type"));
                }

                if (objectType == null)
                {
                    throw new TypeLoadException(string.Format("Failed to load the {0} type.", reader.GetAttribute("type")));
                }

                // EmptyTypes selects the public parameterless constructor, so any type without one
                // fails here.
                ConstructorInfo constructorInfo = objectType.GetConstructor(Type.EmptyTypes);
                if (constructorInfo == null)
                    throw new TypeInitializationException(objectType.ToString(), null);

                // The new object is added to the map before its fields are filled. It is therefore
                // already in the map while nested values are read through ReadFunc.
                var createdObject = MakeObject(constructorInfo, null, id);

                SetFields(createdObject, reader);

                return createdObject;
            }
            catch (Exception e)
            {
                throw new ArgumentException("Reader error", e);
            }
        }

        /// <summary>
        /// Create a new instance of a class and save into map with corresponded id
        /// </summary>
        /// <param name="cons">The constructor</param>
        /// <param name="args">The arguments for the cunstructor</param>
        /// <param name="key">The id of the object to save into map</param>
        /// <returns>Returns a new object instance</returns>
        private object MakeObject(ConstructorInfo cons, object[] args, object key)
        {
            // A null argument array is accepted here because the constructor takes no parameters.
            var ob = cons.Invoke(args);
            // Hashtable.Add throws if the id is already present, so each id can create only one
            // object.
            Map.Add(key, ob);
            return ob;
        }

        /// <summary>
        /// Set the fields for an object in Wox format
        /// </summary>
        /// <param name="ob">The object</param>
        /// <param name="xob">The xml node</param>
        private void SetFields(object ob, XmlReader xob)
        {
            var type = ob.GetType();
            // ReadSubtree limits reading to this object element and its descendants.
            XmlReader xobSubtree = xob.ReadSubtree();
            // The first Read lands on the object element itself, so the loop below starts at its
            // first child node.
            xobSubtree.Read();
            while (xobSubtree.Read())
            {
                // Text and whitespace nodes are skipped; only element nodes are treated as fields.
                if (xobSubtree.NodeType == XmlNodeType.Element)
                {
                    string name = xobSubtree.GetAttribute("name");
                    object readValue = null;
                    
                    try
                    {
                        // If no field has this name, info is null, and the next line's exception
                        // is rethrown as ArgumentException.
                        FieldInfo info = GetField(type, name);

                        // The check uses the field's declared type, while the parse below is
                        // chosen by the element's own type attribute.
                        if (IsPrimitive(info.FieldType))
                        {
                            string strType = xobSubtree.GetAttribute("type");
                            if (strType.Equals("char"))
                            {
                                readValue = ConversionUtils.GetCharacterValue(xobSubtree.GetAttribute("value"));
                            }
                            else if (strType.Equals("byte"))
                            {
                                // The Wox name byte is read as a signed SByte, matching the sbyte
                                // entry in Primitives.
                                readValue = SByte.Parse(xobSubtree.GetAttribute("value"));
                            }
                            else if (strType.Equals("short"))
                            {
                                readValue = Int16.Parse(xobSubtree.GetAttribute("value"));
                            }
                            else if (strType.Equals("int"))
                            {
                                readValue = Int32.Parse(xobSubtree.GetAttribute("value"));
                            }
                            else if (strType.Equals("long"))
                            {
                                readValue = Int64.Parse(xobSubtree.GetAttribute("value"));
                            }
                            else if (strType.Equals("float"))
                            {
                                // Float and double use the invariant culture, so a value such as
                                // 1.5 parses the same on any machine. Integers and booleans use
                                // the default Parse overloads.
                                readValue = Single.Parse(xobSubtree.GetAttribute("value"), CultureInfo.InvariantCulture);
                            }
                            else if (strType.Equals("double"))
                            {
                                readValue = Double.Parse(xobSubtree.GetAttribute("value"), CultureInfo.InvariantCulture);
                            }
                            else if (strType.Equals("boolean"))
                            {
                                readValue = Boolean.Parse(xobSubtree.GetAttribute("value"));
                            }
                            else if (strType.Equals("string"))
                            {
                                readValue = xobSubtree.GetAttribute("value");
                            }
                            else if (strType.Equals("class"))
                            {
                                // A class value names a Type and is resolved the same way as the
                                // object type: Type.GetType first, then the entry assembly.
                                readValue = Type.GetType(xobSubtree.GetAttribute("value"));
                                if (readValue == null)
                                {
                                    var entryAssembly = Assembly.GetEntryAssembly();
                                    readValue = entryAssembly.GetType(xobSubtree.GetAttribute("value"));
                                }

                                if (readValue == null)
                                {
                                    throw new TypeLoadException(
                                        string.Format("Failed to load the {0} type.", xobSubtree.GetAttribute("value")));
                                }
                            }
                        }
                        else
                        {
                            // For non-primitive fields, this moves from the field element onto the
                            // nested element that holds its value.
                            xobSubtree.Read();
                            // ReadFunc gets a reader bounded to that nested element and positioned
                            // on its root by the following Read.
                            XmlReader subtree = xobSubtree.ReadSubtree();
                            subtree.Read();

                            readValue = ReadFunc(subtree);
                        }

                        // SetValue works on private fields too, because GetField also searches
                        // non-public members.
                        info.SetValue(ob, readValue);
                    }
                    catch (Exception e)
                    {
                        throw new ArgumentException("Reader error", e);
                    }
                }
            }
        }

        /// <summary>
        /// Check if a type is a primitive
        /// </summary>
        /// <param name="typeOb">The type to check</param>
        /// <returns>Returns true or false</returns>
        private static bool IsPrimitive(Type typeOb)
        {
            // Only exact type matches count. Byte, decimal or enum fields are not in the list, so
            // they take the ReadFunc path.
            return Primitives.Any(t => t.Equals(typeOb));
        }

        /// <summary>
        /// Get a field with a specific name from a C# type
        /// </summary>
        /// <param name="typeObject">The C# type</param>
        /// <param name="name">The field name</param>
        /// <returns>Returns the FieldInfo object</returns>
        private static FieldInfo GetField(Type typeObject, string name)
        {
            if (typeObject == null)
            {
                return null;
            }

            try
            {
                // This returns public and non-public instance fields, but private fields of base
                // classes are not included.
                var allFields =
                    typeObject.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                // When no field matches here, the search recurses into BaseType to reach private
                // base fields. For a private field x declared on base class B of D, the lookup on
                // D misses and the lookup on B finds it. Past object, BaseType is null and the
                // method returns null.
                return allFields.FirstOrDefault(t => t.Name.Equals(name)) ?? GetField(typeObject.BaseType, name);
            }
            catch (Exception e)
            {
                throw new ArgumentException("Reader error", e);   
            }
        }

        #endregion
    }
}
