/*
 * Initialises a visual-brush visual element and then walks its nested canvas elements. Init first
 * obtains the properties through the base class. Only if that succeeds and the XML node has
 * children does it call ResolvePaths. ResolvePaths pulls children from an iterator and recurses
 * depth-first into every canvas it meets.
 */
using System;
using System.Xml;

namespace MIREVO
{
    public class GPFPVisualBrushVisualElement : GPFPElementCollection<GPFPVisualBrushProperties>
    {
        public GPFPVisualBrushVisualElement(XmlNode gpXmlNode, GPFPXamlParser gpFPXamlParser, GPFPElement gpFPParentElement)
            : base(gpXmlNode, gpFPParentElement, gpFPXamlParser)
        {
        }
        protected override GPResult Init()
        {
            GPResult gpRes = new GPResult();
            try
            {
                GPFPProperties gpFPProperties = null;
                // gpRes takes the result of GetProperties, so on failure that result is returned
                // and no walk happens.
                if (!GPResult.FAILED(gpRes = GetProperties(out gpFPProperties)))
                {
                    if (this.GPXmlNode.HasChildNodes)
                    {
                        gpRes = ResolvePaths(this);
                    }
                }
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "Init() :- " + ex.ToString();
            }
            return gpRes;
        }
        #region Private Methods
        private GPResult ResolvePaths(GPFPElement GPFPCollection)
        {
            GPResult gpRes = new GPResult();
            try
            {
                IGPFPIterator gpFPIterator = null;
                GPFPElement gpFPElement = null;
                // Only canvas elements and this element type supply iterators here; any other
                // element type makes the cast throw, which is reported as E_EXCEPTION.
                if (GPFPElementType.GPFPCanvas == GPFPCollection.GetElementType())
                {
                    if (GPResult.FAILED(gpRes = ((GPFPCanvasElement)GPFPCollection).GetIterartor(out gpFPIterator)))
                    {
                        // An iterator failure is reported as S_FALSE, replacing the iterator's own
                        // code.
                        gpRes.ErrorCode = GPResult.S_FALSE;
                        return gpRes;
                    }
                }
                else
                {
                    if (GPResult.FAILED(gpRes = ((GPFPVisualBrushVisualElement)GPFPCollection).GetIterartor(out gpFPIterator)))
                    {
                        gpRes.ErrorCode = GPResult.S_FALSE;
                        return gpRes;
                    }
                }
                while (true)
                {
                    if (GPResult.FAILED(gpRes = gpFPIterator.GetNextElement(out gpFPElement)))
                    {
                        gpRes.ErrorCode = GPResult.E_FAIL;
                        gpRes.ErrorMessage = "Error while getting visual child element.";
                        break;
                    }
                    // S_FALSE from the iterator marks the end of the children and is turned into
                    // success.
                    if (gpRes.ErrorCode == GPResult.S_FALSE)
                    {
                        gpRes.ErrorCode = GPResult.S_OK;
                        break;
                    }
                    else
                    {
                        // Non-canvas children are passed over. A failing nested walk stops this
                        // loop, and its result is returned.
                        if (GPFPElementType.GPFPCanvas == gpFPElement.GetElementType())
                        {
                            gpRes = ResolvePaths(gpFPElement);
                            if (GPResult.FAILED(gpRes))
                                break;
                        }
                    }
                }
                // Turns any non-failing code, such as one left by a nested call, into S_OK.
                if (!GPResult.FAILED(gpRes))
                    gpRes.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "ResolvePaths() :- " + ex.ToString();
            }
            return gpRes;
        }
        #endregion
    }
}
