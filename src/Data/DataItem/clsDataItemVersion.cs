/*
 * VERSION element holding a version string and a date string, plus optional VERSIONINFO_VERSION
 * and VERSIONINFO_DATE children that say where the installed version and date can be read.
 * GetLocalVersionInfo joins the locally read version and date with " / ". ToString formats the
 * declared values and adds a note on those sources. Both children are cached on first read under
 * LockObject and cleared by ResetData and OnItemDeleted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using PWID.Enumerations;
using PWID.Interfaces;
using PWUtil5;

namespace SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem
{
	[XmlRoot(ElementName = CELEMENT_NAME)]
	public class clsDataItemVersion : clsDataItemBase
	{
		public const string CELEMENT_NAME = "VERSION";

		private static Dictionary<string, clsSupportedType> m_SupportedTypeList;
		private clsDataItemVersionInfoVersion m_VersionInfoVersion;
		private clsDataItemVersionInfoDate m_VersionInfoDate;

		public static string GetLocalVersionInfo(IQuaneVelKernel kernel, clsDataItemVersion versiondataitem)
		{
			string result = "";
			// Each part is read only when its child is present.
			if (versiondataitem.IsItemAvailable<clsDataItemVersionInfoVersion>())
			{
				result = clsDataItemVersionInfoVersion.GetLocalVersionInfo(kernel, versiondataitem.VersionInfoVersion);
			}

			if (versiondataitem.IsItemAvailable<clsDataItemVersionInfoDate>())
			{
				// The date child derives from clsDataItemVersionInfoVersion, so the same reader
				// serves both; for that subtype it returns the catalogue date instead of the
				// version.
				var datepart = clsDataItemVersionInfoVersion.GetLocalVersionInfo(kernel, versiondataitem.VersionInfoDate);
				// An empty date part adds nothing and leaves no dangling separator: version "3.2"
				// with an empty date gives "3.2", and an empty version with a date part D gives
				// just D.
				if (datepart != "")
				{
					if (result != "")
					{
						result += " / ";
					}
					result += datepart;
				}
			}
			return result;
		}

		#region Constructor / Destructor

		static clsDataItemVersion()
		{
			m_SupportedTypeList = new Dictionary<string, clsSupportedType>();

			m_SupportedTypeList.Add(clsDataItemVersionInfoVersion.CELEMENT_NAME,
			                        new clsSupportedType(typeof(clsDataItemVersionInfoVersion)));
			m_SupportedTypeList.Add(clsDataItemVersionInfoDate.CELEMENT_NAME, new clsSupportedType(typeof(clsDataItemVersionInfoDate)));
		}

		public clsDataItemVersion()
			: base(m_SupportedTypeList)
		{
		}

		#endregion

		protected override void ResetData()
		{
			base.ResetData();

			lock (LockObject)
			{
				m_VersionInfoDate = null;
				m_VersionInfoVersion = null;
			}
		}

		protected override void OnItemDeleted(clsDataItemBase item)
		{
			base.OnItemDeleted(item);
			lock (LockObject)
			{
				if (item == m_VersionInfoVersion)
				{
					m_VersionInfoVersion = null;
				}
				else if (item == m_VersionInfoDate)
				{
					m_VersionInfoDate = null;
				}
			}
		}

		public override string ToString()
		{
			string result = "";
			string addstring = "";
			// Missing values show as "-", so version "1.4" with no date string gives "1.4 / -".
			if (!string.IsNullOrEmpty(Version))
			{
				result = Version;
			}
			else
			{
				result = "-";
			}
			if (!string.IsNullOrEmpty(DateString))
			{
				result = result + " / " + DateString;
			}
			else
			{
				result += " / -";
			}

			// The source note comes from the children, not the attributes: a registry version with
			// a catalogue date appends " Read installed version from registry/date from DTM".
			if (IsItemAvailable<clsDataItemVersionInfoVersion>())
			{
				if (VersionInfoVersion.CheckType == enumCheckType.REGKEY)
				{
					addstring = "version from registry";
				}
				else if (VersionInfoVersion.CheckType == enumCheckType.CATALOGUEENTRY)
				{
					addstring = "version from DTM";
				}
			}

			if (IsItemAvailable<clsDataItemVersionInfoDate>())
			{
				if (VersionInfoDate.CheckType == enumCheckType.REGKEY)
				{
					addstring = addstring + (addstring != "" ? "/" : "") + "date from registry";
				}
				else if (VersionInfoDate.CheckType == enumCheckType.CATALOGUEENTRY)
				{
					addstring = addstring + (addstring != "" ? "/" : "") + "date from DTM";
				}
			}

			if (addstring != "")
			{
				result = result + " Read installed " + addstring;
			}
			return result;
		}

		#region Properties

		[XmlAttribute]
		[DefaultValue(null)]
		public string Version
		{
			get;
			set;
		}

		[XmlIgnore]
		public DateTime? Date
		{
			get
			{
				// Parsed again on every read; nothing is cached.
				return ParseDate(DateString);
			}
		}

		[XmlAttribute(AttributeName = "Date")]
		[DefaultValue("")]
		public string DateString
		{
			get;
			set;
		}

		[XmlIgnore]
		public clsDataItemVersionInfoVersion VersionInfoVersion
		{
			get
			{
				lock (LockObject)
				{
					if (null == m_VersionInfoVersion)
					{
						m_VersionInfoVersion = GetItem<clsDataItemVersionInfoVersion>();
					}
				}
				return m_VersionInfoVersion;
			}
		}

		[XmlIgnore]
		public clsDataItemVersionInfoDate VersionInfoDate
		{
			get
			{
				lock (LockObject)
				{
					if (null == m_VersionInfoDate)
					{
						m_VersionInfoDate = GetItem<clsDataItemVersionInfoDate>();
					}
				}
				return m_VersionInfoDate;
			}
		}

		#endregion
	}
}
