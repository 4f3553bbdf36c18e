/*
 * Sends requests through the HTTP helper to a local test server. The server maps paths to content
 * and records the last request's method, content type, body and headers. The tests check method
 * names, custom headers, credentials and request bodies given as strings or XML. They also check
 * that a refused connection and error statuses come back in the result's Exception, and that the
 * request log stops once it is turned off.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml.Linq;
using SOLRIREL.UpdateManager.Serializer.Classes.General;
using Xunit;

namespace SOLRIREL.UpdateManager.Serializer.Tests
{
   public class HttpHelperTests
   {
      [Fact]
      public void RequestsReachTheServerWithMethodContentHeadersAndCredentials()
      {
         using (var server = new TestServer())
         {
            server.Files["page"] = "content";
            var uri = new Uri(server.Address + "page");
            // A non-string header value such as 42 is expected to arrive as its text "42".
            var headers = new Dictionary<string, object> { { "User-Agent", "PWUpdTest" }, { "X-Number", 42 } };
            // The lower-case method "get" is expected to reach the server as "GET".
            var result = clsHttpHelper.Request(uri, "get", null, null, new NetworkCredential("user", "pass"), headers);
            Assert.Equal(HttpStatusCode.OK, result.StatusCode);
            Assert.Equal("content", result.Response);
            Assert.Equal("served", result.HeaderCol["X-Test"]);
            Assert.Equal("GET", server.Method);
            Assert.Equal("PWUpdTest", server.Headers["User-Agent"]);
            Assert.Equal("42", server.Headers["X-Number"]);
            Assert.Equal("Basic dXNlcjpwYXNz", server.Headers["Authorization"]);

            // A HEAD request has no response body, but its response headers are still returned.
            result = clsHttpHelper.Request(uri, "HEAD");
            Assert.Equal("HEAD", server.Method);
            Assert.Equal("served", result.HeaderCol["X-Test"]);

            result = clsHttpHelper.Request(uri, "POST", "text/plain", "body");
            Assert.Equal(new[] { "POST", "text/plain", "body", "content" }, new[] { server.Method, server.ContentType, server.Body, result.Response });
            // An XElement is sent as text/xml containing only the element markup; the XDocument
            // below is sent as its root element alone, "<c />".
            clsHttpHelper.Request(uri, "PUT", new XElement("a", "b"));
            Assert.Equal(new[] { "PUT", "text/xml", "<a>b</a>" }, new[] { server.Method, server.ContentType, server.Body });
            clsHttpHelper.Request(uri, "POST", new XDocument(new XElement("c")));
            Assert.Equal("<c />", server.Body);
            // A POST without content sends an empty body and still receives the page content.
            result = clsHttpHelper.Request(uri, "POST");
            Assert.Equal(new[] { "POST", "", "content" }, new[] { server.Method, server.Body, result.Response });
         }
      }

      [Fact]
      public void RefusedConnectionAndErrorStatusComeBackAsException()
      {
         // Nothing listens on a free port, so the connection is refused: the result holds a
         // WebException and no status code. A missing path on the running server returns an error
         // whose message contains 404, for both GET and POST.
         var refused = new Uri("http://127.0.0.1:" + TestServer.FreePort() + "/");
         foreach (string method in new[] { "GET", "POST" })
         {
            var result = clsHttpHelper.Request(refused, method, null, "x");
            Assert.IsType<WebException>(result.Exception);
            Assert.Null(result.StatusCode);
            using (var server = new TestServer())
            {
               Assert.Contains("404", clsHttpHelper.Request(new Uri(server.Address + "missing"), method, null, "x").Exception.Message);
            }
         }
      }

      [Fact]
      public void RequestLogIsWrittenUntilSetToEmpty()
      {
         string log = Path.Combine(Sample.NewFolder(), "http.log");
         using (var server = new TestServer())
         {
            server.Files["page"] = "content";
            var uri = new Uri(server.Address + "page");
            // The log is written from SetLogWriter(path) until SetLogWriter("") turns it off; the
            // HEAD request and the "after" note fall after that point.
            clsHttpHelper.SetLogWriter(log);
            clsHttpHelper.Request(uri);
            clsHttpHelper.Request(uri, "POST", "text/plain", "body");
            clsHttpHelper.WriteLog("note");
            clsHttpHelper.SetLogWriter("");
            clsHttpHelper.Request(uri, "HEAD");
            clsHttpHelper.WriteLog("after");
         }

         string text = File.ReadAllText(log);
         Assert.Contains("## URL       : http://127.0.0.1", text);
         // Each logged request shows the URL, the method, the request body after the REQUEST
         // marker and the response between the RESPONSE and END markers, with lines ending in
         // "\n".
         Assert.Contains("## RESPONSE  :\ncontent\n## END", text);
         Assert.Contains(" Method: POST\n## REQUEST : \nbody", text);
         // Ending with "note\n" shows that the manual note was the last entry written and nothing
         // followed it once logging was turned off.
         Assert.EndsWith("note\n", text);
         Assert.DoesNotContain("HEAD", text);
      }
   }
}
