namespace Woxalizer.Elements
{
    using System;
    using System.Collections;
    using System.Xml;

    /// <summary>
    /// Write an ArrayList object in Wox format
    /// </summary>
    internal class ArrayListWriterElement : ArrayWriterElementBase
    {
        #region Fields

        /// <summary>
        /// The corresponded ArrayList
        /// </summary>
        private readonly ArrayList _arrayList;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ArrayListWriterElement"/> class.
        /// </summary>
        /// <param name="arrayList">The ArrayList object to write</param>
        /// <param name="map">The map</param>
        /// <param name="writeAction">The write action</param>
        internal ArrayListWriterElement(ArrayList arrayList, Hashtable map, Action<object, XmlWriter> writeAction)
            : base(map, writeAction)
        {
            // No copy is made: the list is kept by reference, so items added to it before
            // WriteElement runs are written too.
            _arrayList = arrayList;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Write the corresponded ArrayList into file
        /// </summary>
        /// <param name="writer">The xml format's destination</param>
        internal override void WriteElement(XmlWriter writer)
        {
            writer.WriteStartElement("object");
            // The fixed tag "list" stands for every ArrayList. No CLR type name is written, unlike
            // the object element.
            writer.WriteAttributeString("type", "list");

            // ToArray copies the items present at this call into a new object array. The list
            // itself is passed alongside it.
            WriteObjectArrayGeneric(_arrayList, _arrayList.ToArray(), writer);
        }

        #endregion
    }
}
