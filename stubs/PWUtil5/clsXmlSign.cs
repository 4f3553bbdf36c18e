// Stand-in for the QuaneVel assembly PWUtil5 (certificate and XML signature): only the members
// the serializer calls, working on System.Security.Cryptography.Xml.SignedXml.
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace PWUtil5
{
   /// <summary>
   /// Certificate read from Base64 text: DER, or PKCS#12 without a password when it must sign.
   /// </summary>
   public class clsCertificate
   {
      internal readonly X509Certificate2 Certificate;
      public readonly Exception Exception;

      public clsCertificate(string base64text)
      {
         try
         {
            if (string.IsNullOrWhiteSpace(base64text))
            {
               throw new ArgumentException("No certificate given.");
            }
            Certificate = new X509Certificate2(Convert.FromBase64String(base64text.Trim()), "", X509KeyStorageFlags.Exportable);
         }
         catch (Exception ex)
         {
            Exception = ex;
         }
      }
   }

   public class clsXmlSign
   {
      private readonly clsCertificate m_Certificate;

      public clsXmlSign(clsCertificate certificate)
      {
         m_Certificate = certificate;
      }

      /// <summary>
      /// Signs the saved file in place with an enveloped signature.
      /// </summary>
      public Exception SignXml(string filename)
      {
         try
         {
            RSA key = m_Certificate.Certificate.GetRSAPrivateKey();
            if (key == null)
            {
               throw new CryptographicException("Certificate has no private key.");
            }
            XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
            doc.Load(filename);
            SignedXml signedxml = new SignedXml(doc) { SigningKey = key };
            Reference reference = new Reference("");
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signedxml.AddReference(reference);
            signedxml.ComputeSignature();
            doc.DocumentElement.AppendChild(doc.ImportNode(signedxml.GetXml(), true));
            doc.Save(filename);
            return null;
         }
         catch (Exception ex)
         {
            return ex;
         }
      }

      /// <summary>
      /// Checks the document's signature against the certificate's public key.
      /// </summary>
      public Exception VerifyXml(XmlDocument doc)
      {
         try
         {
            XmlNodeList nodes = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (nodes.Count == 0)
            {
               throw new CryptographicException("Document has no signature.");
            }
            SignedXml signedxml = new SignedXml(doc);
            signedxml.LoadXml((XmlElement)nodes[0]);
            if (!signedxml.CheckSignature(m_Certificate.Certificate.GetRSAPublicKey()))
            {
               throw new CryptographicException("Signature is not valid.");
            }
            return null;
         }
         catch (Exception ex)
         {
            return ex;
         }
      }
   }
}
