// Stand-in for the QuaneVel assembly PWUtil5 (debug log, XML attribute and small helpers):
// only the members the serializer calls.
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;

namespace PWUtil5
{
   public enum enumDebugLevel
   {
      DEBUGLEVEL_NORMAL,
      DEBUGLEVEL_VERBOSE
   }

   /// <summary>
   /// Debug log: every message becomes one line on System.Diagnostics.Trace.
   /// </summary>
   public static class PWDebug
   {
      public static void AddDescriptorType(Type type, string descriptor)
      {
         Trace.WriteLine("PWDebug: " + type + " = " + descriptor);
      }

      public static void ShowData(int level, string text)
      {
         Trace.WriteLine("PWDebug[" + level + "]: " + text);
      }

      public static void ShowData(enumDebugLevel level, string text)
      {
         ShowData((int)level, text);
      }

      public static void ShowData(Exception exception)
      {
         Trace.WriteLine("PWDebug[EXCEPTION]: " + exception);
      }

      public static void ShowError(object owner, string text)
      {
         Trace.WriteLine("PWDebug[ERROR] " + owner + ": " + text);
      }
   }

   public static class clsXml
   {
      public static string GetAttributeValue(XmlElement element, string name, string defvalue)
      {
         return element.HasAttribute(name) ? element.GetAttribute(name) : defvalue;
      }

      public static int GetAttributeValue(XmlElement element, string name, int defvalue)
      {
         return int.TryParse(GetAttributeValue(element, name, ""), out int result) ? result : defvalue;
      }
   }

   public static class clsGuid
   {
      public static Guid GetGuid(bool unused)
      {
         return Guid.NewGuid();
      }
   }

   public class clsPerformanceTime
   {
      private readonly Stopwatch m_Watch = new Stopwatch();

      public void SetStart()
      {
         m_Watch.Restart();
      }

      public double TimeElapstMS
      {
         get { return m_Watch.Elapsed.TotalMilliseconds; }
      }
   }

   public static class clsFile
   {
      [DllImport("libc", SetLastError = true)]
      private static extern int chmod(string path, uint mode);

      /// <summary>
      /// Lets every user read and write the file (mode 0666 on this host).
      /// </summary>
      public static void AllowAllAccess(string filename)
      {
         chmod(filename, Convert.ToUInt32("666", 8));
      }
   }
}
