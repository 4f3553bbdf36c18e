namespace SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Globalization;
	using System.IO;
	using System.Reflection;
	using System.Threading;
	using System.Xml;
	using System.Xml.Serialization;
	using PWUtil5;

	/// <summary>
	/// Base class for local data stored items
	/// </summary>
	public abstract class clsDataItemBase : IDisposable
	{
		/// <summary>
		/// Date only used in local data
		/// </summary>
		[XmlIgnore]
		public DateTime? LastUpdate { get; set; }

		/// <summary>
		/// Update status of row
		/// </summary>
		[XmlAttribute(AttributeName = "LastUpdate")]
		public string LastUpdateString
		{
			get
			{
				string result = null;
				if (LastUpdate != null)
				{
					// Written with a "T" separator, which is the first format ParseDate tries, so
					// saved values read back unchanged.
					result = LastUpdate.Value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
				}

				return result;
			}
			// Unparseable or empty text yields null rather than throwing, so a bad attribute never
			// aborts deserialization.
			set { LastUpdate = ParseDate(value, default(DateTime?)); }
		}

		/// <summary>
		/// List of dateformasts for import
		/// </summary>
		private static List<string> m_DateFormatList;

		/// <summary>
		/// List of supported type
		/// </summary>
		private Dictionary<string, clsSupportedType> m_SupportedTypeList;

		/// <summary>
		/// List of items
		/// </summary>
		private List<clsDataItemBase> m_ItemList;

		/// <summary>
		/// List of unkowns item, preserved by file save
		/// </summary>
		private List<string> m_UnknownItemList;

		/// <summary>
		/// Item id
		/// </summary>
		[DefaultValue(null)]
		[XmlAttribute]
		public string Id { get; set; }

		/// <summary>
		/// Raw data list
		/// </summary>
		private Dictionary<string, List<string>> m_RawList;

		/// <summary>
		/// Disposed object?
		/// </summary>
		private int m_Disposed;

		/// <summary>
		/// Is object disposed
		/// </summary>
		[XmlIgnore]
		public bool IsDisposed { get { return m_Disposed != 0; } }

		/// <summary>
		/// Thread locking
		/// </summary>
		[XmlIgnore]
		protected readonly object LockObject = new object();

		/// <summary>
		/// Item list
		/// </summary>
		[XmlIgnore]
		public List<clsDataItemBase> ItemList
		{
			get { return m_ItemList; }
		}

		/// <summary>
		/// Static initializations
		/// </summary>
		static clsDataItemBase()
		{
			// Order matters: ParseDate takes the first exact match, so longer formats come first.
			// A time-only value like "14:30:00" gets today's date.
			m_DateFormatList = new List<string>
			{
				"yyyy-MM-ddTHH:mm:ss",
				"yyyy-MM-dd HH:mm:ss",
				"yyyy-MM-ddTHH:mm",
				"yyyy-MM-dd",
				"HH:mm:ss",
			};
		}

		/// <summary>
		/// Create class instance
		/// </summary>
		protected clsDataItemBase()
		{
			m_RawList = new Dictionary<string, List<string>>();
			m_UnknownItemList = new List<string>();
		}

		/// <summary>
		/// Create class instance
		/// </summary>
		/// <param name="supportedtypelist">List of supported child item</param>
		protected clsDataItemBase(Dictionary<string, clsSupportedType> supportedtypelist)
			: this()
		{
			m_SupportedTypeList = supportedtypelist;
			m_ItemList = new List<clsDataItemBase>();
		}

		/// <summary>
		/// Create class instance
		/// </summary>
		/// <param name="supportedtypelist">List of supported child item</param>
		/// <param name="item">Copy from item</param>
		protected clsDataItemBase(Dictionary<string, clsSupportedType> supportedtypelist, clsDataItemBase item)
			: this()
		{
			m_SupportedTypeList = supportedtypelist;
			// Shallow copy: the new list shares the child instances with the source item, so
			// disposing one disposes children of both.
			m_ItemList = new List<clsDataItemBase>(item.ItemList);
			Id = item.Id;
			LastUpdate = item.LastUpdate;
		}

		/// <summary>
		/// Destructor
		/// </summary>
		~clsDataItemBase()
		{
			Dispose(false);
		}

		/// <summary>
		/// Factory method
		/// </summary>
		/// <param name="typelist">Type detction list</param>
		/// <param name="name">Xml element name</param>
		/// <returns>instance or null</returns>
		public static clsDataItemBase FactoryGetDataItem(Dictionary<string, clsSupportedType> typelist, string name)
		{
			clsDataItemBase result = null;
			if (typelist != null)
			{
				Type type = null;
				foreach (KeyValuePair<string, clsSupportedType> pair in typelist)
				{
					if (pair.Key == name)
					{
						type = pair.Value.Type;
						break;
					}
					// An empty key is a fallback type for any element name; an exact name match
					// found later still wins because of the break.
					if (pair.Key == "")
					{
						type = pair.Value.Type;
					}
				}

				if (type != null)
				{
					// The chosen type needs a public constructor taking the element name as its
					// only string argument, else CreateInstance throws.
					result = (clsDataItemBase)Activator.CreateInstance(type, name);
				}
			}
			return result;
		}

		/// <summary>
		/// Return xml attribute value
		/// </summary>
		/// <param name="element">Xml node</param>
		/// <param name="name">Attribute name</param>
		/// <param name="defvalue">Default value</param>
		/// <returns>Attribute value</returns>
		public static string GetAttributeValue(XmlElement element, string name, string defvalue)
		{
			return clsXml.GetAttributeValue(element, name, defvalue);
		}

		/// <summary>
		/// Return xml attribute value
		/// </summary>
		/// <param name="element">Xml node</param>
		/// <param name="name">Attribute name</param>
		/// <param name="defvalue">Default value</param>
		/// <returns>Attribute value</returns>
		public static int GetAttributeValue(XmlElement element, string name, int defvalue)
		{
			return clsXml.GetAttributeValue(element, name, defvalue);
		}

		/// <summary>
		/// Return xml attribute value
		/// </summary>
		/// <param name="element">Xml node</param>
		/// <param name="name">Attribute name</param>
		/// <param name="defvalue">Default value</param>
		/// <returns>Attribute value</returns>
		public static uint GetAttributeValue(XmlElement element, string name, uint defvalue)
		{
			uint result = defvalue;
			string val = clsXml.GetAttributeValue(element, name, "");
			if (val != "")
			{
				// NumberStyles.Any accepts signs, thousands separators and exponents, e.g. "1,000"
				// gives 1000; a value out of range falls back to defvalue.
				if (!uint.TryParse(val, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
				{
					result = defvalue;
				}
			}
			return result;
		}

		/// <summary>
		/// Return xml attribute value
		/// </summary>
		/// <param name="element">Xml node</param>
		/// <param name="name">Attribute name</param>
		/// <param name="defvalue">Default value</param>
		/// <returns>Attribute value</returns>
		public static long GetAttributeValue(XmlElement element, string name, long defvalue)
		{
			long result = defvalue;
			string val = clsXml.GetAttributeValue(element, name, "");
			if (val != "")
			{
				if (!long.TryParse(val, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
				{
					result = defvalue;
				}
			}
			return result;
		}

		/// <summary>
		/// Return xml attribute value
		/// </summary>
		/// <param name="element">Xml node</param>
		/// <param name="name">Attribute name</param>
		/// <param name="defvalue">Default value</param>
		/// <returns>Attribute value</returns>
		public static float GetAttributeValue(XmlElement element, string name, float defvalue)
		{
			float result = defvalue;
			string val = clsXml.GetAttributeValue(element, name, "");
			if (val != "")
			{
				if (!float.TryParse(val, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
				{
					result = defvalue;
				}
			}
			return result;
		}

		/// <summary>
		/// Return xml attribute value
		/// </summary>
		/// <param name="element">Xml node</param>
		/// <param name="name">Attribute name</param>
		/// <param name="defvalue">Default value</param>
		/// <returns>Attribute value</returns>
		public static TEnum GetAttributeValue<TEnum>(XmlElement element, string name, TEnum defvalue) where TEnum : struct
		{
			TEnum result = defvalue;
			string val = clsXml.GetAttributeValue(element, name, "");
			if (val != "")
			{
				// Case-insensitive, and numeric text such as "7" also parses even if no member has
				// that value.
				if (!Enum.TryParse(val, true, out result))
				{
					result = defvalue;
				}
			}
			return result;
		}

		/// <summary>
		/// Return xml attribute value
		/// </summary>
		/// <param name="element">Xml node</param>
		/// <param name="name">Attribute name</param>
		/// <param name="defvalue">Default value</param>
		/// <returns>Attribute value</returns>
		public static DateTime? GetAttributeValue(XmlElement element, string name, DateTime? defvalue)
		{
			return ParseDate(clsXml.GetAttributeValue(element, name, ""), defvalue);
		}

		/// <summary>
		/// Read first xml element from xml string
		/// </summary>
		/// <param name="xmldata">Xml element</param>
		/// <returns>Xml string</returns>
		protected static string GetXmlStartElement(string xmldata)
		{
			string result = null;
			if (!string.IsNullOrEmpty(xmldata))
			{
				try
				{
					using (StringReader rd = new StringReader(xmldata))
					{
						using (XmlReader rdx = XmlReader.Create(rd))
						{
							// Skips the declaration, comments and whitespace so the first real
							// element is found.
							rdx.MoveToContent();
							if (rdx.IsStartElement())
							{
								result = rdx.ReadOuterXml();
							}
						}
					}
				}
				catch
				{
					// nothing
				}
			}
			return result;
		}

		/// <summary>
		/// Parse date from string
		/// </summary>
		/// <param name="text">string</param>
		/// <param name="defvalue">Default value</param>
		/// <returns>DateTime</returns>
		public static DateTime? ParseDate(string text, DateTime? defvalue = null)
		{
			DateTime? result = defvalue;
			if (!string.IsNullOrEmpty(text))
			{
				foreach (string format in m_DateFormatList)
				{
					// AssumeLocal marks the result as local time when the text carries no zone.
					if (DateTime.TryParseExact(text, format, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out DateTime val))
					{
						result = val;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Write xml attribute
		/// </summary>
		/// <param name="wrt">Xml writer</param>
		/// <param name="name">Attribute name</param>
		/// <param name="value">Attribute value</param>
		public static void WriteAttributeValue(XmlTextWriter wrt, string name, DateTime? value)
		{
			if (value != null)
			{
				// Uses a space instead of the "T" written by LastUpdateString; ParseDate reads both.
				wrt.WriteAttributeString(name, value.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
			}
		}

		/// <summary>
		/// Write xml attribute
		/// </summary>
		/// <param name="wrt">Xml writer</param>
		/// <param name="name">Attribute name</param>
		/// <param name="value">Attribute value</param>
		public static void WriteAttributeValue(XmlTextWriter wrt, string name, string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				wrt.WriteAttributeString(name, value);
			}
		}

		/// <summary>
		/// Write xml attribute
		/// </summary>
		/// <param name="wrt">Xml writer</param>
		/// <param name="name">Attribute name</param>
		/// <param name="value">Attribute value</param>
		public static void WriteAttributeValue(XmlTextWriter wrt, string name, int value)
		{
			// Zero is treated as absent and not written, so a reader must supply 0 as its default
			// to round-trip.
			if (value != 0)
			{
				wrt.WriteAttributeString(name, value.ToString());
			}
		}

		/// <summary>
		/// Write xml attribute
		/// </summary>
		/// <param name="wrt">Xml writer</param>
		/// <param name="name">Attribute name</param>
		/// <param name="value">Attribute value</param>
		public static void WriteAttributeValue(XmlTextWriter wrt, string name, float value)
		{
			if (value != 0.0f)
			{
				// Invariant culture keeps "." as the decimal separator whatever the thread
				// culture.
				wrt.WriteAttributeString(name, value.ToString(CultureInfo.InvariantCulture));
			}
		}

		/// <summary>
		/// Add item
		/// </summary>
		/// <param name="item">Child item</param>
		public void AddItem(clsDataItemBase item)
		{
			// Throws before locking if the item's exact type is not registered; a null item throws
			// NullReferenceException here.
			CheckValidType(item.GetType());
			lock (LockObject)
			{
				m_ItemList.Add(item);
			}
		}

		/// <summary>
		/// Add string propertyname as raw property
		/// </summary>
		/// <param name="propertyname">Property name</param>
		/// <param name="elementname">Xml element name</param>
		/// <param name="alternativelementname">Alternative Xml element name for this property</param>
		protected void AddRawProperty(string propertyname, string elementname = null, string alternativelementname = null)
		{
			// A second registration of the same property is ignored silently, including its
			// element names.
			if (!m_RawList.ContainsKey(propertyname))
			{
				PropertyInfo pi = GetType().GetProperty(propertyname, BindingFlags.Instance | BindingFlags.Public);
				if (pi != null)
				{
					if (pi.PropertyType == typeof(string) || (pi.PropertyType.IsGenericType && pi.PropertyType.GetGenericTypeDefinition() == typeof(List<>) && pi.PropertyType.GetGenericArguments().Length == 1 && pi.PropertyType.GetGenericArguments()[0] == typeof(string)))
					{
						bool xmlignore = false;
						foreach (object obj in pi.GetCustomAttributes(false))
						{
							if (obj is XmlIgnoreAttribute)
							{
								xmlignore = true;
								break;
							}
						}

						// XmlIgnore is required so XmlSerializer does not also write the property,
						// which would duplicate the element on save.
						if (!xmlignore)
						{
							throw new Exception("Property <" + propertyname + "> Attribute XmlIgnore missing.");
						}

						if (!pi.CanRead || !pi.CanWrite)
						{
							throw new Exception("Property <" + propertyname + "> must be readable and writeable.");
						}

						if (string.IsNullOrEmpty(elementname))
						{
							elementname = propertyname;
						}

						List<string> names = new List<string>();
						names.Add(elementname);
						if (!string.IsNullOrEmpty(alternativelementname))
						{
							// Only the first name is used when saving; the alternative lets older
							// element names still be read.
							names.Add(alternativelementname);
						}
						m_RawList.Add(propertyname, names);
						return;
					}
					throw new Exception("Property <" + propertyname + "> type not supported.");
				}
				throw new Exception("Property <" + propertyname + "> not found.");
			}
		}

		/// <summary>
		/// Check validity of subitem
		/// </summary>
		/// <param name="t">subitem</param>
		private void CheckValidType(Type t)
		{
			bool found = false;
			if (m_SupportedTypeList != null)
			{
				foreach (var pair in m_SupportedTypeList)
				{
					if (pair.Value.Type == t)
					{
						found = true;
						break;
					}
				}
			}
			if (!found)
			{
				// Also thrown when this item was built without a supported type list.
				throw new Exception("Type " + t.ToString() + " not supported by class " + GetType().ToString());
			}
		}

		/// <summary>
		/// Delete item
		/// </summary>
		/// <param name="t">Type</param>
		/// <param name="id">item Id string or null for all of the type</param>
		public void DeleteItems(Type t, string id = null)
		{
			CheckValidType(t);
			List<clsDataItemBase> dellist;
			lock (LockObject)
			{
				dellist = new List<clsDataItemBase>();
				foreach (clsDataItemBase item in m_ItemList)
				{
					if (item.GetType() == t)
					{
						// A null id deletes every item of the exact type, including items whose
						// own Id is null.
						if (id == null || id == item.Id)
						{
							dellist.Add(item);
						}
					}
				}

				foreach (clsDataItemBase item in dellist)
				{
					m_ItemList.Remove(item);
					// Called while LockObject is held, so overrides must not block on another
					// thread needing this lock.
					OnItemDeleted(item);
				}
			}
		}

		/// <summary>
		/// Delete item
		/// </summary>
		/// <param name="item">Child item</param>
		public virtual void DeleteItem(clsDataItemBase item)
		{
			lock (LockObject)
			{
				if (m_ItemList.Contains(item))
				{
					m_ItemList.Remove(item);
					OnItemDeleted(item);
				}
			}
		}

		/// <summary>
		/// Internal disposing
		/// </summary>
		/// <param name="disposing">True when disposing by user</param>
		/// <returns>True when finished</returns>
		public virtual bool Dispose(bool disposing)
		{
			if (disposing)
			{
				lock (LockObject)
				{
					if (m_ItemList != null)
					{
						foreach (clsDataItemBase item in m_ItemList)
						{
							// Children are disposed only on an explicit Dispose; the finalizer
							// path leaves them alone because they may already be finalized.
							item.Dispose();
						}

						m_ItemList.Clear();
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Return items
		/// </summary>
		/// <typeparam name="T">Item class</typeparam>
		/// <returns>List of items</returns>
		public IList<T> GetItems<T>() where T : clsDataItemBase
		{
			List<T> result = new List<T>();
			CheckValidType(typeof(T));

			lock (LockObject)
			{
				foreach (clsDataItemBase item in m_ItemList)
				{
					// Uses "is", so derived types also match here, unlike CheckValidType and
					// DeleteItems which compare exact types.
					if (item is T)
					{
						result.Add(item as T);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Return item
		/// </summary>
		/// <typeparam name="T">Item class</typeparam>
		/// <returns>List of items</returns>
		public T GetItem<T>(bool addemptyitem = true) where T : clsDataItemBase
		{
			T result = null;
			CheckValidType(typeof(T));
			lock (LockObject)
			{
				foreach (clsDataItemBase item in m_ItemList)
				{
					if (item is T)
					{
						result = item as T;
						break;
					}
				}

				if (result == null)
				{
					if (addemptyitem)
					{
						// Needs a public parameterless constructor on T. The new item is added to
						// the list, so a plain lookup can change saved data.
						result = (T)Activator.CreateInstance(typeof(T));
						m_ItemList.Add(result);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Check if item is available
		/// </summary>
		/// <typeparam name="T">Item class</typeparam>
		/// <returns>Availability status</returns>
		public bool IsItemAvailable<T>() where T : clsDataItemBase
		{
			bool result = false;
			CheckValidType(typeof(T));
			lock (LockObject)
			{
				foreach (clsDataItemBase item in m_ItemList)
				{
					if (item is T)
					{
						result = true;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Load xml data
		/// </summary>
		/// <param name="element">Xml node</param>
		/// <param name="defaultnamespace">Default namespace</param>
		internal void LoadData(XmlNode element, string defaultnamespace)
		{
			bool found = false;
			// Raw properties are checked first, so an element name registered both as raw and as a
			// child type is always read as raw text.
			foreach (var pair in m_RawList)
			{
				bool found2 = false;
				foreach (string name in pair.Value)
				{
					if (name == element.Name)
					{
						found2 = true;
						break;
					}
				}

				if (found2)
				{
					PropertyInfo pi = GetType().GetProperty(pair.Key, BindingFlags.Instance | BindingFlags.Public);
					if (pi != null)
					{
						if (pi.PropertyType == typeof(string))
						{
							pi.SetValue(this, element.InnerXml, null);
						}
						else if (pi.PropertyType.IsGenericType && pi.PropertyType.GetGenericTypeDefinition() == typeof(List<>) && pi.PropertyType.GetGenericArguments().Length == 1 && pi.PropertyType.GetGenericArguments()[0] == typeof(string))
						{
							List<string> value = (List<string>)pi.GetValue(this, null);
							if (value == null)
							{
								value = new List<string>();
							}

							value.Add(element.InnerXml);
							// A list property collects every matching element in document order; a
							// string property keeps only the last one.
							pi.SetValue(this, value, null);
						}
					}

					found = true;
					break;
				}
			}

			if (!found && m_SupportedTypeList != null && m_SupportedTypeList.Count > 0)
			{
				if (m_SupportedTypeList.ContainsKey(element.Name))
				{
					using (var rd = new StringReader(element.OuterXml))
					{
						Type t = m_SupportedTypeList[element.Name].Type;
						XmlSerializer serializer = new XmlSerializer(t, defaultnamespace);
						// Deserialize fills attributes only; child elements are then fed one by
						// one to LoadData so nested raw, typed and unknown elements are kept.
						clsDataItemBase result = serializer.Deserialize(rd) as clsDataItemBase;
						if (result != null)
						{
							foreach (XmlNode node in element.ChildNodes)
							{
								result.LoadData(node, defaultnamespace);
							}

							// Added without locking, unlike the public list methods.
							m_ItemList.Add(result);
						}
					}
					found = true;
				}
			}

			// Text, whitespace, elements outside the file's namespace (the XML signature) and the
			// item's own XmlElement members are read elsewhere or written anew, so they are not kept.
			found = found || element.NodeType != XmlNodeType.Element || element.NamespaceURI != (defaultnamespace ?? string.Empty);
			foreach (PropertyInfo pi in GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
			{
				foreach (XmlElementAttribute attribute in pi.GetCustomAttributes(typeof(XmlElementAttribute), true))
				{
					found = found || attribute.ElementName == element.Name;
				}
			}

			if (!found)
			{
				// Kept as outer XML so elements this version does not know are not lost on a later
				// save.
				m_UnknownItemList.Add(element.OuterXml);
			}
		}

		/// <summary>
		/// Item deleted hook
		/// </summary>
		/// <param name="item">deleted item</param>
		protected virtual void OnItemDeleted(clsDataItemBase item)
		{
		}

		/// <summary>
		/// Reset object data (forget all settings)
		/// </summary>
		protected virtual void ResetData()
		{
			m_ItemList.Clear();
		}

		/// <summary>
		/// Save xml data
		/// </summary>
		/// <param name="element">Xml node</param>
		internal virtual void SaveData(XmlNode element)
		{
			foreach (var pair in m_RawList)
			{
				PropertyInfo pi = GetType().GetProperty(pair.Key, BindingFlags.Instance | BindingFlags.Public);
				if (pi != null)
				{
					if (pi.PropertyType == typeof(string))
					{
						string data = (string)pi.GetValue(this, null);
						if (!string.IsNullOrEmpty(data))
						{
							XmlElement tmpelement = element.OwnerDocument.CreateElement(pair.Value[0]);
							tmpelement.InnerXml = data;
							element.AppendChild(tmpelement);
						}
					}
					else if (pi.PropertyType.IsGenericType && pi.PropertyType.GetGenericTypeDefinition() == typeof(List<>) && pi.PropertyType.GetGenericArguments().Length == 1 && pi.PropertyType.GetGenericArguments()[0] == typeof(string))
					{
						List<string> data = (List<string>)pi.GetValue(this, null);
						if (data != null)
						{
							foreach (string text in data)
							{
								if (!string.IsNullOrEmpty(text))
								{
									XmlElement tmpelement = element.OwnerDocument.CreateElement(pair.Value[0]);
									tmpelement.InnerXml = text;
									element.AppendChild(tmpelement);
								}
							}
						}
					}
				}
			}

			if (m_SupportedTypeList != null)
			{
				// Children appended from here on are the serialized items; recording the count
				// lets each be matched to its item below.
				int pos = element.ChildNodes.Count;
				List<clsDataItemBase> list = new List<clsDataItemBase>();
				using (XmlWriter xmlwrt = element.CreateNavigator().AppendChild())
				{
					// An empty write forces the writer to start so it is in a usable state before
					// the first Serialize call.
					xmlwrt.WriteWhitespace("");
					// An empty namespace mapping stops XmlSerializer adding xsi and xsd
					// declarations to every child.
					XmlSerializerNamespaces ns = new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty });
					foreach (var pair in m_SupportedTypeList)
					{
						// Items are written grouped by the order of the supported type list, not
						// their order in m_ItemList; the list below records that same order.
						foreach (clsDataItemBase item in m_ItemList)
						{
							if (item.GetType() == pair.Value.Type)
							{
								XmlSerializer serializer = new XmlSerializer(pair.Value.Type);
								serializer.Serialize(xmlwrt, item, ns);
								list.Add(item);
							}
						}
					}

					xmlwrt.Close();
				}

				for (int i = 0; i < list.Count; i++)
				{
					// Relies on each Serialize call having appended exactly one child node, so i
					// plus pos points at the element written for list[i].
					list[i].SaveData(element.ChildNodes[i + pos]);
				}
			}

			// Elements this version does not know go back into the element they were read from.
			foreach (string xml in m_UnknownItemList)
			{
				XmlDocumentFragment fragment = element.OwnerDocument.CreateDocumentFragment();
				fragment.InnerXml = xml;
				element.AppendChild(fragment);
			}
		}

		/// <summary>
		/// Dispose of instance
		/// </summary>
		public void Dispose()
		{
			// The exchange makes Dispose run once even when called from several threads at the
			// same time.
			if (Interlocked.Exchange(ref m_Disposed, 1) == 0)
			{
				if (Dispose(true))
				{
					GC.SuppressFinalize(this);
				}
			}
		}
	}
}
