/*
 * Process-wide settings for the local cache folder and the XSD folder; both stay null until they
 * are assigned.
 */
using SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem;
using PWUtil5;

namespace SOLRIREL.UpdateManager.Serializer
{
   public static class Statics
   {
      public static string LocalCachePath;
      public static string XsdPath;

      static Statics()
      {
      }
   }
}
