/*
 * Builds the fixtures the tests save: fresh temp folders, test certificates read from the Data
 * folder beside the test binaries, a fully filled install item and a download item. SavedText ties
 * these together. It saves any data file into a new folder, optionally signed, and returns the
 * text so tests can serve it from TestServer or compare it. NewFolder also resets the static XSD
 * path, so validation is set up again at the start of each test that asks for a folder.
 */
using System;
using System.Drawing;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using PWID.Classes;
using PWUtil5;
using SOLRIREL.UpdateManager.Serializer.Classes.Data.DataFile;
using SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem;

namespace SOLRIREL.UpdateManager.Serializer.Tests
{
   /// <summary>
   /// Builds the files the tests save, with every item kind filled in.
   /// </summary>
   internal static class Sample
   {
      internal static string NewFolder()
      {
         // The GUID in "N" format is 32 hex digits without hyphens, so each call gets its own
         // folder under the temp path and tests do not share files.
         string folder = Path.Combine(Path.GetTempPath(), "pwupd-" + Guid.NewGuid().ToString("N"));
         Directory.CreateDirectory(folder);
         // Resets the global schema folder on each call; XsdValidateTests points it elsewhere or
         // to null, and this is what restores it for the next test.
         Statics.XsdPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Xsd");
         return folder;
      }

      /// <summary>
      /// Base64 of test certificate n (1 or 2): PKCS#12 with its private key, or DER without it.
      /// </summary>
      internal static string Certificate(int n, bool privatekey = true)
      {
         byte[] data = File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "server" + n + ".p12"));
         // Without the private key, the PKCS#12 data is opened with an empty password and only its
         // DER RawData is encoded. For example, n = 2 reads Data/server2.p12 and yields the public
         // certificate a reader checks signatures with.
         return Convert.ToBase64String(privatekey ? data : new X509Certificate2(data, "").RawData);
      }

      /// <summary>
      /// Saves the file into a new folder, signed with certificate n where n is not 0, and returns
      /// its text as an update server serves it.
      /// </summary>
      internal static string SavedText(clsDataFileBase file, int n)
      {
         string filename = Path.Combine(NewFolder(), "file.pwupd");
         // n = 0 passes a null certificate and gives an unsigned file; any other n signs with the
         // private key from server{n}.p12.
         file.SaveDataToFile(filename, false, n == 0 ? null : new clsCertificate(Certificate(n)));
         return File.ReadAllText(filename);
      }

      internal static clsDataItemInstallItem InstallItem(string version = "1.2.3")
      {
         var item = new clsDataItemInstallItem { Id = "INST1", Caption = "Package", Vendor = "Vendor", LastUpdate = new DateTime(2020, 1, 2, 3, 4, 5) };
         item.Description.Text.Text = "First line\r\nSecond line";
         item.Description.File.Address = "http://127.0.0.1/info.html";
         // The same version also goes into the update check value below, so InstallItem("2.0")
         // yields a file whose check compares against 2.0 as well.
         item.Version.Version = version;
         item.Version.DateString = "2020-01-02";
         item.Version.VersionInfoVersion.CheckType = enumCheckType.REGKEY;
         item.Version.VersionInfoVersion.RegKey.Key = @"HKEY_CURRENT_USER\Software\PWUpdTest";
         item.Version.VersionInfoVersion.RegKey.Item = "Version";
         item.Version.VersionInfoDate.CheckType = enumCheckType.CATALOGUEENTRY;
         item.Version.VersionInfoDate.CatalogueEntry.DTM = "DTM1";
         item.Version.VersionInfoDate.CatalogueEntry.DeviceName = "Device";
         item.UpdateCheck.CheckType = enumCheckType.REGKEY;
         item.UpdateCheck.CheckRegKey.Key = @"HKEY_CURRENT_USER\Software\PWUpdTest";
         item.UpdateCheck.CheckRegKey.Item = "Version";
         item.UpdateCheck.CheckRegKey.CompareType = enumCompareType.VERSION;
         item.UpdateCheck.CheckRegKey.Value = version;
         item.Install.CmdLine = "/S";
         item.Install.File.Address = "http://127.0.0.1/setup.zip";
         item.Install.File.FileHash = "ABCD";
         var dtm = item.Component.GetItem<clsDataItemDtm>();
         dtm.DTMId = "DTM1";
         dtm.Version = "2.0";
         dtm.VersionDateString = "2019-12-31";
         var node = dtm.GetItem<clsDataItemCatalogueNode>();
         node.Name = "Device";
         node.DeviceTypeId = "<DeviceType Id=\"4711\" xmlns=\"urn:fdt\" />";
         // A 4 by 3 bitmap with one red pixel at (1,1) lets a load test show that image data
         // survives the round trip by reading that pixel back.
         node.DeviceBitmap = new Bitmap(4, 3);
         node.DeviceBitmap.SetPixel(1, 1, Color.Red);
         node.Icon = SystemIcons.Application;
         node.AddItem(new clsDataItemSupportedProtocol(new QuaneVelProtocol { Id = "P1", Name = "HART" }));
         node.AddItem(new clsDataItemRequiredProtocol(new QuaneVelProtocol { Id = "P2", Name = "Profibus" }));
         node.AddItem(new clsDataItemDeviceTypeInformation("P2", "<Ident Serial=\"1\" xmlns=\"urn:fdt\" />"));
         return item;
      }

      internal static clsDataItemDownloadItem DownloadItem(string caption, string address)
      {
         var item = new clsDataItemDownloadItem { Caption = caption, Vendor = "Vendor", LocalFileId = "L1" };
         item.File.Address = address;
         item.GetItem<clsDataItemText>().Text = caption + " text";
         item.GetItem<clsDataItemLocalState>().SetException(null);
         return item;
      }
   }
}
