/*
 * Keeps one resource-dictionary XML node together with a cached string of its content. The content
 * is the Source attribute's value when that is the node's only attribute, and otherwise the node's
 * inner markup. GetResourceDictionary returns the cache unless asked to read the node, and caches
 * what it reads; SetResourceDictionary writes both the cache and the node.
 */
using System;
using System.Xml;

namespace MIREVO
{
    public class GPResourceDictionary
    {
        //- Attributes ------------------------------------------------------------------------------------------------
        private XmlNode m_xmlResorceDictionary;   //XML Node of the Resource Dictionary Node
        private string m_strResourceDictionary;    //String inside resource dictionary

        #region Properties
        /// <summary>
        /// Replacing the node does not clear the cached string, so GetResourceDictionary(false) can
        /// still return text from the previous node.
        /// </summary>
        public XmlNode ResorceDictionaryNode
        {
            get { return m_xmlResorceDictionary; }
            set { m_xmlResorceDictionary = value; }
        }

        public string ResorceDictionary
        {
            get { return m_strResourceDictionary; }
            set { m_strResourceDictionary = value; }
        }
        #endregion

        //Used to get the string inside the Resorce Dictionary of a XAML
        public GPResult GetResourceDictionary(bool readFromSource, out string strResourceDict)
        {
            GPResult gpResult = new GPResult();

            strResourceDict = string.Empty;

            try
            {
                // Without a node the result is S_FALSE with an empty string, even if a cached
                // string exists.
                if (null == m_xmlResorceDictionary)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    if (!readFromSource && null != m_strResourceDictionary)
                    {
                        strResourceDict = m_strResourceDictionary;
                    }
                    else
                    {
                        // A successful read refreshes the cache, so the next call with
                        // readFromSource false returns the same text without touching the node; on
                        // failure ReadResourceDictionary's own code is returned.
                        if (GPResult.FAILED(gpResult = ReadResourceDictionary(m_xmlResorceDictionary, out strResourceDict)))
                        {
                            goto Cleanup;
                        }
                        m_strResourceDictionary = strResourceDict;
                    }

                    gpResult.ErrorCode = GPResult.S_OK;
                }

            Cleanup:
                ;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetResourceDictionary(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        //Used to set the string inside the Resorce Dictionary of a XAML
        public GPResult SetResourceDictionary(string strResource)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // The cache is set before the node is written. If the write throws, for example on
                // malformed markup given to InnerXml or a null node, E_EXCEPTION is returned but
                // the cache keeps the new text.
                m_strResourceDictionary = strResource;

                // An empty node whose only attribute is Source is treated as a reference, so the new
                // text replaces the Source attribute; any other node has its inner markup replaced instead.
                if (m_xmlResorceDictionary.ChildNodes.Count == 0 && 1 == m_xmlResorceDictionary.Attributes.Count
                    && "Source" == m_xmlResorceDictionary.Attributes[0].LocalName)
                {
                    // Given the test above, only Attributes[0] can match, so this writes the
                    // single Source attribute.
                    for (int i = 0; i < m_xmlResorceDictionary.Attributes.Count; i++)
                    {
                        if ("Source" == m_xmlResorceDictionary.Attributes[i].LocalName)
                        {
                            m_xmlResorceDictionary.Attributes[i].Value = strResource;
                        }
                    }                   
                }
                else
                {
                    // Setting InnerXml parses the string as markup and replaces every child node.
                    m_xmlResorceDictionary.InnerXml = strResource;
                }

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetResourceDictionary(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        //Used to read the string inside the Resorce Dictionary from source
        public GPResult ReadResourceDictionary(XmlNode xmlnodeObj, out string strResource)
        {
            GPResult gpResult = new GPResult();

            strResource = string.Empty;

            try
            {
                if (null == xmlnodeObj)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    // This test does not require the node to be empty, unlike
                    // SetResourceDictionary's: a node with children and a lone Source attribute
                    // reads as the Source value but is written through InnerXml.
                    if (1 == xmlnodeObj.Attributes.Count && "Source" == xmlnodeObj.Attributes[0].LocalName)
                    {
                        strResource = xmlnodeObj.Attributes[0].Value;
                    }
                    else
                    {
                        strResource = xmlnodeObj.InnerXml;
                    }
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_ReadResourceDictionary ---- " + ex.ToString();
            }

            return gpResult;
        }
    }
}
