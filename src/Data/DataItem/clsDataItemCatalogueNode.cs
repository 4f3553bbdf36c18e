/*
 * XML-serializable data items that hold a catalogue node together with its protocols and device
 * type information. The catalogue node constructor copies the scalar fields of an
 * IQuaneVelCatalogueNode and adds one child item for each supported and required protocol. When
 * the source also implements IQuaneVelCatalogueNodeInfo, it asks for identification information
 * for each required protocol and keeps any result as a device type information item. Bitmap and
 * Icon values are ignored by XmlSerializer and travel through byte-array shadow properties. Device
 * type information keeps either plain XML text or a DataContractSerializer rendering, plus the
 * assembly-qualified type names that GetData needs to read it back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.ComponentModel;
using System.Xml.Serialization;
using System.Drawing;
using System.Runtime.Serialization;
using PWID.Classes;
using PWID.Interfaces;
using PWUtil5;

namespace SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem
{
   [XmlRootAttribute(ElementName = "CATALOGUENODE")]
   public class clsDataItemCatalogueNode : clsDataItemBase
   {
      public const string CELEMENT_NAME = "CATALOGUENODE";

      /// <summary>
      /// Built once in the static constructor and handed to every instance through the base
      /// constructor; its keys match the CELEMENT_NAME constants of the three child item classes.
      /// </summary>
      private static Dictionary<string, clsSupportedType> m_SupportedTypeList;

      static clsDataItemCatalogueNode()
      {
         m_SupportedTypeList = new Dictionary<string,clsSupportedType>();
         m_SupportedTypeList.Add("REQUIREDPROTOCOL", new clsSupportedType(typeof(clsDataItemRequiredProtocol)));
         m_SupportedTypeList.Add("SUPPORTEDPROTOCOL", new clsSupportedType(typeof(clsDataItemSupportedProtocol)));
         m_SupportedTypeList.Add("DEVICETYPEINFORMATION", new clsSupportedType(typeof(clsDataItemDeviceTypeInformation)));
      }

      public clsDataItemCatalogueNode() : base(m_SupportedTypeList)
      {
         // DeviceTypeId carries XmlIgnore, so XmlSerializer skips the property; it is registered
         // here as a raw property under the element name DEVICETYPEID instead.
         this.AddRawProperty("DeviceTypeId","DEVICETYPEID","DeviceTypeId");
         // ProgId and DtmRootPath have no DefaultValue attribute, so they start as empty strings
         // rather than null.
         ProgId = "";
         DtmRootPath = "";
      }

      /// <summary>
      /// this() runs first, so the child type list and the DeviceTypeId raw property are in place
      /// before any AddItem call below.
      /// </summary>
      public clsDataItemCatalogueNode(IQuaneVelCatalogueNode catnod): this()
      {
         this.Description = catnod.Description;
         this.DeviceBitmap = catnod.DeviceBitmap;
         this.DeviceTypeId = clsDataItemBase.GetXmlStartElement(catnod.DeviceTypeId);
         this.DeviceTypeVersion = catnod.DeviceTypeVersion;
         this.DeviceTypeVersionDate = catnod.DeviceTypeVersionDate;
         this.DTMVersion = catnod.DTMVersion;
         this.DTMVersionDate = catnod.DTMVersionDate;
         this.DTMId = catnod.DTMId;
         this.Group = catnod.Group;
         this.Icon = catnod.Icon;
         this.Name = catnod.Name;
         this.ProgId = catnod.ProgId;
         this.DtmRootPath = catnod.DtmRootPath;
         this.SpecVersion = catnod.SpecVersion;
         this.Vendor = catnod.Vendor;

         // Each protocol becomes its own child item that wraps the protocol's Id and Name.
         foreach( QuaneVelProtocol protocol in catnod.SupportedProtocols)
         {
            this.AddItem(new clsDataItemSupportedProtocol(protocol));
         }

         foreach (QuaneVelProtocol protocol in catnod.RequiredProtocols)
         {
            this.AddItem(new clsDataItemRequiredProtocol(protocol));
         }

         // Identification information is optional: only sources that also implement
         // IQuaneVelCatalogueNodeInfo are queried, once per required protocol and never for
         // supported ones.
         IQuaneVelCatalogueNodeInfo catnodinfo = catnod as IQuaneVelCatalogueNodeInfo;
         if (catnodinfo != null)
         {
            foreach (QuaneVelProtocol protocol in catnod.RequiredProtocols)
            {
               // The begin/end pair is called back to back with no callback or state; a freshly
               // generated GUID from clsGuid.GetGuid(false) is the first argument of each call.
               IAsyncResult pResult = catnodinfo.BeginGetIdentificationInformation(PWUtil5.clsGuid.GetGuid(false), protocol.Id, null, null);
               object pInfo = null;
               // A null IAsyncResult, or an exception from End that is only logged at verbose
               // level, leaves pInfo null, and that protocol then gets no device type information
               // item.
               if( pResult != null)
               {
                  try
                  {
                     pInfo = catnodinfo.EndGetIdentificationInformation(pResult);
                  }
                  catch (Exception ex)
                  {
                     PWDebug.ShowData(enumDebugLevel.DEBUGLEVEL_VERBOSE, "GetIdentificationInformation Exception: " + ex.Message);
                  }
               }

               if (pInfo != null)
               {
                  this.AddItem(new clsDataItemDeviceTypeInformation(protocol.Id, pInfo));
               }
            }
         }

      }



      [XmlAttribute]
      [DefaultValue("")]
      public String Name { get; set; }

      [DefaultValue("")]
      [XmlAttribute]
      public string DTMId { get; set; }

      [XmlAttribute]
      [DefaultValue("")]
      public String Description { get; set; }

      /// <summary>
      /// XmlSerializer skips the Bitmap itself; it is written and read as BMP bytes through
      /// DeviceBitmapSerialized.
      /// </summary>
      [XmlIgnore]
      [DefaultValue(null)]
      public Bitmap DeviceBitmap { get; set; }

      /// <summary>
      /// Shadow property for the DEVICEBITMAP element, hidden from designers and IntelliSense; a
      /// null value in either direction means there is no bitmap.
      /// </summary>
      [XmlElement("DEVICEBITMAP")]
      [Browsable(false)]
      [EditorBrowsable(EditorBrowsableState.Never)] 
      public byte[] DeviceBitmapSerialized
      {
         get
         {
            if (this.DeviceBitmap == null)
               return null;
            using (MemoryStream ms = new MemoryStream())
            {
               this.DeviceBitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
               return ms.ToArray();
            }
         }
         set
         {
            if (value == null)
            {
               this.DeviceBitmap = null;
               return;
            }
            // GDI+ reads from the stream for the Bitmap's lifetime, so the stream stays open.
            MemoryStream ms = new MemoryStream(value);
            this.DeviceBitmap = new Bitmap(ms);
         }
      }


      [XmlElement("DEVICETYPEID")]
      [XmlIgnore]
      public String DeviceTypeId { get; set; }

      [DefaultValue("")]
      [XmlAttribute]
      public String DeviceTypeVersion { get; set; }

      [DefaultValue("")]
      [XmlAttribute]
      public String DeviceTypeVersionDate { get; set; }

      [DefaultValue("")]
      [XmlAttribute]
      public String DTMVersion { get; set; }

      [DefaultValue("")]
      [XmlAttribute]
      public String DTMVersionDate { get; set; }

      [XmlAttribute]
      [DefaultValue("")]
      public String Group { get; set; }

      /// <summary>
      /// XmlSerializer skips the Icon itself; it is written through IconSerialized under ICON and
      /// read from either ICON or the older Icon element.
      /// </summary>
      [XmlIgnore]
      [DefaultValue(null)]
      public Icon Icon { get; set; }

      /// <summary>
      /// The getter always returns null, so an Icon element is never written, but when one is
      /// present on input the setter still loads it into Icon.
      /// </summary>
      [Browsable(false)]
      [EditorBrowsable(EditorBrowsableState.Never)] 
      [XmlElement("Icon")]
      public byte[] IconSerializedOld
      {
         get
         {
            return null;
         }
         set
         {
            if (value == null)
            {
               this.Icon = null;
               return;
            }
            using (MemoryStream ms = new MemoryStream(value))
            {
               this.Icon = new Icon(ms);
            }
         }
      }


      [Browsable(false)]
      [XmlElement("ICON")]
      [EditorBrowsable(EditorBrowsableState.Never)] 
      public byte[] IconSerialized
      {
         get
         {
            if (this.Icon == null)
               return null;
            using (MemoryStream ms = new MemoryStream())
            {
               // Icon.Save writes the icon in its own icon format, whereas the bitmap is saved as
               // BMP.
               this.Icon.Save(ms);
               return ms.ToArray();
            }
         }
         set
         {
            if (value == null)
            {
               this.Icon = null;
               return;
            }
            using (MemoryStream ms = new MemoryStream(value))
            {
               this.Icon = new Icon(ms);
            }
         }
      }


      [XmlAttribute]
      public String ProgId { get; set; }

      [XmlAttribute]
      public String DtmRootPath { get; set; }

      [XmlAttribute]
      [DefaultValue("")]
      public String SpecVersion { get; set; }
      
      [XmlAttribute]
      [DefaultValue("")]
      public String Vendor { get; set; }
   }


   /// <summary>
   /// Protocol Id and Name. The supported and required subclasses differ only in their root element
   /// name and CELEMENT_NAME, and that difference is what keeps the two protocol lists apart in the
   /// catalogue node.
   /// </summary>
   [XmlRootAttribute(ElementName="PROTOCOL")]
   public class clsDataItemProtocol: clsDataItemBase
   {
      public const string CELEMENT_NAME = "PROTOCOL";

      public clsDataItemProtocol()
      {
      }

      public clsDataItemProtocol(QuaneVelProtocol prot):this()
      {
         this.Id = prot.Id;
         this.Name = prot.Name;
      }

      [DefaultValue("")]
      [XmlAttribute]
      public String Id { get; set; }

      [DefaultValue("")]
      [XmlAttribute]
      public String Name { get; set; }
   }

   [XmlRootAttribute(ElementName = "SUPPORTEDPROTOCOL")]
   public class clsDataItemSupportedProtocol : clsDataItemProtocol
   {
      public new const string CELEMENT_NAME = "SUPPORTEDPROTOCOL";

      public clsDataItemSupportedProtocol():base()
      {
      }

      public clsDataItemSupportedProtocol(QuaneVelProtocol prot): base(prot)
      {
      }
   }

   [XmlRootAttribute(ElementName = "REQUIREDPROTOCOL")]
   public class clsDataItemRequiredProtocol : clsDataItemProtocol
   {
      public new const string CELEMENT_NAME = "REQUIREDPROTOCOL";

      public clsDataItemRequiredProtocol() : base()
      {
      }

      public clsDataItemRequiredProtocol( QuaneVelProtocol prot):base(prot)
      {
      }
   }

   [XmlRootAttribute(ElementName = "DEVICETYPEINFORMATION")]
   public class clsDataItemDeviceTypeInformation : clsDataItemBase
   {
      public new const string CELEMENT_NAME = "DEVICETYPEINFORMATION";

      public clsDataItemDeviceTypeInformation()
      {
         this.AddRawProperty("Data", null, null); 
         // Starts as UNKNOWN, so GetData returns null until the typed constructor sets a format.
         this.DeviceTypeInformationType = enumDeviceTypeInformationType.UNKNOWN;

      }

      /// <summary>
      /// A string payload is kept as FDT12_XML text. Any other non-null object is serialized as
      /// FDT2_COLLECTION. A null payload leaves the type UNKNOWN and Data unset.
      /// </summary>
      public clsDataItemDeviceTypeInformation(string protocolid, object data) : this()
      {
         this.ProtocolId = protocolid;

         if( data != null)
         {
            if(data is string)
            {
               this.DeviceTypeInformationType = enumDeviceTypeInformationType.FDT12_XML;
               this.Data = clsDataItemBase.GetXmlStartElement((string)data);
            }
            else
            {
               string  pDCText = null;
               // Holds the payload's own type first, then each distinct element type if the
               // payload is enumerable. For example, a List<A> holding A, B, A gives [List<A>, A,
               // B], and GetData relies on that first position.
               List<Type> pIt = new List<Type>();
               using (MemoryStream ms = new MemoryStream())
               using (StreamReader sr = new StreamReader(ms))
               {


                  IEnumerable pEn = data as IEnumerable;
                  pIt.Add(data.GetType());
                  if (pEn != null)
                  {
                     foreach (object pO in pEn)
                     {
                        Type pT = pO.GetType();
                        if (!pIt.Contains(pT))
                           pIt.Add(pT);
                     }
                  }

                  //Serialize the data to a string.
                  DataContractSerializer pS = new DataContractSerializer(data.GetType(), pIt);
                  pS.WriteObject(ms, data);
                  // The reader shares the stream that was just written, so the position must go
                  // back to the start before ReadToEnd, or it would return an empty string.
                  ms.Position = 0;
                  pDCText = sr.ReadToEnd();
               }

               this.DeviceTypeInformationType = enumDeviceTypeInformationType.FDT2_COLLECTION;
               this.Data = clsDataItemBase.GetXmlStartElement( pDCText);
               // The names are kept in the same order as pIt, so the payload's own type stays
               // first.
               this.TypeList = new List<string>();

               foreach (Type t in pIt)
               {
                  this.TypeList.Add(t.AssemblyQualifiedName);
               }
            }
         }
      }

      /// <summary>
      /// FDT12_XML returns the XML text; FDT2_COLLECTION reads the collection back from Data with
      /// the stored types; UNKNOWN returns null.
      /// </summary>
      public object GetData()
      {
         object pData = null;

         switch(this.DeviceTypeInformationType)
         {
            case enumDeviceTypeInformationType.FDT12_XML:
               pData = this.Data;
               break;

            case enumDeviceTypeInformationType.FDT2_COLLECTION:
               List<Type> pTypeList = new List<Type>();
               if (this.TypeList != null)
               {
                  foreach (string type in this.TypeList)
                  {
                     // The stored names are assembly-qualified, so Type.GetType also finds the
                     // host's own types.
                     pTypeList.Add(Type.GetType(type));
                  }
               }
               // The first stored type is the object's own, the rest are its known types.
               DataContractSerializer pS = new DataContractSerializer(pTypeList[0], pTypeList.Skip(1));
               // Data is read back as XML text with the type list rebuilt from the stored names.
               using (StringReader sr = new StringReader(this.Data))
               using (System.Xml.XmlReader xr = System.Xml.XmlReader.Create(sr))
               {
                  pData = pS.ReadObject(xr);
               }
               break;
         }

         return pData;
      }


      [DefaultValue("")]
      [XmlAttribute]
      public String ProtocolId { get; set; }

      /// <summary>
      /// There is no DefaultValue, so this attribute is always written, even when the value is
      /// UNKNOWN.
      /// </summary>
      [XmlAttribute]
      public enumDeviceTypeInformationType DeviceTypeInformationType { get; set; }

      /// <summary>
      /// Each name is written as a repeated Type element, and their order matters to GetData.
      /// </summary>
      [XmlElement("Type")] 
      public List<string> TypeList{ get; set; }

      /// <summary>
      /// XmlSerializer skips this property; the parameterless constructor registers it as a raw
      /// property named Data instead.
      /// </summary>
      [XmlIgnore]
      public string Data { get; set; }
   }

   [XmlRootAttribute(ElementName = "CATALOGUEENTRY")]
   public class clsDataItemCatalogueEntry : clsDataItemBase
   {
      public new const string CELEMENT_NAME = "CATALOGUEENTRY";

      /// <summary>
      /// DTM and DeviceName start as empty strings rather than null, so both attributes are written
      /// even when unset.
      /// </summary>
      public clsDataItemCatalogueEntry()
      {
         this.DTM = "";
         this.DeviceName = "";
      }


      [XmlAttribute]
      public string DTM { get; set; }

      [XmlAttribute]
      public string DeviceName { get; set; }
   }


}
