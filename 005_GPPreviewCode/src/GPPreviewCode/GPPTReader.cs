using System;
using System.Xml;
using MIREVO;
using System.Globalization;

namespace GPPreviewCode
{
    public class GPPTReader
    {
        private XmlDocument _xmlPTDoc = null;
        private XmlNamespaceManager _xmlnsManager = null;

        /// <summary>
        /// Initializes the PT reader with the given PT document.
        /// The constructor assumes that PT doc passed is valid GP-PT XML document object.
        /// </summary>
        /// <param name="xmlPTDoc">Valid GP-PT XML document object</param>
        public GPPTReader(XmlDocument xmlPTDoc)
        {
            _xmlPTDoc = xmlPTDoc;

            // A null document throws here, as NameTable is read before any check.
            _xmlnsManager = new XmlNamespaceManager(_xmlPTDoc.NameTable);
            _xmlnsManager.AddNamespace("psf", "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework");
            _xmlnsManager.AddNamespace("psk", "http://schemas.microsoft.com/windows/2003/08/printing/printschemakeywords");
            // These prefixes must match the ones used in the XPath built in GetPrivateDEVMODE.
            _xmlnsManager.AddNamespace("gpprint", "http://www.zennorel.com/printing/ptpc/2008/ZalviDor");
        }



        /// <summary>
        /// Get the Private GP DEVMODE as represented in the given GP PT
        /// </summary>
        /// <param name="gpDevmode">Output Parameter.</param>
        /// <returns>GPResult (Success/Failure with error code and message)</returns>
        public GPResult GetPrivateDEVMODE(out GPDevmode gpDevmode)
        {
            GPResult tmpResult = new GPResult();
            // Stays null on every failure path, so callers must check the result before use.
            gpDevmode = null;

            try
            {
                // Expands to /psf:PrintTicket/psf:ParameterInit[@name="gpprint:JobGPData"]. The
                // name value is compared as text, so the ticket must literally use the gpprint
                // prefix.
                string strXPath = String.Format(CultureInfo.InvariantCulture,
                                    "/{0}:{1}/{0}:{2}[@{3}=\"{4}:{5}\"]", "psf", "PrintTicket", "ParameterInit",
                                    "name", "gpprint", "JobGPData");
                XmlNode gpdevmodeNode = _xmlPTDoc.SelectSingleNode(strXPath, _xmlnsManager);

                if (gpdevmodeNode == null)
                {
                    tmpResult.ErrorCode = GPResult.E_FAIL;
                    tmpResult.ErrorMessage = "GP DEVMODE node is not present in the given PT";
                    return tmpResult;
                }

                // Convert
                byte[] gpRawData = Convert.FromBase64String(gpdevmodeNode.InnerText);
                object tmpObj = null;

                // On a failed deserialize, its own result is returned unchanged.
                if (!GPResult.FAILED(tmpResult = GPStructSerializer.DeSerialize(gpRawData, typeof(GPDevmode.GPDEVMODE), out tmpObj)))
                {
                    // Check if this is a valid GPDEVMODE structure?
                    if (!((GPDevmode.GPDEVMODE)tmpObj).IsValid())
                    {
                        tmpResult.ErrorCode = GPResult.E_FAIL;
                        tmpResult.ErrorMessage = "Invalid GP private DEVMODE";
                    }
                    else
                    {
                        gpDevmode = new GPDevmode();
                        gpDevmode.Devmode = (GPDevmode.GPDEVMODE)tmpObj;
                    }
                }
            }
            catch (Exception err)
            {
                // Bad base64 text and any other thrown error end up here.
                tmpResult.ErrorCode = GPResult.E_EXCEPTION;
                tmpResult.ErrorMessage = "GetPrivateDEVMODE(...) :- " + err.ToString();
            }

            return tmpResult;
        }

    }
}
