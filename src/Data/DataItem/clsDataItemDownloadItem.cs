/*
 * A download entry with caption, vendor and an optional local file id, whose children may be a
 * file reference, local state, text and an install item. File and InstallItem are looked up once
 * and cached under LockObject. ResetData and OnItemDeleted drop those caches, so the next read
 * searches the children again. Protected constructors let derived types pass their own type list,
 * and one of them copies an existing item.
 */
using System.Collections.Generic;
using PWID;
using PWUtil5;
using SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem;
using System.Xml.Serialization;
using System.ComponentModel;

namespace SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem
{
    [XmlRoot(ElementName = CELEMENT_NAME)]
    public class clsDataItemDownloadItem :
        clsDataItemBase
    {
        private const string CCAPTION = "Caption";
        [DefaultValue("")]
        [XmlAttribute]
        public string Caption
        { get; set; }

        private const string CVENDOR = "Vendor";
        [DefaultValue("")]
        [XmlAttribute]
        public string Vendor
        { get; set; }

        private const string CLASTUPDATE = "LastUpdate";

        public const string CELEMENT_NAME = "DOWNLOADITEM";

        /// <summary>
        /// Declared new, so it hides the inherited member of the same name; this class's static
        /// constructor fills its own copy, and protected access lets derived types read it.
        /// </summary>
        protected static new Dictionary<string, clsSupportedType> m_SupportedTypeList;

        static clsDataItemDownloadItem()
        {
            m_SupportedTypeList = new System.Collections.Generic.Dictionary<string, clsSupportedType>();
            m_SupportedTypeList.Add(clsDataItemFile.CELEMENT_NAME,
                new clsSupportedType(typeof(clsDataItemFile)));
            m_SupportedTypeList.Add(clsDataItemLocalState.CELEMENT_NAME,
                new clsSupportedType(typeof(clsDataItemLocalState)));
            m_SupportedTypeList.Add(clsDataItemText.CELEMENT_NAME,
                new clsSupportedType(typeof(clsDataItemText)));
            m_SupportedTypeList.Add(clsDataItemInstallItem.CELEMENT_NAME,
                new clsSupportedType(typeof(clsDataItemInstallItem)));
        }


        public clsDataItemDownloadItem()
            : base(m_SupportedTypeList)
        {
        }

        protected clsDataItemDownloadItem(Dictionary<string, clsSupportedType> supportedtypelist)
            : base(supportedtypelist)
        {
        }

        /// <summary>
        /// After the base copy, only Caption and Vendor are copied here.
        /// </summary>
        protected clsDataItemDownloadItem(Dictionary<string, clsSupportedType> supportedtypelist, clsDataItemDownloadItem item)
            : base(supportedtypelist, item)
        {
            Caption = item.Caption;
            Vendor = item.Vendor;
        }

        private clsDataItemFile m_File;

        [XmlIgnore]
        public clsDataItemFile File
        {
            get
            {
                lock (LockObject)
                {
                    if (this.m_File == null)
                    {
                        this.m_File = this.GetItem<clsDataItemFile>();
                    }
                }
                return this.m_File;
            }
        }

        /// <summary>
        /// Dropping both caches after a reset makes File and InstallItem return the reloaded
        /// children instead of stale objects.
        /// </summary>
        protected override void ResetData()
        {
            base.ResetData();

            lock (LockObject)
            {
                m_File = null;
                m_InstallItem = null;
            }
        }


        /// <summary>
        /// Only the cached object that was deleted loses its cache; the else branch clears at most
        /// one field per call.
        /// </summary>
        protected override void OnItemDeleted(clsDataItemBase item)
        {
            base.OnItemDeleted(item);

            lock (LockObject)
            {
                if (item == m_File)
                {
                    m_File = null;
                }
                else if (item == m_InstallItem)
                {
                    m_InstallItem = null;
                }
            }
        }

        /// <summary>
        /// Cached install child, filled and cleared the same way as m_File.
        /// </summary>
        private clsDataItemInstallItem m_InstallItem;

        [XmlIgnore]
        public clsDataItemInstallItem InstallItem
        {
            get
            {
                lock (LockObject)
                {
                    if (this.m_InstallItem == null)
                    {
                        this.m_InstallItem = this.GetItem<clsDataItemInstallItem>();
                    }
                }
                return this.m_InstallItem;
            }
        }

        #region -- ElementProperties (public) --
        /// <summary>
        /// DefaultValue(null) makes XmlSerializer omit the attribute while LocalFileId is null.
        /// </summary>
        [XmlAttribute]
        [DefaultValue(null)]
        public string LocalFileId
        { get; set; }
        #endregion

    }
}
