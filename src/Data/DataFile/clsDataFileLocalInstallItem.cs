/*
 * Describes a local install-info file that accepts only local install items; it overrides neither
 * namespace nor schema, so the base null values apply and no xmlns is written on save.
 */
using System.Collections.Generic;
using SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem;
using System.Xml.Serialization;

namespace SOLRIREL.UpdateManager.Serializer.Classes.Data.DataFile
{
    [XmlRoot(ElementName = CELEMENT_NAME)]
    public class clsDataFileLocalInstallItem :
        clsDataFileBase
    {
        private static Dictionary<string, clsSupportedType> m_SupportedTypeList;
       
        static clsDataFileLocalInstallItem() 
        {
            m_SupportedTypeList = new System.Collections.Generic.Dictionary<string, clsSupportedType>();
            m_SupportedTypeList.Add(clsDataItemLocalInstallItem.CELEMENT_NAME,
                new clsSupportedType(typeof(clsDataItemLocalInstallItem)));
        }
        

        public clsDataFileLocalInstallItem()
            : base(m_SupportedTypeList)
        {
        }
                
    }
}
