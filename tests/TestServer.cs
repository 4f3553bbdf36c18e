/*
 * Serves the Files texts over HTTP on a free loopback port from a background thread, one request
 * at a time. Unknown paths get a 404, and the method, content type, headers and body of the latest
 * request are kept in public fields. Dispose closes the listener, which ends the serving loop.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SOLRIREL.UpdateManager.Serializer.Tests
{
   /// <summary>
   /// HTTP server on 127.0.0.1 that serves the texts in Files and records the last request.
   /// </summary>
   internal sealed class TestServer : IDisposable
   {
      private readonly HttpListener m_Listener = new HttpListener();
      public readonly Dictionary<string, string> Files = new Dictionary<string, string>();
      public readonly string Address;
      public string Method, ContentType, Body;
      public NameValueCollection Headers;

      internal static int FreePort()
      {
         // Port 0 lets the system pick a free port; the listener is stopped right away and the
         // port number is handed to HttpListener.
         var tcp = new TcpListener(IPAddress.Loopback, 0);
         tcp.Start();
         int port = ((IPEndPoint)tcp.LocalEndpoint).Port;
         tcp.Stop();
         return port;
      }

      public TestServer()
      {
         Address = "http://127.0.0.1:" + FreePort() + "/";
         m_Listener.Prefixes.Add(Address);
         m_Listener.Start();
         new Thread(Serve) { IsBackground = true }.Start();
      }

      private void Serve()
      {
         while (m_Listener.IsListening)
         {
            HttpListenerContext context;
            try
            {
               context = m_Listener.GetContext();
            }
            catch
            {
               // GetContext throws once Dispose closes the listener, and that ends the thread
               // here.
               return;
            }
            Method = context.Request.HttpMethod;
            ContentType = context.Request.ContentType;
            // Copied so the headers stay readable after the request is closed.
            Headers = new NameValueCollection(context.Request.Headers);
            using (var reader = new StreamReader(context.Request.InputStream))
            {
               Body = reader.ReadToEnd();
            }
            string text;
            bool found = Files.TryGetValue(context.Request.Url.AbsolutePath.TrimStart('/'), out text);
            context.Response.StatusCode = found ? 200 : 404;
            context.Response.Headers["X-Test"] = "served";
            byte[] data = Encoding.UTF8.GetBytes(found ? text : "not found");
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
         }
      }

      public void Dispose()
      {
         m_Listener.Close();
      }
   }
}
