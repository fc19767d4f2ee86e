using System;
using System.IO;
using System.Xml;

namespace MIREVO
{
    /// <summary>
    ///		<para>
    ///		Fixed page collection class contains collection of other Fixed page elements such as Canvas,Path and Glyph.
    ///		</para>
    /// </summary>
    public class GPFPElementCollection<T> : GPFPElementCommon<T> where T : GPFPProperties, new()
    {
        /// <summary>
        /// Collection of Fixed page elements.
        /// </summary>
        System.Collections.Generic.List<GPFPElement> m_ltElementCollection = new System.Collections.Generic.List<GPFPElement>();

        /// <summary>
        ///		<para>
        ///		Initializes a new instance of the <see cref="MIREVO.GPFPElementCollection{T}"/> class.
        ///		</para>
        /// </summary>
        /// <param name="gpXmlNode">
        /// Element xml node information.
        /// </param>
        /// <param name="gpFPParentElement">
        /// GPFPParentElement Element xml node information.
        /// </param>
        /// <param name="gpFPXamlParser">
        /// GPFPXamlParser Element xml node information.
        /// </param>
        public GPFPElementCollection(XmlNode gpXmlNode, GPFPElement gpFPParentElement, GPFPXamlParser gpFPXamlParser)
            : base(gpXmlNode, gpFPParentElement, gpFPXamlParser)
        {
        }

        /// <summary>
        ///		<para>
        /// 	Add the element to end of the collection.
        ///		</para>
        /// </summary>
        /// <param name="gpFPElement">
		/// Fixed page element added.
        /// </param>
        /// <returns>
        /// GPResult object.
        /// </returns>
        public GPResult Add(GPFPElement gpFPElement)
        {
            // Every method here reports failure through the returned GPResult and never throws;
            // any exception is caught and turned into E_EXCEPTION.
            GPResult gpResult = new GPResult();
            try
            {
                if (null == gpFPElement)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid ELMERIA FP Element.";
                }
                else
                {
                    // The list is changed before the XML, so if appending or importing the node
                    // throws, the element stays in the list although the markup does not hold it.
                    m_ltElementCollection.Add(gpFPElement);

                    System.Xml.XmlNode xmlElement = GPFPProperties.GetXmlNode(gpFPElement);

                    // A node from another XmlDocument cannot be appended directly, because
                    // XmlNode.AppendChild throws when the owner documents differ.
                    if (GPXmlNode.OwnerDocument == xmlElement.OwnerDocument)
                    {
                        GPXmlNode.AppendChild(xmlElement);
                    }
                    else
                    {
                        // ImportNode makes a deep copy owned by this page's document; the original
                        // node stays in its own document untouched.
                        XmlNode xmlElementImported = GPXmlNode.OwnerDocument.ImportNode(xmlElement, true);

                        GPXmlNode.AppendChild(xmlElementImported);

                        // The element is pointed at the imported copy, so that later InsertAfter,
                        // Remove or Update calls on it find the node that really sits under this
                        // collection's XML.
                        GPFPProperties.SetXmlNode(gpFPElement, xmlElementImported);
                    }

                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ("Add(...) :- " + ex.ToString());
            }

            return gpResult;
        }

        /// <summary>
        ///		<para>
        /// 	Insert the element after the existing element in the collection.
        ///		</para>
        /// </summary>
        /// <param name="gpFPElement">
        /// Fixed page element existing.
        /// </param>
        /// <param name="gpFPElementNew">
        /// Fixed page element insert new.
        /// </param>
        /// <returns>
        /// GPResult object.
        /// </returns>
        public GPResult InsertAfter(GPFPElement gpFPElement, GPFPElement gpFPElementNew)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (null == gpFPElement)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid ELMERIA FP Element.";
                }
                else if (null == gpFPElementNew)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid ELMERIA FP Element new.";
                }
                else
                {
                    // IndexOf compares by reference through List<T>, so only the very instance
                    // held in the collection is found, not an equal copy.
                    int iIndex = m_ltElementCollection.IndexOf(gpFPElement);

                    // If the anchor element is missing, nothing is changed in either the list or
                    // the XML.
                    if (-1 == iIndex)
                    {
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        gpResult.ErrorMessage = "ELMERIA FP Element does not exit.";
                    }
                    else
                    {
                        // Unlike Add, the new node is not imported here, so it must already belong
                        // to this page's document or XmlNode.InsertAfter throws before the list is
                        // changed.
                        GPXmlNode.InsertAfter(GPFPProperties.GetXmlNode(gpFPElementNew), GPFPProperties.GetXmlNode(gpFPElement));

                        // Inserting at iIndex + 1 keeps the list order the same as the XML order,
                        // where the new node follows the anchor node. For example, with [A, B] and
                        // anchor A at index 0, the new element goes to index 1, giving [A, New,
                        // B].
                        m_ltElementCollection.Insert(iIndex + 1, gpFPElementNew);

                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ("InsertAfter(...) :- " + ex.ToString());
            }

            return gpResult;
        }
        
        /// <summary>
        ///		<para>
        /// 	Insert the element before the existing element in the collection.
        ///		</para>
        /// </summary>
        /// <param name="gpFPElement">
        /// Fixed page element existing.
        /// </param>
        /// <param name="gpFPElementNew">
        /// Fixed page element insert new.
        /// </param>
        /// <returns>
        /// GPResult object.
        /// </returns>
        public GPResult InsertBefore(GPFPElement gpFPElement, GPFPElement gpFPElementNew)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (null == gpFPElement)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid ELMERIA FP Element.";
                }
                else if (null == gpFPElementNew)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid ELMERIA FP Element new.";
                }
                else
                {
                    int iIndex = m_ltElementCollection.IndexOf(gpFPElement);

                    if (-1 == iIndex)
                    {
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        gpResult.ErrorMessage = "ELMERIA FP Element does not exit.";
                    }
                    else
                    {
                        // Inserting at the anchor's own index moves the anchor one place along,
                        // which matches XmlNode.InsertBefore putting the new node ahead of it.
                        m_ltElementCollection.Insert(iIndex, gpFPElementNew);

                        // The new node must already belong to this document, for the same reason
                        // as in InsertAfter.
                        GPXmlNode.InsertBefore(GPFPProperties.GetXmlNode(gpFPElementNew), GPFPProperties.GetXmlNode(gpFPElement));

                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ("InsertBefore(...) :- " + ex.ToString());
            }

            return gpResult;
        }

        /// <summary>
        ///		<para>
        /// 	Remove the fixed page element from the collection.
        ///		</para>
        /// </summary>
        /// <param name="gpFPElement">
        ///	Fixed page element to be removed.
        /// </param>
        /// <returns>
        /// GPReslut object.
        /// </returns>
        public GPResult Remove(GPFPElement gpFPElement)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (null == gpFPElement)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid ELMERIA FP Element.";
                }
                else
                {
                    // List.Remove returns false without error for an element that is not in the
                    // list; the following RemoveChild then throws if the node is not a child, and
                    // this is reported as E_EXCEPTION.
                    m_ltElementCollection.Remove(gpFPElement);

                    GPXmlNode.RemoveChild(GPFPProperties.GetXmlNode(gpFPElement));

                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ("Remove(...) :- " + ex.ToString());
            }

            return gpResult;
        }

        /// <summary>
        ///		<para>
        /// 	Update the old fixed page element with the new element in the collection.
        ///		</para>
        /// </summary>
        /// <param name="gpFPElementOld">
        /// Old fixed page element to be updated.
        /// </param>
        /// <param name="gpFPElementNew">
        /// New fixed page element with which the old element gets replaced. 
        /// </param>
        /// <returns>
        /// GPResult object.
        /// </returns>
        public GPResult Update(GPFPElement gpFPElementOld, GPFPElement gpFPElementNew)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (null == gpFPElementOld)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid ELMERIA FP Element old.";
                }
                else if (null == gpFPElementNew)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid ELMERIA FP Element new.";
                }
                else
                {
                    int iIndex = m_ltElementCollection.IndexOf(gpFPElementOld);

                    if (-1 == iIndex)
                    {
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        gpResult.ErrorMessage = "ELMERIA FP Element does not exit.";
                    }
                    else
                    {
                        // XmlNode.ReplaceChild takes the new node first and the old node second;
                        // the new node must belong to the same document.
                        GPXmlNode.ReplaceChild(GPFPProperties.GetXmlNode(gpFPElementNew),
                                                GPFPProperties.GetXmlNode(gpFPElementOld));

                        // The old element's slot is overwritten, so its position is kept and the
                        // list length does not change.
                        m_ltElementCollection[iIndex] = gpFPElementNew;

                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ("Update(...) :- " + ex.ToString());
            }

            return gpResult;
        }

        /// <summary>
        ///		<para>
        /// 	Get element.
        ///		</para>
        /// </summary>
        /// <param name="gpXmlNode">
        /// XmlNode object.
        /// </param>
        /// <param name="gpFPElement">
        /// Output GpFPELement.
        /// </param>
        /// <returns>
        /// GPResult object.
        /// </returns>
        GPResult GetElement(XmlNode gpXmlNode, out GPFPElement gpFPElement)
        {
            // GetElement is handed to the iterator as a factory that wraps a raw child XML node in
            // the matching element class.
            GPResult gpResult = new GPResult();
            gpFPElement = null;
            
            try
            {
                GPFPElementType gpFPElementType = GPFPElementType.None;

                // On failure the switch is skipped, and gpFPElement stays null while the parser's
                // error result is returned.
                gpResult = GPXamlParser.GetNodeType(gpXmlNode, out gpFPElementType);

                if (!GPResult.FAILED(gpResult))
                {
                    switch (gpFPElementType)
                    {
                        case GPFPElementType.GPFPPath:
                            {
                                gpFPElement = new GPFPPathElement(gpXmlNode, GPXamlParser, this);
                                break;
                            }
                        case GPFPElementType.GPFPCanvas:
                            {
                                gpFPElement = new GPFPCanvasElement(gpXmlNode, GPXamlParser, this);
                                break;
                            }
                        case GPFPElementType.GPFPGlyph:
                            {
                                gpFPElement = new GPFPGlyphElement(gpXmlNode, GPXamlParser, this);
                                break;
                            }
                        case GPFPElementType.GPFPFixedPage:
                            {
                                // A fixed page is built without this collection as its parent,
                                // unlike the other element kinds.
                                gpFPElement = new GPFPFixedPage(gpXmlNode, GPXamlParser);
                                break;
                            }
                        default:
                            {
                                // Node types that are not handled here still get a generic
                                // wrapper, so iteration never gives back a null element for a
                                // known node.
                                gpFPElement = new GPFPElementDefault(gpXmlNode, GPXamlParser, this);
                                break;
                            }
                    }

                    // A failed initialisation is reported to the caller through the result of
                    // InvokeInit.
                    gpResult = GPFPProperties.InvokeInit(gpFPElement);

                    if (!GPResult.FAILED(gpResult))
                    {
                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ("GetElement(...) :- " + ex.ToString());
            }

            return gpResult;
        }

        
        /// <summary>
        ///		<para>
        /// 	Get iterator for elements in collection.
        ///		</para>
        /// </summary>
        /// <param name="igpFPIterator">
        /// IGPFPiterator
        /// </param>
        /// <returns>
        /// GPResult object.
        /// </returns>
        public GPResult GetIterartor(out IGPFPIterator igpFPIterator)
        {
            GPResult gpResult = new GPResult();
            igpFPIterator = null;

            try
            {
                GPFPIterator gpFPIterator = new GPFPIterator();

                // The iterator gets both the XML node and the current list, together with
                // GetElement, so it can build elements from XML children.
                if (!GPResult.FAILED(gpResult = gpFPIterator.Init(GPXmlNode, GetElement,m_ltElementCollection)))
                {
                    igpFPIterator = gpFPIterator;
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ("GetIterartor(...) :- " + ex.ToString());
            }

            return gpResult;
        }

        /// <summary>
        ///		<para>
        /// 	Get new path element.
        ///		</para>
        /// </summary>
        /// <param name="gpFPPathElement">
        /// Output GPFPPathElement.
        /// </param>
        /// <returns>
        /// GPResult object.
        /// </returns>
        public GPResult GetNewPathElement(out GPFPPathElement gpFPPathElement)
        {
            GPResult gpResult = new GPResult();
            gpFPPathElement = null;

            try
            {
                XmlNode newXmlNode = null;

                // The parser creates the node in relation to this collection's XML node; the new
                // element is not added to m_ltElementCollection here, so callers still use Add or
                // an Insert to put it in the collection.
                if (!GPResult.FAILED(gpResult = GPXamlParser.CreateNewPathNode(GPXmlNode, out newXmlNode)))
                {
                    gpFPPathElement = new GPFPPathElement(newXmlNode, GPXamlParser, this);
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ("GetNewPathElement(...) :- " + ex.ToString());
            }

            return gpResult;
        }

        /// <summary>
        ///		<para>
        /// 	Get new glyph element.
        ///		</para>
        /// </summary>
        /// <param name="gpFPGlyphElement">
        /// Output GPFPGlyphElement.
        /// </param>
        /// <returns>
        /// GPResult object.
        /// </returns>
        public GPResult GetNewGlyphElement(out GPFPGlyphElement gpFPGlyphElement)
        {
            GPResult gpResult = new GPResult();
            gpFPGlyphElement = null;

            try
            {
                XmlNode newXmlNode = null;

                // As with paths, the glyph element is only created here and is not added to the
                // collection.
                if (!GPResult.FAILED(gpResult = GPXamlParser.CreateNewGlyphNode(GPXmlNode, out newXmlNode)))
                {
                    gpFPGlyphElement = new GPFPGlyphElement(newXmlNode, GPXamlParser, this);
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ("GetNewGlyphElement(...) :- " + ex.ToString());
            }

            return gpResult;
        }

        /// <summary>
        ///		<para>
        /// 	Get new canvas element.
        ///		</para>
        /// </summary>
        /// <param name="gpFPCanvasElement">
        /// Output GPFPCanvasElement.
        /// </param>
        /// <returns>
        /// GPResult object.
        /// </returns>
        public GPResult GetNewCanvasElement(out GPFPCanvasElement gpFPCanvasElement)
        {
            GPResult gpResult = new GPResult();
            gpFPCanvasElement = null;

            try
            {
                XmlNode newXmlNode = null;

                // As with paths, the canvas element is only created here and is not added to the
                // collection.
                if (!GPResult.FAILED(gpResult = GPXamlParser.CreateNewCanvasNode(GPXmlNode, out newXmlNode)))
                {
                    gpFPCanvasElement = new GPFPCanvasElement(newXmlNode, GPXamlParser, this);
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ("GetNewCanvasElement(...) :- " + ex.ToString());
            }

            return gpResult;
        }
    }
}
