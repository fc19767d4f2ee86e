/*
 * Validates an XML file against an XSD read from a manifest resource of the running executable,
 * and reports the outcome both as a bool and as a GPResult code. ValidateXMLAgainstSchema sets the
 * shared static flag to true just before the reader walks the document. XMLValidationHandler
 * clears that flag on each validation event, so the value read afterwards reflects only that pass.
 */
using System;
using System.Xml.Schema;
using System.Xml;
using System.IO;
using MIREVO;
using System.Reflection;
using System.Globalization;

namespace GartaTec.Data
{
    class GPConfigXMLValidator
    {
        /// <summary>
        /// Written by both methods and shared by every call; it is only meaningful between the
        /// reset inside the using block and the end of the read loop.
        /// </summary>
        private static bool m_bIsValidXML;

        public static GPResult ValidateXMLAgainstSchema(string strConfigXMLPath, string strXSDPath, out bool bIsValidXML)
        {
            GPResult gpResult = new GPResult();
            bIsValidXML = false;

            try
            {
                // load XSD definition for XGP XML file
                Assembly gpConfigPgm = Assembly.LoadFrom(System.Windows.Forms.Application.ExecutablePath);
                // strXSDPath is a manifest resource name such as
                // "GartaTec.Resource.XGPConfig.xsd", not a disk path; an unmatched name makes the
                // later Read fail, which lands in the general catch.
                Stream stream = gpConfigPgm.GetManifestResourceStream(strXSDPath);
                // Schema compile events also reach the handler, but the reset below overwrites
                // their effect on the flag.
                XmlSchema schema = XmlSchema.Read(stream, XMLValidationHandler);
                XmlSchemaSet schemaSet = new XmlSchemaSet();
                schemaSet.Add(schema);

                // schemaSet now contains schema for XGP XML files.
                // Validate the XGPConfig.XML file
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.ValidationType = ValidationType.Schema;
                settings.IgnoreComments = true;
                settings.Schemas = schemaSet;
                // With a handler attached, validation errors go to the handler instead of being
                // thrown, so the read loop still reaches the end of the file.
                settings.ValidationEventHandler += new ValidationEventHandler(XMLValidationHandler);

                using (XmlReader reader = XmlReader.Create(strConfigXMLPath, settings))
                {
                    //----------
                    // This initialization code must be placed before the loop below.
                    // It resets the validation status to "Valid" before the XmlReader is used.
                    // Without doing this, only the first file validated will produce a
                    // valid result in case no errors are found.
                    m_bIsValidXML = true;
                    //----------

                    while (reader.Read()) ;
                }

                bIsValidXML = m_bIsValidXML;

                // E_FAIL if the handler fired at least once during the read, otherwise S_OK.
                if (!m_bIsValidXML)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                }
                else
                {
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (XmlException xmlExc)
            {
                // Reached when the file is not well-formed XML; bIsValidXML stays false.
                gpResult.ErrorCode = GPResult.E_FAIL;

                gpResult.ErrorMessage = xmlExc.SourceUri + " - Line: "
                    + Convert.ToString(xmlExc.LineNumber, CultureInfo.InvariantCulture)
                    + " Column: "
                    + Convert.ToString(xmlExc.LinePosition, CultureInfo.InvariantCulture)
                    + " - " + xmlExc.Message;
            }
            catch (XmlSchemaException schemaExc)
            {
                gpResult.ErrorCode = GPResult.E_FAIL;

                gpResult.ErrorMessage = schemaExc.SourceUri + " - Line: "
                    + Convert.ToString(schemaExc.LineNumber, CultureInfo.InvariantCulture)
                    + " Column: "
                    + Convert.ToString(schemaExc.LinePosition, CultureInfo.InvariantCulture)
                    + " - " + schemaExc.Message;
            }
            catch (Exception exc)
            {
                // Any other failure, such as a missing file, gives E_EXCEPTION with the full
                // exception text.
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = exc.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Only the flag reaches callers; the message built here stays in a local GPResult.
        /// </summary>
        private static void XMLValidationHandler(Object sender, ValidationEventArgs eArgs)
        {
            GPResult gpResult = new GPResult();

            try
            {
                m_bIsValidXML = false;
                gpResult.ErrorMessage = eArgs.Exception.SourceUri + " - Line: "
                    + Convert.ToString(eArgs.Exception.LineNumber, CultureInfo.InvariantCulture)
                    + " Column: "
                    + Convert.ToString(eArgs.Exception.LinePosition, CultureInfo.InvariantCulture)
                    + " - " + eArgs.Exception.Message;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = exc.ToString();
            }
        }
    }
}
