/*
 * Builds a download-info file holding two download items, each wrapping one install item, and
 * saves it into the folder given as the only argument. It then validates the saved file against
 * the schemas in the Xsd folder beside the executable and prints any errors. Finally it loads the
 * file back and prints each item's caption, vendor, version, install entry and indented
 * description. The schema path is set before the validation call that uses it.
 */
using System;
using System.IO;
using SOLRIREL.UpdateManager.Serializer;
using SOLRIREL.UpdateManager.Serializer.Classes.Data.DataFile;
using SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem;
using SOLRIREL.UpdateManager.Serializer.Classes.General;

/// <summary>
/// Example: saves a download-info file with two download items into the given folder, validates it
/// against the shipped schemas, loads it back and prints its items.
/// </summary>
internal static class Program
{
   private static int Main(string[] args)
   {
      // Anything other than exactly one argument prints the usage line and exits with code 2;
      // success returns 0.
      if (args.Length != 1)
      {
         Console.Error.WriteLine("usage: SOLRIREL.UpdateManager.Serializer.Example.exe FOLDER");
         return 2;
      }
      // Creating a folder that already exists is not an error, so the example can be run again on
      // the same folder.
      Directory.CreateDirectory(args[0]);
      Statics.XsdPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Xsd");

      var file = new clsDataFileDownloadItem();
      file.AddItem(CreateItem("Device DTM", "1.2.0", "Driver for the device.", "http://127.0.0.1/dtm.zip"));
      file.AddItem(CreateItem("Library", "3.0.1", "Shared library\r\nfor all DTMs.", "http://127.0.0.1/library.zip"));
      string filename = Path.Combine(args[0], "download.pwupd");
      file.SaveDataToFile(filename, false);

      // Each validation error is printed on its own line; a valid file prints nothing here.
      foreach (string error in clsXsdValidate.FactoryValidateXmlFile<clsDataFileDownloadItem>(filename))
      {
         Console.WriteLine(error);
      }

      var loaded = clsDataFileBase.FactoryLoadFromFile<clsDataFileDownloadItem>(filename);
      foreach (clsDataItemDownloadItem item in loaded.GetItems<clsDataItemDownloadItem>())
      {
         clsDataItemInstallItem install = item.InstallItem;
         Console.WriteLine(item.Caption + " (" + item.Vendor + ") version " + install.Version.Version + ", " + install.Install);
         // Every line break in the description is followed by two spaces, so a multi-line text
         // such as "Shared library\r\nfor all DTMs." prints as two lines, both indented under the
         // item line.
         Console.WriteLine("  " + install.Description.ToString().Replace("\r\n", "\r\n  "));
      }
      return 0;
   }

   /// <summary>
   /// The download item and its single install item share the caption and the vendor; the
   /// description text, version and file address are set only on the install item, which becomes
   /// the download item's child.
   /// </summary>
   private static clsDataItemDownloadItem CreateItem(string caption, string version, string text, string address)
   {
      var item = new clsDataItemDownloadItem { Caption = caption, Vendor = "Example Vendor" };
      var install = new clsDataItemInstallItem { Caption = caption, Vendor = item.Vendor };
      install.Description.Text.Text = text;
      install.Version.Version = version;
      install.Install.File.Address = address;
      item.AddItem(install);
      return item;
   }
}
