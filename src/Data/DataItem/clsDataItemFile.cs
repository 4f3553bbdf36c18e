/*
 * A file reference whose Address starts empty and so is always written, and whose FileHash
 * attribute XmlSerializer omits while it is null.
 */
using PWID;
using SOLRIREL.UpdateManager.Serializer.Classes.General;
using SOLRIREL.UpdateManager.Serializer.Classes.Data.DataFile;
using System.Xml.Serialization;

namespace SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem
{
    [XmlRoot(ElementName = CELEMENT_NAME)]
    public class clsDataItemFile :
        clsDataItemBase
    {
        public const string CELEMENT_NAME = "FILE";

        [XmlAttribute]
        public string Address
        { get; set; }

        public clsDataItemFile()
            :base()
        {
            Address = "";
        }

        [XmlAttribute]
        public string FileHash
        { get; set; }
    }
}
