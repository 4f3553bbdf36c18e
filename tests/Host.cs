/*
 * Test doubles for the host interfaces. Kernel serves as both kernel and catalogue, and tests set
 * its node collection directly. Node is a catalogue node with settable fields that also answers
 * identification requests from its Info dictionary. Begin returns an already completed task
 * holding the stored object. End unwraps that object and throws it when it is an Exception, so End
 * accepts only a result returned by Begin.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using PWID.Classes;
using PWID.Interfaces;

namespace SOLRIREL.UpdateManager.Serializer.Tests
{
   /// <summary>
   /// The host's kernel and catalogue, as the host application would hand them in.
   /// </summary>
   internal class Kernel : IQuaneVelKernel, IQuaneVelCatalogue
   {
      /// <summary>
      /// Returning itself makes Catalogue.Collection the same collection a test assigns on this
      /// object.
      /// </summary>
      public IQuaneVelCatalogue Catalogue { get { return this; } }
      public IEnumerable<IQuaneVelCatalogueNode> Collection { get; set; }
   }

   /// <summary>
   /// A host catalogue node; Info holds each protocol's identification result, an Exception
   /// being thrown by the End call.
   /// </summary>
   internal class Node : IQuaneVelCatalogueNode, IQuaneVelCatalogueNodeInfo
   {
      public string Description { get; set; }
      public string DeviceTypeId { get; set; }
      public string DeviceTypeVersion { get; set; }
      public string DeviceTypeVersionDate { get; set; }
      public string DTMVersion { get; set; }
      public string DTMVersionDate { get; set; }
      public string DTMId { get; set; }
      public string Group { get; set; }
      public string Name { get; set; }
      public string ProgId { get; set; }
      public string DtmRootPath { get; set; }
      public string SpecVersion { get; set; }
      public string Vendor { get; set; }
      public Bitmap DeviceBitmap { get; set; }
      public Icon Icon { get; set; }
      /// <summary>
      /// Protocol lists default to empty arrays, so a node without protocols enumerates as empty
      /// rather than null.
      /// </summary>
      public IEnumerable<QuaneVelProtocol> SupportedProtocols { get; set; } = new QuaneVelProtocol[0];
      public IEnumerable<QuaneVelProtocol> RequiredProtocols { get; set; } = new QuaneVelProtocol[0];
      /// <summary>
      /// A protocol id missing from Info makes Begin throw KeyNotFoundException from the dictionary
      /// indexer.
      /// </summary>
      public Dictionary<string, object> Info = new Dictionary<string, object>();

      /// <summary>
      /// The callback and the state are not used; the task is already complete, so End can be
      /// called at once.
      /// </summary>
      public IAsyncResult BeginGetIdentificationInformation(Guid transactionid, string protocolId, AsyncCallback callback, object state)
      {
         return Task.FromResult(Info[protocolId]);
      }

      public object EndGetIdentificationInformation(IAsyncResult result)
      {
         // The cast holds for results of Begin, which wraps the stored object in a Task<object>.
         object info = ((Task<object>)result).Result;
         if (info is Exception)
         {
            // The stored exception instance itself is thrown, which the catalogue test uses to
            // make one protocol fail.
            throw (Exception)info;
         }
         return info;
      }
   }
}
