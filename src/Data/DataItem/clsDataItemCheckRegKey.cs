/*
 * A registry-key entry that adds a comparison mode and an expected value, serialized as
 * CHECK_REGKEY.
 */
using PWID;
using SOLRIREL.UpdateManager.Serializer.Classes.General;
using System.Xml.Serialization;
using System.ComponentModel;
using Microsoft.Win32;

namespace SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem
{
    [XmlRoot(ElementName = CELEMENT_NAME)]
    public class clsDataItemCheckRegKey :
        clsDataItemRegKey
    {
        /// <summary>
        /// The new constant hides REGKEY, so the XmlRoot attribute on this class resolves to
        /// CHECK_REGKEY.
        /// </summary>
        public new const string CELEMENT_NAME = "CHECK_REGKEY";

        [XmlAttribute]
        public enumCompareType CompareType
        { get; set; }

        [XmlAttribute]
        [DefaultValue("")]
        public string Value
        { get; set; }

        public clsDataItemCheckRegKey()
            :base()
        {
            this.CompareType = enumCompareType.NONE;
        }
        
    }
}
