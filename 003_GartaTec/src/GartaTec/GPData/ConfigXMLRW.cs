using System;
using System.IO;
using System.Threading;
using System.Xml;
using MIREVO;
using SolviTec;

using GartaTec.Data;
using System.Text;

namespace GartaTec.GPData
{
    /// <summary>
    /// Singleton that holds the current user's XGPConfig.XML in memory. Reads and writes act on the
    /// in-memory document, and only Save writes it back to disk.
    /// </summary>
    public class ConfigXMLRW
    {
        #region Properties
        public const string GPCONFIG_FILENAME = "XGPConfig.XML";

        /// <summary>
        /// Assignee Email ID to which the error ticket/bugs are assigned.
        /// </summary>
        public const string ASSIGNEEEMAILID = "support@helpdesk.example";

        /// <summary>
        /// Recipient Email ID to whom the bug report is sent, an email notification will be received when the assigned member has updated the ticket/bug with some comment.
        /// </summary>
        public const string RECIPIENTEMAILID = "support@helpdesk.example";

        /// <summary>
        /// ZenDesk URL
        /// </summary>
        public const string ZENDESKURL = "https://helpdesk.example";

        /// <summary>
        /// CrashDumpType
        /// value = 0 -> Dump contain code segments and few other details.
        /// </summary>
        public const string MINICRASHDUMPTYPE = "0";

        /// <summary>
        /// XSD path
        /// </summary>
        public const string XSDPATH = @"GartaTec.Resource.XGPConfig.xsd";

        #region XPath of XGPConfig.XML file
        //GPCONFIG
        public const string GENERAL = @"/GPCONFIG/WEBCONFIGINPUT/GENERAL";
        public const string GENERAL_OPTIONALSAVING = GENERAL + @"/OPTIONALSAVING";
        public const string GENERAL_DISABLEHWACCELRATION = GENERAL + @"/DISABLEHWACCELRATION";
        public const string GENERAL_WAITONNWPRINTERJOBS = GENERAL + @"/WAITONNWPRINTERJOBS";
        public const string GENERAL_PREVIEWCOLORSTATE = GENERAL + @"/PREVIEWCOLORSTATE";
        #endregion

        #region Configuration File Info
        /// <summary>
        /// This constant should be updated in case the updating of XGPConfig.XML file needs to be done.
        /// </summary>
        public const string GPCONFIG_FILE_VERSION = "1.0";

        /// <summary>
        /// XPath for Error Reporting
        /// </summary>
        public const string ERRORREPORTING = @"/GPCONFIG/ERRORREPORTING";

        /// <summary>
        /// XPath for Assignee Email ID
        /// </summary>
        public const string ERRORREPORTING_ASSIGNEEEMAILID = ERRORREPORTING + @"/ASSIGNEEEMAILID";

        /// <summary>
        /// XPath for Recipient Email ID
        /// </summary>
        public const string ERRORREPORTING_RECIPIENTEMAILID = ERRORREPORTING + @"/RECIPIENTEMAILID";

        /// <summary>
        /// XPath for ZenDesk URL
        /// </summary>
        public const string ERRORREPORTING_URL = ERRORREPORTING + @"/URL";

        /// <summary>
        /// XPath for minicrashdump type
        /// </summary>
        public const string ERRORREPORTING_MINICRASHDUMPTYPE = ERRORREPORTING + @"/MINICRASHDUMPTYPE";

        /// <summary>
        /// Config XML root node
        /// </summary>
        public const string CONFIG_NODE = "GPCONFIG";

        /// <summary>
        /// Attributes for the root node
        /// </summary>
        public const string VERSION = "VERSION";
        #endregion

        public const string USERCONFIG_FOLDERNAME = @"Config";

        #region Variables
        private static ConfigXMLRW m_instance;
        private XmlDocument m_xmlConfig;
        private Mutex m_gpConfigMutex;
        private static Object m_objLock = new Object();
        private string m_strUserSID = string.Empty;
        #endregion
        #endregion
        #region Constructor
        private ConfigXMLRW()
        {
            string strMutexUniqName = GartaTec.GPData.ConfigXMLRW.GPCONFIG_FILENAME;
            // The mutex name is only the file name, with no user SID in it. So every process and
            // every user shares one named lock around Save. Passing false means the constructor
            // does not take the lock.
            m_gpConfigMutex = new Mutex(false, strMutexUniqName);
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Creates the default xml file.
        /// </summary>
        /// <param name="writer">XmlTextWriter instance</param>
        /// <returns>GPResult with error code and error message if any.</returns>
        public GPResult CreateRootNode(ref XmlTextWriter writer)
        {
            GPResult gpResult = new GPResult();

            try
            {
                writer.WriteStartElement(CONFIG_NODE);

                // The attribute is not closed explicitly. The writer closes it when the next
                // element starts in CreateErrorReportingNode.
                writer.WriteStartAttribute(GartaTec.GPData.ConfigXMLRW.VERSION);
                writer.WriteString(GartaTec.GPData.ConfigXMLRW.GPCONFIG_FILE_VERSION);

                // ERRORREPORTING is written before WEBCONFIGINPUT, and Init validates new files
                // against the embedded schema, so keep this order in step with the XSD.
                if (GPResult.FAILED(gpResult = CreateErrorReportingNode(ref writer)))
                {
                    gpResult.ErrorMessage = "CreateErrorReportingNode failed.";
                    return gpResult;
                }

                if (GPResult.FAILED(gpResult = CreateWebConfigInputNode(ref writer)))
                {
                    return gpResult;
                }

                writer.WriteEndElement();

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_FAIL;
                gpResult.ErrorMessage = "CreateRootNode() failed " + exc.ToString();
            }

            return gpResult;
        }

        private GPResult CreateErrorReportingNode(ref XmlTextWriter writer)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Default values come from the class constants, the same ones that the
                // ForceOverride methods write into existing files.
                writer.WriteStartElement("ERRORREPORTING");

                writer.WriteStartElement("ASSIGNEEEMAILID");
                writer.WriteString(GartaTec.GPData.ConfigXMLRW.ASSIGNEEEMAILID);
                writer.WriteEndElement();

                writer.WriteStartElement("RECIPIENTEMAILID");
                writer.WriteString(GartaTec.GPData.ConfigXMLRW.RECIPIENTEMAILID);
                writer.WriteEndElement();

                writer.WriteStartElement("URL");
                writer.WriteString(GartaTec.GPData.ConfigXMLRW.ZENDESKURL);
                writer.WriteEndElement();

                writer.WriteStartElement("MINICRASHDUMPTYPE");
                writer.WriteString(GartaTec.GPData.ConfigXMLRW.MINICRASHDUMPTYPE);
                writer.WriteEndElement();

                writer.WriteEndElement();

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_FAIL;
                gpResult.ErrorMessage = "CreateErrorReportingNode() failed " + exc.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Writes GENERAL with OPTIONALSAVING on ("1") and the other three flags off ("0").
        /// </summary>
        private GPResult CreateGeneralNode(ref XmlTextWriter writer)
        {
            GPResult gpResult = new GPResult();

            try
            {
                writer.WriteStartElement("GENERAL");

                writer.WriteStartElement("OPTIONALSAVING");
                writer.WriteString("1");
                writer.WriteEndElement();

                writer.WriteStartElement("DISABLEHWACCELRATION");
                writer.WriteString("0");
                writer.WriteEndElement();

                writer.WriteStartElement("PREVIEWCOLORSTATE");
                writer.WriteString("0");
                writer.WriteEndElement();

                writer.WriteStartElement("WAITONNWPRINTERJOBS");
                writer.WriteString("0");
                writer.WriteEndElement();

                writer.WriteEndElement();

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_FAIL;
                gpResult.ErrorMessage = "CreateGeneralNode() failed " + exc.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Initializes the XGPConfig.XML for this user.
        /// </summary>
        /// <returns>GPResult object</returns> 
        public GPResult Init()
        {
            GPResult gpResult = new GPResult();

            try
            {
                // A process running as the system account uses the fixed SID below, so it reads
                // and writes the Users\<SID>\Config folder for that SID and not a logged-on user's
                // folder.
                if (!ConfigApp.m_bIsRunningAsSystemUser)
                {
                    m_strUserSID = ConfigApp.UserSID;
                }
                else
                {
                    m_strUserSID = "S-1-5-18";
                }

                //Get configuration file for this specific user
                string strMyFilePath;
                if (!GPResult.FAILED(gpResult = GPInfo.GetGPFolder(out strMyFilePath)))
                {
                    string strFilePath = string.Empty;
                    string strConfigPath = strMyFilePath + @"Users\" + m_strUserSID + @"\" + @"Config";
                    if (!Directory.Exists(strConfigPath))
                    {
                        Directory.CreateDirectory(strConfigPath);
                    }

                    strFilePath = strConfigPath + @"\" + GPCONFIG_FILENAME;

                    m_xmlConfig = new XmlDocument();
                    // With no resolver, the document does not fetch external DTDs or entities
                    // named in the file.
                    m_xmlConfig.XmlResolver = null;

                    //Check whether the file exist
                    bool bFileFound = false;
                    // If Load throws, bFileFound stays false. The file is then neither
                    // schema-checked nor backed up, and the default file written below overwrites
                    // it.
                    try
                    {
                        if (File.Exists(strFilePath))
                        {
                            m_xmlConfig.Load(strFilePath);
                            bFileFound = true;
                        }
                    }
                    catch (Exception exc)
                    {
                        //Log the error and continue
                        GPResult.LogException("Config XML load failed - " + exc.ToString());
                    }

                    //Check whether file is valid xml file w.r.t predefined schema.
                    //----------------------------------------
                    bool bIsValidXML = false;

                    if (bFileFound)
                    {
                        GPConfigXMLValidator.ValidateXMLAgainstSchema(strFilePath, XSDPATH, out bIsValidXML);
                    }

                    // A file that fails the schema is renamed out of the way first, so
                    // CreateDefaultFile below writes a fresh file at the same path.
                    if (!bIsValidXML)
                    {
                        // Backup the XGPConfig.XML file. So that next time, new valid XGPConfig.XML file will be created.
                        if (bFileFound)
                        {
                            gpResult = BackupCorruptedXGPConfigFile(strConfigPath, strFilePath);
                        }
                    }

                    //----------------------------------------
                    if (!bFileFound || !bIsValidXML)
                    {
                        //Create the XGPConfig.XML if it does not exist
                        //There are two scenarios are possible before executing following blocak of code:
                        //      - XGPConfig.XML does not exist
                        //      - XGPConfig.XML exist but it is not valid
                        if (!GPResult.FAILED(gpResult = CreateDefaultFile(strFilePath)))
                        {
                            // The default file is reloaded so that m_xmlConfig matches what is on
                            // disk. It is saved back only when the SID is not the same literal
                            // used above for the system account, so the two literals must stay
                            // equal.
                            m_xmlConfig.Load(strFilePath);

                            // This save bypasses the mutex that Save takes.
                            if ("S-1-5-18" != m_strUserSID)
                            {
                                m_xmlConfig.Save(strFilePath);
                            }
                        }
                    }
                }

            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Init() :- " + exc.ToString();
            }
            return gpResult;
        }

        private GPResult CreateWebConfigInputNode(ref XmlTextWriter writer)
        {
            GPResult gpResult = new GPResult();

            try
            {
                writer.WriteStartElement("WEBCONFIGINPUT");

                if (GPResult.FAILED(gpResult = CreateGeneralNode(ref writer)))
                {
                    return gpResult;
                }

                writer.WriteEndElement();
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "CreateWebConfigInputNode() failed " + exc.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Validate the XGPConfig.XML file for every user in the system.
        /// </summary>
        public GPResult ValidateXGPConfigXMLForAllUsers()
        {
            GPResult gpResult = new GPResult();

            try
            {
                string strUserProfilesFolder = null;
                GPInfo.GetGPFolder(out strUserProfilesFolder);

                //If the product is not installed on the system, UserProfilesFolder will be null.
                if (string.IsNullOrEmpty(strUserProfilesFolder))
                {
                    //Return S_FALSE, this will ensure that ConfigUI will be displayed with all the default config.
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    string strUserRoot = strUserProfilesFolder + @"Users";
                    if (!Directory.Exists(strUserRoot))
                        gpResult.ErrorCode = GPResult.S_FALSE;
                    else
                    {
                        string[] arrUserFolders = Directory.GetDirectories(strUserRoot);
                        string strUserConfigFolder = string.Empty;
                        string strPathConfigXML = string.Empty;

                        foreach (string strUserFolder in arrUserFolders)
                        {
                            strUserConfigFolder = strUserFolder + @"\" + "Config";
                            if (Directory.Exists(strUserConfigFolder))
                            {
                                strPathConfigXML = strUserConfigFolder + @"\" + GPCONFIG_FILENAME;
                                // Each call replaces gpResult, and the code then sets S_OK after
                                // the loop. So a failure for one user is not returned to the
                                // caller.
                                gpResult = ValidateXML(strUserConfigFolder, strPathConfigXML);
                            }
                        }

                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ValidateAndCreateAndOverrideXML(...): " + exc.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Overrides the Error Reporting info
        /// </summary>
        /// <param name="strConfigFilePath">XGPConfig.XML path</param>
        /// <returns>GPResult object</returns>
        private GPResult ForceOverrideErrorReporting(string strConfigFilePath)
        {
            GPResult gpResult = new GPResult();

            try
            {
                //Load
                XmlDocument xmlConfig = new XmlDocument();
                xmlConfig.XmlResolver = null;
                xmlConfig.Load(strConfigFilePath);

                // The four overrides run in order and stop at the first failure. On failure
                // nothing is saved, so the file on disk is left whole and unchanged.
                if (GPResult.FAILED(gpResult = ForceOverrideZenDeskAssigneeEmailID(xmlConfig)))
                {
                    return gpResult;
                }

                if (GPResult.FAILED(gpResult = ForceOverrideZenDeskRecipientEmailID(xmlConfig)))
                {
                    return gpResult;
                }

                if (GPResult.FAILED(gpResult = ForceOverrideZenDeskURL(xmlConfig)))
                {
                    return gpResult;
                }

                if (GPResult.FAILED(gpResult = ForceOverrideMiniCrashDumpType(xmlConfig)))
                {
                    return gpResult;
                }

                xmlConfig.Save(strConfigFilePath);

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ForceOverrideErrorReporting(...): " + exc.ToString();
            }

            return gpResult;
        }

        private GPResult ForceOverrideZenDeskAssigneeEmailID(XmlDocument xmlConfig)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Update or add the new value. 
                XmlNode xmlAssigneeEmailIDNode = xmlConfig.SelectSingleNode(ERRORREPORTING_ASSIGNEEEMAILID);
                xmlAssigneeEmailIDNode.InnerText = ConfigXMLRW.ASSIGNEEEMAILID;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ForceOverrideZenDeskAssigneeEmailID(...): " + exc.ToString();
            }

            return gpResult;
        }

        private GPResult ForceOverrideZenDeskRecipientEmailID(XmlDocument xmlConfig)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Update or add the new value. 
                XmlNode xmlRecipientEmailIDNode = xmlConfig.SelectSingleNode(ERRORREPORTING_RECIPIENTEMAILID);
                xmlRecipientEmailIDNode.InnerText = ConfigXMLRW.RECIPIENTEMAILID;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ForceOverrideZenDeskRecipientEmailID(...): " + exc.ToString();
            }

            return gpResult;
        }

        private GPResult ForceOverrideZenDeskURL(XmlDocument xmlConfig)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Update or add the new value. 
                XmlNode xmlURLNode = xmlConfig.SelectSingleNode(ERRORREPORTING_URL);
                xmlURLNode.InnerText = ConfigXMLRW.ZENDESKURL;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ForceOverrideZenDeskURL(...): " + exc.ToString();
            }

            return gpResult;
        }

        private GPResult ForceOverrideMiniCrashDumpType(XmlDocument xmlConfig)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Update or add the new value. 
                XmlNode xmlMiniCrashdumpNode = xmlConfig.SelectSingleNode(ERRORREPORTING_MINICRASHDUMPTYPE);
                xmlMiniCrashdumpNode.InnerText = ConfigXMLRW.MINICRASHDUMPTYPE;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ForceOverrideMiniCrashDumpType(...): " + exc.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Makes one user's file usable. A missing file is recreated. A schema-valid file gets its
        /// error-reporting values reset to the constants. An invalid file is backed up and then
        /// recreated.
        /// </summary>
        private GPResult ValidateXML(string strConfigFolder, string strConfigFilePath)
        {
            GPResult gpResult = new GPResult();

            try
            {
                bool bCreateNew = false;
                //Check whether the file exist or not
                if (!File.Exists(strConfigFilePath))
                {
                    bCreateNew = true;
                }
                else
                {
                    //Check whether the file is valid xml file as per defined format.
                    bool bIsValidXML = false;
                    GPConfigXMLValidator.ValidateXMLAgainstSchema(strConfigFilePath, XSDPATH, out bIsValidXML);

                    if (bIsValidXML)
                    {
                        // The override is applied only to files that already pass the schema.
                        // Recreated files already hold the constant values from
                        // CreateErrorReportingNode.
                        gpResult = ForceOverrideErrorReporting(strConfigFilePath);
                    }
                    else
                    {
                        // Backup the XGPConfig.XML file. So that next time, new valid XGPConfig.XML file will be created.
                        gpResult = BackupCorruptedXGPConfigFile(strConfigFolder, strConfigFilePath);
                        // Create new
                        {
                            bCreateNew = true;
                        }
                    }
                }

                if (bCreateNew)
                {
                    // Going through Instance runs Init for the current user the first time it is
                    // touched. That can create or replace the current user's file as well as the
                    // one at strConfigFilePath.
                    Instance.CreateDefaultFile(strConfigFilePath);
                }

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ValidateXML(...): " + exc.ToString();
            }

            return gpResult;
        }

        private GPResult BackupCorruptedXGPConfigFile(string strConfigFolder, string strConfigFilePath)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // The timestamp has one-second resolution, giving names like
                // XGPConfig_dd-MM-yyyy_HH-mm-ss.xml. A second backup in the same second makes
                // File.Move throw, which is reported as E_EXCEPTION and leaves the original in
                // place.
                string strDateTime = System.DateTime.Now.ToString("dd-MM-yyyy_HH-mm-ss");
                string strBackupFileName = Path.GetFileNameWithoutExtension(strConfigFilePath) + "_" + strDateTime + ".xml";
                string strBackupFile = strConfigFolder + @"\" + strBackupFileName;

                //Backup the current xml file
                File.Move(strConfigFilePath, strBackupFile);

                //Log the error message.
                GPResult.LogError("Schema Validation fails: " + strBackupFileName);

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "BackupCorruptedXGPConfigFile(...): " + exc.ToString();
            }

            return gpResult;
        }
        #endregion

        #region Public Methods
        #region Singleton
        /// <summary>
        /// Gets instance of ConfigXMLRW.
        /// </summary>
        public static ConfigXMLRW Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once an instance exists,
                // and the inner test stops two threads that both passed the outer test from each
                // running Init.
                if (null == m_instance)
                {
                    lock (m_objLock)
                    {
                        if (null == m_instance)
                        {
                            //Ensure that file config xml file exist.
                            ConfigXMLRW objTemp = new ConfigXMLRW();
                            // If Init fails, m_instance stays null. This getter then returns null,
                            // and the next access runs Init again.
                            if (!GPResult.FAILED(objTemp.Init()))
                            {
                                //It'd be S_OK or S_FALSE.
                                m_instance = objTemp;
                            }
                        }
                    }
                }

                return m_instance;
            }
        }
        #endregion

        /// <summary>
        /// Gets XmlNode from the XML DOM using XPath.
        /// </summary>
        /// <param name="strXPath">XPath for the node</param>
        /// <returns>Corresponding XmlNode</returns>
        public XmlNode GetNode(string strXPath)
        {
            return m_xmlConfig.SelectSingleNode(strXPath);
        }

        /// <summary>
        /// Returns input user's ELMERIA folder path. 
        /// </summary>
        /// <param name="strUserSID">User SID.</param>
        /// <param name="strFileName">File name. For XML related operation this value should be GPCONFIG_FILE.</param>
        /// <param name="strFilePath">Output file path.</param>
        /// <returns>Return GPResult object.</returns>
        public static GPResult GetConfigFilePath(string strUserSID, string strFileName,
            out string strFilePath)
        {
            GPResult gpResult = new GPResult();
            strFilePath = string.Empty;

            try
            {
                string myFolderPath;
                if (!GPResult.FAILED(gpResult = GPInfo.GetGPFolder(out myFolderPath)))
                {
                    strFilePath = myFolderPath + @"Users\" + strUserSID + @"\" + @"Config\" + strFileName;

                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetConfigFilePath() :- " + exc.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Gets the node value of the queried XPath node
        /// </summary>
        /// <param name="strXPath">XPath of the node</param>
        /// <param name="strNodeValue">Output node value</param>
        /// <returns>GPResult instance containing error code and error message.</returns>
        public GPResult GetNodeValue(string strXPath, out string strNodeValue)
        {
            GPResult gpResult = new GPResult();
            strNodeValue = string.Empty;

            try
            {
                XmlNode xnFilePath = m_xmlConfig.SelectSingleNode(strXPath);
                // A missing node gives S_FALSE with an empty value. A present but empty node gives
                // S_OK with an empty value, so callers can tell the two apart only by the code.
                if (xnFilePath == null)
                    gpResult.ErrorCode = GPResult.S_FALSE;
                else
                {
                    if (string.IsNullOrEmpty(xnFilePath.InnerText))
                    {

                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                    else
                    {
                        strNodeValue = xnFilePath.InnerText;
                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetNodeValue(...) :- " + exc.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Sets the node value of the queried XPath node
        /// </summary>
        /// <param name="strXPath">XPath of the node</param>
        /// <param name="strNodeValue">Input node value</param>
        /// <returns>GPResult instance containing error code and error message.</returns>
        public GPResult SetNodeValue(string strXPath, string strNodeValue)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Changes only the in-memory document. Call Save to persist.
                XmlNode xmlNode = m_xmlConfig.SelectSingleNode(strXPath);

                //Node may be missing if it as added after the update.
                if (xmlNode == null)
                {
                    if (GPResult.FAILED(gpResult = CreateNode(strXPath, out xmlNode)))
                    {
                        return gpResult;
                    }
                }

                // Update the file path with the new value. 
                xmlNode.InnerText = strNodeValue;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetNodeValue(...) :- " + exc.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Creates the node for queried Xpath.
        /// </summary>
        /// <param name="strXPath">XPath of the node</param>
        /// <param name="xmlNode">XmlNode which got created with the input Xpath</param>
        /// <returns>GPResult instance containing error code and error message.</returns>
        private GPResult CreateNode(string strXPath, out XmlNode xmlNode)
        {
            GPResult gpResult = new GPResult();
            xmlNode = null;

            try
            {
                //Separate the node name
                int iIndex = strXPath.LastIndexOf('/') + 1;

                string strNewNode = strXPath.Substring(iIndex, strXPath.Length - iIndex);
                //Parent node
                string strParentNode = strXPath.Substring(0, iIndex - 1);

                XmlNode xmlParentNode = m_xmlConfig.SelectSingleNode(strParentNode);

                if (xmlParentNode == null)
                {
                    //Parent node does not exist, create the same
                    if (GPResult.FAILED(gpResult = CreateNode(strParentNode, out xmlParentNode)))
                    {
                        return gpResult;
                    }
                }

                //Create new child node
                xmlNode = m_xmlConfig.CreateNode(XmlNodeType.Element, strNewNode, string.Empty);
                //Append the child node
                xmlParentNode.AppendChild(xmlNode);

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "CreateNode(...) :- " + exc.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Refreshes the node value for all the queried XPath nodes
        /// </summary>
        /// <returns>GPResult instance containing error code and error message.</returns>
        public GPResult Refresh()
        {
            GPResult gpResult = new GPResult();

            try
            {
                string strFilePath;
                if (GPResult.FAILED(gpResult = GetConfigFilePath(m_strUserSID, GPCONFIG_FILENAME, out strFilePath)))
                {
                    gpResult.ErrorMessage = "GetConfigFilePath(...) failed.";
                    return gpResult;
                }

                // Reloading discards any SetNodeValue changes that have not been saved.
                m_xmlConfig.Load(strFilePath);

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Refresh() " + exc.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// This method is been called by ConfigUI for validating XGPConfig.xml,
        /// It also updates xml file if found version mismatch.
        /// </summary>
        /// <returns></returns>
        public GPResult ValidateAndUpdateVersion()
        {
            GPResult gpResult = new GPResult();

            try
            {
                // A relative path evaluated from the document selects the root element. A file
                // without a GPCONFIG root makes gpConfigNode null, and the catch reports
                // E_EXCEPTION.
                XmlNode gpConfigNode = m_xmlConfig.SelectSingleNode(CONFIG_NODE);
                string strNodeValue = gpConfigNode.Attributes[VERSION].Value;

                //If version found equal to current file version no updation required.
                if (GartaTec.GPData.ConfigXMLRW.GPCONFIG_FILE_VERSION == strNodeValue)
                {
                    // S_FALSE means the version already matches and nothing changed. S_OK means
                    // the attribute was rewritten in memory only, so Save is still needed.
                    gpResult.ErrorCode = GPResult.S_FALSE;
                    return gpResult;
                }

                gpConfigNode.Attributes[VERSION].Value = GartaTec.GPData.ConfigXMLRW.GPCONFIG_FILE_VERSION;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ValidateAndUpdateVersion() :- " + exc.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// This method is been called from ConfigUI to manage the persistence.
        /// </summary>
        /// <returns>GPResult instance containing error code and error message.</returns>
        public GPResult CreateDefaultFile(string strFilePath)
        {
            GPResult gpResult = new GPResult();
            try
            {
                //Create file and return
                XmlTextWriter writer = new XmlTextWriter(strFilePath, Encoding.Unicode);
                writer.Formatting = Formatting.Indented;
                if (GPResult.FAILED(gpResult = CreateRootNode(ref writer)))
                {
                    gpResult.ErrorMessage = "CreateRootNode failed.";
                    return gpResult;
                }

                writer.Flush();
                writer.Close();

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_FAIL;
                gpResult.ErrorMessage = "CreateDefaultFile() failed " + exc.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Saves the user setting values stored in DOM
        /// </summary>
        /// <returns>GPResult instance containing error code and error message.</returns>
        public GPResult Save()
        {
            GPResult gpResult = new GPResult();
            bool bLocked = false;
            try
            {
                //Lock only for the write operation.
                m_gpConfigMutex.WaitOne();
                // Set only after the wait returns, so finally releases only a mutex this thread
                // actually owns.
                bLocked = true;

                string strFilePath;
                if (GPResult.FAILED(gpResult = GetConfigFilePath(m_strUserSID, GPCONFIG_FILENAME, out strFilePath)))
                {
                    gpResult.ErrorMessage = "GetConfigFilePath(...) failed.";
                    return gpResult;
                }

                // Saved through the singleton's user SID, so the path matches the one that Init
                // and Refresh use.
                m_xmlConfig.Save(strFilePath);
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ConfigXMLRW_Save(...):-" + exc.ToString();
            }
            finally
            {
                if (bLocked)
                    m_gpConfigMutex.ReleaseMutex();
            }
            return gpResult;
        }
        #endregion
    }
}
