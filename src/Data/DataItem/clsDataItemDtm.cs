/*
 * Holds a DTM element: its DTMId, vendor and version are plain attributes, and CATALOGUENODE
 * children are mapped through the supported-type table given to the base constructor. The version
 * date is stored as its raw attribute string, and the base ParseDate parses it again each time
 * VersionDate is read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem
{
	[XmlRoot(ElementName = CELEMENT_NAME)]
	public class clsDataItemDtm : clsDataItemBase
	{
		public const string CELEMENT_NAME = "DTM";

		private static Dictionary<string, clsSupportedType> m_SupportedTypeList;

		#region Constructor / Destructor

		static clsDataItemDtm()
		{
			m_SupportedTypeList = new Dictionary<string, clsSupportedType>();

			m_SupportedTypeList.Add("CATALOGUENODE", new clsSupportedType(typeof(clsDataItemCatalogueNode)));
		}

		public clsDataItemDtm()
			: base(m_SupportedTypeList)
		{
		}

		#endregion

		#region Properties
		[XmlAttribute]
		[DefaultValue("")]
		public string DTMId
		{
			get;
			set;
		}

		[XmlIgnore]
		public DateTime? VersionDate
		{
			get
			{
				return ParseDate(VersionDateString);
			}
		}

		[XmlAttribute(AttributeName = "VersionDate")]
		public string VersionDateString
		{
			get;
			set;
		}

		[XmlAttribute]
		[DefaultValue(null)]
		public string Vendor
		{
			get;
			set;
		}

		[XmlAttribute]
		[DefaultValue(null)]
		public string Version
		{
			get;
			set;
		}

		#endregion
	}
}
