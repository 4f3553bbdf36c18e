/*
 * LOCALSTATE element recording the outcome of the last operation: SetException stamps LastUpdate
 * and stores the exception message, or clears LastError when given null.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem
{
	[XmlRoot(ElementName = CELEMENT_NAME)]
	public class clsDataItemLocalState : clsDataItemBase
	{
		public const string CELEMENT_NAME = "LOCALSTATE";

		public clsDataItemLocalState()
		{
		}

		public void SetException(Exception ex)
		{
			LastUpdate = DateTime.Now;
			if (ex != null)
			{
				LastError = ex.Message;
			}
			else
			{
				LastError = "";
			}
		}

		[XmlAttribute]
		[DefaultValue("")]
		public string LastError { get; set; }
	}
}
