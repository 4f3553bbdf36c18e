/*
 * Deserializable INSTALLITEM element whose description, version, update check, install and
 * component children are registered by element name in a static table that the base class uses to
 * map child elements to types. Each child accessor looks the child up with GetItem under
 * LockObject and keeps the result in a field. ResetData and OnItemDeleted clear those fields, so
 * the next read looks the child up again instead of returning a stale or deleted object.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem
{
	[XmlRoot(ElementName = CELEMENT_NAME)]
	public class clsDataItemInstallItem : clsDataItemBase
	{
		public const string CELEMENT_NAME = "INSTALLITEM";

		/// <summary>
		/// Shared by every instance: the static constructor builds it once and the base receives
		/// it, mapping element names to child types.
		/// </summary>
		private static Dictionary<string, clsSupportedType> m_SupportedTypeList;
		private clsDataItemDescription m_Description;
		private clsDataItemVersion m_Version;
		private clsDataItemComponent m_Component;
		private clsDataItemUpdateCheck m_UpdateCheck;
		private clsDataItemInstall m_Install;

		#region Constructor / Destructor

		static clsDataItemInstallItem()
		{
			m_SupportedTypeList = new Dictionary<string, clsSupportedType>();

			m_SupportedTypeList.Add("DESCRIPTION", new clsSupportedType(typeof(clsDataItemDescription)));
			m_SupportedTypeList.Add(clsDataItemVersion.CELEMENT_NAME, new clsSupportedType(typeof(clsDataItemVersion)));
			m_SupportedTypeList.Add(clsDataItemUpdateCheck.CELEMENT_NAME, new clsSupportedType(typeof(clsDataItemUpdateCheck)));
			m_SupportedTypeList.Add("INSTALL", new clsSupportedType(typeof(clsDataItemInstall)));
			m_SupportedTypeList.Add("COMPONENT", new clsSupportedType(typeof(clsDataItemComponent)));
		}

		public clsDataItemInstallItem()
			: base(m_SupportedTypeList)
		{
		}

		#endregion

		protected override void ResetData()
		{
			// The base reset runs first, then every cached child is dropped so that none refers to
			// data held before the reset.
			base.ResetData();

			lock (LockObject)
			{
				m_Version = null;
				m_Component = null;
				m_Description = null;
				m_UpdateCheck = null;
				m_Install = null;
			}
		}

		protected override void OnItemDeleted(clsDataItemBase item)
		{
			base.OnItemDeleted(item);

			lock (LockObject)
			{
				// Only the field holding the deleted child is cleared; the other cached children
				// stay.
				if (item == m_Description)
				{
					m_Description = null;
				}
				else if (item == m_Version)
				{
					m_Version = null;
				}
				else if (item == m_Component)
				{
					m_Component = null;
				}
				else if (item == m_UpdateCheck)
				{
					m_UpdateCheck = null;
				}
				else if (item == m_Install)
				{
					m_Install = null;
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

		[XmlAttribute]
		[DefaultValue("")]
		public string Vendor
		{
			get;
			set;
		}

		[XmlIgnore]
		public clsDataItemDescription Description
		{
			get
			{
				lock (LockObject)
				{
					if (null == m_Description)
					{
						m_Description = GetItem<clsDataItemDescription>();
					}
				}
				// Returned outside the lock; while the field is null, each read repeats the
				// GetItem lookup.
				return m_Description;
			}
		}

		[XmlIgnore]
		public clsDataItemInstall Install
		{
			get
			{
				lock (LockObject)
				{
					if (null == m_Install)
					{
						m_Install = GetItem<clsDataItemInstall>();
					}
				}
				return m_Install;
			}
		}

		[XmlIgnore]
		public clsDataItemVersion Version
		{
			get
			{
				lock (LockObject)
				{
					if (null == m_Version)
					{
						m_Version = GetItem<clsDataItemVersion>();
					}
				}
				return m_Version;
			}
		}

		[XmlIgnore]
		public clsDataItemComponent Component
		{
			get
			{
				lock (LockObject)
				{
					if (null == m_Component)
					{
						m_Component = GetItem<clsDataItemComponent>();
					}
				}
				return m_Component;
			}
		}

		[XmlIgnore]
		public clsDataItemUpdateCheck UpdateCheck
		{
			get
			{
				lock (LockObject)
				{
					if (null == m_UpdateCheck)
					{
						m_UpdateCheck = GetItem<clsDataItemUpdateCheck>();
					}
				}
				return m_UpdateCheck;
			}
		}

		#endregion
	}
}
