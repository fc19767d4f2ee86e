using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

using MIREVO;
using Microsoft.Win32;

namespace SolviTec
{
    #region ZalviDor TPDC Reader Class

    /// <summary>
    /// ZalviDor TPDC reading class
    /// </summary>
    public class GPTPDCReader
    {
        #region Constants

        /// <summary>
        /// ZalviDor printer port
        /// </summary>
        private const string GP_PRINTER_PORT = "LPT1";

        #endregion //Constants

        #region Private member variables

        /// <summary>
        /// The parsed cache file. It stays null until the first Load that reaches the parse step,
        /// and every lookup method reads from it.
        /// </summary>
        private XmlDocument _xmlTPDC = null;
        /// <summary>
        /// The one shared reader that CreateInstance hands out. It is set before Load runs and
        /// cleared again if Load fails, so a later CreateInstance calls Load again only after a failure.
        /// </summary>
        private static GPTPDCReader _gpTPDCReader = null;
        /// <summary>
        /// The path of the file now held in _xmlTPDC. Load compares it with the registry value to
        /// decide whether the file needs to be parsed again.
        /// </summary>
        private string _strTPDCFilePath = string.Empty;

        #endregion //Private member variables

        #region CTOR, destructor

        /// <summary>
        /// Private constructor
        /// </summary>
        private GPTPDCReader()
        {
        }

        #endregion //CTOR, destructor

        #region Public interface

        /// <summary>
        /// Create an instance of GPTPDCReader, if not available and call Load
        /// </summary>
        /// <param name="gpTPDCReader"> GPTPDCReader instance</param>
        /// <returns>Execution Status, <B>GPResult</B> instance</returns>
        public static GPResult CreateInstance(out GPTPDCReader gpTPDCReader)
        {
            // Creates the shared reader and loads it until a load succeeds. Later calls return
            // the existing reader with S_OK and do not reload it. Use Refresh to pick up a changed
            // registry path.
            GPResult retVal = new GPResult();

            // The out parameter stays null whenever Load fails, so callers must check the result
            // before they use it.
            gpTPDCReader = null;

            try
            {
                bool bLoadFailed = false;

                if (null == _gpTPDCReader)
                {
                    _gpTPDCReader = new GPTPDCReader();

                    // retVal takes Load's own result here, so on failure the caller sees Load's
                    // error code and message. On success it may be S_OK or S_FALSE until it is set
                    // to S_OK below.
                    bLoadFailed = GPResult.FAILED(retVal = _gpTPDCReader.Load());

                    if (bLoadFailed)
                    {
                        _gpTPDCReader = null;
                    }
                }

                // On a call after a successful load, bLoadFailed is still false, so the stored
                // instance is returned without any file access.
                if (!bLoadFailed)
                {
                    gpTPDCReader = _gpTPDCReader;

                    retVal.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                retVal.ErrorCode = GPResult.E_EXCEPTION;
                retVal.ErrorMessage = "CreateInstance(...) :- " + ex.ToString();
            }

            return retVal;
        }

        /// <summary>
        /// Refresh TPDC cache
        /// </summary>
        /// <returns>Execution Status, <B>GPResult</B> instance</returns>
        public GPResult Refresh()
        {
            // Reads the registry path again and parses the file only if the path differs from the
            // one already loaded. The result is S_FALSE when nothing was reparsed.
            GPResult retVal = new GPResult();

            try
            {
                retVal = Load();
            }
            catch (Exception ex)
            {
                retVal.ErrorCode = GPResult.E_EXCEPTION;
                retVal.ErrorMessage = "Refresh(...) :- " + ex.ToString();
            }

            return retVal;
        }

        /// <summary>
        /// Load the TPDC for current logged in user
        /// </summary>
        /// <returns>Execution Status, <B>GPResult</B> instance</returns>
        private GPResult Load()
        {
            // Finds the cache file through HKLM\Software\ZalviDor\Azara\Users\<SID>, where the
            // key's default value holds the path, and parses it into _xmlTPDC.
            GPResult retVal = new GPResult();

            try
            {
                string strAzaraTPDCFilePath = string.Empty, strActiveUserSID = string.Empty;

                // Read the SID of the process user, fall back to the local system account
                if (GPResult.FAILED(retVal = SysInfo.GetProcessUserSID(out strActiveUserSID)))
                {
                    // This failure code is overwritten by every branch below, so a failed SID
                    // lookup does not by itself fail Load. Only the fallback SID is used.
                    retVal.ErrorCode = GPResult.E_FAIL;
                    retVal.ErrorMessage = "SysInfo.GetProcessUserSID(...) failed.";

                    // S-1-5-18 is the well-known SID of the LocalSystem account, so a process
                    // whose user cannot be read looks up the SYSTEM entry instead.
                    strActiveUserSID = "S-1-5-18";
                }

                // Open the user's key under the ZalviDor registry folder
                using (RegistryKey gpActiveUserKey = Registry.LocalMachine.OpenSubKey("Software\\ZalviDor\\Azara\\Users\\" + strActiveUserSID, RegistryKeyPermissionCheck.Default, System.Security.AccessControl.RegistryRights.QueryValues))
                {
                    // OpenSubKey returns null for a missing key. The key is opened for QueryValues
                    // only, and no write is attempted.
                    if (null == gpActiveUserKey)
                    {
                        retVal.ErrorCode = GPResult.E_FAIL;
                        retVal.ErrorMessage = "Active User SID Users Key not found - " + strActiveUserSID;
                    }
                    else
                    {
                        // Read TPDC file path from registry

                        strAzaraTPDCFilePath = (string)gpActiveUserKey.GetValue(string.Empty, string.Empty);

                        // File.Exists also returns false when the caller lacks permission to see
                        // the file, so an access problem is reported as a missing file.
                        if (!File.Exists(strAzaraTPDCFilePath))
                        {
                            retVal.ErrorCode = GPResult.E_FAIL;
                            retVal.ErrorMessage = "TPDC File " + strAzaraTPDCFilePath + " is not present.";
                        }
                        // If we have already loaded the same TPDC, then just return
                        else if (null != _xmlTPDC && _strTPDCFilePath == strAzaraTPDCFilePath)
                        {
                            // S_FALSE here means success with no reload. Callers that test only
                            // for failure treat it like S_OK.
                            retVal.ErrorCode = GPResult.S_FALSE;
                        }
                        else
                        {
                            // Clean up any old XML documents

                            _xmlTPDC = null;

                            // Load the new TPDC XML document 

                            _xmlTPDC = new XmlDocument();

                            // Open TPDC and read TPDC file.

                            _xmlTPDC.Load(strAzaraTPDCFilePath);

                            // The path is recorded only after XmlDocument.Load succeeds. If
                            // parsing throws, _xmlTPDC is left as the new empty document and the
                            // old path is kept, so the next Load with the same path parses again
                            // rather than returning S_FALSE.
                            _strTPDCFilePath = strAzaraTPDCFilePath;

                            retVal.ErrorCode = GPResult.S_OK;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                retVal.ErrorCode = GPResult.E_EXCEPTION;
                retVal.ErrorMessage = "Load(...) :- " + ex.ToString();
            }

            return retVal;
        }

        /// <summary>
        /// Get the enabled printer list
        /// </summary>
        /// <param name="printersList">Out param, List of printers</param>
        /// <returns>Execution Status, <B>GPResult</B> instance</returns>
        public GPResult GetPrinters(out Dictionary<string, string> printersList)
        {
            // Builds a map from display name to unique name for every PC element whose E attribute
            // parses to exactly 1. Elements without E, or with any other value, are left out.
            GPResult retVal = new GPResult();

            // printersList is null only when no document is loaded. In every other case the caller
            // gets a dictionary, which may be empty or only partly filled if the loop stopped
            // early.
            printersList = null;

            try
            {
                if (null == _xmlTPDC)
                {
                    retVal.ErrorCode = GPResult.E_FAIL;
                    retVal.ErrorMessage = "Invalid TPDC XML Document.";
                }
                else
                {
                    printersList = new Dictionary<string, string>();

                    // GetElementsByTagName searches the whole document, so PC elements at any
                    // depth are listed, in document order.
                    XmlNodeList xmlAvailablePrinters = _xmlTPDC.GetElementsByTagName(GPTPDCSchema.PRINTERCAPABILITIES_NAME);

                    if (0 == xmlAvailablePrinters.Count)
                    {
                        // A document with no PC elements gives S_FALSE and an empty dictionary,
                        // not a failure.
                        retVal.ErrorCode = GPResult.S_FALSE;
                    }
                    else
                    {
                        string strXPath = string.Empty;

                        // The code starts at S_FALSE so that the FAILED check after the loop can
                        // tell whether a break set E_FAIL. If it did not, the result becomes S_OK.
                        retVal.ErrorCode = GPResult.S_FALSE;

                        foreach (XmlNode xmlPCNode in xmlAvailablePrinters)
                        {
                            XmlAttribute xmlEnbAttrib = xmlPCNode.Attributes[GPTPDCSchema.ENABLED_ATTRIBUTE_NAME];

                            // If enabled attribute not present, that's all right

                            if (null != xmlEnbAttrib)
                            {
                                int intPE = 0;

                                // NumberStyles.Any accepts surrounding whitespace, a sign, a
                                // decimal point and thousands separators, so " 1 ", "+1" and "1.0"
                                // all enable the printer. "2" and "true" do not.
                                if (int.TryParse(xmlEnbAttrib.InnerText.Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out intPE)
                                    && 1 == intPE)
                                {
                                    XmlAttribute xmlNameAttrib = xmlPCNode.Attributes[GPTPDCSchema.NAME_ATTRIBUTE_NAME];

                                    if (null == xmlNameAttrib)
                                    {
                                        // A missing N attribute stops the whole loop. Printers
                                        // already added stay in the dictionary, but the result is
                                        // E_FAIL.
                                        retVal.ErrorCode = GPResult.E_FAIL;
                                        retVal.ErrorMessage = "Printer unique name is missing in TPDC.";
                                        break;
                                    }

                                    string strUniqueNameFromAttrib = xmlNameAttrib.Value;

                                    // This is a relative XPath evaluated from the PC node,
                                    // P[@N="DN"]/V, meaning the V child of the property named DN.
                                    // Only the first match is used.
                                    strXPath = string.Format(CultureInfo.InvariantCulture, "{0}[@{1}=\"{2}\"]/{3}", GPTPDCSchema.PROPERTY_ELEMENT_NAME, GPTPDCSchema.NAME_ATTRIBUTE_NAME, GPTPDCSchema.DISPLAYNAME_NAME, GPTPDCSchema.VALUE_ELEMENT_NAME);

                                    XmlNode xmlDNameNode = xmlPCNode.SelectSingleNode(strXPath);

                                    if (null == xmlDNameNode)
                                    {
                                        retVal.ErrorCode = GPResult.E_FAIL;
                                        retVal.ErrorMessage = "Printer '" + strUniqueNameFromAttrib + "' Display Node not available.";
                                        // A missing display-name node also stops the loop with
                                        // E_FAIL, keeping the entries added so far.
                                        break;
                                    }

                                    string strDisplayName = xmlDNameNode.InnerText;

                                    // Dictionary.Add throws on a duplicate key. Two enabled
                                    // printers with the same display name therefore end in
                                    // E_EXCEPTION with a partly filled dictionary. Keys compare
                                    // ordinally and are case-sensitive.
                                    printersList.Add(strDisplayName, strUniqueNameFromAttrib);
                                }
                            }
                        }

                        // The only failing codes that can reach this check come from the breaks
                        // above. S_FALSE is promoted to S_OK here.
                        if (!GPResult.FAILED(retVal))
                        {
                            retVal.ErrorCode = GPResult.S_OK;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                retVal.ErrorCode = GPResult.E_EXCEPTION;
                retVal.ErrorMessage = "GetPrinters(...) :- " + ex.ToString();
            }

            return retVal;
        }

        /// <summary>
        /// Extract Integer value from XML Node Inner Text
        /// </summary>
        /// <param name="xmlNode">XML node</param>
        /// <param name="unValue">Out param, Integer value</param>
        /// <returns>Execution Status, <B>GPResult</B> instance</returns>
        private static GPResult GetValue(XmlNode xmlNode, out uint unValue)
        {
            // Parses a node's inner text as uint. The result is 0 when the node is null or the
            // text does not parse.
            GPResult retVal = new GPResult();

            unValue = 0;

            try
            {
                if (null == xmlNode)
                {
                    retVal.ErrorCode = GPResult.E_FAIL;
                    retVal.ErrorMessage = "GPTPDCReader_GetValue(...) :- ---- The XMLNode object is null.";
                }
                else if (!uint.TryParse(xmlNode.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out unValue))
                {
                    retVal.ErrorCode = GPResult.E_FAIL;
                    retVal.ErrorMessage = "GPTPDCReader_GetValue(...) :- " + "\"" + xmlNode.InnerText + "\"" + " is not a valid Integer value.";
                }
                else
                {
                    retVal.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                retVal.ErrorCode = GPResult.E_EXCEPTION;
                retVal.ErrorMessage = "GPTPDCReader_GetValue(...) :- " + ex.ToString();
            }

            return retVal;
        }

        /// <summary>
        /// Get the printer name from <B>PC N</B> attribute
        /// </summary>
        /// <param name="strUniqueName">Printer unique name</param>
        /// <param name="strPrinterName">Out param, Printer name. In <B>Printer a (File:)</B>, <B>Printer a</B> is considered printer name</param>
        /// <returns>Execution Status, <B>GPResult</B> instance</returns>
        public GPResult GetPrinterNameFromUniqueName(
            string strUniqueName,
            out string strPrinterName)
        {
            // Looks up the display name (P[@N="DN"]/V) of the PC element whose N attribute equals
            // the unique name. This is the name later passed to the printer driver.
            GPResult retVal = new GPResult();

            strPrinterName = string.Empty;

            try
            {
                if (string.IsNullOrEmpty(strUniqueName))
                {
                    retVal.ErrorCode = GPResult.E_FAIL;
                    retVal.ErrorMessage = "Invalid Printer Unique Name";
                }
                else
                {
                    // The unique name is placed between double quotes without escaping. A name
                    // that contains a double quote makes the XPath invalid, and the exception
                    // surfaces as E_EXCEPTION.
                    string strXPath = string.Format(CultureInfo.InvariantCulture, "//{0}[@{1}=\"{2}\"]/{3}[@{1}=\"{4}\"]/{5}",
                                                    GPTPDCSchema.PRINTERCAPABILITIES_NAME,
                                                    GPTPDCSchema.NAME_ATTRIBUTE_NAME,
                                                    strUniqueName,
                                                    GPTPDCSchema.PROPERTY_ELEMENT_NAME,
                                                    GPTPDCSchema.DISPLAYNAME_NAME,
                                                    GPTPDCSchema.VALUE_ELEMENT_NAME);

                    // If no document is loaded, _xmlTPDC is null and this call throws, which is
                    // reported as E_EXCEPTION rather than E_FAIL.
                    XmlNode xmlDisplayNameNode = _xmlTPDC.SelectSingleNode(strXPath);

                    if (null == xmlDisplayNameNode)
                    {
                        retVal.ErrorCode = GPResult.E_FAIL;
                        retVal.ErrorMessage = "Printer '" + strUniqueName + "' Display Node not available.";
                    }
                    else
                    {
                        // InnerText is returned as stored, without trimming.
                        strPrinterName = xmlDisplayNameNode.InnerText;

                        retVal.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception ex)
            {
                retVal.ErrorCode = GPResult.E_EXCEPTION;
                retVal.ErrorMessage = "GetPrinterNameFromUniqueName(...) :- " + ex.ToString();
            }

            return retVal;
        }

        /// <summary>
        /// Get the printer driver name from <B>PDC N</B> attribute
        /// </summary>
        /// <param name="strUniqueName">Printer unique name</param>
        /// <param name="strDriverName">Out param, Printer driver name</param>
        /// <returns>Execution Status, <B>GPResult</B> instance</returns>
        public GPResult GetDriverNameFromUniqueName(
            string strUniqueName,
            out string strDriverName)
        {
            // The driver name is the N attribute of the element that directly contains the
            // matching PC element.
            GPResult retVal = new GPResult();

            strDriverName = string.Empty;

            try
            {
                if (string.IsNullOrEmpty(strUniqueName))
                {
                    retVal.ErrorCode = GPResult.E_FAIL;
                    retVal.ErrorMessage = "Invalid Printer Unique Name";
                }
                else
                {
                    // The first PC element with this N anywhere in the document is used. Later
                    // duplicates are ignored.
                    string strXPath = string.Format(CultureInfo.InvariantCulture, "//{0}[@{1}=\"{2}\"]",
                                                    GPTPDCSchema.PRINTERCAPABILITIES_NAME,
                                                    GPTPDCSchema.NAME_ATTRIBUTE_NAME,
                                                    strUniqueName);

                    XmlNode xmlNode = _xmlTPDC.SelectSingleNode(strXPath);

                    if (null == xmlNode)
                    {
                        retVal.ErrorCode = GPResult.E_FAIL;
                        retVal.ErrorMessage = "Printer Unique Name " + "\'" + strUniqueName + "\'" + " Node not available.";
                    }
                    else
                    {
                        // For a PC element directly under the document root, ParentNode is the
                        // XmlDocument, which has no attributes. That case fails on the attribute
                        // check below, not on the null check.
                        XmlNode xmlParent = xmlNode.ParentNode;

                        if (null == xmlParent)
                        {
                            retVal.ErrorCode = GPResult.E_FAIL;
                            retVal.ErrorMessage = "Printer driver node for " + "\'" + strUniqueName + "\'" + " is not available.";
                        }
                        else if (null == xmlParent.Attributes[GPTPDCSchema.NAME_ATTRIBUTE_NAME])
                        {
                            retVal.ErrorCode = GPResult.E_FAIL;
                            retVal.ErrorMessage = "Printer driver name attribute for " + "\'" + strUniqueName + "\'" + " is not available.";
                        }
                        else
                        {
                            strDriverName = xmlParent.Attributes[GPTPDCSchema.NAME_ATTRIBUTE_NAME].Value;

                            retVal.ErrorCode = GPResult.S_OK;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                retVal.ErrorCode = GPResult.E_EXCEPTION;
                retVal.ErrorMessage = "GetPrinterNameFromUniqueName(...) :- " + ex.ToString();
            }

            return retVal;
        }

        /// <summary>
        /// Get the printer unique name from its display name
        /// </summary>
        /// <param name="strPrinterName">Printer (Display) name</param>
        /// <param name="strUniqueName">Out param, Printer unique name</param>
        /// <returns>Execution Status, <B>GPResult</B> instance</returns>
        public GPResult GetUniqueNameFromPrinterName(
            string strPrinterName,
            out string strUniqueName)
        {
            // retVal starts at S_OK and the search loop never changes it, so only the
            // null-attribute check below can turn this into a failure.
            GPResult retVal = new GPResult(string.Empty, GPResult.S_OK);

            strUniqueName = string.Empty;

            try
            {
                if (string.IsNullOrEmpty(strPrinterName))
                {
                    retVal.ErrorCode = GPResult.E_FAIL;
                    retVal.ErrorMessage = "Invalid Printer Name.";
                }
                else
                {
                    // Selects every display-name value node in the document. The match against
                    // strPrinterName is done in code rather than in the XPath, so the name needs
                    // no quoting.
                    string strXPath = string.Format(CultureInfo.InvariantCulture, "//{0}/{1}[@{2}=\"{3}\"]/{4}",
                                                    GPTPDCSchema.PRINTERCAPABILITIES_NAME,
                                                    GPTPDCSchema.PROPERTY_ELEMENT_NAME,
                                                    GPTPDCSchema.NAME_ATTRIBUTE_NAME,
                                                    GPTPDCSchema.DISPLAYNAME_NAME,
                                                    GPTPDCSchema.VALUE_ELEMENT_NAME);

                    XmlNodeList xmlPrinterCaps = _xmlTPDC.SelectNodes(strXPath);
                    XmlAttribute xmlNameAttrib = null;

                    foreach (XmlNode node in xmlPrinterCaps)
                    {
                        // The comparison is ordinal and case-sensitive, with no trimming. When
                        // several printers share a display name, the first in document order wins.
                        if (strPrinterName == node.InnerText)
                        {
                            // The path runs V -> P -> PC. The unique name is the N attribute of
                            // the PC element that owns this display-name property.
                            xmlNameAttrib = node.ParentNode.ParentNode.Attributes[GPTPDCSchema.NAME_ATTRIBUTE_NAME];

                            break;
                        }
                    }

                    // If no errors so far

                    if (!GPResult.FAILED(retVal))
                    {
                        if (null == xmlNameAttrib)
                        {
                            retVal.ErrorCode = GPResult.E_FAIL;
                            retVal.ErrorMessage = "Either printer " + "\'" + strPrinterName + "\'" + " is not present or Name attribute not present in TPDC Printer Capabilities.";
                        }
                        else
                        {
                            strUniqueName = xmlNameAttrib.Value;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                retVal.ErrorCode = GPResult.E_EXCEPTION;
                retVal.ErrorMessage = "GetUniqueNameFromPrinterName(...) :- " + ex.ToString();
            }

            return retVal;
        }

        #region Methods to read printer capabilities like MaxCopies

        /// <summary>
        /// Get the maximum copies that the printer supports
        /// </summary>
        /// <param name="strPrinterUniqueName">Printer unique name</param>
        /// <param name="nMaxCopies">Out param, Maximum copies printer can support</param>
        /// <returns>Execution Status, <B>GPResult</B> instance</returns>
        public GPResult GetPrinterMaxCopies(string strPrinterUniqueName, out int nMaxCopies)
        {
            // Tries the cached MC property first. If that fails for any reason other than an empty
            // name, it asks the driver through DeviceCapabilities(DC_COPIES).
            GPResult retVal = new GPResult();

            // 1 is the value returned when nothing else sets it. TryParse below overwrites it,
            // including with 0 when parsing fails.
            nMaxCopies = 1;

            // This flag is set only for an empty unique name, which skips the driver query. Every
            // other phase-one failure falls through to the driver.
            bool bTerminateFurtherProcessing = false;

            try
            {
                if (string.IsNullOrEmpty(strPrinterUniqueName))
                {
                    bTerminateFurtherProcessing = true;
                    retVal.ErrorCode = GPResult.E_FAIL;
                    retVal.ErrorMessage = "Invalid Printer Unique Name.";
                }
                else
                {
                    string strXPath = string.Format(CultureInfo.InvariantCulture, "//{0}[@{1}=\"{2}\"]/{3}[@{1}=\"{4}\"]/{5}",
                                                    GPTPDCSchema.PRINTERCAPABILITIES_NAME,
                                                    GPTPDCSchema.NAME_ATTRIBUTE_NAME,
                                                    strPrinterUniqueName,
                                                    GPTPDCSchema.PROPERTY_ELEMENT_NAME,
                                                    GPTPDCSchema.MAX_COPY_COUNT_NAME,
                                                    GPTPDCSchema.VALUE_ELEMENT_NAME);

                    XmlNode xmlMaxCopies = _xmlTPDC.SelectSingleNode(strXPath);

                    if (null == xmlMaxCopies)
                    {
                        retVal.ErrorCode = GPResult.E_FAIL;
                    }
                    else if (!int.TryParse(xmlMaxCopies.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out nMaxCopies))
                    {
                        retVal.ErrorCode = GPResult.E_FAIL;
                    }
                    else
                    {
                        retVal.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception ex)
            {
                retVal.ErrorCode = GPResult.E_EXCEPTION;
                retVal.ErrorMessage = "GetPrinterMaxCopies(.1.) :- " + ex.ToString();
            }


            // The second phase runs in its own try block, so an exception in the cache lookup does
            // not prevent the driver query.
            try
            {
                // Read GDI call
                if (!bTerminateFurtherProcessing)
                {
                    // This query runs only on a cache miss or an unparsable value. A cached value,
                    // even 0, is returned as is.
                    if (GPResult.FAILED(retVal))
                    {
                        string strPrinterName = string.Empty;

                        // retVal is replaced by the display-name lookup result. A cache miss
                        // followed by a successful driver query therefore reports S_OK.
                        if (GPResult.SUCCEEDED(retVal = GetPrinterNameFromUniqueName(strPrinterUniqueName, out strPrinterName)))
                        {
                            // DeviceCapabilities takes the printer's display name and a port
                            // string. The port passed here is always "LPT1", whatever port the
                            // printer actually uses.
                            int nMaxCpyCount = NativeMethods.DeviceCapabilities(strPrinterName,
                                                                                GP_PRINTER_PORT,
                                                                                NativeMethods.DeviceCapabilitiesFlags.DC_COPIES,
                                                                                IntPtr.Zero,
                                                                                IntPtr.Zero);

                            // DeviceCapabilities returns -1 on error, which becomes 1 copy. A
                            // return of 0 is kept as 0.
                            if (0 > nMaxCpyCount)
                            {
                                nMaxCpyCount = 1;
                            }

                            nMaxCopies = nMaxCpyCount;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                retVal.ErrorCode = GPResult.E_EXCEPTION;
                retVal.ErrorMessage = "GetPrinterMaxCopies(.2.) :- " + ex.ToString();
            }

            return retVal;
        }

        /// <summary>
        /// Get the landscape angle using which ZalviDor can rotate OSes
        /// </summary>
        /// <param name="strPrinterUniqueName">Printer unique name</param>
        /// <param name="unAngle">Out param, Landscape angle</param>
        /// <returns>Execution Status, <B>GPResult</B> instance</returns>
        public GPResult GetLandscapeAngle(string strPrinterUniqueName, out uint unAngle)
        {
            // Reads the LandscapeRotation property under the Orientation feature from the cache.
            // If that fails, it asks the driver with DC_ORIENTATION.
            GPResult retVal = new GPResult();

            unAngle = 0;

            bool bTerminateFurtherProcessing = false;

            try
            {
                if (string.IsNullOrEmpty(strPrinterUniqueName))
                {
                    bTerminateFurtherProcessing = true;
                    retVal.ErrorCode = GPResult.E_FAIL;
                    retVal.ErrorMessage = "Invalid Printer Unique Name.";
                }
                else
                {
                    // Example path: //PC[@N="<unique>"]/F[@N="OR"]/P[@N="LR"]/V. The property must
                    // sit inside the feature element, not directly under PC.
                    string strXPath = string.Format(CultureInfo.InvariantCulture, "//{0}[@{1}=\"{2}\"]/{3}[@{1}=\"{4}\"]/{5}[@{1}=\"{6}\"]/{7}",
                                                    GPTPDCSchema.PRINTERCAPABILITIES_NAME,
                                                    GPTPDCSchema.NAME_ATTRIBUTE_NAME,
                                                    strPrinterUniqueName,
                                                    GPTPDCSchema.FEATURE_ELEMENT_NAME,
                                                    GPTPDCSchema.ORIENTATION_NAME,
                                                    GPTPDCSchema.PROPERTY_ELEMENT_NAME,
                                                    GPTPDCSchema.LANDSCAPE_ROTATION_NAME,
                                                    GPTPDCSchema.VALUE_ELEMENT_NAME);

                    XmlNode xmlLandScapeAngle = _xmlTPDC.SelectSingleNode(strXPath);

                    if (null == xmlLandScapeAngle)
                    {
                        retVal.ErrorCode = GPResult.E_FAIL;
                    }
                    else if (!uint.TryParse(xmlLandScapeAngle.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out unAngle))
                    {
                        retVal.ErrorCode = GPResult.E_FAIL;
                    }
                    else
                    {
                        retVal.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception ex)
            {
                retVal.ErrorCode = GPResult.E_EXCEPTION;
                retVal.ErrorMessage = "GetLandscapeAngle(...) :- " + ex.ToString();
            }

            try
            {
                // Read GDI call
                if (!bTerminateFurtherProcessing)
                {
                    if (GPResult.FAILED(retVal))
                    {
                        string strPrinterName = string.Empty;

                        if (GPResult.SUCCEEDED(retVal = GetPrinterNameFromUniqueName(strPrinterUniqueName, out strPrinterName)))
                        {
                            // For DC_ORIENTATION, Win32 returns the rotation in degrees between
                            // portrait and landscape: 90 or 270, or 0 when landscape is not
                            // supported.
                            int nLandScapeAngle = NativeMethods.DeviceCapabilities(strPrinterName,
                                                                                   GP_PRINTER_PORT,
                                                                                   NativeMethods.DeviceCapabilitiesFlags.DC_ORIENTATION,
                                                                                   IntPtr.Zero,
                                                                                   IntPtr.Zero);

                            // An error return of -1 becomes 0, the same value as "no landscape",
                            // so the two cases cannot be told apart afterwards.
                            if (0 > nLandScapeAngle)
                            {
                                nLandScapeAngle = 0;
                            }

                            // The cast is lossless here because negative values were cleared
                            // above.
                            unAngle = (uint)nLandScapeAngle;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                retVal.ErrorCode = GPResult.E_EXCEPTION;
                retVal.ErrorMessage = "GetLandscapeAngle(.2.) :- " + ex.ToString();
            }


            return retVal;
        }

        /// <summary>
        /// Query printer 'Collate' capability
        /// </summary>
        /// <param name="strPrinterUniqueName">Printer unique name</param>
        /// <param name="bIsCollateSupported">Out param, <B>true</B> if supported, otherwise <B>false</B></param>
        /// <returns>Execution Status, <B>GPResult</B> instance</returns>
        public GPResult IsPrinterCollateSupported(string strPrinterUniqueName, out bool bIsCollateSupported)
        {
            // Reads the cached CS property. Only a value that parses to exactly 1 means supported.
            // If the property is missing or unparsable, it asks the driver with DC_COLLATE.
            GPResult retVal = new GPResult();

            bIsCollateSupported = false;

            bool bTerminateFurtherProcessing = false;

            try
            {
                if (string.IsNullOrEmpty(strPrinterUniqueName))
                {
                    bTerminateFurtherProcessing = true;
                    retVal.ErrorCode = GPResult.E_FAIL;
                    retVal.ErrorMessage = "Invalid Printer Unique Name.";
                }
                else
                {
                    string strXPath = string.Format(CultureInfo.InvariantCulture, "//{0}[@{1}=\"{2}\"]/{3}[@{1}=\"{4}\"]/{5}",
                                                    GPTPDCSchema.PRINTERCAPABILITIES_NAME,
                                                    GPTPDCSchema.NAME_ATTRIBUTE_NAME,
                                                    strPrinterUniqueName,
                                                    GPTPDCSchema.PROPERTY_ELEMENT_NAME,
                                                    GPTPDCSchema.COLLATE_SUPPORT_NAME,
                                                    GPTPDCSchema.VALUE_ELEMENT_NAME);

                    XmlNode xmlCollateSupport = _xmlTPDC.SelectSingleNode(strXPath);

                    if (null == xmlCollateSupport)
                    {
                        retVal.ErrorCode = GPResult.E_FAIL;
                    }
                    else
                    {
                        int intVal = 0;

                        if (!int.TryParse(xmlCollateSupport.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out intVal))
                        {
                            retVal.ErrorCode = GPResult.E_FAIL;
                        }
                        else
                        {
                            // Any parsable value other than 1, for example 2 or -1, is a definite
                            // "not supported" and does not trigger the driver query.
                            bIsCollateSupported = (1 == intVal ? true : false);

                            retVal.ErrorCode = GPResult.S_OK;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                retVal.ErrorCode = GPResult.E_EXCEPTION;
                retVal.ErrorMessage = "IsPrinterCollateSupported(.1.) :- " + ex.ToString();
            }

            try
            {
                // Read GDI call
                if (!bTerminateFurtherProcessing)
                {
                    if (GPResult.FAILED(retVal))
                    {
                        string strPrinterName = string.Empty;

                        if (GPResult.SUCCEEDED(retVal = GetPrinterNameFromUniqueName(strPrinterUniqueName, out strPrinterName)))
                        {
                            int nIsCollateSupported = NativeMethods.DeviceCapabilities(strPrinterName,
                                                                                       GP_PRINTER_PORT,
                                                                                       NativeMethods.DeviceCapabilitiesFlags.DC_COLLATE,
                                                                                       IntPtr.Zero,
                                                                                       IntPtr.Zero);

                            // DC_COLLATE returns 1 when collation is supported. Both 0 and the
                            // error value -1 map to false.
                            if (0 < nIsCollateSupported)
                            {
                                bIsCollateSupported = true;
                            }
                            else
                            {
                                bIsCollateSupported = false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                retVal.ErrorCode = GPResult.E_EXCEPTION;
                retVal.ErrorMessage = "IsPrinterCollateSupported(.2.) :- " + ex.ToString();
            }

            return retVal;
        }

        /// <summary>
        /// Query printer 'Duplex' capability
        /// </summary>
        /// <param name="strPrinterUniqueName">Printer unique name</param>
        /// <param name="bIsDuplexSupported">Out param, <B>true</B> if supported, otherwise <B>false</B>.</param>
        /// <returns>Execution Status, <B>GPResult</B> instance</returns>
        public GPResult IsPrinterDuplexSupported(string strPrinterUniqueName, out bool bIsDuplexSupported)
        {
            // Finds the PC element and lets the static overload read DS from it. A missing
            // element, property or number sends the method to the driver query with DC_DUPLEX.
            GPResult retVal = new GPResult();

            bIsDuplexSupported = false;

            bool bTerminateFurtherProcessing = false;

            try
            {
                if (string.IsNullOrEmpty(strPrinterUniqueName))
                {
                    bTerminateFurtherProcessing = true;

                    retVal.ErrorCode = GPResult.E_FAIL;
                    retVal.ErrorMessage = "Invalid Printer Unique Name.";
                }
                else
                {
                    string strXPath = string.Format(CultureInfo.InvariantCulture, "//{0}[@{1}=\"{2}\"]",
                                                    GPTPDCSchema.PRINTERCAPABILITIES_NAME,
                                                    GPTPDCSchema.NAME_ATTRIBUTE_NAME,
                                                    strPrinterUniqueName);

                    // SelectSingleNode returns null when no PC element matches. The static
                    // overload reports that as E_FAIL, which triggers the driver query rather than
                    // ending the method.
                    XmlNode xmlPCNode = _xmlTPDC.SelectSingleNode(strXPath);

                    if (!GPResult.FAILED(retVal = IsPrinterDuplexSupported(xmlPCNode, out bIsDuplexSupported)))
                    {
                        // Any non-failing code from the overload is normalised to S_OK.
                        retVal.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception ex)
            {
                retVal.ErrorCode = GPResult.E_EXCEPTION;
                retVal.ErrorMessage = "IsPrinterDuplexSupported(.1.) :- " + ex.ToString();
            }

            try
            {
                // Read GDI call
                if (!bTerminateFurtherProcessing)
                {
                    if (GPResult.FAILED(retVal))
                    {
                        string strPrinterName = string.Empty;

                        if (GPResult.SUCCEEDED(retVal = GetPrinterNameFromUniqueName(strPrinterUniqueName, out strPrinterName)))
                        {
                            int nIsDuplexSupported = NativeMethods.DeviceCapabilities(strPrinterName,
                                                                                      GP_PRINTER_PORT,
                                                                                      NativeMethods.DeviceCapabilitiesFlags.DC_DUPLEX,
                                                                                      IntPtr.Zero,
                                                                                      IntPtr.Zero);

                            // For DC_DUPLEX, Win32 returns 1 for duplex support and 0 for none. -1
                            // on error also maps to false.
                            if (0 < nIsDuplexSupported)
                            {
                                bIsDuplexSupported = true;
                            }
                            else
                            {
                                bIsDuplexSupported = false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                retVal.ErrorCode = GPResult.E_EXCEPTION;
                retVal.ErrorMessage = "IsPrinterDuplexSupported(.2.) :- " + ex.ToString();
            }

            return retVal;
        }

        /// <summary>
        /// Strip off printer capabilities and see if duplex is supported
        /// </summary>
        /// <param name="xmlPCNode">Printer capabilities XML Node</param>
        /// <param name="bIsDuplexSupported">Out param, <B>true</B> if supported, otherwise <B>false</B></param>
        /// <returns>Execution Status, <B>GPResult</B> instance</returns>
        private static GPResult IsPrinterDuplexSupported(XmlNode xmlPCNode, out bool bIsDuplexSupported)
        {
            // Reads P[@N="DS"]/V relative to the given PC element. Exactly 1 means supported. A
            // null node, a missing property or unparsable text gives E_FAIL with false.
            GPResult retVal = new GPResult();

            bIsDuplexSupported = false;

            try
            {
                if (null == xmlPCNode)
                {
                    retVal.ErrorCode = GPResult.E_FAIL;
                }
                else
                {
                    // The format arguments are out of order on purpose: {1} is the element name P,
                    // {0} the attribute N and {2} the property name, giving P[@N="DS"]/V.
                    string strXPath = string.Format(CultureInfo.InvariantCulture, "{1}[@{0}=\"{2}\"]/{3}", GPTPDCSchema.NAME_ATTRIBUTE_NAME, GPTPDCSchema.PROPERTY_ELEMENT_NAME, GPTPDCSchema.DUPLEX_SUPPORT_NAME, GPTPDCSchema.VALUE_ELEMENT_NAME);

                    XmlNode xmlDuplexSupport = xmlPCNode.SelectSingleNode(strXPath);

                    if (null == xmlDuplexSupport)
                    {
                        retVal.ErrorCode = GPResult.E_FAIL;
                    }
                    else
                    {
                        int intVal = 0;

                        if (!int.TryParse(xmlDuplexSupport.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out intVal))
                        {
                            retVal.ErrorCode = GPResult.E_FAIL;
                        }
                        else
                        {
                            bIsDuplexSupported = (1 == intVal ? true : false);

                            retVal.ErrorCode = GPResult.S_OK;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                retVal.ErrorCode = GPResult.E_EXCEPTION;
                retVal.ErrorMessage = "IsPrinterDuplexSupported(.3.) :- " + ex.ToString();
            }

            return retVal;
        }

        /// <summary>
        /// Query printer 'Color' capability
        /// </summary>
        /// <param name="strPrinterUniqueName">Printer unique name</param>
        /// <param name="bIsColorSupported">Out param, <B>true</B> if supported, otherwise <B>false</B>.</param>
        /// <returns>Execution Status, <B>GPResult</B> instance</returns>
        public GPResult IsPrinterColorSupported(string strPrinterUniqueName, out bool bIsColorSupported)
        {
            // This follows the same two-phase pattern as duplex: the cached CM property through
            // the static overload, then DC_COLORDEVICE from the driver.
            GPResult retVal = new GPResult();

            bIsColorSupported = false;

            bool bTerminateFurtherProcessing = false;

            try
            {
                if (string.IsNullOrEmpty(strPrinterUniqueName))
                {
                    bTerminateFurtherProcessing = true;

                    retVal.ErrorCode = GPResult.E_FAIL;
                    retVal.ErrorMessage = "Invalid Printer Unique Name.";
                }
                else
                {
                    string strXPath = string.Format(CultureInfo.InvariantCulture, "//{0}[@{1}=\"{2}\"]",
                                                    GPTPDCSchema.PRINTERCAPABILITIES_NAME,
                                                    GPTPDCSchema.NAME_ATTRIBUTE_NAME,
                                                    strPrinterUniqueName);

                    XmlNode xmlPCNode = _xmlTPDC.SelectSingleNode(strXPath);

                    if (!GPResult.FAILED(retVal = IsPrinterColorSupported(xmlPCNode, out bIsColorSupported)))
                    {
                        retVal.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception ex)
            {
                retVal.ErrorCode = GPResult.E_EXCEPTION;
                retVal.ErrorMessage = "IsPrinterColorSupported(.1.) :- " + ex.ToString();
            }

            // Read GDI call
            try
            {
                if (!bTerminateFurtherProcessing)
                {
                    if (GPResult.FAILED(retVal))
                    {
                        string strPrinterName = string.Empty;

                        if (GPResult.SUCCEEDED(retVal = GetPrinterNameFromUniqueName(strPrinterUniqueName, out strPrinterName)))
                        {
                            // For DC_COLORDEVICE, Win32 returns 1 for a colour printer and 0 for
                            // monochrome. Both 0 and -1 map to false.
                            int nIsColorSupported = NativeMethods.DeviceCapabilities(strPrinterName,
                                                                                     GP_PRINTER_PORT,
                                                                                     NativeMethods.DeviceCapabilitiesFlags.DC_COLORDEVICE,
                                                                                     IntPtr.Zero,
                                                                                     IntPtr.Zero);

                            if (0 < nIsColorSupported)
                            {
                                bIsColorSupported = true;
                            }
                            else
                            {
                                bIsColorSupported = false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                retVal.ErrorCode = GPResult.E_EXCEPTION;
                retVal.ErrorMessage = "IsPrinterColorSupported(.2.) :- " + ex.ToString();
            }

            return retVal;
        }

        /// <summary>
        /// Strip off printer capabilities and see if color is supported
        /// </summary>
        /// <param name="xmlPCNode">Printer capabilities XML Node</param>
        /// <param name="bIsColorSupported">Out param, <B>true</B> if supported, otherwise <B>false</B></param>
        /// <returns>Execution Status, <B>GPResult</B> instance</returns>
        private static GPResult IsPrinterColorSupported(XmlNode xmlPCNode, out bool bIsColorSupported)
        {
            // Reads P[@N="CM"]/V relative to the given PC element. Only 1 counts as colour. A null
            // node or a missing or unparsable value gives E_FAIL so the caller can fall back to
            // the driver.
            GPResult retVal = new GPResult();

            bIsColorSupported = false;

            try
            {
                if (null == xmlPCNode)
                {
                    retVal.ErrorCode = GPResult.E_FAIL;
                }
                else
                {
                    string strXPath = string.Format(CultureInfo.InvariantCulture, "{1}[@{0}=\"{2}\"]/{3}", GPTPDCSchema.NAME_ATTRIBUTE_NAME, GPTPDCSchema.PROPERTY_ELEMENT_NAME, GPTPDCSchema.COLOR_SUPPORT_NAME, GPTPDCSchema.VALUE_ELEMENT_NAME);

                    XmlNode xmlColorSupport = xmlPCNode.SelectSingleNode(strXPath);

                    if (null == xmlColorSupport)
                    {
                        retVal.ErrorCode = GPResult.E_FAIL;
                    }
                    else
                    {
                        int intVal = 0;

                        if (!int.TryParse(xmlColorSupport.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out intVal))
                        {
                            retVal.ErrorCode = GPResult.E_FAIL;
                        }
                        else
                        {
                            bIsColorSupported = (1 == intVal ? true : false);

                            retVal.ErrorCode = GPResult.S_OK;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                retVal.ErrorCode = GPResult.E_EXCEPTION;
                retVal.ErrorMessage = "IsPrinterColorSupported(.3.) :- " + ex.ToString();
            }

            return retVal;
        }

        #endregion //Methods to read printer capabilities like MaxCopies

        #endregion //Public interface
    }

    #endregion //ZalviDor TPDC Reader Class

    #region ZalviDor TPDC Schema

    /// <summary>
    /// ZalviDor TPDC Schema
    /// </summary>
    internal class GPTPDCSchema
    {
        /// <summary>
        /// Schema type element name
        /// </summary>
        public const string SCHEMA_TYPE = "T";

        /// <summary>
        /// Schema type value, Integer
        /// </summary>
        public const string SCHEMA_INTEGER = "TI";

        /// <summary>
        /// Schema type value, Decimal
        /// </summary>		
        public const string SCHEMA_DECIMAL = "TD";

        /// <summary>
        /// Schema type value, String
        /// </summary>
        public const string SCHEMA_STRING = "TS";

        /// <summary>
        /// Schema type value, IfThenElse
        /// </summary>
        public const string SCHEMA_CONDITIONAL = "TC";

        /// <summary>
        /// Element name constant <B>F</B>
        /// </summary>
        public const string FEATURE_ELEMENT_NAME = "F";

        /// <summary>
        /// Element name constant <B>O</B>
        /// </summary>
        public const string OPTION_ELEMENT_NAME = "O";

        /// <summary>
        /// Element name constant <B>P</B>
        /// </summary>
        public const string PROPERTY_ELEMENT_NAME = "P";

        /// <summary>
        /// Element name constant <B>V</B>
        /// </summary>
        public const string VALUE_ELEMENT_NAME = "V";

        /// <summary>
        /// Attribute name constant <B>N</B>
        /// </summary>
        public const string NAME_ATTRIBUTE_NAME = "N";

        /// <summary>
        /// Attribute name constant <B>UN</B>
        /// </summary>
        public const string UNIQUENAME_ATTRIBUTE_NAME = "UN";

        /// <summary>
        /// Attribute name constant <B>CD</B>
        /// </summary>
        public const string CHANGEID_ATTRIBUTE_NAME = "CD";

        /// <summary>
        /// Attribute name constant <B>E</B>
        /// </summary>
        public const string ENABLED_ATTRIBUTE_NAME = "E";

        /// <summary>
        /// Attrbitute nane constant <B>DV</B>
        /// </summary>
        public const string DRIVERVER_ATTRIBUTE_NAME = "DV";

        /// <summary>
        /// Attribute name constant <B>DO</B>
        /// </summary>
        public const string DEF_OPTION_ATTRIBUTE_NAME = "DO";

        /// <summary>
        /// Attribute name constant <B>NS</B>
        /// </summary>
        public const string NAMESPACE_ATTRIBUTE_NAME = "NS";

        /// <summary>
        /// Attribute name constant <B>ID</B>
        /// </summary>
        public const string ID_ATTRIBUTE_NAME = "ID";

        /// <summary>
        /// Element name constant <B>S</B>
        /// </summary>
        public const string SWITCH_ELEMENT_NAME = "S";

        /// <summary>
        /// Element name constant <B>C</B>
        /// </summary>
        public const string CASE_ELEMENT_NAME = "C";

        /// <summary>
        /// Element name constant <B>DN</B>
        /// </summary>
        public const string DISPLAYNAME_NAME = "DN";

        /// <summary>
        /// TPDC name element name constant <B>TPDC</B>
        /// </summary>
        public const string PRINTERCACHE_ROOT_NAME = "TPDC";

        /// <summary>
        /// TPDC printer driver cache element name constant <B>PDC</B>
        /// </summary>
        public const string PRINTERDRIVERCACHE_NAME = "PDC";

        /// <summary>
        /// Printer Capabilities element name constant <B>PC</B>
        /// </summary>
        public const string PRINTERCAPABILITIES_NAME = "PC";

        /// <summary>
        /// Printer Next Unique element name constant <B>NUN</B>
        /// </summary>
        public const string PRINTERNEXTUNIQUE_NAME = "NUN";

        /// <summary>
        /// Max copy count property element name constant <B>MC</B>
        /// </summary>
        public const string MAX_COPY_COUNT_NAME = "MC";

        /// <summary>
        /// Validation rules profile element name constant <B>RP</B>
        /// </summary>
        public const string RULES_PROFILE_NAME = "RP";

        /// <summary>
        /// Duplex support property element name constant <B>DS</B>
        /// </summary>
        public const string DUPLEX_SUPPORT_NAME = "DS";

        /// <summary>
        /// Collate support property element name constant <B>CS</B>
        /// </summary>
        public const string COLLATE_SUPPORT_NAME = "CS";

        /// <summary>
        /// Color support support element name constant <B>CM</B>
        /// </summary>
        public const string COLOR_SUPPORT_NAME = "CM";

        /// <summary>
        /// Media size property element name constant <B>MS</B>
        /// </summary>
        public const string MEDIA_SIZE_NAME = "MS";

        /// <summary>
        /// Max extent width property element name constant <B>AW</B>
        /// </summary>
        public const string MAX_EXTENT_WIDTH_NAME = "AW";

        /// <summary>
        /// Max extent height property element name constant <B>AH</B>
        /// </summary>
        public const string MAX_EXTENT_HEIGHT_NAME = "AH";

        /// <summary>
        /// Min extent width support property element name constant <B>IW</B>
        /// </summary>
        public const string MIN_EXTENT_WIDTH_NAME = "IW";

        /// <summary>
        /// Min extent height property element name constant <B>IH</B>
        /// </summary>
        public const string MIN_EXTENT_HEIGTH_NAME = "IH";

        /// <summary>
        /// Orientation feature element name constant <B>OR</B>
        /// </summary>
        public const string ORIENTATION_NAME = "OR";

        /// <summary>
        /// Portrait option property element name constant <B>OP</B>
        /// </summary>
        public const string PORTRAIT_NAME = "OP";

        /// <summary>
        /// Landscape option element name constant <B>OL</B>
        /// </summary>
        public const string LANDSCAPE_NAME = "OL";

        /// <summary>
        /// Landscape rotation property element name constant <B>LR</B>
        /// </summary>
        public const string LANDSCAPE_ROTATION_NAME = "LR";

        /// <summary>
        /// Mediasize width property element name constant <B>PW</B>
        /// </summary>
        public const string MEDIASIZE_WIDTH_NAME = "PW";

        /// <summary>
        /// Mediasize height property element name constant <B>PH</B>
        /// </summary>
        public const string MEDIASIZE_HEIGHT_NAME = "PH";

        /// <summary>
        /// Printable area x-coordinate property element name constant <B>AX</B>
        /// </summary>
        public const string PRINTABLEAREA_X_NAME = "AX";

        /// <summary>
        /// Printable area y-coordinate property element name constant <B>AY</B>
        /// </summary>
        public const string PRINTABLEAREA_Y_NAME = "AY";

        /// <summary>
        /// Printable area start x-coordinate property element name constant <B>SX</B>
        /// </summary>
        public const string PRINTABLEAREASTART_X_NAME = "SX";

        /// <summary>
        /// Printable area start y-coordinate property element name constant <B>SY</B>
        /// </summary>
        public const string PRINTABLEAREASTART_Y_NAME = "SY";

        /// <summary>
        /// Horizontal resolution property element name constant <B>RX</B>
        /// </summary>
        public const string RESOLUTION_X_NAME = "RX";

        /// <summary>
        /// Vertical resolution property element name constant <B>RY</B>
        /// </summary>
        public const string RESOLUTION_Y_NAME = "RY";

        /// <summary>
        /// Media type property element name constant <B>MT</B>
        /// </summary>
        public const string MEDIA_TYPE_NAME = "MT";

        /// <summary>
        /// Input bin property element name constant <B>IB</B>
        /// </summary>
        public const string INPUT_BIN_NAME = "IB";

        /// <summary>
        /// Output bin property element name constant <B>OB</B>
        /// </summary>
        public const string OUTPUT_BIN_NAME = "OB";

        /// <summary>
        /// Print quality property elment name constant <B>PQ</B>
        /// </summary>
        public const string PRINT_QUALITY_NAME = "PQ";

        /// <summary>
        /// private CTOR
        /// </summary>
        private GPTPDCSchema()
        {
        }
    }

    #endregion //ZalviDor TPDC Schema
}
