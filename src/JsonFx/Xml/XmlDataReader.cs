/*
 * Deserializes objects of a caller-given type from XML text read through a TextReader, using the
 * XmlReaderSettings passed to the constructor for every read. CreateSettings supplies a default
 * set of those settings.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using JsonFx.Json;

namespace JsonFx.Xml
{
	/// <summary>
	/// Reads an object as XML from a TextReader
	/// </summary>
	public class XmlDataReader : IDataReader
	{
		#region Constants

		/// <summary>
		/// MIME content type used for XML
		/// </summary>
		public const string XmlMimeType = "application/xml";

		#endregion Constants

		#region Fields

		private readonly XmlReaderSettings Settings;

		#endregion Fields

		#region Constructors

		public XmlDataReader(XmlReaderSettings settings, XmlSerializerNamespaces namespaces)
		{
			// Settings is required because every Deserialize call hands it to XmlReader.Create.
			if (settings == null)
			{
				throw new ArgumentNullException("settings");
			}
			this.Settings = settings;

			if (namespaces == null)
			{
				namespaces = new XmlSerializerNamespaces();
				namespaces.Add(String.Empty, String.Empty);
			}
		}

		#endregion Constructors

		#region IDataReader Members
		public string ContentType
		{
			get { return XmlDataReader.XmlMimeType; }
		}
		public object Deserialize(TextReader input, Type type)
		{
			XmlReader reader = XmlReader.Create(input, this.Settings);
			// Skips any XML declaration, comments and whitespace so the serializer starts at the
			// root element.
			reader.MoveToContent();
			// A new XmlSerializer is built for the requested type on each call.
			XmlSerializer serializer = new XmlSerializer(type);

			return serializer.Deserialize(reader);
		}
		#endregion IDataReader Members

		public static XmlReaderSettings CreateSettings()
		{
			// CloseInput false leaves the caller's TextReader open when the XmlReader closes;
			// comments, whitespace and processing instructions are dropped while reading.
			return new XmlReaderSettings()
			{
				CloseInput = false,
				ConformanceLevel = ConformanceLevel.Auto,
				IgnoreComments = true,
				IgnoreWhitespace = true,
				IgnoreProcessingInstructions = true,
			};
		}
	}
}
