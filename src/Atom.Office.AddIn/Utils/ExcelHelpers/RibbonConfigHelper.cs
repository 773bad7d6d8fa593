/*
 * Stores one configuration object per type inside a workbook's custom XML parts, as DataContract
 * XML whose namespace is a fixed prefix plus the type name. Loading scans the parts for that
 * namespace and deserializes the first match; saving serializes first, then deletes the first
 * matching part and adds the new XML, so a serialization error leaves the stored part untouched.
 * Errors from serialization and from the parts during save or delete come back as failure results
 * rather than exceptions.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using Excel = Microsoft.Office.Interop.Excel;

namespace Atom.Office.AddIn.Utils.ExcelHelpers
{
    public static class RibbonConfigHelper
    {
        /// <summary>
        /// Part lookup depends on this prefix, so parts written under a different prefix are not
        /// found by these methods.
        /// </summary>
        private static readonly string namespaceURIPrefix = "Trackside.";

        // Load saved config from xlsm
        public static Result<T> LoadConfig<T>(this Excel.Workbook wb)
            where T: class, new()
        {
            if (wb?.CustomXMLParts != null)
            {
                // For a type named Settings the namespace is the prefix followed by "Settings",
                // and parts are matched to it ignoring case.
                var keyNamespaceURI = namespaceURIPrefix + typeof(T).Name;
                foreach (Microsoft.Office.Core.CustomXMLPart p in wb.CustomXMLParts)
                {
                    if (p == null || p.NamespaceURI == null) continue;

                    if (p.NamespaceURI.Equals(keyNamespaceURI, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // An empty matching part ends the search, and a default instance is
                        // returned.
                        if (string.IsNullOrEmpty(p.XML)) break;

                        try
                        {
                            using (TextReader sReader = new StringReader(p.XML))
                            using (var xReader = XmlReader.Create(sReader))
                            {
                                var ser = new DataContractSerializer(typeof(T), typeof(T).Name, keyNamespaceURI, KnowTypesRegister.Instance.KnownTypes);
                                var config = (T)ser.ReadObject(xReader);
                                // A null result also leaves the loop and yields a default instance
                                // rather than a failure.
                                if (config != null) return Result.Ok(config);
                            }
                            break;
                        }
                        catch (Exception ex)
                        {
                            return Result.Fail<T>(ex.Message);
                        }
                    }//end of if
                }//end foreach
            }
            // No workbook, no parts or no usable matching part returns success with a freshly
            // constructed T.
            return Result.Ok(new T());
        }

        // Save current config
        public static Result SaveConfig<T>(this Excel.Workbook wb, T config)
            where T: class, new()
        {
            if (wb?.CustomXMLParts == null || config == null)  return Result.Fail("Empty config.");

            try
            {
                var keyNamespaceURI = namespaceURIPrefix + typeof(T).Name;
                // Uses the same root name, namespace and known-types list as LoadConfig, so a
                // saved object reads back with matching serializer settings.
                var ser = new DataContractSerializer(typeof(T), typeof(T).Name, keyNamespaceURI, KnowTypesRegister.Instance.KnownTypes);
                var sb = new StringBuilder();
                using (var xWriter = XmlWriter.Create(sb))
                {
                    ser.WriteObject(xWriter, config);
                    // Flushed so the whole document is in the builder before sb is read below.
                    xWriter.Flush();

                    foreach (Microsoft.Office.Core.CustomXMLPart p in wb.CustomXMLParts)
                    {
                        if (p != null && p.NamespaceURI != null && p.NamespaceURI.Equals(keyNamespaceURI, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Only the first matching part is removed, and the loop exits right
                            // after, so the collection is not enumerated again once it has
                            // changed.
                            p.Delete();
                            break;
                        }
                    } //end foreach
                    // Type.Missing leaves the optional schema argument of the COM Add call unset.
                    wb.CustomXMLParts.Add(sb.ToString(), Type.Missing);
                } //end using

                return Result.Ok();
            }
            catch (Exception ex)
            {
                return Result.Fail(ex.Message);
            }
        }

        // Delete current config
        public static Result DeleteConfig<T>(this Excel.Workbook wb)
            where T: class, new()
        {
            if (wb?.CustomXMLParts == null)  return Result.Fail("Empty CustomXMLParts.");

            try
            {
                var keyNamespaceURI = namespaceURIPrefix + typeof(T).Name;
                foreach (Microsoft.Office.Core.CustomXMLPart p in wb.CustomXMLParts)
                {
                    if (p != null && p.NamespaceURI != null && p.NamespaceURI.Equals(keyNamespaceURI, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Deletes the first match and returns at once; no match is reported as a
                        // failure, whereas LoadConfig treats a missing part as a default.
                        p.Delete();
                        return Result.Ok();
                    }
                } //end foreach
                return Result.Fail("Config to delete not found.");
            }
            catch (Exception ex)
            {
                return Result.Fail(ex.Message);
            }
        }

    }

}
