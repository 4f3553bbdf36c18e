/*
 * Sends single HTTP requests through HttpWebRequest and wraps each outcome in a result that holds
 * either a status code, body and headers, or the exception that ended the call. The XDocument and
 * XElement overloads serialize their content as text/xml and pass it to the string overload. That
 * overload applies headers, Basic credentials and content type, then branches: GET and HEAD read
 * the response directly, and other methods write the body first. An optional log file, opened by
 * SetLogWriter and guarded by a single lock, receives a START/URL/REQUEST block and a RESPONSE/END
 * block for each request. Failures inside the request are caught and returned in the result rather
 * than thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PWUtil5;
using System.Net;
using System.IO;
using System.Xml.Linq;

namespace SOLRIREL.UpdateManager.Serializer.Classes.General
{
   public class clsHttpRequestResult
   {
      /// <summary>
      /// Only one outcome is set: the exception constructor leaves StatusCode null, Response empty
      /// and HeaderCol null, and the response constructor leaves Exception null. Because
      /// GetResponse throws a WebException for non-success statuses, those arrive in Exception, not
      /// in StatusCode.
      /// </summary>
      public readonly WebHeaderCollection HeaderCol;
      public readonly Exception Exception;
      public readonly HttpStatusCode? StatusCode = null;
      public readonly string Response = "";

      internal clsHttpRequestResult(Exception exception)
      {
         this.Exception = exception;
      }

      internal clsHttpRequestResult(HttpStatusCode statuscode, string response, WebHeaderCollection headercol)
      {
         this.StatusCode = statuscode;
         this.Response = response;
         this.HeaderCol = headercol;
      }
   }


   public static class clsHttpHelper
   {
      /// <summary>
      /// Guards replacing the log writer and every write to it.
      /// </summary>
      private static object m_LockObject = null;
      private static StreamWriter m_LogWriter = null;

      static clsHttpHelper()
      {
         m_LockObject = new object();
         // Process-wide setting: request bodies go out without waiting for a 100-Continue reply,
         // on every ServicePoint in the process.
         System.Net.ServicePointManager.Expect100Continue = false;
         PWDebug.AddDescriptorType(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType, "HttpHelper");
      }


      /// <summary>
      /// Closes any current log, then opens the named file for overwrite. A null or empty name just
      /// turns logging off, and a failure to open also leaves logging off without an error.
      /// </summary>
      public static void SetLogWriter( string filename)
      {
         StreamWriter pLogger;
         lock (m_LockObject)
         {
            pLogger = clsHttpHelper.m_LogWriter;
            // The field is cleared before Dispose, so even if Dispose throws, no writer that is
            // being closed stays reachable.
            clsHttpHelper.m_LogWriter = null;

            if (pLogger != null)
            {
               try
               {
                  pLogger.Dispose();
               }
               catch { }
            }

            if( !string.IsNullOrEmpty(filename))
            {
               try
               {
                  pLogger = new StreamWriter(filename, false);
                  clsHttpHelper.m_LogWriter = pLogger;
               }
               catch { }
            }
         }
      }

      /// <summary>
      /// Adds a newline only when the text lacks one and flushes after every write, so the file is
      /// current while running. All errors are swallowed, including a null text, which writes
      /// nothing.
      /// </summary>
      public static void WriteLog( string text)
      {
         try
         {
            lock (m_LockObject)
            {
               if (m_LogWriter != null)
               {
                  m_LogWriter.Write(text);
                  if( !text.EndsWith("\n"))
                     m_LogWriter.Write("\n");
                  m_LogWriter.Flush();
               }
            }
         }
         catch { }
      }


      public static clsHttpRequestResult Request(Uri url, string method, XDocument content, NetworkCredential credentials = null, Dictionary<string, object> headers = null)
      {
         return Request(url, method, content.Root, credentials, headers);
      }

      public static clsHttpRequestResult Request(Uri url, string method, XElement content, NetworkCredential credentials = null, Dictionary<string, object> headers = null)
      {
         // XElement.ToString produces indented XML without an XML declaration, and that text is
         // sent as the body.
         return Request(url, method, "text/xml", content.ToString(), credentials, headers);
      }

      /// <summary>
      /// The method defaults to GET and is upper-cased, so "get" and "GET" take the same branch
      /// below.
      /// </summary>
      public static clsHttpRequestResult Request(Uri url, string method = "GET", string contenttype = null, string content = null, NetworkCredential credentials = null, Dictionary<string, object> headers = null)
      {
         clsHttpRequestResult pHttpResult = null;
         PWDebug.ShowData(enumDebugLevel.DEBUGLEVEL_NORMAL, "HTTP Request: " + url.ToString() + " METHOD: " + method);
         clsPerformanceTime pPerfTime = new clsPerformanceTime();
         pPerfTime.SetStart();

         try
         {
            System.Net.HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method.ToUpper();

            if (headers != null)
            {
               string pS;
               foreach (KeyValuePair<string, object> pHead in headers)
               {
                  pS = Convert.ToString(pHead.Value);
                  // HttpWebRequest rejects User-Agent in its Headers collection and needs it set
                  // through the UserAgent property, so that one key is routed there.
                  if ( pHead.Key != null && string.Equals(pHead.Key, "User-Agent", StringComparison.OrdinalIgnoreCase))
                  {
                     request.UserAgent = pS;
                  }
                  else
                     request.Headers[pHead.Key] = pS;
               }
            }

            if (credentials != null)
            {
               // Basic authorization is added up front, not after a challenge. For example, user
               // "a" with password "b" becomes "a:b", which encodes to "Basic YTpi". The bytes
               // come from Encoding.Default, the system code page.
               string authInfo = credentials.UserName + ":" + credentials.Password;
               authInfo = Convert.ToBase64String(Encoding.Default.GetBytes(authInfo));
               request.Headers[HttpRequestHeader.Authorization] = "Basic " + authInfo;
            }

            if (contenttype != null)
               request.ContentType = contenttype;

            // Checked without the lock as a quick skip; WriteLog checks again under the lock
            // before writing.
            if ( m_LogWriter != null)
            {
               string pS = "## START     : " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffffzzz");
               pS += "\n## URL       : " +  url.AbsoluteUri + " Method: " + method;
               if( content != null)
                  pS += "\n## REQUEST : \n" + content;
               WriteLog(pS);
            }


            // GET and HEAD send no body; any content is logged above but never transmitted for
            // these methods.
            if (request.Method == "GET" || request.Method == "HEAD")
            {
               try
               {
                  using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                  using (Stream st = response.GetResponseStream())
                  using (StreamReader reader = new StreamReader(st))
                  {
                     string pContent = reader.ReadToEnd();
                     PWDebug.ShowData(enumDebugLevel.DEBUGLEVEL_NORMAL, "HTTP Response: " + url.ToString() + " Elapsed: " + pPerfTime.TimeElapstMS.ToString("0") + "ms");

                     if (m_LogWriter != null)
                     {
                        string pLog = "";
                        // A HEAD response carries no body, so its headers are logged instead.
                        if (request.Method == "HEAD")
                        {
                           pLog += "## HEAD  :\n";
                           if (response.Headers != null)
                              pLog += response.Headers.ToString();
                           else
                              pLog += "NULL";
                        }
                        else
                           pLog += "## RESPONSE  :\n" + pContent;

                        pLog += "\n## END       : " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffffzzz");
                        WriteLog(pLog);
                     }

                     pHttpResult = new clsHttpRequestResult(response.StatusCode, pContent, response.Headers);
                  }
               }
               catch (Exception e)
               {
                  PWDebug.ShowData(enumDebugLevel.DEBUGLEVEL_NORMAL, "HTTP Response: " + url.ToString() + " Elapsed: " + pPerfTime.TimeElapstMS.ToString("0") + "ms EXCEPTION: " + e.Message);
                  if (m_LogWriter != null)
                  {
                     string pLog = "## RESPONSE  :\n## Exception: " + e.Message + "\n## END       : " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffffzzz");
                     WriteLog(pLog);
                  }
                  pHttpResult = new clsHttpRequestResult(e);
               }

            }
            else
            {
               // The request stream is closed before GetResponse so the content, if any, is fully sent.
               using (Stream requestStream = request.GetRequestStream())
               {
                  if( content != null)
                  {
                     // Disposing the StreamWriter also closes requestStream, so the later Close
                     // has nothing left to do. The text is written as UTF-8 without a byte order
                     // mark.
                     using (var requestWriter = new StreamWriter(requestStream))
                     {
                        requestWriter.Write(content);
                     }
                  }
                  requestStream.Close();

                  // Only GetResponse and the reading of the body are inside this try; failures
                  // opening or writing the request stream go to the outer catch.
                  try
                  {
                     using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                     {
                        PWDebug.ShowData(enumDebugLevel.DEBUGLEVEL_NORMAL, "HTTP Response: " + url.ToString() + " Elapsed: " + pPerfTime.TimeElapstMS.ToString("0") + "ms");
                        using( Stream st = response.GetResponseStream())
                        using (StreamReader reader = new StreamReader(st))
                        {
                           string pContent = reader.ReadToEnd();
                           if (m_LogWriter != null)
                           {
                              string pLog = "## RESPONSE  :\n" + pContent + "\n## END       : " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffffzzz");
                              WriteLog(pLog);
                           }
                           pHttpResult = new clsHttpRequestResult(response.StatusCode, pContent, response.Headers);
                        }
                     }
                  }
                  catch (Exception e)
                  {
                     PWDebug.ShowData(enumDebugLevel.DEBUGLEVEL_NORMAL, "HTTP Response: " + url.ToString() + " Elapsed: " + pPerfTime.TimeElapstMS.ToString("0") + "ms EXCEPTION: " + e.Message);
                     if (m_LogWriter != null)
                     {
                        string pLog = "## RESPONSE  :\n## Exception: " + e.Message + "\n## END       : " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffffzzz");
                        WriteLog(pLog);
                     }
                     pHttpResult = new clsHttpRequestResult(e);
                  }
               }
            }
         }
         catch(Exception e)
         {
            // Writes its own complete START-to-END block, because some failures, such as a
            // non-HTTP scheme failing the HttpWebRequest cast, happen before the START block is
            // logged.
            if (m_LogWriter != null)
            {
               string pLog = "## START     : " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffffzzz") + "\n## URL       : " + url.AbsoluteUri + " Method: " + method + "\n## RESPONSE  :\n## Exception: " + e.Message + "\n## END       : " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffffzzz");
               WriteLog(pLog);
            }

            PWDebug.ShowData(enumDebugLevel.DEBUGLEVEL_NORMAL, "HTTP Response: " + url.ToString() + " Elapsed: " + pPerfTime.TimeElapstMS.ToString("0") + "ms EXCEPTION: " + e.Message);
            pHttpResult = new clsHttpRequestResult(e);
         }

         // Every path through the try or the catch assigns a result, so a non-null result is
         // returned here.
         return pHttpResult;
      }
   }
}
