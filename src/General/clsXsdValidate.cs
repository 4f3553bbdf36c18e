/*
 * Checks an XML file against the root element name, namespace and, optionally, the XSD declared by
 * a clsDataFileBase subtype, and returns messages instead of throwing. The static factory creates
 * an instance of T only to read DefaultNamespace, RootElementName and XsdFile, then resolves the
 * XSD under Statics.XsdPath, collecting each configuration problem it finds. Only when that list
 * is empty does it build a private instance and call Validate. Validate reads the file once,
 * checks the first element, and collects schema errors through a callback into the same list. An
 * empty list means the file passed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using SOLRIREL.UpdateManager.Serializer.Classes.Data.DataFile;

namespace SOLRIREL.UpdateManager.Serializer.Classes.General
{
  public class clsXsdValidate
   {
      /// <summary>
      /// The strict form, which also requires and applies the type's XSD.
      /// </summary>
      public static List<string> FactoryValidateXmlFile<T>(string filename) where T : clsDataFileBase
      {
         return FactoryValidateXmlFile<T>( filename, false);
      }


      /// <summary>
      /// When onlynamespace is true, the XSD lookup is skipped and only the root name and namespace
      /// are checked. T needs a public parameterless constructor for Activator.
      /// </summary>
      public static List<string> FactoryValidateXmlFile<T>(string filename, bool onlynamespace) where T : clsDataFileBase
      {
         List<string> pErrorList = new List<string>();

         try
         {
            T pType = (T)Activator.CreateInstance(typeof(T));
            string pNamespaceName = pType.DefaultNamespace;

            if (string.IsNullOrEmpty(pNamespaceName))
            {
               pErrorList.Add("No namespace defined for type class.");
            }
            else
            {
               string pXsdFile = null;
               string pMainElementName = pType.RootElementName;
               if (!onlynamespace)
               {
                  pXsdFile = pType.XsdFile;

                  if (string.IsNullOrEmpty(pXsdFile))
                  {
                     pErrorList.Add("No xsd file defined for type class.");
                  }
                  else
                  {
                     if (string.IsNullOrEmpty(Statics.XsdPath))
                     {
                        pErrorList.Add("XSD validation not possible (XsdPath not configured).");
                     }
                     else
                     {
                        pXsdFile = Path.Combine(Statics.XsdPath, pXsdFile);
                        if (!File.Exists(pXsdFile))
                        {
                           pErrorList.Add("XSD validation not possible (XsdFile <" + pXsdFile + "> not found).");
                        }
                     }
                  }
               }

               // The XML file is looked for only after the type and XSD setup pass, so a missing
               // file is reported only when the configuration is complete.
               if (pErrorList.Count == 0)
               {
                  if (!File.Exists(filename))
                  {
                     pErrorList.Add("XML-File not found (" + filename + ").");
                  }
                  else
                  {
                     clsXsdValidate pV = new clsXsdValidate(filename, pXsdFile, pNamespaceName, pMainElementName);
                     List<string> thispErrorList = pV.Validate();

                     if (thispErrorList.Count > 0)
                     {
                        pErrorList.AddRange(thispErrorList);
                     }
                  }
               }
            }
         }
         catch (Exception e)
         {
            // Exceptions from creating T, loading the schema or reading the file all end up here
            // as a single message.
            pErrorList.Add("Exception: " + e.Message);
         }

         return pErrorList;
      }


      private string m_XmlFile;
      private string m_XsdFile = "";
      private string m_NamespaceName = "";
      private string m_MainElementName = "";

      /// <summary>
      /// Shared by Validate and the validation callback, and reset at the start of each Validate
      /// call.
      /// </summary>
      private List<string> m_ErrorList;

      private clsXsdValidate(string xmlfile, string xsdfile, string namespacename, string mainelementname)
      {
         this.m_XmlFile = xmlfile;
         this.m_XsdFile = xsdfile;
         this.m_NamespaceName = namespacename;
         this.m_MainElementName = mainelementname;
      }

      private List<string> Validate()
      {
         this.m_ErrorList = new List<string>();

         bool pFoundMainElement = false;
         XmlReaderSettings pSettings = null ;
         
         
         // Without an XSD, pSettings stays null and XmlReader.Create uses default settings, so no
         // schema validation takes place.
         if ( !string.IsNullOrEmpty( m_XsdFile))
         {
            //Load xsd-file
            XmlSchemaSet pSchemas = new XmlSchemaSet();
            // Loads the schema from its path; if its target namespace does not match the expected
            // one, the exception lands in the factory's catch.
            XmlSchema pSchema = pSchemas.Add(this.m_NamespaceName, this.m_XsdFile);

            //create settings for validation
            pSettings = new XmlReaderSettings();
            pSettings.Schemas.Add(pSchema);
            // With a handler attached, schema problems are collected and reading continues;
            // without one, they would throw.
            pSettings.ValidationEventHandler += new System.Xml.Schema.ValidationEventHandler(this.XsdValidationCallBack);
            pSettings.ValidationType = ValidationType.Schema;
         }

         using (StreamReader pS = new StreamReader(this.m_XmlFile))
         using (XmlReader pXR = XmlReader.Create(pS, pSettings))
         {
            while (pXR.Read())
            {
               // Only the first element is inspected, but the loop goes on reading so that
               // validation events fire for the whole document.
               if (pFoundMainElement == false && pXR.NodeType == System.Xml.XmlNodeType.Element)
               {
                  pFoundMainElement = true;

                  // The name is checked before the namespace, so a file wrong in both, say <X> in
                  // the wrong namespace, reports only the name.
                  if( pXR.LocalName != m_MainElementName)
                  {
                     this.m_ErrorList.Add("Validation Error: Mainelment not found (Expected: <" + this.m_MainElementName + "> Found: <" + pXR.LocalName + ">");
                     break;
                  }

                  if( pXR.NamespaceURI != this.m_NamespaceName)
                  {
                     this.m_ErrorList.Add("Validation Error: Validation namespace not found (Expected: <" + this.m_NamespaceName + "> Found: <" + pXR.NamespaceURI + ">");
                     break;
                  }

                  //If no validation, we break here because it makes no sense to continue.
                  if (string.IsNullOrEmpty(m_XsdFile))
                     break;
               }
            }

            pXR.Close();
         }

         return this.m_ErrorList;
      }

      private void XsdValidationCallBack(object sender, System.Xml.Schema.ValidationEventArgs args)
      {
         // Warnings are added as well, so a warning alone leaves the list non-empty.
         if (args.Severity == System.Xml.Schema.XmlSeverityType.Warning)
         {
            this.m_ErrorList.Add("XSD Validation Warning (Line: " + args.Exception.LineNumber+ " Col: " + args.Exception.LinePosition + "): " + args.Message);
         }
         else
         {
            this.m_ErrorList.Add("XSD Validation Error (Line: " + args.Exception.LineNumber + " Col: " + args.Exception.LinePosition + "): " + args.Message);
         }
      }
   }
}
