/*
 * Serializes update-manager data trees to XML files and reads them back from disk or over HTTP. It
 * can also sign files with a certificate on save and verify them on download. Saving runs
 * XmlSerializer over the concrete subclass, lets SaveData add extra content to the root node,
 * stamps a default namespace, writes the file, then signs it and widens its access. Both loaders
 * go through the XmlDocument overload of FactoryLoadFromFile, which deserializes with the
 * subclass's DefaultNamespace and then hands each child of the root element to LoadData.
 * FactoryLoadSubStructureFromServer walks the items of a container, downloads the file each one
 * points to and merges the loaded items into it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem;
using PWUtil5;
using PWID;
using System.ComponentModel;
using System.Xml.Serialization;
using System.IO;
using SOLRIREL.UpdateManager.Serializer.Classes.General;
using System.Reflection;
using System.Xml.XPath;
using PWID.Interfaces;

namespace SOLRIREL.UpdateManager.Serializer.Classes.Data.DataFile
{
    /// <summary>
    /// Abstract root of the file-level data objects; subclasses supply their supported child types
    /// and may override DefaultNamespace and XsdFile, which return null here.
    /// </summary>
    public abstract class clsDataFileBase :
        clsDataItemBase
    {
        // Fileextension
        #region -- Properties (public) --

        public const string CFILEEXTENSION = ".pwupd";
        /// <summary>
        /// Set to the name part only by the save path and the server loader, but to the full path
        /// given when loaded through FactoryLoadFromFile(string); the parameterless SaveDataToFile
        /// combines it with Statics.LocalCachePath.
        /// </summary>
        [DefaultValue("")]
        [XmlIgnore]
        public string Filename
        {
            get;
            set;
        }

        /// <summary>
        /// Null here means no xmlns is written on save and the deserializer is built without a
        /// default namespace.
        /// </summary>
        [XmlIgnore]
        internal virtual string DefaultNamespace
        {
            get
            {
                return null;
            }
        }

        [XmlIgnore]
        internal virtual string XsdFile
        {
            get
            {
                return null;
            }
        }

        [XmlIgnore]
        internal virtual string RootElementName
        {
            get
            {
                return CELEMENT_NAME;
            }
        }

        /// <summary>
        /// Version stamped by the constructor and demanded by FactoryLoadFromServer, which rejects
        /// a server file whose FileVersion differs from "1".
        /// </summary>
        public const string CFILEVERSION = "1";
        [XmlAttribute]
        public virtual string FileVersion
        {
            get;
            set;
        }

        #endregion

        // Elementname of file
        internal const string CELEMENT_NAME = "PWUPDATEMANAGER";

        /// <summary>
        /// Registers the declaring type with PWDebug under the "UpdateManager" label, once per type
        /// before its first use.
        /// </summary>
        static clsDataFileBase()
        {
            PWDebug.AddDescriptorType(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType, "UpdateManager");
        }

        public clsDataFileBase(Dictionary<string, clsSupportedType> supportedtypelist)
            : base(supportedtypelist)
        {
            // Default for new instances; deserialization replaces it with the FileVersion
            // attribute when the XML carries one.
            this.FileVersion = CFILEVERSION;
        }

        // Stort Data in Xml Datei
        public void SaveDataToFile(bool generalfileflag = false, clsCertificate certificate = null)
        {
            // Both checks run before any work, so a missing cache path or file name surfaces as
            // FileNotFoundException and nothing is written.
            if (string.IsNullOrEmpty(Statics.LocalCachePath))
            {
                throw new FileNotFoundException("Statics.LocalCachePath not initialized");
            }
            if (string.IsNullOrEmpty(this.Filename))
            {
                throw new FileNotFoundException("clsDataFileBase.Filename not initialized");
            }

            SaveDataToFile(System.IO.Path.Combine(Statics.LocalCachePath, this.Filename), generalfileflag, certificate);
        }

        // Storte Data in Xml Datei
        public void SaveDataToFile(string filename, bool generalfileflag, clsCertificate certificate = null)
        {
            // Adopts only the name part of the target path when no name is set yet; an existing
            // Filename is kept even if it differs from the path being written.
            if (string.IsNullOrEmpty(this.Filename))
            {
                this.Filename = System.IO.Path.GetFileName(filename);
            }
            // XmlDocument-Objekt erstellen ....
            XmlDocument doc = new XmlDocument();
            //XML Header setzten
            XmlDeclaration declare = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            // DocumentElement is still null at this point, so the declaration becomes the first
            // child and the serialized root follows it as the last child, which is the node later
            // passed to SaveData.
            doc.InsertBefore(declare, doc.DocumentElement);
            // XML-Objekt erstellen ....
            XPathNavigator nav = doc.CreateNavigator();
            // knoten erstellen.....
            using (XmlWriter wrt = nav.AppendChild())
            {
                // Datenklasse serialsieren

                XmlSerializer serializer = new XmlSerializer(this.GetType());
                // The single empty namespace mapping suppresses the xsi and xsd declarations that
                // XmlSerializer adds by default.
                serializer.Serialize(wrt, this, new XmlSerializerNamespaces(
                    new[] { XmlQualifiedName.Empty }));
                // Closing the writer flushes the serialized content into the document before
                // SaveData reads it.
                wrt.Close();
            }
            // In "ImportNameSave" gespeicherte KompatibilitätsInhalt in das Dokument integrieren 
            SaveData(doc.ChildNodes[doc.ChildNodes.Count - 1]);

            // Default-namespace eintragen, wenn xsd-file festgelegt ist
            if (!string.IsNullOrEmpty(this.DefaultNamespace))
            {
                // The xmlns attribute is added after serialization, so the in-memory elements
                // carry no namespace, but in the saved text the unprefixed elements fall under
                // DefaultNamespace; FactoryLoadFromFile deserializes with the same namespace to
                // match.
                doc.DocumentElement.SetAttribute("xmlns", this.DefaultNamespace);
            }

            // Xml-Doc als Datei speichern
            doc.Save(filename);

            // Zertifikat zum signieren vorhanden ==> XML Datei signieren
            if (certificate != null)
            {
                // Signing works on the file already on disk, so it must follow doc.Save; a failure
                // comes back as an exception object and is thrown here, with the unsigned file
                // already written.
                clsXmlSign xmlSign = new clsXmlSign(certificate);
                Exception localexception = xmlSign.SignXml(filename);
                if (localexception != null)
                {
                    throw localexception;
                }
            }

            // allgemeiner Dateizugriff erlauben
            if (generalfileflag)
            {
                // Access is widened last, after the file has its final signed content.
                clsFile.AllowAllAccess(filename);
            }
        }

        /// <summary>
        /// T needs a public parameterless constructor for Activator.CreateInstance; the throwaway
        /// instance exists only to read the virtual DefaultNamespace.
        /// </summary>
        public static T FactoryLoadFromFile<T>(System.Xml.XmlDocument xmldoc)
            where T : clsDataFileBase
        {
            T result = default(T);

            // Datei ist XSD konform, auslesen
            T tmpInstance = (T)Activator.CreateInstance(typeof(T));
            String defaultNamespace = tmpInstance.DefaultNamespace;
            XmlSerializer deserializer;
            // Only the root element's outer XML is deserialized, so the declaration and other
            // top-level nodes are skipped here.
            using (StringReader stringread = new StringReader(xmldoc.DocumentElement.OuterXml))
            {
                deserializer = new XmlSerializer(typeof(T), defaultNamespace);
                result = deserializer.Deserialize(stringread) as T;
            }

            // The root name comes from T's XmlRootAttribute and falls back to the type name; for
            // the subclasses here it is CELEMENT_NAME, "PWUPDATEMANAGER".
            string _rootElement = typeof(T).Name;
            foreach (object attribute in typeof(T).GetCustomAttributes(typeof(XmlRootAttribute), true))
            {
                XmlRootAttribute rootAttribute = attribute as XmlRootAttribute;
                if (rootAttribute != null)
                {
                    _rootElement = rootAttribute.ElementName;
                    break;
                }
            }

            // Only the first top-level node with the root name is used; each of its child nodes,
            // including whitespace nodes when the document preserves whitespace, goes to LoadData
            // with the namespace.
            foreach (XmlNode node in xmldoc.ChildNodes)
            {
                if (node.Name == _rootElement)
                {
                    foreach (XmlNode entry in node.ChildNodes)
                    {
                        result.LoadData(entry, defaultNamespace);
                    }
                    break;
                }
            }
            return result;

        }

        /// <summary>
        /// Schema errors from clsXsdValidate are only logged and loading continues regardless;
        /// Filename is then set to the full path passed in.
        /// </summary>
        public static T FactoryLoadFromFile<T>(string filename)
            where T : clsDataFileBase
        {
            T result = default(T);

            // Bugüberwachung
            PWUtil5.PWDebug.ShowData(0, "BEGIN READ FILE <" + filename + ">");

            // Schema validieren-SchemaValidaton, Consistancy
            List<string> errors = clsXsdValidate.FactoryValidateXmlFile<T>(filename);
            foreach (string error in errors)
            {
                PWDebug.ShowData(0, error);
            }

            XmlDocument xmldoc;

            // Any load or deserialization failure is logged and rethrown, and the DONE message is
            // logged in both cases.
            try
            {
                xmldoc = new XmlDocument();
                xmldoc.Load(filename);
                result = FactoryLoadFromFile<T>(xmldoc);
                result.Filename = filename;
            }
            catch (Exception localexception)
            {
                PWUtil5.PWDebug.ShowData(localexception);
                throw localexception;
            }
            finally
            {
                PWUtil5.PWDebug.ShowData(0, "DONE READ FILE <" + filename + ">");
            }

            return result;
        }

        /// <summary>
        /// Downloads the XML at address, deserializes it, checks the file version and, when a
        /// certificate is given, verifies the signature of the downloaded document; any failure is
        /// logged and rethrown.
        /// </summary>
        public static T FactoryLoadFromServer<T>(string address, clsCertificate certificate = null)
            where T : clsDataFileBase
        {
            T result = default(T);

            PWDebug.ShowData(0, "BEGIN LOAD SERVERDESC <" + address + ">");
            try
            {
                clsHttpRequestResult httpResult = clsHttpHelper.Request(new Uri(address));
                // clsHttpHelper reports failure through its Exception property instead of
                // throwing, so it is thrown here to reach the common catch.
                if (httpResult.Exception != null)
                {
                    throw httpResult.Exception;
                }

                XmlDocument xmldoc = new XmlDocument();
                // Whitespace is kept because an XML signature covers the exact document content,
                // and dropping whitespace could change what VerifyXml checks.
                xmldoc.PreserveWhitespace = true;
                xmldoc.LoadXml(httpResult.Response);
                result = FactoryLoadFromFile<T>(xmldoc);
                // Filename becomes the text after the last slash of the address.
                result.Filename = System.IO.Path.GetFileName(address);

                // A file without a FileVersion attribute keeps the constructor default "1" and
                // passes this check.
                if (result.FileVersion != CFILEVERSION)
                {
                    throw new Exception("File <" + address + "> could not be loaded. " + "Error: Invalid FileVersion (Expected: " + CFILEVERSION + " Found: " + result.FileVersion + ")");
                }

                // Digitale Signatur überprüfen
                if (certificate != null)
                {
                    // Verification runs on the same XmlDocument that was deserialized, and only
                    // after the version check passed.
                    clsXmlSign xmlSign = new clsXmlSign(certificate);
                    Exception localexception = xmlSign.VerifyXml(xmldoc);
                    if (localexception != null)
                    {
                        throw localexception;
                    }
                }
            }
            catch (Exception localexception)
            {
                PWDebug.ShowData(localexception);
                throw localexception;
            }
            finally
            {
                PWDebug.ShowData(0, "DONE LOAD SERVERDESC <" + address + ">");
            }

            return result;
        }

        // Funktion lädt "DataFile" für alle "DataItem"
        //DataItem.GetItem<clsDataItemFile>() ist kein Hinderungsgrund, der angegebene File kann dennoch nicht geladen werden
        //==> auf Fehlerfreiheit prüfen
        //==> auf Download überprüfen .Hash
        // Fehlerhafte Files können vom DataItem entfernt werden ==> deletetitemswithrror
        public static void FactoryLoadSubStructureFromServer<DataItem, DataFile>(clsDataItemBase file, IQuaneVelWindow1 wnd = null, float progress = 0, float progressrange = 100, bool deletetitemswitherror = true, clsCertificate certificate = null)
            where DataItem : clsDataItemBase
            where DataFile : clsDataFileBase
        {
            // Error from the container's certificate; when it is set, it becomes the starting
            // error of every item, so no item is downloaded.
            Exception error = null;

            // alle Updateinfos holen
            System.Collections.Generic.IList<DataItem> list = file.GetItems<DataItem>();

            // A server container supplies its own certificate, which replaces the certificate
            // argument for the downloads that follow.
            if (file is clsDataItemServer)
            {
                clsDataItemServer tmpdataitemserver = file as clsDataItemServer;
                certificate = new clsCertificate(tmpdataitemserver.Certificate);
                if (certificate.Exception != null)
                {
                    error = certificate.Exception;
                }
            }
            //load installInfos from URL
            foreach (DataItem dataitem in list)
            {
                DataFile currentsource = default(DataFile);

                // Each item starts from the container error; a server item then loads its own
                // certificate, which is used for its download.
                Exception itemerror = error;
                // Zertifikat aus der Datei holen
                if (itemerror == null && dataitem is clsDataItemServer)
                {
                    clsDataItemServer tmpdataitemserver = dataitem as clsDataItemServer;
                    certificate = new clsCertificate(tmpdataitemserver.Certificate);
                    if (certificate.Exception != null)
                    {
                        itemerror = certificate.Exception;
                    }
                }

                // Als Download Datei ist ausebeites verlinkt
                // ===> Download der Datei
                if (itemerror == null)
                {
                    try
                    {
                        // Any exception in this block, including the user-cancel exception,
                        // becomes the item's error and the loop continues with the next item.
                        clsDataItemFile itemfile = dataitem.GetItem<clsDataItemFile>();

                        // Progressbar aktualisieren
                        if (wnd != null)
                        {
                            Uri uri = new Uri(itemfile.Address);

                            if (progressrange > 0)
                            {
                                // Progress advances one equal slice per item before its download;
                                // for example, start 0, range 100 and 4 items show 25, 50, 75 and
                                // 100, while a range of 0 or less leaves it unchanged.
                                progress = progress + (progressrange / list.Count);
                            }

                            wnd.BeginProgress(progress, "Read information from " + uri.Host, null, null);
                            if (wnd.ProgressCancellationToken.IsCancellationRequested)
                            {
                                throw new PWID.Exceptions.QuaneVelExceptionUserCancel();
                            }
                        }

                        //load installInfo from URL
                        currentsource = FactoryLoadFromServer<DataFile>(itemfile.Address, certificate);

                    }
                    catch (Exception localexception)
                    {
                        itemerror = localexception;
                    }
                }

                // SetException is called for every item, with null when the download succeeded.
                dataitem.GetItem<clsDataItemLocalState>().SetException(itemerror);

                if (itemerror == null)
                {
                    // Datei onehandler ==> Dateneinträge in eigenes DataItem anbietet
                    foreach (clsDataItemBase item in currentsource.ItemList)
                    {
                        // Items of the downloaded file are attached to the item that referenced
                        // it, building the substructure.
                        dataitem.AddItem(item);
                    }
                }
                else
                {
                    // fehlerhafte Einträge aus Sourcelist entfernen
                    PWDebug.ShowData(1, "Item <" + dataitem.GetItem<clsDataItemFile>().Address + "> Error: " + itemerror.Message);
                    // With deletetitemswitherror set, a failed item is removed from the container
                    // after its error is logged.
                    if (deletetitemswitherror)
                    {
                        file.DeleteItem(dataitem);
                    }
                }
            }
        }
    }
}
