/*
 * Loads the items of a server list from the server each entry points to. It checks that only
 * correctly signed servers keep their items and that errors land in the local state of each failed
 * item. ServerList builds six entries against one TestServer. The first load fills the servers
 * with download items, and a second pass per server fills each download item with its install
 * item. Window stands in for the host's progress window: it checks the progress text and records
 * each progress value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PWID.Exceptions;
using PWID.Interfaces;
using SOLRIREL.UpdateManager.Serializer.Classes.Data.DataFile;
using SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem;
using Xunit;

namespace SOLRIREL.UpdateManager.Serializer.Tests
{
   public class SubStructureTests
   {
      /// <summary>
      /// The host's progress window, as the host would hand it in.
      /// </summary>
      private class Window : IQuaneVelWindow1
      {
         public readonly List<float> Progress = new List<float>();
         public CancellationToken ProgressCancellationToken { get; set; }

         public void BeginProgress(float progress, string text, string details, object tag)
         {
            // Every progress text must name the address being read, and a TestServer address is
            // always on 127.0.0.1.
            Assert.StartsWith("Read information from 127.0.0.1", text);
            Progress.Add(progress);
         }
      }

      private static string DownloadFile(int n, params string[] addresses)
      {
         var file = new clsDataFileDownloadItem();
         foreach (string address in addresses)
         {
            file.AddItem(Sample.DownloadItem(address, address));
         }
         return Sample.SavedText(file, n);
      }

      /// <summary>
      /// Serves servers A and B, correctly signed, and D, signed with the wrong key; C's file is
      /// missing, E has no certificate and F an unreadable one.
      /// </summary>
      private static clsDataFileServer ServerList(TestServer server)
      {
         string a = server.Address;
         server.Files["a"] = DownloadFile(1, a + "a1", a + "a2");
         server.Files["a1"] = SignTests.InstallFile(1, "1.0");
         server.Files["a2"] = SignTests.InstallFile(1, "2.0");
         server.Files["b"] = DownloadFile(2, a + "b1");
         server.Files["b1"] = SignTests.InstallFile(2, "3.0");
         server.Files["d"] = DownloadFile(2, a + "b1");
         var list = new clsDataFileServer();
         // Each entry is a caption, a certificate selector and a file name. For example, "B2b" is
         // server B, checked with certificate 2 and reading file b; "E0a" has an empty
         // certificate, and "F9a" has the text "no certificate" in its place.
         foreach (var entry in new[] { "A1a", "B2b", "C1c", "D1d", "E0a", "F9a" })
         {
            var item = new clsDataItemServer { Caption = entry.Substring(0, 1) };
            // The digit minus '0' gives the certificate number, so '1' and '2' pick server1 and
            // server2 without their private keys.
            item.Certificate = entry[1] == '0' ? "" : entry[1] == '9' ? "no certificate" : Sample.Certificate(entry[1] - '0', false);
            item.File.Address = a + entry.Substring(2);
            list.AddItem(item);
         }
         return list;
      }

      [Fact]
      public void ServerListGetsTheItemsOfCorrectlySignedServersOnly()
      {
         using (var server = new TestServer())
         {
            var list = ServerList(server);
            // Taken before loading, so indexes 0 to 5 still reach all six entries after the failed
            // ones are removed from the list.
            var servers = list.GetItems<clsDataItemServer>();
            var window = new Window();
            clsDataFileBase.FactoryLoadSubStructureFromServer<clsDataItemServer, clsDataFileDownloadItem>(list, window);
            foreach (var item in list.GetItems<clsDataItemServer>())
            {
               clsDataFileBase.FactoryLoadSubStructureFromServer<clsDataItemDownloadItem, clsDataFileInstallItem>(item);
            }

            Assert.Equal(new[] { "A", "B" }, list.GetItems<clsDataItemServer>().Select(item => item.Caption));
            Assert.Equal(new[] { "1.0", "2.0" }, servers[0].GetItems<clsDataItemDownloadItem>().Select(item => item.InstallItem.Version.Version));
            Assert.Equal("3.0", servers[1].GetItem<clsDataItemDownloadItem>().InstallItem.Version.Version);
            Assert.Equal(new[] { "", "" }, servers.Take(2).Select(item => item.GetItem<clsDataItemLocalState>().LastError));
            Assert.Contains("404", servers[2].GetItem<clsDataItemLocalState>().LastError);
            Assert.Contains("not valid", servers[3].GetItem<clsDataItemLocalState>().LastError);
            Assert.NotEqual("", servers[4].GetItem<clsDataItemLocalState>().LastError);
            Assert.NotEqual("", servers[5].GetItem<clsDataItemLocalState>().LastError);
            Assert.Equal(4, window.Progress.Count);
            // The fourth recorded value is 400/6, about 66.667, which is four sixths of 100 over
            // the six entries, compared to three decimal places.
            Assert.Equal(400f / 6, window.Progress[3], 3);
         }
      }

      [Fact]
      public void CancelledWindowFailsEachItemAndFailedItemsCanBeKept()
      {
         using (var server = new TestServer())
         {
            var list = ServerList(server);
            // The token is created already cancelled, and deletetitemswitherror false keeps the
            // failed entries in the list so their errors can be checked.
            var window = new Window { ProgressCancellationToken = new CancellationToken(true) };
            clsDataFileBase.FactoryLoadSubStructureFromServer<clsDataItemServer, clsDataFileDownloadItem>(list, window, deletetitemswitherror: false);

            var servers = list.GetItems<clsDataItemServer>();
            Assert.Equal(6, servers.Count);
            // Only A to D are checked for the cancel message; E and F are checked only below, for
            // having no download items.
            Assert.All(servers.Take(4), item => Assert.Equal(new QuaneVelExceptionUserCancel().Message, item.GetItem<clsDataItemLocalState>().LastError));
            Assert.All(servers, item => Assert.False(item.IsItemAvailable<clsDataItemDownloadItem>()));
         }
      }
   }
}
