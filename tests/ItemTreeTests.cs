/*
 * Covers the item-tree API. Child items of supported types are created on demand by properties,
 * then found and deleted, and unsupported types throw. Lookup by type also matches subclasses,
 * while deletion matches only the exact type. The tests also check the attribute read and write
 * helpers with their defaults, the date parser, and the way clsRawString writes and reads XML
 * markup unchanged.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using SOLRIREL.UpdateManager.Serializer.Classes;
using SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem;
using Xunit;

namespace SOLRIREL.UpdateManager.Serializer.Tests
{
   /// <summary>
   /// After follows Raw so the read-back check also shows that reading Raw stops at its own closing
   /// tag.
   /// </summary>
   public class RawHolder
   {
      public clsRawString Raw;
      public string After;
   }

   public class ItemTreeTests
   {
      [Fact]
      public void ItemsOfSupportedTypesAreAddedFoundAndDeleted()
      {
         var download = new clsDataItemDownloadItem();
         // Before the File property is read there is no file item, and GetItem with false returns
         // null instead of creating one.
         Assert.False(download.IsItemAvailable<clsDataItemFile>());
         Assert.Null(download.GetItem<clsDataItemFile>(false));
         var file = download.File;
         Assert.Same(file, download.GetItem<clsDataItemFile>());
         Assert.True(download.IsItemAvailable<clsDataItemFile>());
         // After the item is deleted, the property creates a new instance rather than returning
         // the old one.
         download.DeleteItem(file);
         Assert.NotSame(file, download.File);

         var first = new clsDataItemText { Id = "1" };
         var second = new clsDataItemText { Id = "2" };
         download.AddItem(first);
         download.AddItem(second);
         // GetItems returns items of a type in the order they were added.
         Assert.Equal(new[] { first, second }, download.GetItems<clsDataItemText>());
         // Passing an id deletes only the items of that type whose Id matches, here "1".
         download.DeleteItems(typeof(clsDataItemText), "1");
         Assert.Equal(new[] { second }, download.GetItems<clsDataItemText>());
         download.DeleteItems(typeof(clsDataItemText));
         Assert.Empty(download.GetItems<clsDataItemText>());

         // The server item type is not supported under a download item, so adding, getting and
         // deleting it each throw a plain Exception.
         Assert.Contains("not supported by class", Assert.Throws<Exception>(() => download.AddItem(new clsDataItemServer())).Message);
         Assert.Throws<Exception>(() => download.GetItem<clsDataItemServer>());
         Assert.Throws<Exception>(() => download.DeleteItems(typeof(clsDataItemServer)));
      }

      [Fact]
      public void SubclassItemsMatchByTypeButAreDeletedByExactType()
      {
         var version = new clsDataItemVersion();
         var date = version.VersionInfoDate;
         // Getting the version-info-version type also returns the date item, so lookup includes
         // subclasses.
         Assert.Same(date, version.GetItem<clsDataItemVersionInfoVersion>(false));
         var info = new clsDataItemVersionInfoVersion();
         version.AddItem(info);
         Assert.Equal(new[] { date, info }, version.GetItems<clsDataItemVersionInfoVersion>());
         // Deleting by the version-info type removes the added item but keeps the date item,
         // because deletion matches the exact type.
         version.DeleteItems(typeof(clsDataItemVersionInfoVersion));
         Assert.Equal(new[] { date }, version.GetItems<clsDataItemVersionInfoVersion>());
      }

      [Fact]
      public void AttributeHelpersReadWriteAndParseDates()
      {
         var doc = new XmlDocument();
         // "1,000" parses as 1000 when read as uint; "-5" read as uint falls back to the default
         // 2; "x" read as int or as yes/no gives the default; "yes" gives YES.
         doc.LoadXml("<E S=\"text\" I=\"12\" U=\"1,000\" L=\"-5\" F=\"1.5\" N=\"x\" Y=\"yes\" D=\"2020-01-02T03:04\" />");
         XmlElement element = doc.DocumentElement;
         Assert.Equal("text", clsDataItemBase.GetAttributeValue(element, "S", "default"));
         Assert.Equal("default", clsDataItemBase.GetAttributeValue(element, "Missing", "default"));
         Assert.Equal(12, clsDataItemBase.GetAttributeValue(element, "I", 0));
         Assert.Equal(7, clsDataItemBase.GetAttributeValue(element, "N", 7));
         Assert.Equal(1000u, clsDataItemBase.GetAttributeValue(element, "U", 0u));
         Assert.Equal(2u, clsDataItemBase.GetAttributeValue(element, "L", 2u));
         Assert.Equal(-5L, clsDataItemBase.GetAttributeValue(element, "L", 0L));
         Assert.Equal(1.5f, clsDataItemBase.GetAttributeValue(element, "F", 0f));
         Assert.Equal(enumYesNo.YES, clsDataItemBase.GetAttributeValue(element, "Y", enumYesNo.NO));
         Assert.Equal(enumYesNo.NO, clsDataItemBase.GetAttributeValue(element, "N", enumYesNo.NO));
         // With a nullable default, a date without seconds still parses, here to 03:04:00.
         Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 0), clsDataItemBase.GetAttributeValue(element, "D", (DateTime?)null));

         Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), clsDataItemBase.ParseDate("2020-01-02T03:04:05"));
         Assert.Equal(new DateTime(2020, 1, 2), clsDataItemBase.ParseDate("2020-01-02"));
         // A time-only string gives that time on today's date: "14:30:00" is today plus 14.5
         // hours.
         Assert.Equal(DateTime.Today.AddHours(14.5), clsDataItemBase.ParseDate("14:30:00"));
         // With a default argument, a space-separated date and time also parses.
         Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), clsDataItemBase.ParseDate("2020-01-02 03:04:05", DateTime.MinValue));
         Assert.Null(clsDataItemBase.ParseDate(null));

         var text = new StringWriter();
         using (var writer = new XmlTextWriter(text))
         {
            writer.WriteStartElement("E");
            // Dates are written as "yyyy-MM-dd HH:mm:ss"; an empty string and the int 0 write no
            // attribute at all, while 3 and 1.5 are written as "3" and "1.5".
            clsDataItemBase.WriteAttributeValue(writer, "D", new DateTime(2020, 1, 2, 3, 4, 5));
            clsDataItemBase.WriteAttributeValue(writer, "S", "");
            clsDataItemBase.WriteAttributeValue(writer, "I", 0);
            clsDataItemBase.WriteAttributeValue(writer, "J", 3);
            clsDataItemBase.WriteAttributeValue(writer, "F", 1.5f);
            writer.WriteEndElement();
         }
         Assert.Equal("<E D=\"2020-01-02 03:04:05\" J=\"3\" F=\"1.5\" />", text.ToString());
      }

      [Fact]
      public void RawStringIsWrittenAndReadUnchanged()
      {
         var serializer = new XmlSerializer(typeof(RawHolder));
         var text = new StringWriter();
         // The raw value is written into the Raw element as markup without escaping, and is read
         // back as the same inner text.
         serializer.Serialize(text, new RawHolder { Raw = new clsRawString { Value = "<a x=\"1\" />b" }, After = "c" });
         Assert.Contains("<Raw><a x=\"1\" />b</Raw>", text.ToString());

         var holder = (RawHolder)serializer.Deserialize(new StringReader(text.ToString()));
         Assert.Equal("<a x=\"1\" />b", holder.Raw.Value);
         Assert.Equal("c", holder.After);
      }
   }
}
