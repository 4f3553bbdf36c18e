/*
 * Checks signing on save and the checks made when a data file is loaded from a server: the
 * signature is present, it was made with the expected key, the content is unchanged and the file
 * version matches. InstallFile produces the served text of an install item file signed with test
 * certificate n, or unsigned for n = 0.
 */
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
      internal static string InstallFile(int n, string version = "1.2.3", string fileversion = clsDataFileBase.CFILEVERSION)
      {
         var file = new clsDataFileInstallItem { FileVersion = fileversion };
         file.AddItem(Sample.InstallItem(version));
         return Sample.SavedText(file, n);
      }

      [Fact]
      public void SavedFileIsSignedAndLeftToEveryone()
      {
         string filename = Path.Combine(Sample.NewFolder(), "install.pwupd");
         new clsDataFileInstallItem().SaveDataToFile(filename, true, new clsCertificate(Sample.Certificate(1)));
         Assert.Contains("<SignatureValue>", File.ReadAllText(filename));
         // Runs the Unix stat command, so this test needs a host that has it; 666 means read and
         // write for owner, group and others.
         var stat = Process.Start(new ProcessStartInfo("stat", "-c %a " + filename) { RedirectStandardOutput = true, UseShellExecute = false });
         Assert.Equal("666", stat.StandardOutput.ReadToEnd().Trim());

         // A DER-only certificate carries no private key, so saving a signed file with it must
         // fail.
         Assert.ThrowsAny<Exception>(() => new clsDataFileInstallItem().SaveDataToFile(filename, false, new clsCertificate(Sample.Certificate(1, false))));
      }

      [Fact]
      public void LoadFromServerChecksFileVersionAndSignature()
      {
         var certificate = new clsCertificate(Sample.Certificate(1, false));
         using (var server = new TestServer())
         {
            server.Files["signed"] = InstallFile(1);
            // Changes every 1.2.3 in the signed text after signing, including the update check
            // value, so the signature no longer matches the content.
            server.Files["changed"] = server.Files["signed"].Replace("1.2.3", "9.9.9");
            server.Files["unsigned"] = InstallFile(0);
            // This file is signed with certificate 2 but checked against certificate 1, so its
            // signature is rejected just like a changed file.
            server.Files["otherkey"] = InstallFile(2);
            server.Files["version"] = InstallFile(1, fileversion: "2");

            var file = clsDataFileBase.FactoryLoadFromServer<clsDataFileInstallItem>(server.Address + "signed", certificate);
            Assert.Equal("1.2.3", file.InstallItem.Version.Version);
            Assert.Equal("signed", file.Filename);
            Assert.DoesNotContain("Signature", Sample.SavedText(file, 0));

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
