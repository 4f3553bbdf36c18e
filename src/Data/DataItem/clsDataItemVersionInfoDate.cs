/*
 * VERSIONINFO_DATE variant of the version-info item; the shared reader returns the catalogue date
 * for it.
 */
using System.Xml.Serialization;

namespace SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem
{
	[XmlRoot(ElementName = CELEMENT_NAME)]
	public class clsDataItemVersionInfoDate : clsDataItemVersionInfoVersion
	{
		public new const string CELEMENT_NAME = "VERSIONINFO_DATE";

		public clsDataItemVersionInfoDate()
		{
		}
	}
}
