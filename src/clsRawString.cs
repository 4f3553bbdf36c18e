namespace SOLRIREL.UpdateManager.Serializer.Classes
{
	using System.Xml;
	using System.Xml.Schema;
	using System.Xml.Serialization;

	/// <summary>
	/// Raw xml string, no content modifications
	/// </summary>
	public class clsRawString : IXmlSerializable
	{
		/// <summary>
		/// Raw string (even if missformed)
		/// </summary>
		public string Value { get; set; }

		/// <inheritdoc />
		public XmlSchema GetSchema()
		{
			return null;
		}

		/// <inheritdoc />
		public void ReadXml(XmlReader reader)
		{
			// ReadInnerXml consumes the whole element including its end tag, so the reader is left
			// positioned after it as XmlSerializer expects.
			Value = reader.ReadInnerXml();
		}

		/// <inheritdoc />
		public void WriteXml(XmlWriter writer)
		{
			// Written unescaped, so Value must already be well-formed XML text or the output
			// document breaks.
			writer.WriteRaw(Value);
		}
	}
}
