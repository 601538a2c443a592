/*
 * These xUnit tests save object graphs with WoxalizerUtil and load them back, either through a
 * temporary file or through an XmlWriter into a StringBuilder and an XmlReader over that text,
 * then compare the loaded values. Node, Leaf and Arrays provide many primitive field kinds, Type
 * values, a private field behind a property, shared and cyclic references, and nested or null
 * array elements. Each test creates its own WoxalizerUtil in a using block and loads with the same
 * instance that saved.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using Xunit;

namespace Woxalizer.Tests
{
    public class Node
    {
        public string Text;
        public int Number;
        public short Small;
        public long Big;
        public sbyte Tiny;
        public float Ratio;
        public double Precise;
        public char Letter;
        public bool Flag;
        // Load can't read a null Type field back: the writer gives it an empty value
        public Type Kind = typeof(object);
        /// <summary>
        /// _secret is private and reachable only through Secret; the graph test sets Secret and
        /// expects it to survive the round trip.
        /// </summary>
        private int _secret;
        public Node Child;
        public Node Other;
        /// <summary>
        /// Missing is never set, so the round trip must bring it back as null.
        /// </summary>
        public Node Missing;

        public int Secret
        {
            get { return _secret; }
            set { _secret = value; }
        }
    }

    /// <summary>
    /// Leaf adds nothing; it lets the child be a subclass held in Node-typed fields.
    /// </summary>
    public class Leaf : Node
    {
    }

    public class Arrays
    {
        public int[] Numbers;
        public sbyte[] Raw;
        public char[] Letters;
        public bool[] Flags;
        public Type[] Kinds;
        public string[] Words;
        public int[][] Rows;
        public Node[] Nodes;
    }

    public class WoxalizerUtilTests
    {
        /// <summary>
        /// Loads with the same util that saved, and deletes the temporary file in finally so it is
        /// removed even when Save or Load throws.
        /// </summary>
        private static object RoundTripFile(object graph)
        {
            var file = Path.GetTempFileName();
            try
            {
                using (var util = new WoxalizerUtil())
                {
                    util.Save(graph, file);
                    return util.Load(file);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ObjectGraphRoundTripsThroughFile()
        {
            var root = new Node
            {
                Text = "root", Number = -42, Small = 7, Big = 1L << 40, Tiny = -8, Ratio = 1.5f, Precise = 0.125,
                Letter = 'é', Flag = true, Kind = typeof(Node), Secret = 99
            };
            // child and root refer to each other, forming a cycle, and root.Child and root.Other
            // share one object; the Assert.Same checks below expect both to survive loading.
            var child = new Leaf { Text = "child", Other = root, Secret = 5 };
            root.Child = child;
            root.Other = child;

            var loaded = (Node) RoundTripFile(root);

            Assert.Equal("root", loaded.Text);
            Assert.Equal(-42, loaded.Number);
            Assert.Equal((short) 7, loaded.Small);
            Assert.Equal(1L << 40, loaded.Big);
            Assert.Equal((sbyte) -8, loaded.Tiny);
            Assert.Equal(1.5f, loaded.Ratio);
            Assert.Equal(0.125, loaded.Precise);
            Assert.Equal('é', loaded.Letter);
            Assert.True(loaded.Flag);
            Assert.Equal(typeof(Node), loaded.Kind);
            Assert.Equal(99, loaded.Secret);
            Assert.Equal("child", loaded.Child.Text);
            Assert.Equal(5, loaded.Child.Secret);
            Assert.Same(loaded.Child, loaded.Other);
            Assert.Same(loaded, loaded.Child.Other);
            Assert.Null(loaded.Missing);
        }

        [Fact]
        public void CollectionsRoundTripThroughXmlWriterAndReader()
        {
            var node = new Node { Text = "in list" };
            var list = new ArrayList { new Hashtable { { "key", "value" } }, new[] { 1.5, -2.25 }, node };
            var text = new StringBuilder();

            using (var util = new WoxalizerUtil())
            {
                // The StartsWith check right after expects Save to have flushed this writer, since
                // the writer is never disposed.
                util.Save(list, XmlWriter.Create(text));
                Assert.StartsWith("<?xml", text.ToString());
                var loaded = (ArrayList) util.Load(XmlReader.Create(new StringReader(text.ToString())));

                Assert.Equal(3, loaded.Count);
                Assert.Equal("value", ((Hashtable) loaded[0])["key"]);
                Assert.Equal(new[] { 1.5, -2.25 }, loaded[1]);
                Assert.Equal("in list", ((Node) loaded[2]).Text);
            }
        }

        [Fact]
        public void FloatsSavedUnderACommaCultureLoadUnderAnother()
        {
            // A copy of the invariant culture with a comma decimal separator and dot grouping, so
            // 1.5 would print as 1,5 under it; it is current only while saving and is restored in
            // finally, so loading runs under the previous culture.
            var comma = (CultureInfo) CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            comma.NumberFormat.NumberGroupSeparator = ".";
            // 0.1 + 0.2 is not exactly 0.3, so the exact equality check below expects doubles to
            // keep full precision.
            var list = new ArrayList { new Node { Ratio = 1.5f, Precise = 0.1 + 0.2 }, 2.5, new[] { 0.25f, -1e-7f } };
            var text = new StringBuilder();
            var culture = CultureInfo.CurrentCulture;

            using (var util = new WoxalizerUtil())
            {
                try
                {
                    CultureInfo.CurrentCulture = comma;
                    util.Save(list, XmlWriter.Create(text));
                }
                finally
                {
                    CultureInfo.CurrentCulture = culture;
                }
                var loaded = (ArrayList) util.Load(XmlReader.Create(new StringReader(text.ToString())));

                Assert.Equal(1.5f, ((Node) loaded[0]).Ratio);
                Assert.Equal(0.1 + 0.2, ((Node) loaded[0]).Precise);
                Assert.Equal(2.5, loaded[1]);
                Assert.Equal(new[] { 0.25f, -1e-7f }, loaded[2]);
            }
        }

        [Fact]
        public void ArraysRoundTrip()
        {
            // Covers sbyte extremes, a space char, null elements in Type, string and Node arrays,
            // an array Type value, and a jagged array with an empty row.
            var arrays = new Arrays
            {
                Numbers = new[] { 3, -1, 0 },
                Raw = new sbyte[] { -128, 0, 127 },
                Letters = new[] { 'a', ' ', 'z' },
                Flags = new[] { true, false },
                Kinds = new[] { typeof(int), null, typeof(Node), typeof(string[]) },
                Words = new[] { "one", null, "two" },
                Rows = new[] { new[] { 1, 2 }, new int[0] },
                Nodes = new[] { new Node { Number = 5 }, null }
            };

            var loaded = (Arrays) RoundTripFile(arrays);

            Assert.Equal(arrays.Numbers, loaded.Numbers);
            Assert.Equal(arrays.Raw, loaded.Raw);
            Assert.Equal(arrays.Letters, loaded.Letters);
            Assert.Equal(arrays.Flags, loaded.Flags);
            Assert.Equal(arrays.Kinds, loaded.Kinds);
            Assert.Equal(arrays.Words, loaded.Words);
            Assert.Equal(arrays.Rows, loaded.Rows);
            // Nodes are checked by field rather than with Assert.Equal on the arrays, because Node
            // does not override Equals and loading yields new instances.
            Assert.Equal(5, loaded.Nodes[0].Number);
            Assert.Null(loaded.Nodes[1]);
        }

        [Fact]
        public void RepeatedValuesRoundTrip()
        {
            // The same int, string and char each appear twice, and the hashtable reuses "x" and 7,
            // to check that repeated values load as equal values.
            var list = new ArrayList { 7, "x", 7, "x", 'c', 'c', new Hashtable { { "x", 7 } } };

            var loaded = (ArrayList) RoundTripFile(list);

            Assert.Equal(new object[] { 7, "x", 7, "x", 'c', 'c' }, loaded.GetRange(0, 6).ToArray());
            Assert.Equal(7, ((Hashtable) loaded[6])["x"]);
        }

        [Fact]
        public void UnknownTypeMakesLoadThrow()
        {
            var file = Path.GetTempFileName();
            try
            {
                // A minimal document naming a type that cannot be resolved; the test expects an
                // ArgumentException whose inner exception is a TypeLoadException.
                File.WriteAllText(file, "<object type=\"No.Such.Type\" id=\"0\" />");
                using (var util = new WoxalizerUtil())
                {
                    var error = Assert.Throws<ArgumentException>(() => util.Load(file));
                    Assert.IsType<TypeLoadException>(error.InnerException);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
