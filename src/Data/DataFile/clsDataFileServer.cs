/*
 * Describes a server list file that accepts local-state and server items and carries an
 * RquiredQuaneVelVersion attribute; without a DefaultNamespace override it is saved and loaded
 * with no default namespace.
 */
using System.Collections.Generic;
using SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem;
using System.Xml.Serialization;

namespace SOLRIREL.UpdateManager.Serializer.Classes.Data.DataFile
{
    [XmlRoot(ElementName = CELEMENT_NAME)]
    public class clsDataFileServer :
        clsDataFileBase
    {
        private static Dictionary<string, clsSupportedType> m_SupportedTypeList;

        [XmlAttribute]
        public string RquiredQuaneVelVersion
        { get; set; }

        /// <summary>
        /// Server fragments reuse this list, because their constructor chains through this class.
        /// </summary>
        static clsDataFileServer() 
        {
            m_SupportedTypeList = new System.Collections.Generic.Dictionary<string, clsSupportedType>();
            m_SupportedTypeList.Add(clsDataItemLocalState.CELEMENT_NAME,
                new clsSupportedType(typeof(clsDataItemLocalState)));
            m_SupportedTypeList.Add(clsDataItemServer.CELEMENT_NAME,
                new clsSupportedType(typeof(clsDataItemServer)));
        }
        
        public clsDataFileServer()
            : base(m_SupportedTypeList)
        {
        }
    
    }
}
