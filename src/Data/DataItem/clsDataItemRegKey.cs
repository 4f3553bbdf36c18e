/*
 * A registry entry naming a key path and a value name, with a Platform attribute that defaults to
 * X86. TryReadRegistryItem picks the hive from the first path segment and opens the rest
 * read-only. It returns the named value, or the supplied default when the key or value cannot be
 * read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PWID;
using SOLRIREL.UpdateManager.Serializer.Classes.General;
using System.Xml.Serialization;
using System.ComponentModel;
using Microsoft.Win32;

namespace SOLRIREL.UpdateManager.Serializer.Classes.Data.DataItem
{
    [XmlRoot(ElementName = CELEMENT_NAME)]
    public class clsDataItemRegKey :
        clsDataItemBase
    {
        public const string CELEMENT_NAME = "REGKEY";
        #region -- ElementProperties (public) --
        [XmlAttribute]
        public string Key
        { get; set; }
        [XmlAttribute]
        public string Item
        { get; set; }
        #endregion

        [DefaultValue(enumPlatform.X86)]
        [XmlAttribute]
        public enumPlatform Platform
        { get; set; }

        public clsDataItemRegKey()
            :base()
        {
            Key = "";
            Item = "";
        }

        /// <summary>
        /// Splits at the first backslash only; for example "HKEY_CURRENT_USER\A\B" gives
        /// "HKEY_CURRENT_USER" and "A\B", and a path with no backslash yields a single part.
        /// </summary>
        private static string[] GetPathParts(string path)
        {
            //Trennung in Hauptkey und Subkey
            return (path.Split("\\".ToCharArray(), 2));
        }

        /// <summary>
        /// Returns defvalue when the key or value is missing and also whenever anything throws,
        /// because the empty catch swallows every exception, including the one for an unknown hive.
        /// </summary>
        public static object TryReadRegistryItem(clsDataItemRegKey dataitem, object defvalue)
        {
            object result = defvalue;
            try
            { 
                string[] pathparts = GetPathParts(dataitem.Key);

                Microsoft.Win32.RegistryKey regkey = null;

                // Eintrag des Hauptkeys
                switch (pathparts[0])
                {
                    // The switch compares case-sensitively, so only the full upper-case hive names
                    // match and short forms such as HKLM reach the default branch.
                    case "HKEY_CLASSES_ROOT":
                        regkey = Microsoft.Win32.Registry.ClassesRoot;
                        break;
                    case "HKEY_CURRENT_USER":
                        regkey = Microsoft.Win32.Registry.CurrentUser;
                        break;
                    case "HKEY_LOCAL_MACHINE":
                        // \Software\Classes abfragen, wenn vorhanden Classes, ansonsten LocalMachine

                        if ((pathparts.Length > 1) && (pathparts[1].StartsWith("Software\\Classes", StringComparison.OrdinalIgnoreCase)))
                        {
                            // Keys under HKEY_LOCAL_MACHINE\Software\Classes are read through
                            // ClassesRoot; for example "Software\Classes\Foo\Bar" loses the prefix
                            // to become "\Foo\Bar", and the trim then gives "Foo\Bar".
                            regkey = Microsoft.Win32.Registry.ClassesRoot;
                            // Subkey um \Software\Classes verkürzen, da ersetzt mit ClassesRoot
                            pathparts[1] = pathparts[1].Remove(0, "Software\\Classes".Length);
                            
                            // ggf. \ am Anfang löschen
                            if (0 < pathparts[1].Length)
                            {
                                pathparts[1] = pathparts[1].TrimStart("\\".ToCharArray());
                            }
                            // wenn Subkey nicht vorhanden, Subkey löschen
                            if (string.IsNullOrEmpty(pathparts[1]))
                            {
                                // If nothing remains after the prefix, the subkey part is dropped
                                // and subpath stays empty.
                                pathparts = new[] {pathparts[0]};
                            }
                        }
                        else
                        {
                            regkey = Microsoft.Win32.Registry.LocalMachine;
                        }
                        break;
                    case "HKEY_USERS":
                        regkey = Microsoft.Win32.Registry.Users;
                        break;
                                              
                    default :
                        throw new Exception("Invalid Registry Path");
                }

                // Eintrag des Sub-Keys
                string subpath = "";
                if (pathparts.Length > 1)
                {
                    // pathparts has at most two entries, so this join yields just the second part.
                    subpath = string.Join("\\", pathparts, 1, pathparts.Length - 1);
                }

                // Opened read-only; a missing subkey returns null and leaves result at defvalue.
                Microsoft.Win32.RegistryKey subkey = regkey.OpenSubKey(subpath, false);

                // Wert aus Key holen
                if (subkey != null)
                {
                    // A missing value name also yields defvalue, through GetValue's default
                    // argument.
                    result = subkey.GetValue(dataitem.Item, defvalue);
                    subkey.Close();
                }
            }
            catch  
            {                
            }

            return result;
        }

    }
}
