/*
 * Reads a cached printer-capability XML document and answers per-printer queries against it.
 * GPTPDCSchema holds the short element and attribute names that the queries are built from.
 * CreateInstance builds one shared reader. Its Load takes the file path from the second
 * command-line argument, or else from the registry under HKCU and then HKLM, and parses the file
 * into _xmlTPDC. A failed load discards the instance, so a later call tries again. The query
 * methods build XPath expressions from the schema names, read the matched node, report the outcome
 * through a GPResult, and catch exceptions as E_EXCEPTION instead of throwing.
 */
using System;
using System.Globalization;
using console = System.Console;
using Guid = System.Guid;
using TChar = System.Char;
using TString = System.String;

using System.IO;

using System.Collections.Generic;

using System.Xml;
using Microsoft.Win32;

namespace GPPreviewCode
{
    internal class GPTPDCSchema
    {
        //*** Schema Index ***//
        public const TString SCHEMA_TYPE = "T";
        public const TString SCHEMA_INTEGER = "TI";
        public const TString SCHEMA_DECIMAL = "TD";
        public const TString SCHEMA_STRING = "TS";
        public const TString SCHEMA_CONDITIONAL = "TC";

        // General Schema Properties //
        public const TString FEATURE_ELEMENT_NAME = "F";
        public const TString OPTION_ELEMENT_NAME = "O";
        public const TString PROPERTY_ELEMENT_NAME = "P";
        public const TString VALUE_ELEMENT_NAME = "V";
        public const TString NAME_ATTRIBUTE_NAME = "N";
        public const TString UNIQUENAME_ATTRIBUTE_NAME = "UN";
        public const TString CHANGEID_ATTRIBUTE_NAME = "CD";
        public const TString DRIVERVER_ATTRIBUTE_NAME = "DV";
        public const TString DEF_OPTION_ATTRIBUTE_NAME = "DO";

        // Schema Properties //
        public const TString NAMESPACE_ATTRIBUTE_NAME = "NS";
        public const TString ID_ATTRIBUTE_NAME = "ID";
        public const TString SWITCH_ELEMENT_NAME = "S";
        public const TString CASE_ELEMENT_NAME = "C";
        public const TString DISPLAYNAME_NAME = "DN";

        //*** Schema Index Completed ***//

        //*** TPDC Schema (Printer Scheme) ***//
        public const TString PRINTERCACHE_ROOT_NAME = "TPDC";
        public const TString PRINTERDRIVERCACHE_NAME = "PDC";
        public const TString PRINTERCAPABILITIES_NAME = "PC";

        // Printer Pre-populated Values in TPDC //
        public const TString PRINTERNEXTUNIQUE_NAME = "NUN";
        /// <summary>
        /// MC and CS are read by GetPrinterMaxCopies and IsPrinterCollateSupported as P elements
        /// directly under PC. OR and LR are read by GetLandscapeAngle as an F element with a nested
        /// P.
        /// </summary>
        public const TString MAX_COPY_COUNT_NAME = "MC";
        public const TString RULES_PROFILE_NAME = "RP";
        public const TString DUPLEX_SUPPORT_NAME = "DS";
        public const TString COLLATE_SUPPORT_NAME = "CS";
        public const TString COLOR_SUPPORT_NAME = "CM";

        // Multi Features //
        public const TString MEDIA_SIZE_NAME = "MS";
        public const TString MAX_EXTENT_WIDTH_NAME = "AW";
        public const TString MAX_EXTENT_HEIGHT_NAME = "AH";
        public const TString MIN_EXTENT_WIDTH_NAME = "IW";
        public const TString MIN_EXTENT_HEIGTH_NAME = "IH";
        public const TString ORIENTATION_NAME = "OR";
        public const TString PORTRAIT_NAME = "OP";
        public const TString LANDSCAPE_NAME = "OL";
        public const TString LANDSCAPE_ROTATION_NAME = "LR";
        public const TString MEDIASIZE_WIDTH_NAME = "PW";
        public const TString MEDIASIZE_HEIGHT_NAME = "PH";
        public const TString PRINTABLEAREA_X_NAME = "AX";
        public const TString PRINTABLEAREA_Y_NAME = "AY";
        public const TString PRINTABLEAREASTART_X_NAME = "SX";
        public const TString PRINTABLEAREASTART_Y_NAME = "SY";
        public const TString RESOLUTION_X_NAME = "RX";
        public const TString RESOLUTION_Y_NAME = "RY";
        public const TString MEDIA_TYPE_NAME = "MT";
        public const TString INPUT_BIN_NAME = "IB";
        public const TString OUTPUT_BIN_NAME = "OB";
        public const TString PRINT_QUALITY_NAME = "PQ";

        //*** TPDC Schema Completed ***//
    }

    public class GPTPDCReader
    {
        //*** Member Variables ***//

        private const TString strRegHKCUConfigFileName = "ConfigFileName";
        /// <summary>
        /// Subkey appended to the vendor key for the HKLM fallback in Load. There the default,
        /// unnamed value holds the file path, while the HKCU lookup reads the named value above.
        /// </summary>
        private const TString strRegGPHKLMConfigKeyName = "Azara";

        /// <summary>
        /// Set by Load. CreateInstance hands out only instances whose Load did not fail, so the
        /// queries see a parsed document.
        /// </summary>
        XmlDocument _xmlTPDC = null;
        /// <summary>
        /// One reader per process, created by the first successful CreateInstance and returned by
        /// all later calls.
        /// </summary>
        static GPTPDCReader _gpTPDCReader = null;
        /// <summary>
        /// Pattern for option names: formatting with "ns" and 7 gives "ns:User00007", with the
        /// number zero-padded to five digits.
        /// </summary>
        public TString strOptionNameFormat = "{0}:User{1:D5}";

        //*** End of Member Variables ***//

        //*** Constructor & Destructor ***//

        GPTPDCReader()
        {
        }

        //*** Public Member Functions ***//
        public static MIREVO.GPResult CreateInstance(out GPTPDCReader gpTPDCReader)
        {
            MIREVO.GPResult gpReport = new MIREVO.GPResult();
            gpTPDCReader = null;

            try
            {
                // Only the first successful call loads the file. Later calls return the cached
                // reader without rereading, so file or registry changes made after that are not
                // seen.
                if (null == _gpTPDCReader)
                {
                    _gpTPDCReader = new GPTPDCReader();
                    if (MIREVO.GPResult.FAILED(gpReport = _gpTPDCReader.Load()))
                    {
                        // Dropping the half-built instance lets the next CreateInstance retry the
                        // load instead of returning a reader with no document.
                        _gpTPDCReader = null;
                        return gpReport;
                    }
                }

                gpTPDCReader = _gpTPDCReader;
                gpReport.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (System.Exception e)
            {
                gpReport.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpReport.ErrorMessage = "CreateInstance(...) :- " + e.Message;
            }

            return gpReport;
        }
        //*** Public Member Functions ***//

        //*** Private Member Functions ***//
        private MIREVO.GPResult Load()
        {
            MIREVO.GPResult gpReport = new MIREVO.GPResult();

            try
            {
                String strTPDCFile = String.Empty;
                
                // A path given as the second command-line argument (index 1) takes precedence over
                // both registry lookups and is checked only by the File.Exists test below.
                if (App.Arguments.Length >= 2)
                {
                    strTPDCFile = App.Arguments[1];
                }
                else
                {
                    #region Try to Get TPDC File from HKCU
                    // Opens the vendor key under HKCU for value queries only. A missing key is
                    // recorded as a failure instead of thrown, so the HKLM fallback can run.
                    using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\ZalviDor",
                                                            RegistryKeyPermissionCheck.Default, System.Security.AccessControl.RegistryRights.QueryValues))
                    {
                        if (null == key)
                        {
                            gpReport.ErrorCode = MIREVO.GPResult.E_FAIL;
                            gpReport.ErrorMessage = "Failed to read the Config File Name from HKCU.";
                        }
                        else
                        {
                            // GetValue returns the empty-string default when the value is missing.
                            // A value that is not a string fails the cast and ends in the
                            // E_EXCEPTION path.
                            strTPDCFile = (String)key.GetValue(strRegHKCUConfigFileName, String.Empty, RegistryValueOptions.None);

                            // Accepts the HKCU path only if it is non-empty and the file exists.
                            // It then sets S_FALSE, a success code, so the HKLM block below is
                            // skipped.
                            if (!((String.Empty != strTPDCFile) && System.IO.File.Exists(strTPDCFile)))
                            {
                                gpReport.ErrorCode = MIREVO.GPResult.E_FAIL;
                                gpReport.ErrorMessage = "Invalid Config File.";
                            }
                            else
                            {
                                gpReport.ErrorCode = MIREVO.GPResult.S_FALSE;
                            }
                        }
                    }
                    #endregion

                    #region Try to Get TPDC File from HKLM
                    // Runs only when HKCU gave no usable path, for example when the key is missing
                    // or its value names a file that does not exist.
                    if (MIREVO.GPResult.FAILED(gpReport))
                    {
                        // The key path is the vendor key plus the subkey name in
                        // strRegGPHKLMConfigKeyName, joined with a backslash.
                        TString strRegKeyName = TString.Format("{0}\\{1}", "Software\\ZalviDor", strRegGPHKLMConfigKeyName);
                        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(strRegKeyName,
                                                                RegistryKeyPermissionCheck.Default, System.Security.AccessControl.RegistryRights.QueryValues))
                        {
                            if (null == key)
                            {
                                gpReport.ErrorCode = MIREVO.GPResult.E_FAIL;
                                gpReport.ErrorMessage = "Failed to read the Config File Key from HKLM.";
                                return gpReport;
                            }

                            // The default value is taken without checks here. An empty or stale
                            // path is caught by the File.Exists test below.
                            strTPDCFile = (String)key.GetValue(String.Empty, String.Empty, RegistryValueOptions.None);
                        }
                    }
                    #endregion
                }

                // Final gate for all three sources. An empty path also fails here, because
                // File.Exists returns false for it.
                if (!File.Exists(strTPDCFile))
                {
                    gpReport.ErrorCode = MIREVO.GPResult.E_FAIL;
                    gpReport.ErrorMessage = "TPDC File is not present";
                }
                else
                {
                    _xmlTPDC = new System.Xml.XmlDocument();
                    // With no resolver, external DTDs and entities that the file references are
                    // not fetched while loading.
                    _xmlTPDC.XmlResolver = null;
                    // Malformed XML throws here and is reported as E_EXCEPTION by the catch below.
                    _xmlTPDC.Load(strTPDCFile);

                    gpReport.ErrorCode = MIREVO.GPResult.S_OK;
                }
            }
            catch (System.Exception e)
            {
                gpReport.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpReport.ErrorMessage = "Load(...) :- " + e.Message;
            }

            return gpReport;
        }

        /// <summary>
        /// Maps each PC element's N attribute (its unique name) to its display name. If a failure
        /// happens inside the loop, the out dictionary keeps whatever entries were added before it
        /// stopped.
        /// </summary>
        public MIREVO.GPResult GetPrinters(out Dictionary<TString, TString> printersList)
        {
            MIREVO.GPResult gpReport = new MIREVO.GPResult();
            printersList = null;

            try
            {
                if (null == _xmlTPDC)
                {
                    gpReport.ErrorCode = MIREVO.GPResult.E_FAIL;
                    gpReport.ErrorMessage = "Invalid TPDC XML Document";
                }
                else
                {
                    printersList = new Dictionary<TString, TString>();

                    // GetElementsByTagName matches PC elements at any depth in the document, not
                    // only under a particular parent.
                    XmlNodeList xmlPrinterCapabilitiesList = _xmlTPDC.GetElementsByTagName(GPTPDCSchema.PRINTERCAPABILITIES_NAME);
                    // No printers gives E_FAIL with an empty, non-null dictionary.
                    if (0 == xmlPrinterCapabilitiesList.Count)
                    {
                        gpReport.ErrorCode = MIREVO.GPResult.E_FAIL;
                        gpReport.ErrorMessage = "Printer are not available in TPDC";
                    }
                    else
                    {
                        TString strNodePath = string.Empty;
                        // S_FALSE marks a loop in progress. A missing display node overwrites it
                        // with E_FAIL, and it is promoted to S_OK below only if that never
                        // happens.
                        gpReport.ErrorCode = MIREVO.GPResult.S_FALSE;

                        TString strPrinterUniqueName;
                        XmlNode xmlDisplayValueNode;
                        TString strDisplayValue;
                        foreach (XmlNode xmlPrinterCapabilitiesListItem in xmlPrinterCapabilitiesList)
                        {
                            // A PC element without an N attribute makes the indexer return null,
                            // so the Value access throws and the method ends in E_EXCEPTION.
                            strPrinterUniqueName = xmlPrinterCapabilitiesListItem.Attributes[GPTPDCSchema.NAME_ATTRIBUTE_NAME].Value;

                            // A relative path evaluated under each PC: P[@N="DN"]/V selects the V
                            // child of the display-name property.
                            strNodePath = string.Format("{0}[@{1}=\"{2}\"]/{3}",
                                            GPTPDCSchema.PROPERTY_ELEMENT_NAME,
                                            GPTPDCSchema.NAME_ATTRIBUTE_NAME,
                                            GPTPDCSchema.DISPLAYNAME_NAME,  // Internal Name
                                            GPTPDCSchema.VALUE_ELEMENT_NAME);

                            // Get the Printer Display Name Node
                            xmlDisplayValueNode = xmlPrinterCapabilitiesListItem.SelectSingleNode(strNodePath);
                            if (null == xmlDisplayValueNode)
                            {
                                gpReport.ErrorCode = MIREVO.GPResult.E_FAIL;
                                gpReport.ErrorMessage = "Printer Display Node not available";
                                // Stops at the first printer that lacks a display name. Entries
                                // already added stay in the dictionary.
                                break;
                            }

                            // InnerXml returns escaped markup, so a display name of A & B comes
                            // back as "A &amp; B".
                            strDisplayValue = xmlDisplayValueNode.InnerXml;
                            // A unique name that appears twice makes Add throw, so duplicates end
                            // in E_EXCEPTION rather than being overwritten.
                            printersList.Add(strPrinterUniqueName, strDisplayValue);
                        }

                        if (!MIREVO.GPResult.FAILED(gpReport))
                            gpReport.ErrorCode = MIREVO.GPResult.S_OK;
                    }
                }
            }
            catch (System.Exception e)
            {
                gpReport.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpReport.ErrorMessage = "GetPrinters(...) :- " + e.Message;
            }

            return gpReport;
        }

        /// <summary>
        /// Looks up one display name with a single absolute XPath. GetUniqueNameFromPrinterName
        /// does the reverse lookup.
        /// </summary>
        public MIREVO.GPResult GetPrinterNameFromUniqueName(TString strUniqueName, out TString strPrinterName)
        {
            MIREVO.GPResult gpReport = new MIREVO.GPResult();
            strPrinterName = TString.Empty;

            try
            {
                if (String.IsNullOrEmpty(strUniqueName))
                {
                    gpReport.ErrorCode = MIREVO.GPResult.E_FAIL;
                    gpReport.ErrorMessage = "Invalid Printer Unique Name";
                }
                else
                {
                    // For unique name X the path is //PC[@N="X"]/P[@N="DN"]/V. If several PC
                    // elements share X, SelectSingleNode returns the first one in document order.
                    TString strNodePath = TString.Format("//{0}[@{1}=\"{2}\"]/{3}[@{1}=\"{4}\"]/{5}",
                                            GPTPDCSchema.PRINTERCAPABILITIES_NAME,      // Node {PC}
                                            GPTPDCSchema.NAME_ATTRIBUTE_NAME,               // Name {N}
                                            strUniqueName,                              // Value {Printer Unique Name}
                                            GPTPDCSchema.PROPERTY_ELEMENT_NAME,         // {P}
                                            GPTPDCSchema.DISPLAYNAME_NAME,                  // Name {DN}
                                            GPTPDCSchema.VALUE_ELEMENT_NAME);               // {V}

                    XmlNode xmlNodePrinterDisplayNode = _xmlTPDC.SelectSingleNode(strNodePath);
                    if (null == xmlNodePrinterDisplayNode)
                    {
                        gpReport.ErrorCode = MIREVO.GPResult.E_FAIL;
                        gpReport.ErrorMessage = "Printer Display Node not available";
                    }
                    else
                    {
                        // Uses InnerXml, as GetPrinters does, so the name comes back in the same
                        // escaped form.
                        strPrinterName = xmlNodePrinterDisplayNode.InnerXml;
                        gpReport.ErrorCode = MIREVO.GPResult.S_OK;
                    }
                }
            }
            catch (System.Exception e)
            {
                gpReport.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpReport.ErrorMessage = "GetPrinterNameFromUniqueName(...) :- " + e.Message;
            }

            return gpReport;
        }

        public MIREVO.GPResult GetUniqueNameFromPrinterName(TString strPrinterName, out TString strUniqueName)
        {
            MIREVO.GPResult gpReport = new MIREVO.GPResult();
            strUniqueName = System.String.Empty;

            try
            {
                if (string.IsNullOrEmpty(strPrinterName))
                {
                    gpReport.ErrorCode = MIREVO.GPResult.E_FAIL;
                    gpReport.ErrorMessage = "Invalid Printer Name.";
                }
                else
                {
                    // For display name Y the path is //PC/P[@N="DN"][V="Y"]/.. It picks the
                    // display-name property whose V text equals Y exactly and steps up to its PC
                    // parent.
                    TString strNodePath = string.Format("//{0}/{1}[@{2}=\"{3}\"][{4}=\"{5}\"]/..",
                        GPTPDCSchema.PRINTERCAPABILITIES_NAME,
                        GPTPDCSchema.PROPERTY_ELEMENT_NAME,         // {P}
                        GPTPDCSchema.NAME_ATTRIBUTE_NAME,     // {N}
                        GPTPDCSchema.DISPLAYNAME_NAME, // {DN}
                        GPTPDCSchema.VALUE_ELEMENT_NAME,            // [{V}
                        strPrinterName); // <="PlaceHolder For Printer Display Name"] } , Example: <V>HP LaserJet 4345 mfp</V>

                    XmlNode xmlNodePrinterCapabilities = _xmlTPDC.SelectSingleNode(strNodePath);
                    if (null == xmlNodePrinterCapabilities)
                    {
                        gpReport.ErrorCode = MIREVO.GPResult.E_FAIL;
                        gpReport.ErrorMessage = "Failed to query Printer Capabilities Node for '" + strPrinterName + "'.";
                    }
                    else
                    {
                        // The unique name is that PC element's N attribute, the same key that
                        // GetPrinters uses.
                        XmlAttribute xmlPrinterNameAttribute = xmlNodePrinterCapabilities.Attributes[GPTPDCSchema.NAME_ATTRIBUTE_NAME];
                        if (null == xmlPrinterNameAttribute)
                        {
                            gpReport.ErrorCode = MIREVO.GPResult.E_FAIL;
                            gpReport.ErrorMessage = "Name attribute not present in TPDC Printer Capabilities.";
                        }
                        else
                        {
                            strUniqueName = xmlPrinterNameAttribute.Value;
                            gpReport.ErrorCode = MIREVO.GPResult.S_OK;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                gpReport.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpReport.ErrorMessage = "GetUniqueNameFromPrinterName(...) :- " + e.Message;
            }

            return gpReport;
        }

        public MIREVO.GPResult GetPrinterMaxCopies(TString strUniqueName, out int nMaxCopies)
        {
            MIREVO.GPResult gpReport = new MIREVO.GPResult();
            // Preset to 1 for the early-failure paths. A failed TryParse below overwrites it with
            // 0.
            nMaxCopies = 1;

            try
            {
                if (string.IsNullOrEmpty(strUniqueName))
                {
                    gpReport.ErrorCode = MIREVO.GPResult.E_FAIL;
                    gpReport.ErrorMessage = "Invalid Printer Unique Name.";
                }
                else
                {
                    // For unique name X the path is //PC[@N="X"]/P[@N="MC"]/V.
                    TString strNodePath = TString.Format("//{0}[@{1}=\"{2}\"]/{3}[@{1}=\"{4}\"]/{5}",
                                            GPTPDCSchema.PRINTERCAPABILITIES_NAME,  // Node {PC}
                                            GPTPDCSchema.NAME_ATTRIBUTE_NAME,           // Name {N}
                                            strUniqueName,                          // Value {Printer Unique Name}
                                            GPTPDCSchema.PROPERTY_ELEMENT_NAME,     // {P}
                                            GPTPDCSchema.MAX_COPY_COUNT_NAME,           // Name {MC}
                                            GPTPDCSchema.VALUE_ELEMENT_NAME);           // {V}

                    // The V text is parsed with NumberStyles.Any under the invariant culture, so "
                    // 1,000 " gives 1000. Empty or non-numeric text takes the E_FAIL branch.
                    XmlNode xmlMaxCopyCount = _xmlTPDC.SelectSingleNode(strNodePath);
                    if (null == xmlMaxCopyCount)
                    {
                        gpReport.ErrorCode = MIREVO.GPResult.E_FAIL;
                        gpReport.ErrorMessage = "Max Copy Count Node not available.";
                    }
                    else if (!int.TryParse(xmlMaxCopyCount.InnerXml, NumberStyles.Any, CultureInfo.InvariantCulture, out nMaxCopies))
                    {
                        gpReport.ErrorCode = MIREVO.GPResult.E_FAIL;
                        gpReport.ErrorMessage = "TryParse(...) failed to get Max Copy Count.";
                    }
                    else
                    {
                        gpReport.ErrorCode = MIREVO.GPResult.S_OK;
                    }
                }
            }
            catch (System.Exception e)
            {
                gpReport.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpReport.ErrorMessage = "GetPrinterMaxCopies(...) :- " + e.Message;
            }

            return gpReport;
        }

        public MIREVO.GPResult GetLandscapeAngle(TString strUniqueName, out uint unAngle)
        {
            MIREVO.GPResult gpReport = new MIREVO.GPResult();
            // Stays 0 on every failure path, because UInt32.TryParse also writes 0 when it fails.
            unAngle = 0;

            try
            {
                if (string.IsNullOrEmpty(strUniqueName))
                {
                    gpReport.ErrorCode = MIREVO.GPResult.E_FAIL;
                    gpReport.ErrorMessage = "Invalid Printer Unique Name.";
                }
                else
                {
                    // For unique name X the path is //PC[@N="X"]/F[@N="OR"]/P[@N="LR"]/V. The
                    // rotation is a property nested in the orientation feature, unlike the direct
                    // P children read by the other queries.
                    TString strNodePath = TString.Format("//{0}[@{1}=\"{2}\"]/{3}[@{1}=\"{4}\"]/{5}[@{1}=\"{6}\"]/{7}",

                                            GPTPDCSchema.PRINTERCAPABILITIES_NAME,      // Node {PC}
                                            GPTPDCSchema.NAME_ATTRIBUTE_NAME,               // Name {N}
                                            strUniqueName,                              // Value {Printer Unique Name}

                                            GPTPDCSchema.FEATURE_ELEMENT_NAME,              // {F}
                                            GPTPDCSchema.ORIENTATION_NAME,                  // Name {OR}

                                            GPTPDCSchema.PROPERTY_ELEMENT_NAME,             // {P}
                                            GPTPDCSchema.LANDSCAPE_ROTATION_NAME,           // Name {LR}

                                            GPTPDCSchema.VALUE_ELEMENT_NAME);               // {V}
                    XmlNode xmlLandscapeAngle = _xmlTPDC.SelectSingleNode(strNodePath);
                    if (null == xmlLandscapeAngle)
                    {
                        gpReport.ErrorCode = MIREVO.GPResult.E_FAIL;
                        gpReport.ErrorMessage = "Landscape Rotation Angle Node not available.";
                    }
                    else if (!UInt32.TryParse(xmlLandscapeAngle.InnerXml, NumberStyles.Any, CultureInfo.InvariantCulture, out unAngle))
                    {
                        // The parse is unsigned: "270" gives 270, but "-90" fails here and leaves
                        // the angle at 0.
                        gpReport.ErrorCode = MIREVO.GPResult.E_FAIL;
                        gpReport.ErrorMessage = "TryParse(...) failed to get Landscape Angle.";
                    }
                    else
                    {
                        gpReport.ErrorCode = MIREVO.GPResult.S_OK;
                    }
                }
            }
            catch (System.Exception e)
            {
                gpReport.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpReport.ErrorMessage = "GetLandscapeAngle(...) :- " + e.Message;
            }

            return gpReport;
        }

        public MIREVO.GPResult IsPrinterCollateSupported(TString strUniqueName, out bool bIsCollateSupported)
        {
            MIREVO.GPResult gpReport = new MIREVO.GPResult();
            bIsCollateSupported = false;

            try
            {
                if (string.IsNullOrEmpty(strUniqueName))
                {
                    gpReport.ErrorCode = MIREVO.GPResult.E_FAIL;
                    gpReport.ErrorMessage = "Invalid Printer Unique Name.";
                }
                else
                {
                    // For unique name X the path is //PC[@N="X"]/P[@N="CS"]/V.
                    TString strNodePath = TString.Format("//{0}[@{1}=\"{2}\"]/{3}[@{1}=\"{4}\"]/{5}",
                                            GPTPDCSchema.PRINTERCAPABILITIES_NAME,  // Node {PC}
                                            GPTPDCSchema.NAME_ATTRIBUTE_NAME,           // Name {N}
                                            strUniqueName,                          // Value {Printer Unique Name}

                                            GPTPDCSchema.PROPERTY_ELEMENT_NAME,     // {P}
                                            GPTPDCSchema.COLLATE_SUPPORT_NAME,      // Name {CS}

                                            GPTPDCSchema.VALUE_ELEMENT_NAME);       // {V}
                    XmlNode xmlCollateSupport = _xmlTPDC.SelectSingleNode(strNodePath);
                    if (null == xmlCollateSupport)
                    {
                        gpReport.ErrorCode = MIREVO.GPResult.E_FAIL;
                        gpReport.ErrorMessage = "Collate Support Node not available.";
                    }
                    else
                    {
                        int nIsCollateSupported = 0;
                        if (!int.TryParse(xmlCollateSupport.InnerXml, NumberStyles.Any, CultureInfo.InvariantCulture, out nIsCollateSupported))
                        {
                            gpReport.ErrorCode = MIREVO.GPResult.E_FAIL;
                            gpReport.ErrorMessage = "TryParse(...) failed to get Collate Support.";
                        }
                        else
                        {
                            // Only the value 1 means supported. "0" and "2" both give false with
                            // S_OK, and only text that cannot be parsed gives E_FAIL.
                            bIsCollateSupported = (1 == nIsCollateSupported);
                            gpReport.ErrorCode = MIREVO.GPResult.S_OK;
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                gpReport.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpReport.ErrorMessage = "IsPrinterCollateSupported(...) :- " + e.Message;
            }

            return gpReport;
        }
    }
}
