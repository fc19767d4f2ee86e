/*
 * Walks the element children of one XML node in order, turning each into a GPFPElement through the
 * delegate given to Init and appending it to a caller-supplied list. An element, once created, is
 * served from that list on later passes, while the node enumerator is stepped along in parallel so
 * it stays at the matching child. m_nPrevListSize tracks the list length this iterator expects, so
 * a change made to the list from outside makes GetNextElement fail until Reset. Init must succeed
 * before any other member is used.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace MIREVO
{
    public class GPFPIterator : IGPFPIterator 
    {
        //- Attributes ------------------------------------------------------------------------------------------------
        private IEnumerator m_iEnumerator;

        private GetElementDelegate m_delGetElement;

        /// <summary>
        /// Owned by the caller and shared by reference; entries line up with element children only
        /// when the list was empty at Init.
        /// </summary>
        private List<GPFPElement> m_ltGPFPElements;

        /// <summary>
        /// Number of elements handed out so far, which is also the list index of the next cached
        /// element.
        /// </summary>
        private int m_nCurrentIndex;

        /// <summary>
        /// GetNextElement raises this for each element it adds, so only additions or removals made
        /// elsewhere break the count check.
        /// </summary>
        private int m_nPrevListSize;

        //- Methods ---------------------------------------------------------------------------------------------------

        internal GPFPIterator()
        {
        }

        //Public Methods
        #region IGPFPIterator Members

        public GPResult Reset()
        {
            GPResult gpResult = new GPResult(string.Empty, GPResult.S_OK);
            try
            {
                // Rewinding keeps the cached elements, so the next pass reads them from the list
                // instead of calling the delegate again.
                m_iEnumerator.Reset();
                m_nCurrentIndex = 0;
                // Taking the current count as the baseline clears any earlier modification error.
                m_nPrevListSize = m_ltGPFPElements.Count;
            }

            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Reset(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        public GPResult GetNextElement(out GPFPElement gpFPElement)
        {
            GPResult gpResult = new GPResult();

            gpFPElement = null;

            try
            {
                // For example, one outside Add makes Count exceed m_nPrevListSize by one, and
                // every call returns E_FAIL until Reset.
                if (m_ltGPFPElements.Count != m_nPrevListSize)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "List has been modified while iterating.";
                }
                else
                {
                    bool fFound = false;
                    GPFPElement gpFPElementTemp = null;

                    do
                    {
                        gpFPElementTemp = null;
                        // Cached case: the element comes from the list, and the enumerator
                        // advances past non-element nodes to the matching element child, so a
                        // later fresh read starts after it.
                        if (m_ltGPFPElements.Count > m_nCurrentIndex)
                        {
                            gpFPElementTemp = m_ltGPFPElements[m_nCurrentIndex];
                            fFound = true;
                            m_iEnumerator.MoveNext();
                            while (true)
                            {
                                XmlNode xmlNode1 = (XmlNode)m_iEnumerator.Current;
                                if (XmlNodeType.Element == xmlNode1.NodeType)
                                {
                                    break;
                                }
                                m_iEnumerator.MoveNext();
                            }

                        }
                        else
                        {
                            // Fresh case: a non-element node leaves fFound false, so the do-loop
                            // keeps moving until an element is built or the children run out.
                            if (m_iEnumerator.MoveNext())
                            {
                                XmlNode xmlNode = (XmlNode)m_iEnumerator.Current;

                                if (XmlNodeType.Element == xmlNode.NodeType)
                                {
                                    // A delegate failure returns its code with a null element and
                                    // nothing added to the list.
                                    if (GPResult.FAILED(gpResult = m_delGetElement(xmlNode, out gpFPElementTemp)))
                                    {
                                        break;
                                    }

                                    m_ltGPFPElements.Add(gpFPElementTemp);
                                    m_nPrevListSize++;
                                    fFound = true;
                                }
                            }
                            else
                            {
                                // No more children: S_FALSE, a null element, and the index stays
                                // put.
                                gpResult.ErrorCode = GPResult.S_FALSE;
                                break;
                            }
                        }

                    } while (!fFound);

                    if (fFound)
                    {
                        m_nCurrentIndex++;
                        gpFPElement = gpFPElementTemp;
                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetNextElement(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        public GPFPElement this[uint unIndex]
        {
            get
            {
                GPFPElement result = null;

                // Calls GetNextElement once per position from the current index through unIndex;
                // from index 0, this[2] makes three calls and leaves the index at 3.
                for (int i = m_nCurrentIndex; i <= unIndex; i++)
                {
                    result = null;
                    if (GPResult.S_OK != GetNextElement(out result).ErrorCode)
                    {
                        result = null;
                        break;
                    }
                }

                // A position already passed is read straight from the list, so this[0] after three
                // calls makes no further calls; when iteration stopped early, the result stays
                // null.
                if (m_nCurrentIndex > unIndex)
                {
                    result = m_ltGPFPElements[(int)unIndex];
                }

                return result;
            }
        }

        #endregion

        //Internal Methods
        internal GPResult Init(XmlNode gpXmlNode, GetElementDelegate delGetElement, List<GPFPElement> ltGPFPElementList)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Each argument is checked in turn, and the first null one gives E_INVALIDARG with
                // no state changed.
                if( null == gpXmlNode )
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid XML Node pointer.";
                }
                else if( null == delGetElement )
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid GetElement(...) delegate.";
                }
                else if( null == ltGPFPElementList )
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid GP FP Element List.";
                }
                else
                {
                    // The list is kept by reference, and its current count becomes the baseline
                    // for the count check.
                    m_ltGPFPElements = ltGPFPElementList;
                    m_nPrevListSize = m_ltGPFPElements.Count;
                    m_delGetElement = delGetElement;
                    m_iEnumerator = gpXmlNode.GetEnumerator();
                    m_nCurrentIndex = 0;
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Init(...) :- " + ex.ToString();
            }

            return gpResult;
        }
    }
}
