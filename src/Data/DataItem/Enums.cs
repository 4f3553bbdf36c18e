/*
 * Enumerations for platform, install file type, check and compare kinds, yes/no flags, and the
 * format in which device type information is stored.
 */
namespace SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem
{
   public enum enumPlatform
   {
      X86
   }

   public enum enumInstallFileType
   {
      UNKNOWN,
      ZIP,
      EXE,
   }

   public enum enumCheckType
   {
      NONE,
      REGKEY,
      CATALOGUEENTRY
   }

   public enum enumCompareType
   {
      NONE,
      VERSION
   }

   public enum enumYesNo
   {
      NO,
      YES
   }

   public enum enumDeviceTypeInformationType
   {
      UNKNOWN,
      FDT12_XML,
      FDT2_COLLECTION
   }


}
