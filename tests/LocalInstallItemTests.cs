/*
 * Covers the local install item and the local state. Download progress is computed from the file
 * size in the cache folder. Error and state changes follow set rules, and the item is saved to the
 * cache as its id plus ".pwupd". Statics.LocalCachePath is shared static state: the first test
 * sets it to a new folder and resets it to null at the end.
 */
using System;
using System.IO;
using PWID.Enumerations;
using SOLRIREL.UpdateManager.Serializer.Classes.Data.DataFile;
using SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem;
using Xunit;

namespace SOLRIREL.UpdateManager.Serializer.Tests
{
   public class LocalInstallItemTests
   {
      [Fact]
      public void LocalInstallItemTracksItsDownloadAndIsSavedInTheCache()
      {
         Statics.LocalCachePath = Sample.NewFolder();
         var item = new clsDataItemLocalInstallItem { Id = "abc", Caption = "Package" };
         // 2048 is the expected file size; until the file exists in the cache folder the
         // downloaded size is 0.
         item.SetLocalFile("setup.zip", 2048);
         Assert.Equal(0, item.DonwloadSize);
         File.WriteAllBytes(Path.Combine(Statics.LocalCachePath, "setup.zip"), new byte[512]);
         // With 512 of 2048 bytes present, progress is 512 / 2048 × 100 = 25 percent.
         Assert.Equal(512, item.DonwloadSize);
         Assert.Equal(25f, item.Progress);

         // Setting an error marks it pending and stamps ErrorDate.
         item.Error = "broken";
         Assert.True(item.IsErrorPending);
         Assert.NotNull(item.ErrorDate);
         // Setting a state with false keeps the error; the next call with the default clears it to
         // "" and ErrorDate to null.
         item.SetState(QuaneVelEnumUpdateInfoDownloadState.DOWNLOADING, false);
         Assert.Equal("broken", item.Error);
         item.SetState(QuaneVelEnumUpdateInfoDownloadState.DOWNLOADED);
         Assert.Equal("", item.Error);
         Assert.Null(item.ErrorDate);
         item.Error = "again";
         // The state is already DOWNLOADED, so setting it again keeps the new error.
         item.SetState(QuaneVelEnumUpdateInfoDownloadState.DOWNLOADED);
         Assert.Equal("again", item.Error);
         item.ErrorDate = new DateTime(2020, 1, 2, 3, 4, 5);

         // The save writes abc.pwupd in the cache folder; the reload compares every field, with
         // the size as a long.
         item.SaveChanges();
         var loaded = clsDataFileBase.FactoryLoadFromFile<clsDataFileLocalInstallItem>(Path.Combine(Statics.LocalCachePath, "abc.pwupd")).GetItem<clsDataItemLocalInstallItem>(false);
         Assert.Equal(new object[] { "abc", "Package", "setup.zip", 2048L, QuaneVelEnumUpdateInfoDownloadState.DOWNLOADED, "again", item.ErrorDate },
            new object[] { loaded.Id, loaded.Caption, loaded.LocalFile, loaded.LocalFileSize, loaded.State, loaded.Error, loaded.ErrorDate });

         // Without a cache path, progress falls back to 0.
         Statics.LocalCachePath = null;
         Assert.Equal(0f, item.Progress);
      }

      [Fact]
      public void LocalStateRecordsTheLastError()
      {
         var state = new clsDataItemLocalState();
         // The exception's message becomes LastError and LastUpdate is stamped; passing null
         // resets LastError to "".
         state.SetException(new Exception("refused"));
         Assert.Equal("refused", state.LastError);
         Assert.NotNull(state.LastUpdate);
         state.SetException(null);
         Assert.Equal("", state.LastError);
      }
   }
}
