/*
 * Reads printer capability data for a print preview from an XML file, whose path comes from a
 * registry key named after the running process user's SID, and answers printer queries from that
 * document. CreateInstance builds one shared reader and loads the file; Refresh loads it again
 * when the registry names a different file. Queries find a printer by its unique name, the N
 * attribute of a PC element, and read P/V values by XPath. Most capability queries fall back to
 * Windows DeviceCapabilities, or for media sizes to a printer device context, when the XML lookup
 * fails. Each method except the constructor reports through a GPResult and turns caught exceptions
 * into E_EXCEPTION.
 */
using System;
using System.Xml;
using System.Runtime.InteropServices;
using System.IO;
using Microsoft.Win32;
using System.Security.AccessControl;
using MIREVO;
using System.Collections.Generic;
using System.Globalization;
using MSAPI;

namespace SolviTec
{
    // Create this class object at GPDriver Module initialization stage.

    public class GPTPDCReader // ZalviDor TPDC Reader.
    {
        #region Constants - Private

        /// <summary>
        /// Passed as the port argument to every DeviceCapabilities call in the class: the paper
        /// size check and each device fallback.
        /// </summary>
        private const string GP_PRINTER_PORT = "LPT1";

        #endregion Constants - Private

        #region Variables - Private

        /// <summary>
        /// Parsed TPDC document shared by all instance queries. GetPrinters, GetMediaSpecs and the
        /// GetPrinterInfo overloads check it for null. The name lookups and the capability queries
        /// use it directly, so those need a completed Load first.
        /// </summary>
        private XmlDocument _xmlTPDC;

        /// <summary>
        /// Path of the file last parsed. Load compares the registry path with it and skips parsing
        /// when both match and a document is held.
        /// </summary>
        private string _strTPDCFilePath = string.Empty;

        #endregion Variables - Private

        #region Constructor - Private

        /// <summary>
        /// The constructor is private, so an instance can only be obtained through CreateInstance,
        /// which also loads the document.
        /// </summary>
        private GPTPDCReader()
        {
        }

        #endregion Constructor - Private

        #region Static Variables - Private

        // Instance of GPTPDCReader
        private static GPTPDCReader _gpTPDCReader;

        #endregion Static Variables - Private

        #region Functions - Public

        //***********************************************************************************
        // Function Name    : CreateInstance
        // Input(s)         : 
        // Output           : GPTPDCReader - Instance of this class
        // Functionality    : Provides the instance of GPTPDCReader class.
        //                    If the instance of TPDC Reader is available, the already initialized object is passed out.
        // Member of        : GPTPDCReader
        // Friend of        : 
        //***********************************************************************************
        public static GPResult CreateInstance(out GPTPDCReader gpTPDCReader)
        {
            GPResult gpRes = new GPResult();
            // Setting the out parameter to null first means every exit path, including the catch,
            // leaves it defined. Only the success path hands out the shared instance.
            gpTPDCReader = null;

            try
            {
                // The singleton is created and loaded on the first call. A failed load drops the
                // instance, so a later call creates and loads it again.
                if (null == _gpTPDCReader)
                {
                    _gpTPDCReader = new GPTPDCReader();

                    // When the load fails, the out parameter stays null and Load's result is
                    // returned.
                    if (GPResult.FAILED(gpRes = _gpTPDCReader.Load()))
                    {
                        _gpTPDCReader = null;
                        goto EXIT;
                    }
                }
            
                // Reached after a first successful load, or on any later call while the instance
                // exists. Later calls do not load again, so a changed registry path is picked up
                // only through Refresh.
                gpTPDCReader = _gpTPDCReader;
                gpRes.ErrorCode = GPResult.S_OK;
                EXIT:;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "CreateInstance(...) :- " + ex.ToString();
            }

            return gpRes;
        }

        //***********************************************************************************
        // Function Name    : Refresh
        // Input(s)         : 
        // Output           : GPResult - Success or Failure code with error message
        // Functionality    : Loads the TPDC file. Ignores if it is already loaded.
        // Member of        : GPTPDCReader
        // Friend of        : 
        //***********************************************************************************
        public GPResult Refresh()
        {
            GPResult gpRes = new GPResult();

            try
            {
                // Load returns S_FALSE without parsing when the registry still names the file
                // already held. It parses when the registry now names another path or no document
                // is held yet. Its result is passed on unchanged. When the key or the file is
                // missing, Load exits before touching the fields, so a document from an earlier
                // load stays in use.
                gpRes = Load();
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "Refresh(...) :- " + ex.ToString();
            }

            return gpRes;
        }

        //***********************************************************************************
        // Function Name    : Load
        // Input(s)         : 
        // Output           : GPResult - Success or Failure code with error message
        // Functionality    : Loads the TPDC file based on the Active User SID. 
        //                    Ignores if the file is already loaded.
        // Member of        : GPTPDCReader
        // Friend of        : 
        //***********************************************************************************
        private GPResult Load()
        {
            GPResult gpRes = new GPResult();

            try
            {
                string strTPDCFilePath = string.Empty;
                string strActiveUserSID = string.Empty;

                // When the SID lookup fails, E_FAIL is recorded but the load carries on with the
                // Local System SID. The later steps overwrite the error code, so the load can
                // still succeed if that SID's key names an existing file.
                if (GPResult.FAILED(gpRes = SysInfo.GetProcessUserSID(out strActiveUserSID)))
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    gpRes.ErrorMessage = "SysInfo.GetProcessUserSID(...) failed.";
                    strActiveUserSID = "S-1-5-18"; // Local System account SID
                }

                #region Get TPDC File Name

                // The per-SID key under HKLM is opened with query rights only and is disposed by
                // the using block. Its unnamed default value holds the full path of the TPDC file.
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey("Software\\ZalviDor\\Azara\\Users\\" + strActiveUserSID,
                                                            RegistryKeyPermissionCheck.Default, RegistryRights.QueryValues))
                {
                    if (null == regKey)
                    {
                        gpRes.ErrorCode = GPResult.E_FAIL;
                        gpRes.ErrorMessage = "Active User SID Users Key not found - " + strActiveUserSID;
                        goto EXIT;
                    }

                    // GetValue with an empty name reads the key's default value, and the
                    // empty-string default covers a missing value. File.Exists returns false for
                    // an empty path, so a missing value ends as 'not present'. A value that is not
                    // a string makes the cast throw, and the catch turns that into E_EXCEPTION.
                    strTPDCFilePath = (string)regKey.GetValue(string.Empty, string.Empty);
                    if (!File.Exists(strTPDCFilePath))
                    {
                        gpRes.ErrorCode = GPResult.E_FAIL;
                        gpRes.ErrorMessage = "TPDC File " + strTPDCFilePath + " is not present.";
                        goto EXIT;
                    }
                }

                #endregion Get TPDC File Name

                // The string comparison is ordinal and case-sensitive. The same file written with
                // different letter case in the registry is therefore parsed again.
                if ((null != _xmlTPDC) && (_strTPDCFilePath == strTPDCFilePath)) // TPDC file is already loaded
                {
                    gpRes.ErrorCode = GPResult.S_FALSE;
                    goto EXIT;
                }

                #region Load TPDC XML Document

                _xmlTPDC = null;
                _xmlTPDC = new XmlDocument();
                // With no XmlResolver, DTDs and external entities named in the file are not
                // fetched while it is parsed.
                _xmlTPDC.XmlResolver = null;
                _xmlTPDC.Load(strTPDCFilePath);
                
                // The stored path is updated only after Load returns. If parsing throws, the field
                // still names the previous file, so the next Load compares against that and parses
                // again.
                _strTPDCFilePath = strTPDCFilePath;

                #endregion Load TPDC XML Document

                gpRes.ErrorCode = GPResult.S_OK;

                EXIT:;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "Load(...) :- " + ex.ToString();
            }

            return gpRes;
        }

        //***********************************************************************************
        // Function Name    : GetPrinters
        // Parameter(s)     : printersList - Out variable to return display names and unique names of printers
        // Return Type      : GPResult
        // Functionality    : Gets all Zalvidor supported printers in the TPDC file
        // Member of        : 
        // Friend of        : 
        //***********************************************************************************
        public GPResult GetPrinters(out Dictionary<string /* DN */, string /* PN */> printersList)
        {
            GPResult gpRes = new GPResult();
            // printersList stays null when no document is loaded. Past that check it is created
            // before the scan, so every later exit, including errors, hands back the entries
            // gathered so far.
            printersList = null;
            
            try
            {
                if (null == _xmlTPDC)
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    gpRes.ErrorMessage = "Invalid TPDC XML Document.";
                    goto EXIT;
                }
                
                printersList = new Dictionary<string, string>();

                // GetElementsByTagName finds PC elements at any depth, in document order. With
                // none at all, the caller gets an empty dictionary and S_FALSE.
                XmlNodeList xmlPCNodeList = _xmlTPDC.GetElementsByTagName("PC");
                if (0 == xmlPCNodeList.Count)
                {
                    gpRes.ErrorCode = GPResult.S_FALSE;
                    goto EXIT;
                }
                
                string strXPath = string.Empty;
                // The loop leaves gpRes alone except on its error exits, which jump past the final
                // check. A scan that runs to the end therefore reaches that check still holding
                // this S_FALSE.
                gpRes.ErrorCode = GPResult.S_FALSE;

                foreach (XmlNode xmlPCNode in xmlPCNodeList)
                {
                    // Get Enabled state of printer

                    XmlAttribute xmlEnbAttr = xmlPCNode.Attributes["E"];

                    // A printer is listed only when its E attribute is present and parses, after
                    // trimming, to exactly 1. A missing E, text that does not parse, or any other
                    // number such as 0 or 2 skips the printer without an error.
                    if (null != xmlEnbAttr)
                    {
                        int nEnbVal = 0;

                        // NumberStyles.Any with the invariant culture also accepts a leading sign,
                        // so text such as "+1" counts as enabled.
                        if (int.TryParse(xmlEnbAttr.InnerText.Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out nEnbVal))
                        {
                            if (1 == nEnbVal)
                            {
                                // Get Printer Name from Printer Capabilities
                                XmlAttribute xmlNAttr = xmlPCNode.Attributes["N"];
                                // An enabled printer without an N attribute aborts the whole scan
                                // with E_FAIL, unlike a skipped printer. The dictionary keeps the
                                // entries added before it.
                                if (null == xmlPCNode.Attributes["N"])
                                {
                                    gpRes.ErrorCode = GPResult.E_FAIL;
                                    gpRes.ErrorMessage = "Printer unique name is missing in TPDC.";
                                    goto EXIT;
                                }
                                string strPrinterUniqueName = xmlNAttr.Value;

                                // Get Display Name from Printer
                                strXPath = String.Format(CultureInfo.InvariantCulture, "{0}[@{1}=\"{2}\"]/{3}", "P", "N", "DN", "V");
                                // The format yields P[@N="DN"]/V, evaluated relative to this PC
                                // element. It selects the V child of the P child whose N attribute
                                // is DN, and that V text is the display name.
                                XmlNode xmlTPISNode = xmlPCNode.SelectSingleNode(strXPath);
                                if (null == xmlTPISNode)
                                {
                                    gpRes.ErrorCode = GPResult.E_FAIL;
                                    gpRes.ErrorMessage = "Printer '" + strPrinterUniqueName + "' Display Node not available.";
                                    goto EXIT;
                                }
                                string strDispName = xmlTPISNode.InnerText;

                                // Keys are display names and values are unique names. A second
                                // enabled printer with the same display name makes Add throw, and
                                // the catch reports E_EXCEPTION with the earlier entries kept.
                                printersList.Add(strDispName, strPrinterUniqueName);
                            }
                        }
                    }
                }
                
                if (!GPResult.FAILED(gpRes))
                    gpRes.ErrorCode = GPResult.S_OK;
                
                EXIT:;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "GetPrinters(...) :- " + ex.ToString();
            }
            
            return gpRes;
        } // GetPrinters
        //***********************************************************************************
        // Function Name    : GetMediaSpecs
        // Parameter(s)     : 
        // Return Type      : GPResult
        // Functionality    : Gets media specs for a given printer.
        // Member of        : 
        // Friend of        : 
        //***********************************************************************************
        internal GPResult GetMediaSpecs(string strPrinterUniqueName, int nPaperSizeID, int nOrientation, out MEDIASPECS MediaSpecs)
        {
            GPResult gpRes = new GPResult();
            // MediaSpecs starts at default values. On failure the caller gets either those
            // defaults or the fields read before the failure, unless the device fallback replaces
            // them.
            MediaSpecs = new MEDIASPECS();

            // bContinue marks the one case that skips the device fallback below: no document
            // loaded. Every other failure in the first block leaves it false.
            bool bContinue = false;

            // If reading the TPDC XML file failed, move to print processor processing.
            try
            {
                if (null == _xmlTPDC)
                {
                    bContinue = true;

                    gpRes.ErrorCode = GPResult.E_FAIL;
                    gpRes.ErrorMessage = "Invalid TPDC XML Document.";
                }
                else
                {
                    #region Get Media Path
                    // Example: unique name "X1" gives //PC[@N="X1"]/F[@N="MS"], the MS feature of
                    // that printer anywhere in the document. A missing node sets E_FAIL with no
                    // message and leads to the device fallback.
                    string strXPath = String.Format(CultureInfo.InvariantCulture, "//{0}[@{1}=\"{2}\"]/{3}[@{4}=\"{5}\"]", "PC", "N", strPrinterUniqueName, "F", "N", "MS");
                    XmlNode xmlNode = _xmlTPDC.SelectSingleNode(strXPath);
                    if (null == xmlNode)
                    {
                        gpRes.ErrorCode = GPResult.E_FAIL;
                        goto EXIT;
                    }
                    #endregion Get Media Path

                    #region Get Orientation Path
                    string strMediaOrientation = "OP";
                    // Orientation 2 selects the OL option. Any other value, including ones the
                    // device path would reject, selects OP here, whereas GetMediaSpecsFromDevice
                    // accepts only 1 or 2.
                    if (2 == nOrientation)
                        strMediaOrientation = "OL";

                    // Example: paper size 9 in orientation 2 gives O[@ID="9"]/S/C[@N="OL"] under
                    // the MS feature. The ID is compared as text, so the file must write the
                    // number as plain digits: an ID written "09" would not match.
                    strXPath = String.Format(CultureInfo.InvariantCulture, "{0}[@{1}=\"{2}\"]/{3}/{4}[@{5}=\"{6}\"]", "O", "ID", nPaperSizeID, "S", "C", "N", strMediaOrientation);
                    XmlNode xmlOrientationNode = xmlNode.SelectSingleNode(strXPath);

                    if (null == xmlOrientationNode)
                    {
                        gpRes.ErrorCode = GPResult.E_FAIL;
                        goto EXIT;
                    }
                    #endregion Get Orientation Path

                    #region Get all media specs
                    
                    // Physical Width
                    strXPath = String.Format(CultureInfo.InvariantCulture, "{0}[@{1}=\"{2}\"]/{3}", "P", "N", "PW", "V");
                    // Eight values are read in a fixed order, each from P[@N=name]/V under the
                    // chosen option and parsed by GetValue. A field is written only after its
                    // value parses. The first failure stops the chain, leaves the later fields at
                    // their defaults and leaves GetValue's E_FAIL in gpRes, which triggers the
                    // device fallback.
                    xmlNode = xmlOrientationNode.SelectSingleNode(strXPath);
                    uint unValue = 0;
                    if (!GPResult.FAILED(gpRes = GetValue(xmlNode, out unValue)))
                    {
                        // Physical Height
                        MediaSpecs.PhysicalWidth = unValue;
                        strXPath = String.Format(CultureInfo.InvariantCulture, "{0}[@{1}=\"{2}\"]/{3}", "P", "N", "PH", "V");
                        xmlNode = xmlOrientationNode.SelectSingleNode(strXPath);
                        if (!GPResult.FAILED(gpRes = GetValue(xmlNode, out unValue)))
                        {
                            // Actual Printable Width
                            MediaSpecs.PhysicalHeight = unValue;
                            strXPath = String.Format(CultureInfo.InvariantCulture, "{0}[@{1}=\"{2}\"]/{3}", "P", "N", "AX", "V");
                            xmlNode = xmlOrientationNode.SelectSingleNode(strXPath);
                            if (!GPResult.FAILED(gpRes = GetValue(xmlNode, out unValue)))
                            {
                                // Actual Printable Height
                                MediaSpecs.ActualWidth = unValue;
                                strXPath = String.Format(CultureInfo.InvariantCulture, "{0}[@{1}=\"{2}\"]/{3}", "P", "N", "AY", "V");
                                xmlNode = xmlOrientationNode.SelectSingleNode(strXPath);
                                if (!GPResult.FAILED(gpRes = GetValue(xmlNode, out unValue)))
                                {
                                    // Printable Start X
                                    MediaSpecs.ActualHeight = unValue;
                                    strXPath = String.Format(CultureInfo.InvariantCulture, "{0}[@{1}=\"{2}\"]/{3}", "P", "N", "SX", "V");
                                    xmlNode = xmlOrientationNode.SelectSingleNode(strXPath);
                                    xmlNode = xmlOrientationNode.SelectSingleNode(strXPath);
                                    if (!GPResult.FAILED(gpRes = GetValue(xmlNode, out unValue)))
                                    {
                                        // Printable Start Y
                                        MediaSpecs.OffsetX = unValue;
                                        strXPath = String.Format(CultureInfo.InvariantCulture, "{0}[@{1}=\"{2}\"]/{3}", "P", "N", "SY", "V");
                                        xmlNode = xmlOrientationNode.SelectSingleNode(strXPath);
                                        xmlNode = xmlOrientationNode.SelectSingleNode(strXPath);
                                        if (!GPResult.FAILED(gpRes = GetValue(xmlNode, out unValue)))
                                        {
                                            // Printer Resolution X
                                            MediaSpecs.OffsetY = unValue;
                                            strXPath = String.Format(CultureInfo.InvariantCulture, "{0}[@{1}=\"{2}\"]/{3}", "P", "N", "RX", "V");
                                            xmlNode = xmlOrientationNode.SelectSingleNode(strXPath);
                                            if (!GPResult.FAILED(gpRes = GetValue(xmlNode, out unValue)))
                                            {
                                                // Printer Resolution Y
                                                MediaSpecs.ResolutionX = unValue;
                                                strXPath = String.Format(CultureInfo.InvariantCulture, "{0}[@{1}=\"{2}\"]/{3}", "P", "N", "RY", "V");
                                                xmlNode = xmlOrientationNode.SelectSingleNode(strXPath);
                                                if (!GPResult.FAILED(gpRes = GetValue(xmlNode, out unValue)))
                                                {
                                                    MediaSpecs.ResolutionY = unValue;
                                                    // S_OK is set only when all eight values parsed. The
                                                    // result object is the one GetValue last returned,
                                                    // so its message stays empty.
                                                    gpRes.ErrorCode = GPResult.S_OK;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    
                    #endregion Get all media specs
                }
                
                EXIT:;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "GPTPDCReader_GetMediaSpecs(.1.) :- " + ex.ToString();
            }

            // If reading the TPDC XML file failed, move to print processor processing.
            try
            {
                // The fallback runs when the first block ended in failure and bContinue is false.
                // That covers a missing MS feature, a missing size or orientation option, an
                // unparsable value, or a caught exception. It first maps the unique name to the
                // display name from the same document, so a printer without a PC element or DN
                // value cannot use the fallback either.
                if (false == bContinue && GPResult.FAILED(gpRes))
                {
                    string strPrinterName = string.Empty;

                    // On success GetMediaSpecsFromDevice overwrites all eight fields, replacing
                    // any values read from the XML before the failure. Its result becomes the
                    // method's result.
                    if (GPResult.SUCCEEDED(gpRes = GetPrinterNameFromUniqueName(strPrinterUniqueName, out strPrinterName)))
                        gpRes = GetMediaSpecsFromDevice(strPrinterName, nPaperSizeID, nOrientation, ref MediaSpecs);
                }
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "GPTPDCReader_GetMediaSpecs(.2.) :- " + ex.ToString();
            }

            return gpRes;
        } // GetMediaSpecs
        //***********************************************************************************
        // Function Name    : GetMediaSpecsFromDevice
        // Parameter(s)     : 
        // Return Type      : GPResult
        // Functionality    : Gets media specs for a given printer.
        // Member of        : 
        // Friend of        : 
        //***********************************************************************************
        private static GPResult GetMediaSpecsFromDevice(string strPrinterName, int nPaperSizeID, int nOrientation, ref MEDIASPECS MediaSpecs)
        {
            GPResult gpRes = new GPResult();
            // Declared outside the try so that the finally can release a device context created on
            // any path.
            IntPtr phdcDevice = IntPtr.Zero;

            try
            {
                // Paper size IDs must be positive. The orientation must be 1 or 2, the Windows
                // DEVMODE values for portrait and landscape.
                if (0 >= nPaperSizeID)
                {
                    gpRes.ErrorCode = GPResult.E_INVALIDARG;
                    gpRes.ErrorMessage = "Invalid media size ID.";
                    goto EXIT;
                }

                if ((1 != nOrientation) && (2 != nOrientation))
                {
                    gpRes.ErrorCode = GPResult.E_INVALIDARG;
                    gpRes.ErrorMessage = "Invalid orientation flag.";
                    goto EXIT;
                }

                // Get the size of devcie mode structure
                int nBuffSize = MIREVO.NativeMethods.DocumentProperties(new IntPtr(), new IntPtr(), strPrinterName, new IntPtr(), new IntPtr(), 0);
                // With mode zero and no buffers, DocumentProperties returns the number of bytes
                // needed for the printer's full DEVMODE. That length includes driver-private data
                // beyond the public structure. Zero or a negative value counts as failure.
                if (0 >= nBuffSize)
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    gpRes.ErrorMessage = "NativeMethods.DocumentProperties(.1.) failed. PrinterName: " + strPrinterName;
                    goto EXIT;
                }
                
                // Allocate memory
                GPIntPtr tpPtrDevMode = new GPIntPtr();
                // The buffer gets that full length so the driver can write its private bytes after
                // the public fields.
                if (GPResult.FAILED(gpRes = tpPtrDevMode.Alloc((uint)nBuffSize)))
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    gpRes.ErrorMessage = "tpPtrDevMode.Alloc(...) failed.";
                    goto EXIT;
                }
                
                // Get DeviceMode information
                nBuffSize = MIREVO.NativeMethods.DocumentProperties(new IntPtr(), new IntPtr(), strPrinterName, tpPtrDevMode.Ptr, new IntPtr(), (User32Interface.DM_OUT_BUFFER));
                // DM_OUT_BUFFER fills the buffer with the printer's current default settings.
                if (0 >= nBuffSize)
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    gpRes.ErrorMessage = "NativeMethods.DocumentProperties(.2.) failed. PrinterName: " + strPrinterName;
                    goto EXIT;
                }

                // Only the public DEVMODE fields are copied out here and written back below. The
                // driver-private bytes after them stay untouched in the buffer.
                SafeNativeMethods.DEVMODE tpDevMode = (SafeNativeMethods.DEVMODE)Marshal.PtrToStructure(tpPtrDevMode.Ptr, typeof(SafeNativeMethods.DEVMODE));

                // Set Orientation. DEVMODE::dmOrientation is ignored during the creation or modification of a device context.
                tpDevMode.dmOrientation = (short)nOrientation;
                // A bit set in dmFields tells the driver that the matching member holds a value to
                // apply. Without the orientation and paper size bits, the driver may ignore the
                // new values.
                tpDevMode.dmFields |= (uint)SafeNativeMethods.DEVMODEFields.Orientation;

                // Set Paper size.
                tpDevMode.dmPaperSize = (short)nPaperSizeID;
                tpDevMode.dmFields |= (uint)SafeNativeMethods.DEVMODEFields.PaperSize;

                // With fDeleteOld set to true, StructureToPtr releases substructures of the old
                // buffer contents before writing the changed fields back.
                Marshal.StructureToPtr(tpDevMode, tpPtrDevMode.Ptr, true);

                // Validate
                nBuffSize = MIREVO.NativeMethods.DocumentProperties(new IntPtr(), new IntPtr(), strPrinterName, tpPtrDevMode.Ptr, tpPtrDevMode.Ptr, (User32Interface.DM_IN_BUFFER) | (User32Interface.DM_OUT_BUFFER));
                // Passing the same buffer as input and output with DM_IN_BUFFER | DM_OUT_BUFFER
                // lets the driver merge the changes with its own settings. It writes a validated
                // DEVMODE back in place, which CreateDC then uses.
                if (0 >= nBuffSize)
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    gpRes.ErrorMessage = "DocumentProperties(.Merge & Validate.) failed. PrinterName: " + strPrinterName;
                    goto EXIT;
                }

                // Using DeviceMode structure, create the print context
                phdcDevice = UnsafeNativeMethods.CreateDC(User32Interface.DRIVER_WINSPOOL, strPrinterName, string.Empty, tpPtrDevMode.Ptr);
                // The WINSPOOL driver, the printer name and an empty output string give a printer
                // device context set up from the validated DEVMODE. A zero handle means failure.
                if (IntPtr.Zero == phdcDevice)
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    gpRes.ErrorMessage = "CreateDC(...) failed. PrinterName: " + strPrinterName;
                    goto EXIT;
                }

                // All values are device pixels except LOGPIXELSX/Y, which are dots per inch. They
                // are, in order: full page size, printable area (HORZRES, VERTRES), unprintable
                // left and top margins (PHYSICALOFFSETX/Y) and resolution. Example: a Letter page
                // at 600 dpi has a physical width of 8.5 × 600 = 5100. Each int is cast straight
                // to uint.
                int nValue = 0;
                
                // Get Physical width
                nValue = UnsafeNativeMethods.GetDeviceCaps(phdcDevice, User32Interface.NativeHelper.PHYSICALWIDTH);
                MediaSpecs.PhysicalWidth = (uint)nValue;

                // Get Physical Height
                nValue = UnsafeNativeMethods.GetDeviceCaps(phdcDevice, User32Interface.NativeHelper.PHYSICALHEIGHT);
                MediaSpecs.PhysicalHeight = (uint)nValue;

                // Get Physical Printable Width
                nValue = UnsafeNativeMethods.GetDeviceCaps(phdcDevice, User32Interface.NativeHelper.HORZRES);
                MediaSpecs.ActualWidth = (uint)nValue;
                
                // Get Physical Printable Height
                nValue = UnsafeNativeMethods.GetDeviceCaps(phdcDevice, User32Interface.NativeHelper.VERTRES);
                MediaSpecs.ActualHeight = (uint)nValue;
                
                // Get Physical Printable Offset Left
                nValue = UnsafeNativeMethods.GetDeviceCaps(phdcDevice, User32Interface.NativeHelper.PHYSICALOFFSETX);
                MediaSpecs.OffsetX = (uint)nValue;

                // Get Physical Printable Offset Top
                nValue = UnsafeNativeMethods.GetDeviceCaps(phdcDevice, User32Interface.NativeHelper.PHYSICALOFFSETY);
                MediaSpecs.OffsetY = (uint)nValue;
                
                // Get Physical Printer X resolution
                nValue = UnsafeNativeMethods.GetDeviceCaps(phdcDevice, User32Interface.NativeHelper.LOGPIXELSX);
                MediaSpecs.ResolutionX = (uint)nValue;
                
                // Get Physical Printer Y resolution
                nValue = UnsafeNativeMethods.GetDeviceCaps(phdcDevice, User32Interface.NativeHelper.LOGPIXELSY);
                MediaSpecs.ResolutionY = (uint)nValue;

                gpRes.ErrorCode = GPResult.S_OK;
                
                EXIT:;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "GPTPDCReader_GetMediaSpecsFromDevice(...) :- " + ex.ToString();
            }
            finally
            {
                // The device context is deleted here on every path, including early exits and
                // exceptions, and the handle is then cleared.
                if (IntPtr.Zero != phdcDevice)
                {
                    UnsafeNativeMethods.DeleteDC(phdcDevice);
                    phdcDevice = IntPtr.Zero;
                }
            }

            return gpRes;
        } // GetMediaSpecsFromDevice
        //***********************************************************************************
        // Function Name    : IsPaperSizeSupported
        // Parameter(s)     : strPrinterName - Printer name
        //                  : nPaperSizeID - Paper size ID
        //                  : bIsSupported - Media support status
        // Return Type      : GPResult
        // Functionality    : Checks whether the given paper size id is supported in the specified printer.
        // Member of        : 
        // Friend of        : 
        //***********************************************************************************
        public static GPResult IsPaperSizeSupported(string strPrinterName, short sPaperSizeID, out bool bIsSupported)
        {
            // The result starts as S_FALSE with an empty message and becomes S_OK only when the
            // size is found. An unsupported size therefore comes back as S_FALSE with bIsSupported
            // false.
            GPResult gpRes = new GPResult(string.Empty, GPResult.S_FALSE);
            bIsSupported = false;

            try
            {
                // The first call, with no output buffer, returns how many paper sizes the printer
                // offers, and a negative count means an error. A count of zero skips the search
                // and leaves S_FALSE.
                int nCount = MIREVO.NativeMethods.DeviceCapabilities(strPrinterName, GP_PRINTER_PORT, MIREVO.NativeMethods.DeviceCapabilitiesFlags.DC_PAPERS, IntPtr.Zero, IntPtr.Zero);
                if (0 > nCount)
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    gpRes.ErrorMessage = "NativeMethods.DeviceCapabilities(.PAPERS.) failed. PrinterName: " + strPrinterName;
                    goto EXIT;
                }

                if (0 != nCount)
                {
                    GPIntPtr tpPagesIntPtr = new GPIntPtr();

                    // Each entry is a 16-bit paper ID, so the buffer needs nCount × 2 bytes: for 3
                    // sizes that is 6 bytes. If the allocation fails, Alloc's own result is
                    // returned.
                    if (GPResult.FAILED(gpRes = tpPagesIntPtr.Alloc((uint)nCount * sizeof(short))))
                        goto EXIT;

                    // The second call fills the buffer, and the count it returns bounds the search
                    // loop.
                    nCount = MIREVO.NativeMethods.DeviceCapabilities(strPrinterName, GP_PRINTER_PORT, MIREVO.NativeMethods.DeviceCapabilitiesFlags.DC_PAPERS, tpPagesIntPtr.Ptr, IntPtr.Zero);
                    if (0 > nCount)
                    {
                        gpRes.ErrorCode = GPResult.E_FAIL;
                        gpRes.ErrorMessage = "NativeMethods.DeviceCapabilities(.PAPERS.) failed. PrinterName: " + strPrinterName;
                        goto EXIT;
                    }

                    for (int i = 0; i < nCount; i++)
                    {
                        // Entries are read at byte offsets 0, 2, 4 and so on and compared with the
                        // requested ID. The loop stops at the first match.
                        if (sPaperSizeID == Marshal.ReadInt16(tpPagesIntPtr.Ptr, i * sizeof(short)))
                        {
                            bIsSupported = true;
                            gpRes.ErrorCode = GPResult.S_OK;
                            break;
                        }
                    }
                }

                EXIT:;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "GPTPDCReader_IsPaperSizeSupported(...) :- " + ex.ToString();
            }

            return gpRes;
        } // IsPaperSizeSupported
        //***********************************************************************************
        // Function Name    : GetValue
        // Parameter(s)     : 
        // Return Type      : GPResult
        // Functionality    : Get uint32 from given xml node. Conversion occurs from string to uint32
        // Member of        : 
        // Friend of        : 
        //***********************************************************************************
        private static GPResult GetValue(XmlNode xmlNode, out uint unValue)
        {
            GPResult gpRes = new GPResult();
            unValue = 0;

            try
            {
                // SelectSingleNode returns null when a P/V path is absent, so a missing value and
                // an unparsable value both come back as E_FAIL.
                if (null == xmlNode)
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    gpRes.ErrorMessage = "GPTPDCReader_GetValue(...) :- ---- The XMLNode object is null.";
                    goto EXIT;
                }

                // NumberStyles.Any with the invariant culture accepts surrounding white space, a
                // leading plus sign and group separators, so "1,200" yields 1200. Negative numbers
                // and values above uint.MaxValue fail. On failure TryParse leaves unValue at 0,
                // and the text is quoted in the message.
                if (false == uint.TryParse(xmlNode.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out unValue))
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    gpRes.ErrorMessage = "GPTPDCReader_GetValue(...) :- \"" + xmlNode.InnerText + "\" is not a valid Integer value.";
                    goto EXIT;
                }

                gpRes.ErrorCode = GPResult.S_OK;

                EXIT:;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "GPTPDCReader_GetValue(...) :- " + ex.ToString();
            }

            return gpRes;
        } // GetValue

        //***********************************************************************************
        // Function Name    : GetPrinters
        // Parameter(s)     : printersList - Out variable to return Printer information
        // Return Type      : GPResult
        // Functionality    : Gets the Printer information
        // Member of        : 
        // Friend of        : 
        //***********************************************************************************
        public GPResult GetPrinters(out Dictionary<string /* PN */, GPPrinterInfo> printersList)
        {
            GPResult gpRes = new GPResult();
            // printersList stays null only when no document is loaded. Otherwise the caller gets
            // the dictionary with whatever was added before any failure.
            printersList = null;
            
            try
            {
                if (null == _xmlTPDC)
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    gpRes.ErrorMessage = "Invalid TPDC XML Document.";
                    goto EXIT;
                }
                
                // Unlike the other overload, this one ignores the E attribute and lists every PC
                // element. Keys are display names; values hold the unique name plus the duplex and
                // color data.
                printersList = new Dictionary<string, GPPrinterInfo>();

                XmlNodeList xmlPCNodeList = _xmlTPDC.GetElementsByTagName("PC");
                if (0 == xmlPCNodeList.Count)
                {
                    gpRes.ErrorCode = GPResult.S_FALSE;
                    goto EXIT;
                }
                
                string strXPath = string.Empty;
                gpRes.ErrorCode = GPResult.S_FALSE;

                foreach (XmlNode xmlPCNode in xmlPCNodeList)
                {
                    // Get Printer Name from Printer Capabilities
                    XmlAttribute xmlNAttr = xmlPCNode.Attributes["N"];
                    // A PC element without N stops the scan with E_FAIL. Entries added before it
                    // stay in the returned dictionary.
                    if (null == xmlNAttr)
                    {
                        gpRes.ErrorCode = GPResult.E_FAIL;
                        gpRes.ErrorMessage = "Printer unique name is missing in TPDC.";
                        goto EXIT;
                    }
                    string strPrinterUniqueName = xmlNAttr.Value;

                    // Get Display Name from Printer
                    strXPath = String.Format(CultureInfo.InvariantCulture, "{0}[@{1}=\"{2}\"]/{3}", "P", "N", "DN", "V");
                    // Same relative path as in the other overload: P[@N="DN"]/V under this PC
                    // element gives the display name.
                    XmlNode xmlTPISNode = xmlPCNode.SelectSingleNode(strXPath);
                    if (null == xmlTPISNode)
                    {
                        gpRes.ErrorCode = GPResult.E_FAIL;
                        gpRes.ErrorMessage = "Printer '" + strPrinterUniqueName + "' Display Node not available.";
                        goto EXIT;
                    }
                    string strDispName = xmlTPISNode.InnerText;

                    // If GetPrinterInfo fails, for instance because the DS or CM value is missing,
                    // the loop breaks before adding this printer. The failure is returned together
                    // with the earlier entries.
                    GPPrinterInfo gpPrinterInfo = new GPPrinterInfo();

                    gpPrinterInfo.strPrinterUniqueName = strPrinterUniqueName;

                    // Get other printer information

                    if (GPResult.FAILED(gpRes = GetPrinterInfo(xmlPCNode, ref gpPrinterInfo)))
                        break;

                    // A repeated display name makes Add throw, and the catch reports E_EXCEPTION.
                    printersList.Add(strDispName, gpPrinterInfo);
                }
                
                // After a full scan, gpRes holds the last successful GetPrinterInfo result and is
                // set to S_OK. A scan that broke on failure keeps that failure.
                if (!GPResult.FAILED(gpRes))
                    gpRes.ErrorCode = GPResult.S_OK;
                
                EXIT:;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "GetPrinters(...) :- " + ex.ToString();
            }
            
            return gpRes;
        } // GetPrinters
        //***********************************************************************************
        // Function Name    : GetPrinterColorMode
        // Parameter(s)     : 
        // Return Type      : GPResult
        // Functionality    : Gets printer supporting color mode State
        // Member of        : 
        // Friend of        : 
        //***********************************************************************************
        private static GPResult GetPrinterColorMode(XmlNode xmlPCNode, out EColorModeState eColorModeState)
        {
            GPResult gpRes = new GPResult();
            eColorModeState = EColorModeState.eColorModeState_None;

            try
            {
                GPPreviewCode.GPConfigXMLReader tpConfig = null;
                // The configuration reader supplies the preview color setting. If it cannot be
                // created, its failing result is returned and the state stays None.
                if (!GPResult.FAILED(gpRes = GPPreviewCode.GPConfigXMLReader.CreateInstance(out tpConfig)))
                {
                    bool bIsColorSupported = false;
                    // The printer's color flag comes only from its CM value here, with no device
                    // fallback. A missing or unparsable CM value fails the call and leaves the
                    // state None.
                    if (!GPResult.FAILED(gpRes = IsPrinterColorSupported(xmlPCNode, out bIsColorSupported)))
                    {
                        // A printer without color support, or a configuration saying no color,
                        // gives ReadOnly. Otherwise a configuration defaulting to black and white
                        // gives GPBlackAndWhite, and any other setting gives GPColor. Example: CM
                        // value 1 with the black-and-white default gives GPBlackAndWhite.
                        if ((false == bIsColorSupported) || (GPPreviewCode.EPreviewColorState.eNoColorSupport == tpConfig.PreviewColorState))
                            eColorModeState = EColorModeState.eColorModeState_ReadOnly;
                        else if (GPPreviewCode.EPreviewColorState.eDefaultBlackAndWhite == tpConfig.PreviewColorState)
                            eColorModeState = EColorModeState.eColorModeState_GPBlackAndWhite;
                        else
                            eColorModeState = EColorModeState.eColorModeState_GPColor;
                           
                        gpRes.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "GetPrinterColorMode(...) :- " + ex.ToString();
            }

            return gpRes;
        } // GetPrinterColorMode
        //***********************************************************************************
        // Function Name    : GetPrinterInfo
        // Parameter(s)     : 
        // Return Type      : GPResult
        // Functionality    : Gets printer information based on given Unique Name
        // Member of        : 
        // Friend of        : 
        //***********************************************************************************
        private GPResult GetPrinterInfo(XmlNode xmlPCNode, ref GPPrinterInfo gpPrinterInfo)
        {
            GPResult gpRes = new GPResult();
            try
            {
                // Needs a loaded document and a PC element. Both callers pass a PC node taken from
                // _xmlTPDC.
                if (null == _xmlTPDC)
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    gpRes.ErrorMessage = "Invalid TPDC XML Document.";
                    goto EXIT;
                }

                if (null == xmlPCNode)
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    gpRes.ErrorMessage = "Invalid Printer Capability Node.";
                    goto EXIT;
                }

                bool bIsDuplexSupported = false;
                
                // Duplex comes only from the node's DS value here, with no device fallback. A
                // missing or unparsable DS fails the whole call before the color step runs.
                if (GPResult.FAILED(gpRes = IsPrinterDuplexSupported(xmlPCNode, out bIsDuplexSupported)))
                    goto EXIT;

                // DS carries only a yes/no flag, so a supported duplex is always reported as
                // long-edge and short-edge is never chosen here.
                if (false == bIsDuplexSupported)
                    gpPrinterInfo.eDuplexMode = EDuplexMode.eDuplexMode_None;
                else
                    gpPrinterInfo.eDuplexMode = EDuplexMode.eDuplexMode_LongEdge;

                // The out argument writes straight into the info object's field, which keeps None
                // if the color lookup fails.
                if (GPResult.FAILED(gpRes = GetPrinterColorMode(xmlPCNode, out gpPrinterInfo.eColorModeState)))
                    goto EXIT;

                gpRes.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "GetPrinterInfo(.2.) :- " + ex.ToString();
            }

            // The label sits after the try/catch, so the goto exits leave the protected block and
            // return the result as it stands.
            EXIT:;
            return gpRes;
        } // GetPrinterInfo
        //***********************************************************************************
        // Function Name    : GetPrinterInfo
        // Parameter(s)     : strUniqueName - Printer unique name
        //                  : gpPrinterInfo - Out parameter for returning printer information
        // Return Type      : GPResult
        // Functionality    : Gets printer information based on given Printer Unique Name
        // Member of        : 
        // Friend of        : 
        //***********************************************************************************
        public GPResult GetPrinterInfo(string strUniqueName, out GPPrinterInfo gpPrinterInfo)
        {
            GPResult gpRes = new GPResult();
            // gpPrinterInfo stays null unless the PC element is found. Once found, it is returned
            // even when the duplex or color lookup fails, filled only as far as that lookup got.
            gpPrinterInfo = null;

            try
            {
                if (null == _xmlTPDC)
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    gpRes.ErrorMessage = "Invalid TPDC XML Document.";
                    goto EXIT;
                }
                
                // Example: "X1" gives //PC[@N="X1"]. The first such element in document order is
                // used.
                string strXPath = string.Format(CultureInfo.InvariantCulture, "//{0}[@{1}=\"{2}\"]", "PC", "N", strUniqueName);
                XmlNode xmlPrinterNode = _xmlTPDC.SelectSingleNode(strXPath);
                if (null == xmlPrinterNode)
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    gpRes.ErrorMessage = "Printer node not found.";
                    goto EXIT;
                }

                gpPrinterInfo = new GPPrinterInfo();

                gpPrinterInfo.strPrinterUniqueName = strUniqueName;

                // The helper's result replaces gpRes as a whole, including its message.
                gpRes = GetPrinterInfo(xmlPrinterNode, ref gpPrinterInfo);
                
                EXIT:;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "GetPrinterInfo(.1.) :- " + ex.ToString();
            }
            
            return gpRes;
        } // GetPrinterInfo
        //***********************************************************************************
        // Function Name    : GetPrinterNameFromUniqueName
        // Parameter(s)     : strUniqueName - Printer unique name
        //                  : strPrinterName - Out parameter to return Printer name.
        // Return Type      : GPResult
        // Functionality    : Gets Printer Name(PN/DN) from given unique name(PN/N). 
        //                    PN - Display name
        //                    N - Unique name
        // Member of        : 
        // Friend of        : 
        //***********************************************************************************
        public GPResult GetPrinterNameFromUniqueName(string strUniqueName, out string strPrinterName)
        {
            GPResult gpRes = new GPResult();
            // strPrinterName stays empty on every failure.
            strPrinterName = string.Empty;

            try
            {
                // Check parameters
                if (string.IsNullOrEmpty(strUniqueName))
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    gpRes.ErrorMessage = "Invalid Printer Unique Name";
                    goto EXIT;
                }
                
                // Get printer display name from node
                string strXPath = String.Format(CultureInfo.InvariantCulture, "//{0}[@{1}=\"{2}\"]/{3}[@{1}=\"{4}\"]/{5}", "PC", "N", strUniqueName, "P", "DN", "V");
                // {1} is used twice, so unique name "X1" gives //PC[@N="X1"]/P[@N="DN"]/V. The
                // document must be loaded; otherwise this lookup throws and the catch returns
                // E_EXCEPTION.
                XmlNode xmlTPISNode = _xmlTPDC.SelectSingleNode(strXPath);
                if (null == xmlTPISNode)
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    gpRes.ErrorMessage = "Printer '" + strUniqueName + "' Display Node not available.";
                    goto EXIT;
                }

                // Get printer display name
                strPrinterName = xmlTPISNode.InnerText;
                // The display name returned here is what the device fallbacks pass to
                // DeviceCapabilities and CreateDC as the printer name.
                gpRes.ErrorCode = GPResult.S_OK;
                
                EXIT:;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "GetPrinterNameFromUniqueName(...) :- " + ex.ToString();
            }

            return gpRes;
        } // GetPrinterNameFromUniqueName
        //***********************************************************************************
        // Function Name    : GetDriverNameFromUniqueName
        // Parameter(s)     : strUniqueName - Printer unique name
        //                  : strDriverName - Out parameter to return Driver name.
        // Return Type      : GPResult
        // Functionality    : Gets Printer Driver Name from given unique name(PN/N). 
        //                    N - Unique name
        // Member of        : 
        // Friend of        : 
        //***********************************************************************************
        public GPResult GetDriverNameFromUniqueName(string strUniqueName, out string strDriverName)
        {
            GPResult gpRes = new GPResult();
            strDriverName = string.Empty;

            try
            {
                // Check parameters
                if (string.IsNullOrEmpty(strUniqueName))
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    gpRes.ErrorMessage = "Invalid Printer Unique Name";
                    goto EXIT;
                }

                string strXPath = string.Format(CultureInfo.InvariantCulture, "//{0}[@{1}=\"{2}\"]", "PC", "N", strUniqueName);
                // Takes the first matching PC element in document order. As with the other name
                // lookups, the document must be loaded.
                XmlNode xmlPCNode = _xmlTPDC.SelectSingleNode(strXPath);
                if (null == xmlPCNode)
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    gpRes.ErrorMessage = "Printer Unique Name '" + strUniqueName + "' Node not available.";
                    goto EXIT;
                }

                // The driver name is the N attribute of the PC element's parent, so the file is
                // expected to nest each PC element inside its driver element.
                XmlNode xmlPDNode = xmlPCNode.ParentNode;
                if (null == xmlPDNode)
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    gpRes.ErrorMessage = "Printer driver node for '" + strUniqueName + "' is not available.";
                    goto EXIT;
                }

                if (null == xmlPDNode.Attributes["N"])
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    gpRes.ErrorMessage = "Printer driver name attribute for '" + strUniqueName + "' is not available.";
                    goto EXIT;
                }

                // Get Printer Driver Name
                strDriverName = xmlPDNode.Attributes["N"].Value;
                
                gpRes.ErrorCode = GPResult.S_OK;
                
                EXIT:;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "GetPrinterNameFromUniqueName(...) :- " + ex.ToString();
            }

            return gpRes;
        } // GetDriverNameFromUniqueName
        //***********************************************************************************
        // Function Name    : GetUniqueNameFromPrinterName
        // Parameter(s)     : 
        // Return Type      : GPResult
        // Functionality    : Gets unique name(PN/N) from given Printer Name(PN/DN). 
        //                    PN - Display name
        //                    N - Unique name
        // Member of        : 
        // Friend of        : 
        //***********************************************************************************
        public GPResult GetUniqueNameFromPrinterName(string strPrinterName, out string strUniqueName)
        {
            // Starts as S_OK. The lookup below changes it only when no printer matches or the
            // match has no N attribute.
            GPResult gpRes = new GPResult(string.Empty, GPResult.S_OK);
            strUniqueName = string.Empty;

            try
            {
                // Check parameters
                if (string.IsNullOrEmpty(strPrinterName))
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    gpRes.ErrorMessage = "Invalid Printer Name.";
                    goto EXIT;
                }

                // Get Print Capability Node which contains valid printer
                string strXPath = string.Format(CultureInfo.InvariantCulture, "//{0}/{1}[@{2}=\"{3}\"]/{4}", "PC", "P", "N", "DN", "V");
                // //PC/P[@N="DN"]/V selects every printer's display-name value in document order.
                XmlNodeList xmlPNodeList = _xmlTPDC.SelectNodes(strXPath);
                
                XmlAttribute xmlUniqueNameAttribute = null;
                
                foreach (XmlNode xmlTPISNode in xmlPNodeList)
                {
                    // Match physical name from the available list
                    if (strPrinterName == xmlTPISNode.InnerText)
                    {
                        // Matching is exact and case-sensitive, and the first match wins. From V,
                        // the parent is the P element and its parent the PC element, whose N
                        // attribute is the unique name. Example: V text "Printer A" under a PC
                        // with N="X1" yields "X1".
                        xmlUniqueNameAttribute = xmlTPISNode.ParentNode.ParentNode.Attributes["N"];
                        break;
                    }
                }

                // gpRes is still the starting S_OK here, since the loop never changes it.
                if (!GPResult.FAILED(gpRes))
                {
                    if (null == xmlUniqueNameAttribute)
                    {
                        gpRes.ErrorCode = GPResult.E_FAIL;
                        gpRes.ErrorMessage = "Either printer '" + strPrinterName + "' is not present or Name attribute not present in TPDC Printer Capabilities.";
                        goto EXIT;
                    }

                    strUniqueName = xmlUniqueNameAttribute.Value;
                }

                EXIT:;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "GetUniqueNameFromPrinterName(...) :- " + ex.ToString();
            }

            return gpRes;
        } // GetUniqueNameFromPrinterName
        //***********************************************************************************
        // Function Name    : GetPrinterMaxCopies
        // Parameter(s)     : strPrinterUniqueName - Printer Unique Name
        //                  : nMaxCopies - Out parameter to return Maximum copies count
        // Return Type      : GPResult
        // Functionality    : Get maximum supported copies for a given printer
        // Member of        : 
        // Friend of        : 
        //***********************************************************************************
        public GPResult GetPrinterMaxCopies(string strPrinterUniqueName, out int nMaxCopies)
        {
            GPResult gpRes = new GPResult();
            // Defaults to 1. A failed int parse below resets it to 0, and it stays 0 if the
            // fallback cannot map the name.
            nMaxCopies = 1;

            bool bContinue = false;

            try
            {
                // Check parameters
                if (string.IsNullOrEmpty(strPrinterUniqueName))
                {
                    // An empty name is the only failure that skips the device fallback; null and
                    // empty are treated alike.
                    bContinue = true;

                    gpRes.ErrorCode = GPResult.E_FAIL;
                    gpRes.ErrorMessage = "Invalid Printer Unique Name.";
                    goto EXIT;
                }
                
                // Get maximum copies from TPDC
                string strXPath = String.Format(CultureInfo.InvariantCulture, "//{0}[@{1}=\"{2}\"]/{3}[@{1}=\"{4}\"]/{5}", "PC", "N", strPrinterUniqueName, "P", "MC", "V");
                // Example: "X1" gives //PC[@N="X1"]/P[@N="MC"]/V, the MC property of that printer.
                XmlNode xmlNode = _xmlTPDC.SelectSingleNode(strXPath);
                if (null == xmlNode)
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    goto EXIT;
                }

                if (false == int.TryParse(xmlNode.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out nMaxCopies))
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    goto EXIT;
                }

                gpRes.ErrorCode = GPResult.S_OK;

                EXIT:;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "GetPrinterMaxCopies(.1.) :- " + ex.ToString();
            }

            try
            {
                // Fallback for a missing MC value, unparsable MC text or a caught exception. It
                // needs the printer's PC element and DN value in the document, so it helps only
                // when those exist but MC does not.
                if ((false == bContinue) && (GPResult.FAILED(gpRes)))
                {
                    string strPrinterName = string.Empty;

                    // Check whether the printer capabilities returns Maximum copies or not
                    if (GPResult.SUCCEEDED(gpRes = GetPrinterNameFromUniqueName(strPrinterUniqueName, out strPrinterName)))
                    {
                        int nCopies = MIREVO.NativeMethods.DeviceCapabilities(strPrinterName, GP_PRINTER_PORT, MIREVO.NativeMethods.DeviceCapabilitiesFlags.DC_COPIES, IntPtr.Zero, IntPtr.Zero);
                        // DC_COPIES returns the most copies the driver can print. A negative
                        // return, which signals an error, becomes 1, while 0 passes through
                        // unchanged.
                        if (0 > nCopies)
                        {
                            nCopies = 1; // Set the default number of copies
                        }

                        // The result stays the S_OK from the name lookup, whatever
                        // DeviceCapabilities returned.
                        nMaxCopies = nCopies;
                    }
                }
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "GetPrinterMaxCopies(.2.) :- " + ex.ToString();
            }

            return gpRes;
        } // GetPrinterMaxCopies
        //***********************************************************************************
        // Function Name    : GetLandscapeAngle
        // Parameter(s)     : strPrinterUniqueName - Printer unique name
        //                  : unAngle - Out parameter to return landscape angle
        // Return Type      : GPResult
        // Functionality    : Gets landscape angle for a given printer
        // Member of        : 
        // Friend of        : 
        //***********************************************************************************
        public GPResult GetLandscapeAngle(string strPrinterUniqueName, out uint unAngle)
        {
            GPResult gpRes = new GPResult();
            // Stays 0 when neither the file nor the device gives an angle.
            unAngle = 0;

            bool bContinue = false;

            try
            {
                // Check parameters
                if (string.IsNullOrEmpty(strPrinterUniqueName))
                {
                    bContinue = true;

                    gpRes.ErrorCode = GPResult.E_FAIL;
                    gpRes.ErrorMessage = "Invalid Printer Unique Name.";
                    goto EXIT;
                }

                // Get landscape angle from node
                string strXPath = String.Format(CultureInfo.InvariantCulture, "//{0}[@{1}=\"{2}\"]/{3}[@{1}=\"{4}\"]/{5}[@{1}=\"{6}\"]/{7}", "PC", "N", strPrinterUniqueName, "F", "OR", "P", "LR", "V");
                // Example: "X1" gives //PC[@N="X1"]/F[@N="OR"]/P[@N="LR"]/V, the LR property under
                // the printer's OR feature.
                XmlNode xmlNode = _xmlTPDC.SelectSingleNode(strXPath);
                if (null == xmlNode)
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    goto EXIT;
                }

                if (false == uint.TryParse(xmlNode.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out unAngle))
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    goto EXIT;
                }

                gpRes.ErrorCode = GPResult.S_OK;

                EXIT:;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "GetLandscapeAngle(...) :- " + ex.ToString();
            }

            try
            {
                // The same fallback rule as for copies: any failure except an empty name, provided
                // the display name can be found in the document.
                if ((false == bContinue) && (GPResult.FAILED(gpRes)))
                {
                    string strPrinterName = string.Empty;

                    // Call printer capabilities API to get orientation
                    if (GPResult.SUCCEEDED(gpRes = GetPrinterNameFromUniqueName(strPrinterUniqueName, out strPrinterName)))
                    {
                        int nAngle = MIREVO.NativeMethods.DeviceCapabilities(strPrinterName, GP_PRINTER_PORT, MIREVO.NativeMethods.DeviceCapabilitiesFlags.DC_ORIENTATION, IntPtr.Zero, IntPtr.Zero);
                        // DC_ORIENTATION returns the rotation in degrees from portrait to
                        // landscape, such as 90 or 270, or 0 when the printer has no landscape. A
                        // negative error return becomes 0.
                        if (0 > nAngle)
                        {
                            nAngle = 0;
                        }

                        unAngle = (uint)nAngle;
                    }
                }
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "GetLandscapeAngle(.2.) :- " + ex.ToString();
            }

            return gpRes;
        } // GetLandscapeAngle
        //***********************************************************************************
        // Function Name    : IsPrinterCollateSupported
        // Parameter(s)     : strUniqueName - Printer unique name
        //                  : bIsCollateSupported - Out parameter to notify collate support
        // Return Type      : GPResult
        // Functionality    : Checks whether the specified printer supports collate or not
        // Member of        : 
        // Friend of        : 
        //***********************************************************************************
        public GPResult IsPrinterCollateSupported(string strPrinterUniqueName, out bool bIsCollateSupported)
        {
            GPResult gpRes = new GPResult();
            bIsCollateSupported = false;
            
            bool bContinue = false;
            
            try
            {
                // Check parameters
                if (string.IsNullOrEmpty(strPrinterUniqueName))
                {
                    bContinue = true;

                    gpRes.ErrorCode = GPResult.E_FAIL;
                    gpRes.ErrorMessage = "Invalid Printer Unique Name.";
                    goto EXIT;
                }

                // Get collate support from TPDC
                string strXPath = String.Format(CultureInfo.InvariantCulture, "//{0}[@{1}=\"{2}\"]/{3}[@{1}=\"{4}\"]/{5}", "PC", "N", strPrinterUniqueName, "P", "CS", "V");
                XmlNode xmlNode = _xmlTPDC.SelectSingleNode(strXPath);
                if (null == xmlNode)
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    goto EXIT;
                }

                int nCollate = 0;
                if (false == int.TryParse(xmlNode.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out nCollate))
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    goto EXIT;
                }

                // Only the value 1 counts as supported. Any other integer, such as 0 or 2, gives
                // false with S_OK and no fallback.
                bIsCollateSupported = (1 == nCollate);
                gpRes.ErrorCode = GPResult.S_OK;

                EXIT:;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "IsPrinterCollateSupported(.1.) :- " + ex.ToString();
            }

            try
            {
                if ((false == bContinue) && (GPResult.FAILED(gpRes)))
                {
                    string strPrinterName = string.Empty;

                    // Check whether the printer supports collate
                    if (GPResult.SUCCEEDED(gpRes = GetPrinterNameFromUniqueName(strPrinterUniqueName, out strPrinterName)))
                    {
                        int nCollate = MIREVO.NativeMethods.DeviceCapabilities(strPrinterName, GP_PRINTER_PORT, MIREVO.NativeMethods.DeviceCapabilitiesFlags.DC_COLLATE, IntPtr.Zero, IntPtr.Zero);
                        // DC_COLLATE returns 1 when the driver can collate. A zero or negative
                        // return gives false, and the method still returns the name lookup's S_OK.
                        if (0 < nCollate)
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
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "IsPrinterCollateSupported(.2.) :- " + ex.ToString();
            }

            return gpRes;
        } // IsPrinterCollateSupported
        //***********************************************************************************
        // Function Name    : IsPrinterDuplexSupported
        // Parameter(s)     : strUniqueName - Printer unique name
        //                  : bIsDuplexSupported - Out parameter to notify duplex support
        // Return Type      : GPResult
        // Functionality    : Checks whether the specified printer supports duplex or not
        // Member of        : 
        // Friend of        : 
        //***********************************************************************************
        public GPResult IsPrinterDuplexSupported(string strPrinterUniqueName, out bool bIsDuplexSupported)
        {
            GPResult gpRes = new GPResult();
            bIsDuplexSupported = false;
            
            bool bContinue = false;

            try
            {
                // Check parameters
                if (string.IsNullOrEmpty(strPrinterUniqueName))
                {
                    bContinue = true;

                    gpRes.ErrorCode = GPResult.E_FAIL;
                    gpRes.ErrorMessage = "Invalid Printer Unique Name.";
                    goto EXIT;
                }
                
                string strXPath = String.Format(CultureInfo.InvariantCulture, "//{0}[@{1}=\"{2}\"]", "PC", "N", strPrinterUniqueName);
                XmlNode xmlPCNode = _xmlTPDC.SelectSingleNode(strXPath);
                
                // A printer without a PC element gives a null node, which the node overload
                // reports as E_FAIL. The fallback's name lookup then fails too, so that failure is
                // returned.
                if (!GPResult.FAILED(gpRes = IsPrinterDuplexSupported(xmlPCNode, out bIsDuplexSupported)))
                    gpRes.ErrorCode = GPResult.S_OK;
                
                EXIT:;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "IsPrinterDuplexSupported(.1.) :- " + ex.ToString();
            }

            try
            {
                if ((false == bContinue) && (GPResult.FAILED(gpRes)))
                {
                    string strPrinterName = string.Empty;

                    // Check whether the printer supports duplex
                    if (GPResult.SUCCEEDED(gpRes = GetPrinterNameFromUniqueName(strPrinterUniqueName, out strPrinterName)))
                    {
                        int nDuplex = MIREVO.NativeMethods.DeviceCapabilities(strPrinterName, GP_PRINTER_PORT, MIREVO.NativeMethods.DeviceCapabilitiesFlags.DC_DUPLEX, IntPtr.Zero, IntPtr.Zero);
                        // DC_DUPLEX returns 1 when the printer can print both sides. A zero or
                        // negative return gives false with S_OK.
                        if (0 < nDuplex)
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
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "IsPrinterDuplexSupported(.2.) :- " + ex.ToString();
            }

            return gpRes;
        } // IsPrinterDuplexSupported
        //***********************************************************************************
        // Function Name    : IsPrinterDuplexSupported
        // Parameter(s)     : 
        // Return Type      : GPResult
        // Functionality    : Checks duplex mode support for the specified printer capability node
        // Member of        : 
        // Friend of        : 
        //***********************************************************************************
        private static GPResult IsPrinterDuplexSupported(XmlNode xmlPCNode, out bool bIsDuplexSupported)
        {
            GPResult gpRes = new GPResult();
            bIsDuplexSupported = false;
            try
            {
                // These failures carry no message. The public overload then tries the device,
                // while GetPrinterInfo returns the bare E_FAIL.
                if (null == xmlPCNode)
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    goto EXIT;
                }

                // The format reorders its arguments: {1}[@{0}="{2}"]/{3} with N, P, DS and V gives
                // P[@N="DS"]/V, relative to the PC element.
                string strXPath = String.Format(CultureInfo.InvariantCulture, "{1}[@{0}=\"{2}\"]/{3}", "N", "P", "DS", "V");
                XmlNode xmlTPISNode = xmlPCNode.SelectSingleNode(strXPath);
                if (null == xmlTPISNode)
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    goto EXIT;
                }

                int nValue = 0;
                if (false == int.TryParse(xmlTPISNode.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out nValue))
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    goto EXIT;
                }

                // Only the value 1 means duplex is supported. Any other integer gives false with
                // S_OK.
                bIsDuplexSupported = (1 == nValue);

                gpRes.ErrorCode = GPResult.S_OK;

                EXIT:;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "IsPrinterDuplexSupported(.3.) :- " + ex.ToString();
            }

            return gpRes;
        } // IsPrinterDuplexSupported
        //***********************************************************************************
        // Function Name    : IsPrinterColorSupported
        // Parameter(s)     : strUniqueName - Printer unique name
        //                  : bIsColorSupported - Out parameter to notify color mode support
        // Return Type      : GPResult
        // Functionality    : Checks whether the specified printer supports color mode or not
        // Member of        : 
        // Friend of        : 
        //***********************************************************************************
        public GPResult IsPrinterColorSupported(string strPrinterUniqueName, out bool bIsColorSupported)
        {
            GPResult gpRes = new GPResult();
            bIsColorSupported = false;
            
            bool bContinue = false;
            
            try
            {
                // Check parameters
                if (string.IsNullOrEmpty(strPrinterUniqueName))
                {
                    bContinue = true;

                    gpRes.ErrorCode = GPResult.E_FAIL;
                    gpRes.ErrorMessage = "Invalid Printer Unique Name.";
                    goto EXIT;
                }
                
                string strXPath = String.Format(CultureInfo.InvariantCulture, "//{0}[@{1}=\"{2}\"]", "PC", "N", strPrinterUniqueName);
                XmlNode xmlPCNode = _xmlTPDC.SelectSingleNode(strXPath);
                
                // As with duplex, a printer without a PC element gives a null node and E_FAIL, and
                // the fallback's name lookup then fails as well.
                if (!GPResult.FAILED(gpRes = IsPrinterColorSupported(xmlPCNode, out bIsColorSupported)))
                    gpRes.ErrorCode = GPResult.S_OK;
                
                EXIT:;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "IsPrinterColorSupported(.1.) :- " + ex.ToString();
            }

            try
            {
                if ((false == bContinue) && (GPResult.FAILED(gpRes)))
                {
                    string strPrinterName = string.Empty;

                    // Check whether the printer supports color
                    if (GPResult.SUCCEEDED(gpRes = GetPrinterNameFromUniqueName(strPrinterUniqueName, out strPrinterName)))
                    {
                        int nColor = MIREVO.NativeMethods.DeviceCapabilities(strPrinterName, GP_PRINTER_PORT, MIREVO.NativeMethods.DeviceCapabilitiesFlags.DC_COLORDEVICE, IntPtr.Zero, IntPtr.Zero);
                        // DC_COLORDEVICE returns 1 for a color printer. Zero or a negative error
                        // return gives false, with the name lookup's S_OK as the result.
                        if (0 < nColor)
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
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "IsPrinterColorSupported(.2.) :- " + ex.ToString();
            }

            return gpRes;
        } // IsPrinterColorSupported
        //***********************************************************************************
        // Function Name    : IsPrinterColorSupported
        // Parameter(s)     : 
        // Return Type      : GPResult
        // Functionality    : Checks color mode support for the specified printer capability node
        // Member of        : 
        // Friend of        : 
        //***********************************************************************************
        private static GPResult IsPrinterColorSupported(XmlNode xmlPCNode, out bool bIsColorSupported)
        {
            GPResult gpRes = new GPResult();
            bIsColorSupported = false;
            try
            {
                if (null == xmlPCNode)
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    goto EXIT;
                }

                // The same argument reordering as in the duplex lookup gives P[@N="CM"]/V,
                // relative to the PC element.
                string strXPath = String.Format(CultureInfo.InvariantCulture, "{1}[@{0}=\"{2}\"]/{3}", "N", "P", "CM", "V");
                XmlNode xmlTPISNode = xmlPCNode.SelectSingleNode(strXPath);
                if (null == xmlTPISNode)
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    goto EXIT;
                }

                int nValue = 0;
                if (false == int.TryParse(xmlTPISNode.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out nValue))
                {
                    gpRes.ErrorCode = GPResult.E_FAIL;
                    goto EXIT;
                }

                // Only the value 1 means color. This flag also decides whether GetPrinterColorMode
                // can report anything other than ReadOnly.
                bIsColorSupported = (1 == nValue);

                gpRes.ErrorCode = GPResult.S_OK;

                EXIT:;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "IsPrinterColorSupported(.3.) :- " + ex.ToString();
            }

            return gpRes;
        } // IsPrinterColorSupported

        #endregion Functions - Public
    } // GPTPDCReader
}
