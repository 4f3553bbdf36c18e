/*
 * Tracks the local download of an install item: the cached file name and size, the download state,
 * the error text with its time, and progress measured from the file in the local cache path.
 * SaveChanges persists the item through a clsDataFileLocalInstallItem that it creates on first
 * use, names after Id, and reuses afterwards. SetLocalFile and SetState stamp LastUpdate, and the
 * Error setter keeps ErrorDate in step with the error text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;
using SOLRIREL.UpdateManager.Serializer.Classes.Data.DataFile;
using PWID.Enumerations;
using PWUtil5;

namespace SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem
{
	[XmlRoot(ElementName = CELEMENT_NAME)]
	public class clsDataItemLocalInstallItem : clsDataItemBase
	{
		public const string CELEMENT_NAME = "LOCALINSTALLITEM";

		private static Dictionary<string, clsSupportedType> m_SupportedTypeList;

		private string m_Error = "";

		private clsDataFileLocalInstallItem m_File;

		#region Constructor / Destructor

		static clsDataItemLocalInstallItem()
		{
			m_SupportedTypeList = new Dictionary<string, clsSupportedType>();

			m_SupportedTypeList.Add("INSTALL", new clsSupportedType(typeof(clsDataItemInstall)));
		}

		public clsDataItemLocalInstallItem()
			: base(m_SupportedTypeList)
		{
		}

		#endregion

		public void SaveChanges()
		{
			lock (LockObject)
			{
				// The first save creates the file object, names it Id plus ".pwupd" and adds this
				// item to it. Later saves rewrite that same file, so changing Id after the first
				// save does not rename it.
				if (null == m_File)
				{
					m_File = new clsDataFileLocalInstallItem();
					m_File.Filename = Id + ".pwupd";
					m_File.AddItem(this);
				}
				m_File.SaveDataToFile();
			}
		}

		public void SetLocalFile(string filename, long filesize = 0)
		{
			LocalFile = filename;
			LocalFileSize = filesize;
			LastUpdate = DateTime.Now;
		}

		public void SetState(QuaneVelEnumUpdateInfoDownloadState value, bool reseterror = true)
		{
			// An unchanged state does nothing: neither LastUpdate nor the error is touched, even
			// when reseterror is true.
			if (State != value)
			{
				State = value;
				LastUpdate = DateTime.Now;
				if (reseterror)
				{
					Error = "";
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
		public string LocalFile
		{
			get;
			set;
		}

		[XmlIgnore]
		public string LocalFileWithPath
		{
			get
			{
				// Null when either the file name or the cache path is empty; Progress and
				// DonwloadSize then report nothing downloaded.
				if (!string.IsNullOrEmpty(LocalFile) && !string.IsNullOrEmpty(Statics.LocalCachePath))
				{
					return Path.Combine(Statics.LocalCachePath, LocalFile);
				}
				return null;
			}
		}

		[XmlAttribute]
		[DefaultValue(0)]
		public long LocalFileSize
		{
			get;
			set;
		}

		[XmlIgnore]
		[DefaultValue(null)]
		public DateTime? ErrorDate
		{
			get;
			set;
		}

		[XmlAttribute(AttributeName = "ErrorDate")]
		public string ErrorDateString
		{
			get
			{
				string result = null;
				if (ErrorDate != null)
				{
					// Uses a fixed invariant format, so the text does not depend on the current
					// culture; a null ErrorDate yields null.
					result = ErrorDate.Value.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
				}
				return result;
			}
			set
			{
				ErrorDate = ParseDate(value);
			}
		}

		/// <summary>
		/// Setting a non-empty error stamps ErrorDate with the current time, unless a date stands
		/// without an error (as ErrorDate, read first, does on load); clearing it clears the date.
		/// </summary>
		[XmlAttribute]
		public string Error
		{
			get
			{
				return m_Error;
			}
			set
			{
				string previous = m_Error;
				m_Error = value;
				if (!string.IsNullOrEmpty(m_Error))
				{
					if (ErrorDate == null || !string.IsNullOrEmpty(previous))
						ErrorDate = DateTime.Now;
				}
				else
				{
					ErrorDate = null;
				}
			}
		}

		[XmlIgnore]
		public float Progress
		{
			get
			{
				float result = 0;
				if (LocalFileSize > 0 && LocalFileWithPath != null)
				{
					// The cast to float comes before the division so the result is not truncated:
					// 512 bytes on disk of 2048 expected gives 25. A file larger than
					// LocalFileSize gives more than 100.
					result = (float)DonwloadSize / LocalFileSize * 100;
				}
				return result;
			}
		}

		[XmlIgnore]
		public long DonwloadSize
		{
			get
			{
				long result = 0;
				if (LocalFileWithPath != null)
				{
					// Any failure while reading the file length counts as 0 bytes downloaded.
					try
					{
						if (File.Exists(LocalFileWithPath))
						{
							result = new FileInfo(LocalFileWithPath).Length;
						}
					}
					catch
					{
					}
				}
				return result;
			}
		}

		[XmlIgnore]
		public bool IsErrorPending
		{
			get
			{
				return !string.IsNullOrEmpty(m_Error);
			}
		}

		[XmlAttribute]
		[DefaultValue(QuaneVelEnumUpdateInfoDownloadState.NONE)]
		public QuaneVelEnumUpdateInfoDownloadState State
		{
			get;
			set;
		}

		#endregion
	}
}
