using System;
using System.Xml;
using System.Windows;
using System.Windows.Media;

namespace MIREVO
{
    /// <summary>
    /// Represents the GPFPMatrixTransform
    /// </summary>
    public class GPFPMatrixTransform : GPFPProperties
    {
    /// <summary>
        /// Nullable type to avoid default value for matrix.
        /// </summary>
        private Nullable<Matrix> m_matrix = null;

        /// <summary>
        /// XmlNode for matrix.
        /// </summary>
        private XmlNode m_xmlNode;

        /// <summary>
        /// string type for key value.
        /// </summary>
        private string m_strKey;

        /// <summary>
        /// This is kept separately from the base so that the parameterless constructor leaves it
        /// null. Any Get or Set call then fails and is caught as E_EXCEPTION.
        /// </summary>
        private GPFPXamlParser m_gpFPXmlParser;

        #region GPFPMatrixTransform Members

        /// <summary>
        /// Gets the matrix of brush transform.
        /// </summary>
        /// <param name="readFromSource">
        /// bool as input parameter, returns true 
        /// to read from xml and false to read from memory.
        /// </param>
        /// <param name="matrixValue">matrix value.</param>
        /// <returns></returns>
        public GPResult GetMatrix(bool readFromSource,out Matrix matrixValue)
        {
            GPResult gpResult = new GPResult();
            // The identity matrix is returned when the read fails or throws.
            matrixValue = Matrix.Identity;
            try
            {
                if (readFromSource == false && m_matrix.HasValue)
                {
                    matrixValue = m_matrix.Value;
                    gpResult.ErrorCode = GPResult.S_OK;
                }
                else if (!GPResult.FAILED(m_gpFPXmlParser.ReadMatrix(m_xmlNode, out matrixValue)))
                    gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception gpEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetMatrix(...) :- " + gpEx.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Sets the matrix of brush transform.
        /// </summary>
        /// <param name="matrixValue">matrix value.</param>
        /// <returns></returns>
        public GPResult SetMatrix(Matrix matrixValue)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // The matrix is cached before the write to the XML node, so memory keeps the new
                // value even if the write fails.
                m_matrix = matrixValue;

                if (!GPResult.FAILED(gpResult = m_gpFPXmlParser.Setmatrix(m_xmlNode, matrixValue)))
                    gpResult.ErrorCode = GPResult.S_OK;  
            }
            catch (Exception gpEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetMatrix(...) :- " + gpEx.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Gets the key value of brush transform.
        /// </summary>
        /// <param name="readFromSource">
        /// bool as input parameter, returns true 
        /// to read from xml and false to read from memory.
        /// </param>
        /// <param name="keyValue">key value.</param>
        /// <returns></returns>
        public GPResult GetKey(bool readFromSource, out string keyValue)
        {
            GPResult gpResult = new GPResult();
            keyValue = string.Empty;
            try
            {
                // A memory read returns m_strKey even when it is null, and never falls back to the
                // source.
                if (readFromSource == false)
                {
                    keyValue = m_strKey;
                    gpResult.ErrorCode = GPResult.S_OK;
                }
                else if (!GPResult.FAILED(m_gpFPXmlParser.ReadXKey(m_xmlNode, out keyValue)))
                    gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception gpEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetKey(...) :- " + gpEx.ToString();
            }

            return gpResult;
        }
        /// <summary>
        /// Sets the key  of brush transform.
        /// </summary>
        /// <param name="keyValue">key value.</param>
        /// <returns></returns>
        public GPResult SetKey(string keyValue)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Only memory is changed. The XML key is not written.
                m_strKey = keyValue;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception gpEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetKey(...) :- " + gpEx.ToString();
            }

            return gpResult;
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the GPFPMatrixTransform class.
        /// </summary>
        public GPFPMatrixTransform(XmlNode node, GPFPXamlParser gpFPXmlParser)
            : base(node, gpFPXmlParser)
        {
            m_xmlNode = node;
            m_gpFPXmlParser = gpFPXmlParser;

        }
        public GPFPMatrixTransform()
        {
        }
        #endregion
    }
}
