/*
 * A server file variant that keeps the parent's supported types and RquiredQuaneVelVersion
 * attribute but is written and read under the server-fragment namespace and names its own schema
 * file.
 */
using SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem;
using System.Xml.Serialization;

namespace SOLRIREL.UpdateManager.Serializer.Classes.Data.DataFile
{
    [XmlRoot(ElementName = CELEMENT_NAME)]
    public class clsDataFileServerFragment :
        clsDataFileServer
    {
        internal override string DefaultNamespace
        {
            get
            {
                return "urn:pwupdatemanager-server-fragment-schema";
            }
        }

        internal override string XsdFile
        {
            get
            {
                return "QuaneVelUpdateManager_ServerFragmentInfo.xsd";
            }
        }
               
        public clsDataFileServerFragment()
            :base()
        {
        }
    }
}
