/*
 * Gives the path element an Init that fetches its properties through GetProperties, inherited from
 * the common element base, and reports the outcome as a GPResult.
 */
using System;
using System.Xml;

namespace MIREVO
{
    /// <summary>
    /// Represents the GPFPPathElement.
    /// </summary>
    public class GPFPPathElement : GPFPElementCommon<GPFPPathProperties>
    {
        #region Constructor
        /// <summary>
        /// Constructor of GPFPPathElement.
        /// </summary>
        public GPFPPathElement(XmlNode gpXmlNode,GPFPXamlParser gpFPXamlParser, GPFPElement gpFPParentElement)
            : base(gpXmlNode, gpFPParentElement, gpFPXamlParser)
        {
        }

        /// <summary>
        /// Creates and initializes new PathProperties.
        /// </summary>
        protected override GPResult Init()
        {
            GPResult gpResult = new GPResult();
            try
            {
                GPFPProperties gpFPProperties;
                // A failed GetProperties result is returned as is, so its error code and message
                // reach the caller unchanged.
                if (GPResult.FAILED(gpResult = GetProperties(out gpFPProperties)))
                    return gpResult;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception gpEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                // An exception becomes E_EXCEPTION, with the method name prefixed to the exception
                // text.
                gpResult.ErrorMessage = "Init() :- " + gpEx.ToString();
            }
            return gpResult;
        }                 
        #endregion
    }
}
