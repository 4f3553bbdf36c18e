/*
 * SERVER element describing an update source: its caption, its vendor, an inline CERTIFICATE
 * element, and local-state, file, text and download-item children resolved through the static
 * element-name table. The File child is fetched with GetItem under LockObject and cached.
 * ResetData and OnItemDeleted clear that cache so the child is looked up again.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem
{
	[XmlRoot(ElementName = CELEMENT_NAME)]
	public class clsDataItemServer : clsDataItemBase
	{
		public const string CELEMENT_NAME = "SERVER";

		private static Dictionary<string, clsSupportedType> m_SupportedTypeList;

		private clsDataItemFile m_File;

		#region Constructor / Destructor

		static clsDataItemServer()
		{
			m_SupportedTypeList = new Dictionary<string, clsSupportedType>();

			m_SupportedTypeList.Add(clsDataItemLocalState.CELEMENT_NAME, new clsSupportedType(typeof(clsDataItemLocalState)));
			m_SupportedTypeList.Add("FILE", new clsSupportedType(typeof(clsDataItemFile)));
			m_SupportedTypeList.Add(clsDataItemText.CELEMENT_NAME, new clsSupportedType(typeof(clsDataItemText)));
			m_SupportedTypeList.Add("DOWNLOADITEM", new clsSupportedType(typeof(clsDataItemDownloadItem)));
		}

		public clsDataItemServer()
			: base(m_SupportedTypeList)
		{
		}

		#endregion

		protected override void ResetData()
		{
			base.ResetData();

			lock (LockObject)
			{
				m_File = null;
			}
		}

		protected override void OnItemDeleted(clsDataItemBase item)
		{
			base.OnItemDeleted(item);

			lock (LockObject)
			{
				// Deleting any other child leaves the cached file untouched.
				if (item == m_File)
				{
					m_File = null;
				}
			}
		}

		#region Properties

		[XmlAttribute]
		[DefaultValue("")]
		public string Caption
		{
			get;
			set;
		}

		[XmlIgnore]
		public clsDataItemFile File
		{
			get
			{
				lock (LockObject)
				{
					if (m_File == null)
					{
						m_File = GetItem<clsDataItemFile>();
					}
				}
				return m_File;
			}
		}

		[XmlAttribute]
		[DefaultValue("")]
		public string Vendor
		{
			get;
			set;
		}

		/// <summary>
		/// Written as a child element, not as an attribute like the other strings here.
		/// </summary>
		[XmlElement(ElementName = "CERTIFICATE")]
		[DefaultValue("")]
		public string Certificate
		{
			get;
			set;
		}

		#endregion
	}
}
