/*
 * A description entry that holds text, a file reference, or both, and summarizes them in ToString.
 * Text and File each look up their child once and cache it under LockObject. ResetData and
 * OnItemDeleted clear these caches under the same lock, so later reads search the children again.
 */
using System.Collections.Generic;
using System.ComponentModel;
using SOLRIREL.UpdateManager.Serializer.Classes.General;
using PWID;
using System.Xml.Serialization;

namespace SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem
{
    [XmlRoot(ElementName = CELEMENT_NAME)]
    public class clsDataItemDescription :
        clsDataItemBase
    {
        public const string CELEMENT_NAME = "DESCRIPTION";

        private static Dictionary<string, clsSupportedType> m_SupportedTypeList;

        static clsDataItemDescription()
        {
            m_SupportedTypeList = new System.Collections.Generic.Dictionary<string, clsSupportedType>();
            m_SupportedTypeList.Add(clsDataItemFile.CELEMENT_NAME,
                new clsSupportedType(typeof(clsDataItemFile)));
            m_SupportedTypeList.Add(clsDataItemText.CELEMENT_NAME,
                new clsSupportedType(typeof(clsDataItemText)));
        }

        public clsDataItemDescription()
            : base(m_SupportedTypeList)
        {
        }

        /// <summary>
        /// Null until Text is first read, and null again after a reset or after that child is
        /// removed; it also stays null while no text child exists.
        /// </summary>
        private clsDataItemText m_Text;

        [XmlIgnore]
        public clsDataItemText Text
        {
            get
            {
                lock (LockObject)
                {
                    if (this.m_Text == null)
                    {
                        this.m_Text = this.GetItem<clsDataItemText>();
                    }
                }
                return this.m_Text;
            }
        }

        /// <summary>
        /// Cached file child, filled and cleared the same way as m_Text.
        /// </summary>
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
        /// When both children exist, a fixed message is returned instead of either value; otherwise
        /// the text wins, then the address, and "-/-" is returned when neither exists.
        /// </summary>
        public override string ToString()
        {
            string result = "";
            if (this.IsItemAvailable<clsDataItemText>() && this.IsItemAvailable<clsDataItemFile>())
            {
                result = "<Description> and <Info URL> defined";
            }
            else if (this.IsItemAvailable<clsDataItemText>())
            {
                result = this.Text.Text;
            }
            else if (this.IsItemAvailable<clsDataItemFile>())
            {
                result = this.File.Address;
            }
            else
            {
                result = "-/-";
            }
            return result;
        }

        protected override void ResetData()
        {
            base.ResetData();

            lock (LockObject)
            {
                m_File = null;
                m_Text = null;
            }
        }


        protected override void OnItemDeleted(clsDataItemBase item)
        {
            base.OnItemDeleted(item);

            lock (LockObject)
            {
                // Reference comparison means only the cached objects clear a field, and the else
                // branch means one deleted item clears at most one field.
                if (item == m_File)
                {
                    m_File = null;
                }
                else if (item == m_Text)
                {
                    m_Text = null;
                }
            }
        }
    }
}
