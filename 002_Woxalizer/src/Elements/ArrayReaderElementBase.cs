/*
 * Shared reader for arrays stored as child elements. It resolves the element type name to a .NET
 * type, allocates an array of the given length and fills it by passing each child element back to
 * the recursive read callback. Registering the result in the id map is left to the caller.
 */
using System;
using System.Reflection;
using System.Xml;

namespace Woxalizer.Elements
{
    abstract class ArrayReaderElementBase : ReaderElementBase
    {
        protected ArrayReaderElementBase(System.Collections.Hashtable map, Func<XmlReader, object> readFunc) : base(map, readFunc)
        {
        }

        protected object ReadObjectArrayGeneric(XmlReader xob, object id)
        {
            try
            {
                var arrayType = xob.GetAttribute("elementType");
                var arrayLength = int.Parse(xob.GetAttribute("length"));

                var componentType = GetObjectArrayComponentType(arrayType);
                var arr = Array.CreateInstance(componentType, arrayLength);

                // The subtree reader keeps the walk inside this array's element. Its first Read
                // lands on the array element itself, so the loop sees only descendants.
                var xmlReaderSubtree = xob.ReadSubtree();
                xmlReaderSubtree.Read();
                var i = 0;
                while (xmlReaderSubtree.Read())
                {
                    // Only element nodes become entries, in document order. More children than
                    // length makes SetValue throw, and that is rethrown as ArgumentException.
                    if (xmlReaderSubtree.NodeType == XmlNodeType.Element)
                    {
                        var val = ReadFunc.Invoke(xmlReaderSubtree);
                        arr.SetValue(val, i++);
                    }
                }

                return arr;
            }
            catch (Exception e)
            {
                throw new ArgumentException("Reader error", e);
            }
        }

        private static Type GetObjectArrayComponentType(string arrayTypeName)
        {
            var ctype = (Type) MapWoxToCSharp[arrayTypeName];
            if (ctype == null)
            {
                ctype = (Type) MapArrayWoxToCSharp[arrayTypeName];
                if (ctype == null)
                {
                    // The writer emits "Object" for object arrays, and Type.GetType would not find
                    // that name without its namespace.
                    if (arrayTypeName.Equals("Object"))
                        arrayTypeName = "System.Object";

                    ctype = Type.GetType(arrayTypeName);
                    if (ctype == null)
                    {
                        var assembly = Assembly.GetEntryAssembly();
                        ctype = assembly.GetType(arrayTypeName);
                    }
                    if (ctype == null)
                    {
                        throw new TypeLoadException(string.Format("Failed to load the {0} type.", arrayTypeName));
                    }
                }
            }
            return ctype;
        }
    }
}
