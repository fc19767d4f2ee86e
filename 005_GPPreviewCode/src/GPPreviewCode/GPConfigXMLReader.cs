/*
 * Loads a few preview settings once from a per-user XML configuration file and serves them through
 * read-only properties of a single shared instance. CreateInstance builds the instance on first
 * use and runs Init, which works out the file path from the process user's SID and the GP folder,
 * loads the document and hands it to four static readers in turn. Each reader selects one absolute
 * XPath node, turns its trimmed text into a value and writes it through an out parameter into an
 * instance field. Missing or empty nodes leave that setting at its default, and every method
 * reports exceptions as an E_EXCEPTION result instead of throwing.
 */
using System;
using SolviTec;
using MIREVO;
using System.Xml;
using System.IO;

namespace GPPreviewCode
{
    public class GPConfigXMLReader
    {
        /// <summary>
        /// File Constants
        /// </summary>
        private const string CONFIG_XML_FILE_NAME = "XGPConfig.XML";

        /// <summary>
        /// General Constants
        /// </summary>
        private const string GENERAL_PREVIEWCOLORSTATE = "/GPCONFIG/WEBCONFIGINPUT/GENERAL/PREVIEWCOLORSTATE";
        /// <summary>
        /// XPath matching is exact and case-sensitive, so each of these paths must match the tag
        /// names in the file character for character, starting from the document root.
        /// </summary>
        private const string GENERAL_DISABLEHWACCELERATION = "/GPCONFIG/WEBCONFIGINPUT/GENERAL/DISABLEHWACCELRATION";
        private const string GENERAL_WAITONNWPRINTERJOBS    = "/GPCONFIG/WEBCONFIGINPUT/GENERAL/WAITONNWPRINTERJOBS";
        private const string GENERAL_OPTIONALSAVING    = "/GPCONFIG/WEBCONFIGINPUT/GENERAL/OPTIONALSAVING";
        
        //Singleton object
        static private GPConfigXMLReader _gpConfigXMLReader = null;

        /// <summary>
        /// These fields are written only by Init, through the out arguments of the static readers,
        /// and keep these defaults whenever a setting is absent or blank.
        /// </summary>
        bool _bIsHWAccelerationDisabled = false;
        bool _bOptionalSaving = false;
        bool _bIsWaitOnPrintJob = false;
        EPreviewColorState _ePreviewColorState = EPreviewColorState.eDefault;

        /// <summary>
        /// Check the HWAcceleration is disabled or not
        /// </summary>
        public bool IsHWAccelerationDisabled
        {
            get { return _bIsHWAccelerationDisabled; }
        }

        public bool IsOptionalSaving
        {
            get { return _bOptionalSaving; }
        }

        /// <summary>
        /// Check the wiat on NW Printer Job
        /// </summary>
        public bool IsWaitOnNWPrinterJobs
        {
            get { return _bIsWaitOnPrintJob; }
        }

        /// <summary>
        /// This will return the EPreviewColorState
        /// </summary>
        public EPreviewColorState PreviewColorState
        {
            get { return _ePreviewColorState; }
        }
    
        /// <summary>
        /// A private constructor means callers can get an instance only through CreateInstance.
        /// </summary>
        private GPConfigXMLReader()
        {
        }

        /// <summary>
        /// This function will create the instance
        /// </summary>
        /// <param name="gpConfigXMLReader"></param>
        /// <returns></returns>
        public static GPResult CreateInstance(out GPConfigXMLReader gpConfigXMLReader)
        {
            // The result object is reused below: when Init fails, its result is what gets
            // returned.
            GPResult gpResult = new GPResult();
            // The out parameter is set before the try block, so the caller sees null on failure or
            // exception.
            gpConfigXMLReader = null;
            try
            {
                //Create or assign the object to out object
                if (_gpConfigXMLReader == null)
                {
                    // Only the first successful call reads the XML file; later calls hand back the
                    // cached instance and never reload it.
                    _gpConfigXMLReader = new GPConfigXMLReader();
                    if (GPResult.FAILED(gpResult = _gpConfigXMLReader.Init()))
                    {
                        // The static field is cleared when Init fails, so the next CreateInstance
                        // call builds a fresh instance and tries to read the file again.
                        _gpConfigXMLReader = null;
                        return gpResult;
                    }
                }

                gpConfigXMLReader = _gpConfigXMLReader;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "CreateInstance(...) :- " + ex.ToString();
            }
            return gpResult;
        }


        /// <summary>
        /// This is an init function which initialize configuration variables
        /// </summary>
        /// <returns></returns>
        private GPResult Init()
        {
            // gpResult is overwritten by each step, so it always holds the result of the last step
            // that ran.
            GPResult gpResult = new GPResult();
            try
            {
                string strUserSID = string.Empty;
                // The steps are nested: each read runs only when GPResult.FAILED reports false for
                // the one before it.
                if (!GPResult.FAILED(gpResult = SysInfo.GetProcessUserSID(out strUserSID)))
                {
                    string strUsersFolder = string.Empty;
                    if (!GPResult.FAILED(gpResult = GPInfo.GetGPFolder(out strUsersFolder)))
                    {
                        string strXMLFile = string.Empty;
                        // The GP folder string is joined as it is, with no separator added, so it
                        // must already end in one; a folder F and SID S give F + "Users\S\Config",
                        // and the file is XGPConfig.XML inside it.
                        string strConfigFolder = strUsersFolder + @"Users\" + strUserSID + @"\Config";
                        
                        strXMLFile = strConfigFolder + @"\" + CONFIG_XML_FILE_NAME;

                        //Load the XmlDocument.
                        XmlDocument xmlFileDocument = new XmlDocument();
                        // Load throws if the file is missing or is not well-formed XML; the catch
                        // below turns that into E_EXCEPTION with the exception text.
                        xmlFileDocument.Load(strXMLFile);

                        //Get the PreviewColorstate
                        if (!GPResult.FAILED(gpResult = GetPreviewColorState(xmlFileDocument, out _ePreviewColorState)))
                        {
                            //This function will fetch the HWAcceleration disabled flag which will disable all HWAcceleration if is it set
                            if (!GPResult.FAILED(gpResult = GetHWAccelerationFlag(xmlFileDocument, out _bIsHWAccelerationDisabled)))
                            {
                                //Getting the slider optional saving flag
                                if (!GPResult.FAILED(gpResult = GetOptionalSaving(xmlFileDocument, out _bOptionalSaving)))
                                {
                                    //This function will fetch the wait on NW printer job falg which will wait till we get all NW printer job
                                    gpResult = GetWaitOnNWPrinterJobsFlag(xmlFileDocument, out _bIsWaitOnPrintJob);
                                }
                            }
                        }
                    }
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Init(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// This function will check the PreviewColorState is there or not if it is there,
        /// read the value and set it accordingly
        /// </summary>
        /// <param name="xmlConfig"></param>
        /// <param name="eState"></param>
        /// <returns></returns>
        private static GPResult GetPreviewColorState(XmlDocument xmlConfig, out EPreviewColorState eState)
        {
            GPResult gpResult = new GPResult();
            eState = EPreviewColorState.eDefault;
            try
            {
                // The "as" cast yields null for a node that is not an element, so that case takes
                // the same S_FALSE branch as a missing node.
                XmlElement elm = xmlConfig.SelectSingleNode(GENERAL_PREVIEWCOLORSTATE) as XmlElement;
                if (elm == null)
                {
                    // S_FALSE marks a setting that is not there, and eState keeps eDefault.
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else if (string.IsNullOrEmpty(elm.InnerText))
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    string strValue = elm.InnerText;
                    // The text is trimmed before matching, so " 2 " selects eNoColorSupport; any
                    // other non-empty text, such as "3", leaves eDefault but still returns S_OK.
                    if (@"1" == strValue.Trim())
                        eState = EPreviewColorState.eDefaultBlackAndWhite;
                    else if(@"2" == strValue.Trim())
                        eState = EPreviewColorState.eNoColorSupport;
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetPreviewColorState(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// This function will check the HWAcceleration Flag and return if it is set
        /// </summary>
        /// <param name="xmlConfig"></param>
        /// <param name="bIsDisabled"></param>
        /// <returns></returns>
        private static GPResult GetHWAccelerationFlag(XmlDocument xmlConfig, out bool bIsDisabled)
        {
            GPResult gpResult = new GPResult();
            bIsDisabled = false;
            try
            {
                // A missing node or empty text returns S_FALSE and leaves bIsDisabled false.
                XmlNode node = xmlConfig.SelectSingleNode(GENERAL_DISABLEHWACCELERATION);
                if (node == null)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else if (string.IsNullOrEmpty(node.InnerText))
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    string strValue = node.InnerText;
                    // Any trimmed text other than "0" counts as set, so "1", "yes" and even
                    // "false" disable hardware acceleration; only "0" keeps it enabled.
                    if (@"0" != strValue.Trim())
                        bIsDisabled = true;

                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetHWAccelerationFlag(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// This function will check the WaitOnNWPrinterJobs Flag
        /// and return if it is set
        /// </summary>
        /// <param name="xmlConfig"></param>
        /// <param name="bWaitOnNWPrinterJobs"></param>
        /// <returns></returns>
        private static  GPResult GetWaitOnNWPrinterJobsFlag(XmlDocument xmlConfig, out bool bWaitOnNWPrinterJobs)
        {
            GPResult gpResult = new GPResult();
            bWaitOnNWPrinterJobs = false;
            try
            {
                // This reader follows the same rules as GetHWAccelerationFlag: S_FALSE and false
                // when the node is missing or empty.
                XmlNode node = xmlConfig.SelectSingleNode(GENERAL_WAITONNWPRINTERJOBS);
                if (node == null)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else if (string.IsNullOrEmpty(node.InnerText))
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    string strValue = node.InnerText;
                    // Only a trimmed "0" leaves the flag false; any other non-empty text turns on
                    // waiting.
                    if (@"0" != strValue.Trim())
                        bWaitOnNWPrinterJobs = true;

                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetWaitOnNWPrinterJobsFlag(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// This fucntion will check the optionalSaving flag
        /// </summary>
        /// <param name="xmlConfig"></param>
        /// <param name="bIsOPtionalSaving"></param>
        /// <returns></returns>
        private static GPResult GetOptionalSaving(XmlDocument xmlConfig, out bool bIsOPtionalSaving)
        {
            GPResult gpResult = new GPResult();
            bIsOPtionalSaving = false;
            try
            {
                // S_FALSE with a false flag when the element is absent or has empty text.
                XmlNode node = xmlConfig.SelectSingleNode(GENERAL_OPTIONALSAVING);
                if (node == null)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else if (string.IsNullOrEmpty(node.InnerText))
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    string strValue = node.InnerText;
                    // For example, " 0 " gives false, while "1" or "on" gives true.
                    if (@"0" != strValue.Trim())
                        bIsOPtionalSaving = true;

                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetOptionalSaving(...) :- " + ex.ToString();
            }
            return gpResult;
        }
    }
}
