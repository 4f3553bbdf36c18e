using System;
using System.Diagnostics;
using System.IO;
using PWUtil5;
using SOLRIREL.UpdateManager.Serializer.Classes.Data.DataFile;
using SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem;
using Xunit;

namespace SOLRIREL.UpdateManager.Serializer.Tests
{
   public class SignTests
   {
      /// <summary>
      /// Saves an install-info file, signed with certificate n where n is not 0, and returns its text.
      /// </summary>
      internal static string InstallFile(string folder, int n, string version = "1.2.3", string fileversion = clsDataFileBase.CFILEVERSION)
      {
         var file = new clsDataFileInstallItem { FileVersion = fileversion };
         file.AddItem(Sample.InstallItem(version));
         string filename = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".pwupd");
         file.SaveDataToFile(filename, false, n == 0 ? null : new clsCertificate(Sample.Certificate(n)));
         return File.ReadAllText(filename);
      }

      [Fact]
      public void SavedFileIsSignedAndLeftToEveryone()
      {
         string filename = Path.Combine(Sample.NewFolder(), "install.pwupd");
         new clsDataFileInstallItem().SaveDataToFile(filename, true, new clsCertificate(Sample.Certificate(1)));
         Assert.Contains("<SignatureValue>", File.ReadAllText(filename));
         var stat = Process.Start(new ProcessStartInfo("stat", "-c %a " + filename) { RedirectStandardOutput = true, UseShellExecute = false });
         Assert.Equal("666", stat.StandardOutput.ReadToEnd().Trim());

         Assert.ThrowsAny<Exception>(() => new clsDataFileInstallItem().SaveDataToFile(filename, false, new clsCertificate(Sample.Certificate(1, false))));
      }

      [Fact]
      public void LoadFromServerChecksFileVersionAndSignature()
      {
         string folder = Sample.NewFolder();
         var certificate = new clsCertificate(Sample.Certificate(1, false));
         using (var server = new TestServer())
         {
            server.Files["signed"] = InstallFile(folder, 1);
            server.Files["changed"] = server.Files["signed"].Replace("1.2.3", "9.9.9");
            server.Files["unsigned"] = InstallFile(folder, 0);
            server.Files["otherkey"] = InstallFile(folder, 2);
            server.Files["version"] = InstallFile(folder, 1, fileversion: "2");

            var file = clsDataFileBase.FactoryLoadFromServer<clsDataFileInstallItem>(server.Address + "signed", certificate);
            Assert.Equal("1.2.3", file.InstallItem.Version.Version);
            Assert.Equal("signed", file.Filename);

            Func<string, string> error = name => Assert.ThrowsAny<Exception>(() => clsDataFileBase.FactoryLoadFromServer<clsDataFileInstallItem>(server.Address + name, certificate)).Message;
            Assert.Contains("not valid", error("changed"));
            Assert.Contains("no signature", error("unsigned"));
            Assert.Contains("not valid", error("otherkey"));
            Assert.Contains("Invalid FileVersion (Expected: 1 Found: 2)", error("version"));
            Assert.Contains("404", error("missing"));
         }
      }
   }
}
