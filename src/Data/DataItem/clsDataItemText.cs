/*
 * TEXT element whose content is the element's text. On writing, CRLF pairs are collapsed to CR; on
 * reading, each LF (which XML line-end normalization also produces from CR) is expanded to CRLF,
 * so Text holds CRLF line endings.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem
{
	[XmlRoot(ElementName = CELEMENT_NAME)]
	public class clsDataItemText : clsDataItemBase
	{
		public const string CELEMENT_NAME = "TEXT";

		public clsDataItemText()
		{
		}

		[XmlIgnore]
		public string Text
		{
			get;
			set;
		}

		[XmlText]
		[Browsable(false)]
		public string TextEncoded
		{
			get
			{
				string result = Text;
				if (result != null)
				{
					result = result.Replace("\r\n", "\r");
				}
				return result;
			}
			set
			{
				if (value != null)
				{
					Text = value.Replace("\n", "\r\n");
				}
				else
				{
					Text = value;
				}
			}
		}
	}
}
