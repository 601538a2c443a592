/*
 * Save writes an object through a new WoxWriter, to a file or to a given XmlWriter. Load reads one
 * back through a new WoxReader, so ids never carry over between calls. Dispose only sets a flag.
 */
using System;
using System.Xml;
using Woxalizer.Elements;

namespace Woxalizer
{
	public sealed class WoxalizerUtil : IDisposable
	{
		private bool _disposed = false;

		public void Save<T>(T ob, string filename) where T : class, new()
		{
			using (var writer = new XmlTextWriter(filename, null))
			{
				var woxWriter = new WoxWriter();
				woxWriter.Write(ob, writer);
			}
			Console.Out.WriteLine("Saved object to " + filename);
		}

		public void Save<T>(T ob, XmlWriter writer) where T : class, new()
		{
			var woxWriter = new WoxWriter();
			woxWriter.Write(ob, writer);
			// Save closes the caller's writer, so it cannot be used afterwards.
			writer.Close();
		}

		public object Load(string filename)
		{
			object ob;
			using (var xmlReader = new XmlTextReader(filename))
			{
				// With no resolver set, external DTDs and entities are not fetched.
				xmlReader.XmlResolver = null;
				var woxReader = new WoxReader();
				// A single Read lands on the first node, which must be the root object element.
				xmlReader.Read();
				ob = woxReader.Read(xmlReader);
			}
			Console.Out.WriteLine("Load object from " + filename);
			return ob;
		}

		public object Load(XmlReader xmlReader)
		{
			var woxReader = new WoxReader();
			xmlReader.Read();
            // The first node, such as an XML declaration, is skipped before the root element is
            // read, and the caller's reader is closed afterwards.
            xmlReader.Read();
			var ob = woxReader.Read(xmlReader);
			xmlReader.Close();
			return ob;
		}

		~WoxalizerUtil()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				if (disposing)
				{
					;
				}
			}
			_disposed = true;
		}
	}
}
