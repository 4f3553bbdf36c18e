/*
 * Describes where an installed version can be read: either a REGKEY child naming a registry value,
 * or a CATALOGUEENTRY child naming a DTM id and a device name. GetLocalVersionInfo dispatches on
 * CheckType and returns an empty string for any other type; the date subclass reuses it. Both
 * children are cached on first read under LockObject and cleared on reset or deletion.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using PWID.Enumerations;
using PWID.Interfaces;

namespace SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem
{
	[XmlRoot(ElementName = CELEMENT_NAME)]
	public class clsDataItemVersionInfoVersion : clsDataItemBase
	{
		public const string CELEMENT_NAME = "VERSIONINFO_VERSION";

		private static Dictionary<string, clsSupportedType> m_SupportedTypeList;

		private clsDataItemRegKey m_RegKey;
		private clsDataItemCatalogueEntry m_CatalogueEntry;

		public static string GetLocalVersionInfo(IQuaneVelKernel kernel, clsDataItemVersionInfoVersion versioninfo)
		{
			string result = "";
			switch (versioninfo.CheckType)
			{
				case enumCheckType.REGKEY:
					result = clsDataItemRegKey.TryReadRegistryItem(versioninfo.RegKey, "").ToString();
					break;
				case enumCheckType.CATALOGUEENTRY:
					string dtmid = versioninfo.CatalogueEntry.DTM;
					string hardwarename = versioninfo.CatalogueEntry.DeviceName;
					var collection = kernel.Catalogue.Collection;
					// Linear search of the kernel catalogue: the first node whose DTMId and Name
					// both match ends the loop, and no match leaves the result empty.
					foreach (var cataloguenode in collection)
					{
						if (cataloguenode.DTMId == dtmid && cataloguenode.Name == hardwarename)
						{
							// The runtime type picks the field: a VERSIONINFO_DATE item yields
							// DTMVersionDate, and anything else yields DTMVersion.
							if (versioninfo is clsDataItemVersionInfoDate)
							{
								result = cataloguenode.DTMVersionDate;
							}
							else
							{
								result = cataloguenode.DTMVersion;
							}
							break;
						}
					}
					break;
			}
			return result;
		}

		#region Constructor / Destructor

		static clsDataItemVersionInfoVersion()
		{
			m_SupportedTypeList = new Dictionary<string, clsSupportedType>();

			m_SupportedTypeList.Add("REGKEY", new clsSupportedType(typeof(clsDataItemRegKey)));
			m_SupportedTypeList.Add("CATALOGUEENTRY", new clsSupportedType(typeof(clsDataItemCatalogueEntry)));
		}

		public clsDataItemVersionInfoVersion()
			: base(m_SupportedTypeList)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Selects which child GetLocalVersionInfo reads; NONE gives an empty result.
		/// </summary>
		[XmlAttribute]
		[DefaultValue(enumCheckType.NONE)]
		public enumCheckType CheckType
		{
			get;
			set;
		}

		[XmlIgnore]
		public clsDataItemCatalogueEntry CatalogueEntry
		{
			get
			{
				lock (LockObject)
				{
					if (null == m_CatalogueEntry)
					{
						m_CatalogueEntry = GetItem<clsDataItemCatalogueEntry>();
					}
				}
				return m_CatalogueEntry;
			}
		}

		[XmlIgnore]
		public clsDataItemRegKey RegKey
		{
			get
			{
				lock (LockObject)
				{
					if (null == m_RegKey)
					{
						m_RegKey = GetItem<clsDataItemRegKey>();
					}
				}
				return m_RegKey;
			}
		}

		#endregion

		protected override void OnItemDeleted(clsDataItemBase item)
		{
			base.OnItemDeleted(item);

			lock (LockObject)
			{
				// Only the cache matching the deleted child is cleared.
				if (item == m_RegKey)
				{
					m_RegKey = null;
				}
				else if (item == m_CatalogueEntry)
				{
					m_CatalogueEntry = null;
				}
			}
		}

		protected override void ResetData()
		{
			base.ResetData();

			lock (LockObject)
			{
				m_RegKey = null;
				m_CatalogueEntry = null;
			}
		}
	}
}
