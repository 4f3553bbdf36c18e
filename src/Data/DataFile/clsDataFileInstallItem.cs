/*
 * Describes an install-info file whose only supported child is an install item, with its own
 * namespace and schema file name. InstallItem looks that child up once and caches it. ResetData
 * and OnItemDeleted clear the cache under the same lock, so the next read searches the children
 * again.
 */
using System.Collections.Generic;
using SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem;
using System.Xml.Serialization;

namespace SOLRIREL.UpdateManager.Serializer.Classes.Data.DataFile
{
    [XmlRoot(ElementName = CELEMENT_NAME)]
    public class clsDataFileInstallItem :
        clsDataFileBase
    {
        private static Dictionary<string, clsSupportedType> m_SupportedTypeList;

        /// <summary>
        /// Cache of the install child; null until InstallItem is read, and null again after a reset
        /// or after removal of that child.
        /// </summary>
        private clsDataItemInstallItem m_InstallItem;
        internal override string DefaultNamespace
        {
            get
            {
                return "urn:pwupdatemanager-install-schema";
            }
        }

        internal override string XsdFile
        {
            get
            {
                return "QuaneVelUpdateManager_InstallInfo.xsd";
            }
        }
        
        static clsDataFileInstallItem() 
        {
            m_SupportedTypeList = new System.Collections.Generic.Dictionary<string, clsSupportedType>();
            m_SupportedTypeList.Add(clsDataItemInstallItem.CELEMENT_NAME,
                new clsSupportedType(typeof(clsDataItemInstallItem)));
        }
        

        public clsDataFileInstallItem()
            : base(m_SupportedTypeList)
        {
        }

        protected override void ResetData()
        {
            base.ResetData();

            lock (LockObject)
            {
                m_InstallItem = null;
            }
        }

        protected override void OnItemDeleted(clsDataItemBase item)
        {
            base.OnItemDeleted(item);

            lock (LockObject)
            {
                // Compared by reference, so only removal of the cached object clears the cache.
                if (item == m_InstallItem)
                {
                    m_InstallItem = null;
                }
            }
        }

        [XmlIgnore]
        public clsDataItemInstallItem InstallItem
        {
            get
            {
                lock (LockObject)
                {
                    if (m_InstallItem == null)
                    {
                        // When no install child exists the cache stays null, so every later read
                        // searches again.
                        m_InstallItem = this.GetItem<clsDataItemInstallItem>();
                    }
                }
                return m_InstallItem;
            }

        }
    }
}
