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
				var w = new WoxWriter();
				w.Write(ob, writer);
			}
			Console.Out.WriteLine("Saved object to " + filename);
		}

		public void Save<T>(T ob, XmlWriter writer) where T : class, new()
		{
			var w = new WoxWriter();
			w.Write(ob, writer);
			writer.Close();
		}

		public object Load(string filename)
		{
			object ob;
			using (var iStream = new XmlTextReader(filename))
			{
				iStream.XmlResolver = null;
				var wr = new WoxReader();
				iStream.Read();
				ob = wr.Read(iStream);
			}
			Console.Out.WriteLine("Load object from " + filename);
			return ob;
		}

		public object Load(XmlReader xmlReader)
		{
			var wr = new WoxReader();
			xmlReader.Read();
            xmlReader.Read();
			var ob = wr.Read(xmlReader);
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
