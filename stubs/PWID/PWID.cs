// Stand-in for the QuaneVel host interface assembly PWID: only the members the serializer calls.
// The host application implements the interfaces and hands them in; nothing here implements them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using PWID.Classes;

namespace PWID.Enumerations
{
   public enum QuaneVelEnumUpdateInfoType
   {
      QuaneVel
   }

   public enum QuaneVelEnumUpdateInfoDownloadState
   {
      NONE,
      DOWNLOADING,
      DOWNLOADED,
      INSTALLED
   }

   public enum QuaneVelEnumUpdateInfoInstallState
   {
      NONE,
      NOTINSTALLED,
      INSTALLED_OUTDATED,
      INSTALLED_SAMEVERSION,
      INSTALLED_NEWER
   }
}

namespace PWID.Classes
{
   public class QuaneVelProtocol
   {
      public string Id { get; set; }
      public string Name { get; set; }
   }
}

namespace PWID.Exceptions
{
   public class QuaneVelExceptionUserCancel : Exception
   {
      public QuaneVelExceptionUserCancel()
         : base("Cancelled by user.")
      {
      }
   }
}

namespace PWID.Interfaces
{
   public interface IQuaneVelWindow
   {
      void BeginProgress(float progress, string text, string details, object tag);
   }

   public interface IQuaneVelWindow1 : IQuaneVelWindow
   {
      CancellationToken ProgressCancellationToken { get; }
   }

   public interface IQuaneVelCatalogueNode
   {
      string Description { get; }
      string DeviceTypeId { get; }
      string DeviceTypeVersion { get; }
      string DeviceTypeVersionDate { get; }
      string DTMVersion { get; }
      string DTMVersionDate { get; }
      string DTMId { get; }
      string Group { get; }
      string Name { get; }
      string ProgId { get; }
      string DtmRootPath { get; }
      string SpecVersion { get; }
      string Vendor { get; }
      Bitmap DeviceBitmap { get; }
      Icon Icon { get; }
      IEnumerable<QuaneVelProtocol> SupportedProtocols { get; }
      IEnumerable<QuaneVelProtocol> RequiredProtocols { get; }
   }

   public interface IQuaneVelCatalogueNodeInfo
   {
      IAsyncResult BeginGetIdentificationInformation(Guid transactionid, string protocolId, AsyncCallback callback, object state);
      object EndGetIdentificationInformation(IAsyncResult result);
   }

   public interface IQuaneVelCatalogue
   {
      IEnumerable<IQuaneVelCatalogueNode> Collection { get; }
   }

   public interface IQuaneVelKernel
   {
      IQuaneVelCatalogue Catalogue { get; }
   }
}
