/*
 * A component entry whose only supported children are DTM items, with a Type attribute that
 * defaults to QuaneVel.
 */
using System;
using System.Collections.Generic;
using PWID;
using PWID.Enumerations;
using SOLRIREL.UpdateManager.Serializer.Classes.General;
using System.Xml.Serialization;

namespace SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem
{
    [XmlRoot(ElementName = CELEMENT_NAME)]
    public class clsDataItemComponent :
        clsDataItemBase
    {
        public const string CELEMENT_NAME = "COMPONENT";

        private static Dictionary<string, clsSupportedType> m_SupportedTypeList;

        /// <summary>
        /// With no DefaultValue attribute, XmlSerializer writes Type on every save, including when
        /// it holds the default.
        /// </summary>
        [XmlAttribute]
        public QuaneVelEnumUpdateInfoType Type
        { get; set; }

        static clsDataItemComponent()
        {
            m_SupportedTypeList = new System.Collections.Generic.Dictionary<string, clsSupportedType>();
            m_SupportedTypeList.Add(clsDataItemDtm.CELEMENT_NAME,
                new clsSupportedType(typeof(clsDataItemDtm)));
        }

        public clsDataItemComponent()
            : base(m_SupportedTypeList)
        {
            Type = QuaneVelEnumUpdateInfoType.QuaneVel;
        }
    }
}
