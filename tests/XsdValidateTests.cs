/*
 * Validates saved data files against their XSD schemas through clsXsdValidate, which returns a
 * list of error messages that is empty when the file is valid. It checks that each kind of file
 * saves as valid both unsigned and signed, and that an unknown attribute and an unknown element
 * are each reported once. It also checks that problems outside the schema, such as a wrong
 * namespace, wrong root, missing file or missing schema, come back as messages.
 */
using System.IO;
using PWUtil5;
using SOLRIREL.UpdateManager.Serializer.Classes.Data.DataFile;
using SOLRIREL.UpdateManager.Serializer.Classes.General;
using Xunit;

namespace SOLRIREL.UpdateManager.Serializer.Tests
{
   public class XsdValidateTests
   {
      private static void AssertValid<T>(T file, string folder) where T : clsDataFileBase
      {
         // Saves the same file twice into the folder, first unsigned and then signed with
         // certificate 1, under names like clsDataFileInstallItem-signed.pwupd, so the signature
         // element must also pass the schema.
         foreach (clsCertificate certificate in new[] { null, new clsCertificate(Sample.Certificate(1)) })
         {
            string filename = Path.Combine(folder, typeof(T).Name + (certificate == null ? "" : "-signed") + ".pwupd");
            file.SaveDataToFile(filename, false, certificate);
            Assert.Empty(clsXsdValidate.FactoryValidateXmlFile<T>(filename));
         }
      }

      [Fact]
      public void SavedFilesOfEachKindValidate()
      {
         string folder = Sample.NewFolder();
         AssertValid(SaveLoadTests.ServerFragment(), folder);
         var download = new clsDataFileDownloadItem();
         download.AddItem(Sample.DownloadItem("Download", "http://127.0.0.1/install.pwupd"));
         download.GetItem<Classes.Data.DataItem.clsDataItemDownloadItem>().AddItem(Sample.InstallItem());
         AssertValid(download, folder);
         var install = new clsDataFileInstallItem();
         install.AddItem(Sample.InstallItem());
         AssertValid(install, folder);
      }

      [Fact]
      public void UnknownElementAndAttributeAreReported()
      {
         string filename = Path.Combine(Sample.NewFolder(), "install.pwupd");
         var file = new clsDataFileInstallItem();
         file.AddItem(Sample.InstallItem());
         file.SaveDataToFile(filename, false);
         // Adds one attribute and one child element to INSTALLITEM by text replacement, which must
         // give exactly two schema errors.
         File.WriteAllText(filename, File.ReadAllText(filename).Replace("<INSTALLITEM ", "<INSTALLITEM Unknown=\"1\" ").Replace("</INSTALLITEM>", "<UNKNOWN /></INSTALLITEM>"));

         var errors = clsXsdValidate.FactoryValidateXmlFile<clsDataFileInstallItem>(filename);
         Assert.Equal(2, errors.Count);
         Assert.All(errors, error => Assert.StartsWith("XSD Validation Error (Line: ", error));
         Assert.Contains(errors, error => error.Contains("Unknown"));
         Assert.Contains(errors, error => error.Contains("UNKNOWN"));
      }

      [Fact]
      public void ChecksBesideTheSchemaReportTheirMessages()
      {
         string folder = Sample.NewFolder();
         string filename = Path.Combine(folder, "install.pwupd");
         new clsDataFileInstallItem().SaveDataToFile(filename, false);
         string other = Path.Combine(folder, "other.pwupd");
         File.WriteAllText(other, "<OTHER xmlns=\"urn:pwupdatemanager-install-schema\" />");

         Assert.Empty(clsXsdValidate.FactoryValidateXmlFile<clsDataFileInstallItem>(filename, true));
         // The install file is checked as other kinds: the server file type has no namespace to
         // validate against, and the download type expects its own namespace.
         Assert.Equal(new[] { "No namespace defined for type class." }, clsXsdValidate.FactoryValidateXmlFile<clsDataFileServer>(filename));
         Assert.Contains("Validation namespace not found (Expected: <urn:pwupdatemanager-download-schema> Found: <urn:pwupdatemanager-install-schema>", Assert.Single(clsXsdValidate.FactoryValidateXmlFile<clsDataFileDownloadItem>(filename)));
         // A root element other than PWUPDATEMANAGER is reported; the file may have other errors
         // as well.
         Assert.Contains(clsXsdValidate.FactoryValidateXmlFile<clsDataFileInstallItem>(other), error => error.Contains("Mainelment not found (Expected: <PWUPDATEMANAGER> Found: <OTHER>"));
         Assert.StartsWith("XML-File not found", Assert.Single(clsXsdValidate.FactoryValidateXmlFile<clsDataFileInstallItem>(filename + ".missing")));
         // An empty folder holds no schema file, and null then turns validation off. XsdPath stays
         // null until the next Sample.NewFolder call restores it.
         Statics.XsdPath = folder;
         Assert.Contains("QuaneVelUpdateManager_InstallInfo.xsd> not found", Assert.Single(clsXsdValidate.FactoryValidateXmlFile<clsDataFileInstallItem>(filename)));
         Statics.XsdPath = null;
         Assert.Equal(new[] { "XSD validation not possible (XsdPath not configured)." }, clsXsdValidate.FactoryValidateXmlFile<clsDataFileInstallItem>(filename));
      }
   }
}
