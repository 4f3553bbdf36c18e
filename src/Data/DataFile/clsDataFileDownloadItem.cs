/*
 * Describes a download-info file whose only supported child is DOWNLOADITEM, written and read
 * under its own namespace and naming its own schema file.
 */
using System.Collections.Generic;
using SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem;
using System.Xml.Serialization;

namespace SOLRIREL.UpdateManager.Serializer.Classes.Data.DataFile
{
    [XmlRoot(ElementName = CELEMENT_NAME)]
    public class clsDataFileDownloadItem :
        clsDataFileBase
    {
        private static Dictionary<string, clsSupportedType> m_SupportedTypeList;

        internal override string DefaultNamespace
        {
            get
            {
                return "urn:pwupdatemanager-download-schema";
            }
        }

        internal override string XsdFile
        {
            get
            {
                return "QuaneVelUpdateManager_DownloadInfo.xsd";
            }
        }
        
        /// <summary>
        /// The type list is built once per type and shared by every instance through the base
        /// constructor.
        /// </summary>
        static clsDataFileDownloadItem() 
        {
            m_SupportedTypeList = new System.Collections.Generic.Dictionary<string, clsSupportedType>();
            m_SupportedTypeList.Add(clsDataItemDownloadItem.CELEMENT_NAME,
                new clsSupportedType(typeof(clsDataItemDownloadItem)));
            
        }

        public clsDataFileDownloadItem() : base(m_SupportedTypeList)
        {
        }

    }
}
