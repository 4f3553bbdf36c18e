/*
 * Round-trips a server fragment through save and load and checks that every value, nested item and
 * image survives. It also checks that elements the loader does not know are written back where
 * they were, and that saving into the local cache needs both a cache path and a file name.
 * ServerFragment builds the nested tree of server, download item and install item that
 * XsdValidateTests reuses. Test parallelization is turned off for the whole assembly, so tests
 * that set the static Statics paths do not run at the same time.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SOLRIREL.UpdateManager.Serializer.Classes.Data.DataFile;
using SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SOLRIREL.UpdateManager.Serializer.Tests
{
   public class SaveLoadTests
   {
      internal static clsDataFileServerFragment ServerFragment()
      {
         var file = new clsDataFileServerFragment { RquiredQuaneVelVersion = "5.0" };
         var server = new clsDataItemServer { Caption = "Main server", Certificate = "MIIB" };
         server.File.Address = "http://127.0.0.1/download.pwupd";
         server.GetItem<clsDataItemText>().Text = "Line 1\r\nLine 2";
         var download = Sample.DownloadItem("Download", "http://127.0.0.1/install.pwupd");
         download.AddItem(Sample.InstallItem());
         server.AddItem(download);
         file.AddItem(server);
         // The root's local state gets an error built from an exception; the load test reads it
         // back as LastError "failed", so the error text is saved as well.
         file.GetItem<clsDataItemLocalState>().SetException(new System.Exception("failed"));
         return file;
      }

      [Fact]
      public void SavedServerFragmentLoadsBackWithEveryValue()
      {
         string filename = Path.Combine(Sample.NewFolder(), "fragment.pwupd");
         ServerFragment().SaveDataToFile(filename, false);

         var file = clsDataFileBase.FactoryLoadFromFile<clsDataFileServerFragment>(filename);
         Assert.Equal("5.0", file.RquiredQuaneVelVersion);
         Assert.Equal("failed", file.GetItem<clsDataItemLocalState>().LastError);
         var server = file.GetItem<clsDataItemServer>(false);
         Assert.Equal("Main server", server.Caption);
         Assert.Equal("MIIB", server.Certificate);
         Assert.Equal("http://127.0.0.1/download.pwupd", server.File.Address);
         Assert.Equal("Line 1\r\nLine 2", server.GetItem<clsDataItemText>().Text);
         var install = server.GetItem<clsDataItemDownloadItem>(false).InstallItem;
         Assert.Equal("Package", install.Caption);
         Assert.Equal(new System.DateTime(2020, 1, 2, 3, 4, 5), install.LastUpdate);
         Assert.Equal("First line\r\nSecond line", install.Description.Text.Text);
         Assert.Equal("1.2.3", install.Version.Version);
         // The date is parsed from the DateString "2020-01-02" set by Sample.InstallItem and
         // compares equal to midnight of that day.
         Assert.Equal(new System.DateTime(2020, 1, 2), install.Version.Date);
         Assert.Equal("Version", install.UpdateCheck.CheckRegKey.Item);
         Assert.Equal(enumCompareType.VERSION, install.UpdateCheck.CheckRegKey.CompareType);
         Assert.Equal("http://127.0.0.1/setup.zip", install.Install.File.Address);
         var dtm = install.Component.GetItem<clsDataItemDtm>(false);
         Assert.Equal(new System.DateTime(2019, 12, 31), dtm.VersionDate);
         var node = dtm.GetItem<clsDataItemCatalogueNode>(false);
         Assert.Equal("<DeviceType Id=\"4711\" xmlns=\"urn:fdt\" />", node.DeviceTypeId);
         // ARGB values are compared because Color equality also compares names, and a pixel read
         // from a bitmap does not carry the name of Color.Red.
         Assert.Equal(Color.Red.ToArgb(), node.DeviceBitmap.GetPixel(1, 1).ToArgb());
         Assert.Equal(SystemIcons.Application.Size, node.Icon.Size);
         Assert.Equal("HART", node.GetItem<clsDataItemSupportedProtocol>(false).Name);
         Assert.Equal("P2", node.GetItem<clsDataItemRequiredProtocol>(false).Id);
         Assert.Equal("P2", node.GetItem<clsDataItemDeviceTypeInformation>(false).ProtocolId);
      }

      [Fact]
      public void ElementsUnknownToThisVersionAreKeptWhereTheyWereBySave()
      {
         string filename = Path.Combine(Sample.NewFolder(), "fragment.pwupd");
         ServerFragment().SaveDataToFile(filename, false);
         var xml = XDocument.Load(filename);
         XNamespace ns = xml.Root.Name.Namespace;
         // NEWROOT goes directly under the root, and FUTURE, with an attribute and a child, goes
         // under the first FILE element. This tests both a top-level and a nested unknown element.
         xml.Root.Add(new XElement(ns + "NEWROOT"));
         xml.Descendants(ns + "FILE").First().Add(new XElement(ns + "FUTURE", new XAttribute("Level", 2), new XElement(ns + "X", "x")));
         xml.Save(filename);

         // Loads the edited file and saves it back over itself, so anything the loader dropped
         // would be missing from the second document.
         clsDataFileBase.FactoryLoadFromFile<clsDataFileServerFragment>(filename).SaveDataToFile(filename, false);
         var saved = XDocument.Load(filename);
         // Joins the sorted local names of all elements with spaces. Order does not matter but
         // counts do, so losing one of two X elements, or gaining one, changes the string.
         Func<XDocument, string> names = doc => string.Join(" ", doc.Descendants().Select(element => element.Name.LocalName).OrderBy(name => name));
         Assert.Equal(names(xml), names(saved));
         Assert.Equal(xml.Root.Name, saved.Descendants(ns + "NEWROOT").Single().Parent.Name);
         Assert.Equal("FILE", saved.Descendants(ns + "FUTURE").Single().Parent.Name.LocalName);
         Assert.Equal("2", saved.Descendants(ns + "FUTURE").Single().Attribute("Level").Value);
      }

      [Fact]
      public void SaveIntoLocalCacheNeedsCachePathAndFileName()
      {
         var file = new clsDataFileServer();
         // With no cache path, saving without a file name fails naming LocalCachePath. Once the
         // path is set, it fails naming Filename. With both set, the file lands at LocalCachePath
         // joined with Filename. The path stays set after the test.
         Statics.LocalCachePath = null;
         Assert.Contains("LocalCachePath", Assert.Throws<FileNotFoundException>(() => file.SaveDataToFile(false)).Message);
         Statics.LocalCachePath = Sample.NewFolder();
         Assert.Contains("Filename", Assert.Throws<FileNotFoundException>(() => file.SaveDataToFile(false)).Message);
         file.Filename = "server.pwupd";
         file.SaveDataToFile(false);
         Assert.NotNull(clsDataFileBase.FactoryLoadFromFile<clsDataFileServer>(Path.Combine(Statics.LocalCachePath, "server.pwupd")));
      }
   }
}
