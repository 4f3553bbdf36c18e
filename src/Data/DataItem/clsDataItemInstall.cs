/*
 * An install instruction naming the file to install, plus install type, stub, command line and
 * whether admin rights and closing QuaneVel are required. Its only supported child is a file
 * reference. File looks that child up once and caches it, and ResetData and OnItemDeleted clear
 * the cache under LockObject.
 */
using System.Collections.Generic;
using PWID;
using SOLRIREL.UpdateManager.Serializer.Classes.General;
using System.Xml.Serialization;

namespace SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem
{
    [XmlRoot(ElementName = CELEMENT_NAME)]
    public class clsDataItemInstall :
        clsDataItemBase
    {
        public const string CELEMENT_NAME = "INSTALL";

        private static Dictionary<string, clsSupportedType> m_SupportedTypeList;

        static clsDataItemInstall()
        {
            m_SupportedTypeList = new System.Collections.Generic.Dictionary<string, clsSupportedType>();
            m_SupportedTypeList.Add(clsDataItemFile.CELEMENT_NAME,
                new clsSupportedType(typeof(clsDataItemFile)));
        }

        /// <summary>
        /// These defaults apply to new objects and to attributes missing from the XML; with no
        /// DefaultValue attributes, all four are written on every save.
        /// </summary>
        public clsDataItemInstall()
            : base(m_SupportedTypeList)
        {
            this.Stub = "";
            this.InstallFileType = enumInstallFileType.ZIP;
            this.RequiresAdminRights = enumYesNo.YES;
            this.RequiresQuaneVelClose = enumYesNo.YES;
        }

        [XmlAttribute]
        public enumInstallFileType InstallFileType
        { get; set; }

        [XmlAttribute]
        public string Stub
        { get; set; }

        /// <summary>
        /// Not set by the constructor, so CmdLine stays null and is left out of the XML unless
        /// assigned.
        /// </summary>
        [XmlAttribute]
        public string CmdLine
        { get; set; }

        [XmlAttribute]
        public enumYesNo RequiresAdminRights
        { get; set; }

        [XmlAttribute]
        public enumYesNo RequiresQuaneVelClose
        { get; set; }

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
        /// Shows the address of the cached file child.
        /// </summary>
        public override string ToString()
        {
            return this.File.Address;
        }

        protected override void ResetData()
        {
            base.ResetData();

            lock (LockObject)
            {
                m_File = null;
            }
        }

        protected override void OnItemDeleted(clsDataItemBase item)
        {
            base.OnItemDeleted(item);

            lock (LockObject)
            {
                // Only deletion of the cached object itself clears the cache, so the next File
                // read searches again.
                if (item == m_File)
                {
                    m_File = null;
                }
            }
        }


    }
}
