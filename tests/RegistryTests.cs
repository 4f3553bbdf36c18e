/*
 * Writes test values under Software\PWUpdTest in the real registry, including under the
 * machine-wide roots, and does not remove them afterwards. The tests check the install state
 * derived from comparing a registry version with a check value. They read a registry item through
 * each root by its full name, and build the local version text from the registry and from
 * catalogue nodes. They also check the ToString summaries of the sample items.
 */
using System;
using Microsoft.Win32;
using PWID.Enumerations;
using SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem;
using Xunit;

namespace SOLRIREL.UpdateManager.Serializer.Tests
{
   public class RegistryTests
   {
      private const string CKEY = @"Software\PWUpdTest";

      /// <summary>
      /// Stores the installed version as the string value "Version" under the test key in
      /// HKEY_CURRENT_USER.
      /// </summary>
      private static void SetVersion(string version)
      {
         using (RegistryKey key = Registry.CurrentUser.CreateSubKey(CKEY))
         {
            key.SetValue("Version", version);
         }
      }

      [Fact]
      public void InstallStateComparesRegistryVersionWithCheckValue()
      {
         SetVersion("1.2.3");
         var check = Sample.InstallItem().UpdateCheck;
         Func<string, QuaneVelEnumUpdateInfoInstallState> state = value =>
         {
            check.CheckRegKey.Value = value;
            return clsDataItemUpdateCheck.GetInstallState(check);
         };
         // With "1.2.3" in the registry, versions compare by component: "1.10" is higher, so the
         // installed copy is outdated, and "1.2.0" is lower, so it is newer; text that is not a
         // version gives NONE.
         Assert.Equal(QuaneVelEnumUpdateInfoInstallState.INSTALLED_SAMEVERSION, state("1.2.3"));
         Assert.Equal(QuaneVelEnumUpdateInfoInstallState.INSTALLED_OUTDATED, state("1.10"));
         Assert.Equal(QuaneVelEnumUpdateInfoInstallState.INSTALLED_NEWER, state("1.2.0"));
         Assert.Equal(QuaneVelEnumUpdateInfoInstallState.NONE, state("not a version"));
         // A missing registry item means not installed; switching the check type to a catalogue
         // entry gives NONE.
         check.CheckRegKey.Item = "Missing";
         Assert.Equal(QuaneVelEnumUpdateInfoInstallState.NOTINSTALLED, state("1.2.3"));
         check.CheckType = enumCheckType.CATALOGUEENTRY;
         Assert.Equal(QuaneVelEnumUpdateInfoInstallState.NONE, state("1.2.3"));
      }

      [Fact]
      public void RegistryItemIsReadFromEachRoot()
      {
         foreach (RegistryKey root in new[] { Registry.ClassesRoot, Registry.CurrentUser, Registry.LocalMachine, Registry.Users })
         {
            using (RegistryKey key = root.CreateSubKey(CKEY))
            {
               // Each root stores its own name, such as "HKEY_CURRENT_USER", so each read below
               // shows which root it reached.
               key.SetValue("Root", root.Name);
            }
         }
         Func<string, string, object> read = (key, item) => clsDataItemRegKey.TryReadRegistryItem(new clsDataItemRegKey { Key = key + @"\" + CKEY, Item = item }, "default");
         foreach (string root in new[] { "HKEY_CLASSES_ROOT", "HKEY_CURRENT_USER", "HKEY_LOCAL_MACHINE", "HKEY_USERS" })
         {
            Assert.Equal(root, read(root, "Root"));
         }
         // HKEY_CLASSES_ROOT is a merged view that includes HKEY_LOCAL_MACHINE\Software\Classes,
         // so this path finds the value written through the classes root.
         Assert.Equal("HKEY_CLASSES_ROOT", read(@"HKEY_LOCAL_MACHINE\Software\Classes", "Root"));
         // A missing value, a missing key and an unknown root name each return the given default.
         Assert.Equal("default", read("HKEY_CURRENT_USER", "Missing"));
         Assert.Equal("default", read(@"HKEY_CURRENT_USER\Software\PWUpdMissing", "Root"));
         Assert.Equal("default", read("HKEY_INVALID", "Root"));
      }

      [Fact]
      public void InstalledVersionTextComesFromRegistryAndCatalogue()
      {
         SetVersion("1.2.3");
         var install = Sample.InstallItem();
         // Both nodes share the DTM id; only the one named "Device" supplies the version "7.0" and
         // the date "2021-05-06".
         var kernel = new Kernel
         {
            Collection = new[]
            {
               new Node { DTMId = "DTM1", Name = "Other", DTMVersionDate = "1999-01-01" },
               new Node { DTMId = "DTM1", Name = "Device", DTMVersion = "7.0", DTMVersionDate = "2021-05-06" },
            }
         };
         // Version from the registry and date from the catalogue give "1.2.3 / 2021-05-06";
         // without the registry item only the date remains.
         Assert.Equal("1.2.3 / 2021-05-06", clsDataItemVersion.GetLocalVersionInfo(kernel, install.Version));
         install.Version.VersionInfoVersion.RegKey.Item = "Missing";
         Assert.Equal("2021-05-06", clsDataItemVersion.GetLocalVersionInfo(kernel, install.Version));
         install.Version.VersionInfoDate.CheckType = enumCheckType.REGKEY;
         install.Version.VersionInfoDate.RegKey.Key = @"HKEY_CURRENT_USER\" + CKEY;
         install.Version.VersionInfoDate.RegKey.Item = "Version";
         install.Version.VersionInfoVersion.CheckType = enumCheckType.CATALOGUEENTRY;
         install.Version.VersionInfoVersion.CatalogueEntry.DTM = "DTM1";
         install.Version.VersionInfoVersion.CatalogueEntry.DeviceName = "Device";
         // With the sources swapped, the catalogue's "7.0" becomes the version and the registry's
         // "1.2.3" the date.
         Assert.Equal("7.0 / 1.2.3", clsDataItemVersion.GetLocalVersionInfo(kernel, install.Version));

         Assert.Equal("1.2.3 / 2020-01-02 Read installed version from DTM/date from registry", install.Version.ToString());
         var version = Sample.InstallItem(null).Version;
         version.DateString = null;
         version.DeleteItems(typeof(clsDataItemVersionInfoDate));
         // With no date string and no date item, both parts show "-" and the summary names only
         // the version source.
         Assert.Equal("- / - Read installed version from registry", version.ToString());
         // The description summary reports that both parts are defined, then shows the info URL
         // alone, then "-/-" once both are deleted.
         Assert.Equal("<Description> and <Info URL> defined", install.Description.ToString());
         install.Description.DeleteItem(install.Description.Text);
         Assert.Equal("http://127.0.0.1/info.html", install.Description.ToString());
         install.Description.DeleteItem(install.Description.File);
         Assert.Equal("-/-", install.Description.ToString());
         Assert.Equal("http://127.0.0.1/setup.zip", install.Install.ToString());
         Assert.Equal("REGKEY", install.UpdateCheck.ToString());
      }
   }
}
