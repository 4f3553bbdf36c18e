/*
 * UPDATECHECK element that decides whether a product is installed and how its version compares.
 * GetInstallState handles only the REGKEY check type: it reads the registry value named by the
 * CHECK_REGKEY child and compares it as a System.Version against the required Value. Every other
 * type, and any failure, leaves NONE. The CheckRegKey child is cached on first read and cleared by
 * ResetData and OnItemDeleted.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using PWID.Enumerations;
using PWUtil5;

namespace SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem
{
	[XmlRoot(ElementName = CELEMENT_NAME)]
	public class clsDataItemUpdateCheck : clsDataItemBase
	{
		public const string CELEMENT_NAME = "UPDATECHECK";

		private static Dictionary<string, clsSupportedType> m_SupportedTypeList;
		private clsDataItemCheckRegKey m_CheckRegKey;

		public static QuaneVelEnumUpdateInfoInstallState GetInstallState(clsDataItemUpdateCheck updatecheck)
		{
			QuaneVelEnumUpdateInfoInstallState state = QuaneVelEnumUpdateInfoInstallState.NONE;

			try
			{
				switch (updatecheck.CheckType)
				{
					case enumCheckType.REGKEY:
						clsDataItemCheckRegKey registrycheck = updatecheck.GetItem<clsDataItemCheckRegKey>();
						object value = clsDataItemRegKey.TryReadRegistryItem(registrycheck, null);
						if (value != null)
						{
							// Both strings must parse as dotted versions: installed "2.1.0"
							// against required "2.0.5" gives INSTALLED_NEWER. "1.0" and "1.0.0"
							// compare unequal, and "1.0" counts as lower. A value that fails to
							// parse throws and ends in the catch, which returns NONE.
							var valueversion = new Version(value.ToString());
							var reqversion = new Version(registrycheck.Value);
							if (valueversion == reqversion)
							{
								// OK all match
								state = QuaneVelEnumUpdateInfoInstallState.INSTALLED_SAMEVERSION;
							}
							else if (valueversion > reqversion)
							{
								state = QuaneVelEnumUpdateInfoInstallState.INSTALLED_NEWER;
							}
							else
							{
								// Old version
								state = QuaneVelEnumUpdateInfoInstallState.INSTALLED_OUTDATED;
							}
						}
						else
						{
							// not installed
							state = QuaneVelEnumUpdateInfoInstallState.NOTINSTALLED;
						}
						break;
				}
			}
			catch (Exception ex)
			{
				// The error is shown through the debug helper and swallowed, so callers only ever
				// see NONE.
				PWDebug.ShowError(null, ex.Message);
			}
			return state;
		}

		#region Constructor / Destructor

		static clsDataItemUpdateCheck()
		{
			m_SupportedTypeList = new Dictionary<string, clsSupportedType>();

			m_SupportedTypeList.Add("CHECK_REGKEY", new clsSupportedType(typeof(clsDataItemCheckRegKey)));
		}

		public clsDataItemUpdateCheck()
			: base(m_SupportedTypeList)
		{
			// Starts as NONE, a type that GetInstallState leaves undecided.
			CheckType = enumCheckType.NONE;
		}

		#endregion

		public override string ToString()
		{
			return CheckType.ToString();
		}

		protected override void ResetData()
		{
			base.ResetData();

			lock (LockObject)
			{
				m_CheckRegKey = null;
			}
		}

		protected override void OnItemDeleted(clsDataItemBase item)
		{
			base.OnItemDeleted(item);

			lock (LockObject)
			{
				if (item == m_CheckRegKey)
				{
					m_CheckRegKey = null;
				}
			}
		}

		#region Properties

		[XmlAttribute]
		public enumCheckType CheckType
		{
			get;
			set;
		}

		[XmlIgnore]
		public clsDataItemCheckRegKey CheckRegKey
		{
			get
			{
				lock (LockObject)
				{
					if (null == m_CheckRegKey)
					{
						m_CheckRegKey = GetItem<clsDataItemCheckRegKey>();
					}
				}
				return m_CheckRegKey;
			}
		}

		#endregion
	}
}
