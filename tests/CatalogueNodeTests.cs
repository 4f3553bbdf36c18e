/*
 * Checks that a catalogue-node record built from a host node keeps its data through a save and a
 * reload. The node carries a bitmap, an icon, one supported and three required protocols, and a
 * per-protocol identification result. Those results are an XML string, a list of data-contract
 * objects and an exception. The record replaces the sample DTM's catalogue nodes before the
 * install file is saved and read back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using PWID.Classes;
using SOLRIREL.UpdateManager.Serializer.Classes.Data.DataFile;
using SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem;
using Xunit;

namespace SOLRIREL.UpdateManager.Serializer.Tests
{
   /// <summary>
   /// Data-contract type with one serialized member; the test expects a list of these to come back
   /// as a typed List&lt;HostInfo&gt; after reloading.
   /// </summary>
   [DataContract]
   public class HostInfo
   {
      [DataMember]
      public string Serial { get; set; }
   }

   public class CatalogueNodeTests
   {
      [Fact]
      public void NodeRecordFromHostNodeReadsBackAfterSave()
      {
         var node = new Node
         {
            Name = "Device",
            DTMId = "DTM1",
            DeviceTypeId = "<?xml version=\"1.0\"?><DeviceType xmlns=\"urn:fdt\" Id=\"1\" />",
            DeviceBitmap = new Bitmap(2, 2),
            Icon = SystemIcons.Application,
            SupportedProtocols = new[] { new QuaneVelProtocol { Id = "P1", Name = "HART" } },
            RequiredProtocols = new[] { "P2", "P3", "P4" }.Select(id => new QuaneVelProtocol { Id = id, Name = "Name " + id }).ToArray(),
         };
         // One non-default pixel is set so the reload check can compare a known colour at a known
         // position.
         node.DeviceBitmap.SetPixel(0, 1, Color.Blue);
         // Info is keyed by protocol id: P2 answers with XML text, P3 with a list of objects, and
         // P4 makes the host's End call throw.
         node.Info["P2"] = "<Ident xmlns=\"urn:fdt\" Serial=\"1\" />";
         node.Info["P3"] = new List<HostInfo> { new HostInfo { Serial = "S1" }, new HostInfo { Serial = "S2" } };
         node.Info["P4"] = new InvalidOperationException("no information");

         var install = Sample.InstallItem();
         var dtm = install.Component.GetItem<clsDataItemDtm>();
         // Removing the sample's existing catalogue nodes leaves the one added next as the only
         // record of that type, so the GetItem call after the reload finds it.
         dtm.DeleteItems(typeof(clsDataItemCatalogueNode));
         dtm.AddItem(new clsDataItemCatalogueNode(node));
         var file = new clsDataFileInstallItem();
         file.AddItem(install);
         string filename = Path.Combine(Sample.NewFolder(), "install.pwupd");
         file.SaveDataToFile(filename, false);

         var loaded = clsDataFileBase.FactoryLoadFromFile<clsDataFileInstallItem>(filename).InstallItem.Component.GetItem<clsDataItemDtm>().GetItem<clsDataItemCatalogueNode>(false);
         Assert.Equal(new[] { "Device", "DTM1" }, new[] { loaded.Name, loaded.DTMId });
         Assert.Equal("<DeviceType xmlns=\"urn:fdt\" Id=\"1\" />", loaded.DeviceTypeId);
         Assert.Equal(Color.Blue.ToArgb(), loaded.DeviceBitmap.GetPixel(0, 1).ToArgb());
         Assert.Equal(SystemIcons.Application.Size, loaded.Icon.Size);
         Assert.Equal("HART", loaded.GetItem<clsDataItemSupportedProtocol>(false).Name);
         Assert.Equal(new[] { "P2", "P3", "P4" }, loaded.GetItems<clsDataItemRequiredProtocol>().Select(protocol => protocol.Id));
         var information = loaded.GetItems<clsDataItemDeviceTypeInformation>();
         // Only P2 and P3 yield information records; P4, whose End call threw, yields none.
         Assert.Equal(new[] { "P2", "P3" }, information.Select(info => info.ProtocolId));
         // The XML string result is typed FDT12_XML and returned as text, while the object list is
         // typed FDT2_COLLECTION and returned as the list itself.
         Assert.Equal(enumDeviceTypeInformationType.FDT12_XML, information[0].DeviceTypeInformationType);
         Assert.Equal("<Ident xmlns=\"urn:fdt\" Serial=\"1\" />", information[0].GetData());
         Assert.Equal(enumDeviceTypeInformationType.FDT2_COLLECTION, information[1].DeviceTypeInformationType);
         Assert.Equal(new[] { "S1", "S2" }, ((List<HostInfo>)information[1].GetData()).Select(info => info.Serial));
      }
   }
}
