using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using MIREVO;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Xps.Packaging;
using System.Windows.Documents;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Xps.Serialization;
using sws = System.Windows.Shapes;
using System.IO;
using System.Xml;


namespace MIREVO
{
    public partial class GPFPXamlParser : GPFPProperties, IDisposable
    {
        /// <summary>
        /// Set the Render Transform.
        /// </summary>
        /// <param name="ParentNode">Parent Node.</param>
        /// <param name="RenderTransformNode">The rendering transformation node.</param>
        /// <param name="renderTransform">The rendering transformation.</param>
        /// <returns>GPResult.</returns>
        internal GPResult SetRenderTransform(XmlNode ParentNode, XmlNode RenderTransformNode, GPFPMatrixTransform renderTransform)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (ParentNode == null)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    return gpResult;
                }
                Matrix rt;
                // The matrix is read with the same false flag whatever the caller wants; an
                // identity result with no existing attribute writes nothing.
                renderTransform.GetMatrix(false, out rt);
                // An identity transform with no existing attribute counts as success without
                // creating one, so the markup stays free of no-op transforms.
                if (Matrix.Identity == rt && RenderTransformNode == null)
                {
                    gpResult.ErrorCode = GPResult.S_OK;
                    return gpResult;
                }
                if (RenderTransformNode == null)
                {
                    // The new attribute is created through the owner document and appended to the
                    // parent. ParentNode must therefore be an element that has both OwnerDocument
                    // and Attributes.
                    RenderTransformNode = ParentNode.OwnerDocument.CreateAttribute("RenderTransform");
                    ParentNode.Attributes.Append(RenderTransformNode as XmlAttribute);
                }
                MatrixConverter mComverter = new MatrixConverter();
                // The matrix is serialised with the invariant culture so that decimals are always
                // written with a period whatever the machine locale is, matching the parsing done
                // elsewhere in this class.
                RenderTransformNode.Value = mComverter.ConvertToString(null, System.Globalization.CultureInfo.InvariantCulture, rt);
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ex.ToString();
            }

            return gpResult;
        }

        // Solid Brush

        /// <summary>
        /// Read the SolidColorBrush Attributes.
        /// </summary>
        /// <param name="xmlnodeObj">XmlNode - SolidColorBrush XmlNode.</param>
        /// <param name="strColor">The solid brush Color.</param>
        /// <returns>GPResult. Returns the input solid brush color.</returns>
        public GPResult ReadSolidBrushcolor(XmlNode xmlnodeObj, out string strColor)
        {
            GPResult gpResult = new GPResult();
            strColor = null;
            try
            {
                if (xmlnodeObj == null)
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_ReadSolidBrushcolor---- The XMLNode object is null.";
                    return gpResult;
                }

                XmlAttribute xmlAttributeObj = xmlnodeObj as XmlAttribute;
                if (xmlAttributeObj == null)
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_ReadSolidBrushcolor---- The xmlNode object is not an attribute type.";
                    return gpResult;
                }
                // A brush colour can come from a Color, Fill or Stroke attribute, and the value is
                // returned as raw text, whether it is a literal or a reference that has not yet
                // been resolved.
                if ((new List<string>() { "Color", "Fill", "Stroke" }).Contains(xmlAttributeObj.LocalName))
                {
                    strColor = xmlAttributeObj.Value;
                    gpResult.ErrorCode = GPResult.S_OK;
                    return gpResult;
                }
                gpResult.ErrorMessage = "GPFPXamlParser_ReadSolidBrushcolor---- The attribute passed is notthe Color attribute.";
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_ReadSolidBrushcolor ---- " + ex.ToString();
            }
            return gpResult;
        }


        /// <summary>
        /// Read the brush opacity.
        /// </summary>
        /// <param name="xmlnodeObj">XmlNode - SolidColorBrush XmlNode.</param>
        /// <param name="dOpacity">The dimension of the opacity.</param>
        /// <returns>GPResult. Returns the brush opacity.</returns>
        public GPResult ReadBrushOpacity(XmlNode xmlnodeObj, out double dOpacity)
        {
            GPResult gpResult = new GPResult();
            // The opacity defaults to 1 (fully opaque). A missing attribute returns S_FALSE with
            // that default, so callers can tell "absent" apart from "read".
            dOpacity = 1d;
            try
            {
                if (xmlnodeObj == null)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                    return gpResult;
                }

                XmlAttribute xmlAttributeObj = xmlnodeObj as XmlAttribute;
                if (xmlAttributeObj == null)
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_ReadBrushOpacity---- The xmlNode object is not an attribute type.";
                    return gpResult;
                }
                if ("Opacity" != xmlAttributeObj.LocalName)
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_ReadBrushOpacity---- The attribute passed is notthe Opacity attribute.";
                    return gpResult;
                }

                // NumberStyles.Any with the invariant culture accepts forms such as "0.5", "5E-1"
                // or a leading sign. The value is not clamped to the 0 to 1 range here.
                if (false == double.TryParse(xmlAttributeObj.Value,
                                            NumberStyles.Any,
                                            CultureInfo.InvariantCulture.NumberFormat,
                                            out dOpacity))
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_ReadBrushOpacity---- The value of Opacity is not a\"" +
                                            xmlAttributeObj.Value.ToString(CultureInfo.InvariantCulture.NumberFormat) +
                                            "\" is not a valid double value.";
                    return gpResult;
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_ReadBrushOpacity ---- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Read the radial brush center dimension.
        /// </summary>
        /// <param name="xmlnodeObj">XmlNode - radial brush XmlNode.</param>
        /// <param name="strCenter">The center dimension of the brush.</param>
        /// <returns>GPResult. Returns the radial brush center dimension.</returns>
        public GPResult ReadRadialbrushCenter(XmlNode xmlnodeObj, out string strCenter)
        {
            GPResult gpResult = new GPResult();
            strCenter = null;
            try
            {
                // Always reports E_FAIL with a null output, so callers fall back to their own
                // default centre.
                gpResult.ErrorCode = GPResult.E_FAIL;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_ReadRadialbrushCenter ---- " + ex.ToString();
            }
            return gpResult;
        }

        // This property is not supported in Frames Polish and Gradient.
        /// <summary>
        /// Read the color interpolation mode of brush.
        /// </summary>
        /// <param name="xmlnodeObj">XmlNode - Brush XmlNode.</param>
        /// <param name="strColorInterpolationMode">The color interpolation mode of the brush.</param>
        /// <returns>GPResult. Returns the color interpolation mode of the brush.</returns>
        public GPResult ReadColorInterpolationMode(XmlNode xmlnodeObj, out string strColorInterpolationMode)
        {
            GPResult gpResult = new GPResult();
            strColorInterpolationMode = null;
            try
            {
                gpResult.ErrorCode = GPResult.E_FAIL;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_ReadColorInterpolationMode ---- " + ex.ToString();
            }
            return gpResult;
        }

        // This property is not supported in Frames Polish and Gradient.
        /// <summary>
        /// Read the gradient origin.
        /// </summary>
        /// <param name="xmlnodeObj">XmlNode - Linear Brush XmlNode.</param>
        /// <param name="strGradientOrigin">The gradient origin.</param>
        /// <returns>GPResult. Returns the gradient origin.</returns>
        public GPResult ReadGradientOrigin(XmlNode xmlnodeObj, out string strGradientOrigin)
        {
            GPResult gpResult = new GPResult();
            strGradientOrigin = null;
            try
            {
                gpResult.ErrorCode = GPResult.E_FAIL;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_ReadGradientOrigin ---- " + ex.ToString();
            }
            return gpResult;
        }

        // This property is not supported in Frames Polish and Gradient.
        /// <summary>
        /// Read the radius X.
        /// </summary>
        /// <param name="xmlnodeObj">XmlNode - Linear Brush XmlNode.</param>
        /// <param name="strRadiusX">The x radius.</param>
        /// <returns>GPResult. Returns the radius X.</returns>
        public GPResult ReadRadiusX(XmlNode xmlnodeObj, out int strRadiusX)
        {
            GPResult gpResult = new GPResult();
            strRadiusX = 0;
            try
            {
                // Always reports E_FAIL with the output set to 0, never a parsed radius.
                gpResult.ErrorCode = GPResult.E_FAIL;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_ReadRadiusX ---- " + ex.ToString();
            }
            return gpResult;
        }

        // This property is not supported in Frames Polish and Gradient.
        /// <summary>
        /// Read the radius Y.
        /// </summary>
        /// <param name="xmlnodeObj">XmlNode - Linear Brush XmlNode.</param>
        /// <param name="strRadiusY">The y radius.</param>
        /// <returns>GPResult. Returns the radius Y.</returns>
        public GPResult ReadRadiusY(XmlNode xmlnodeObj, out int strRadiusY)
        {
            GPResult gpResult = new GPResult();
            strRadiusY = 0;
            try
            {
                gpResult.ErrorCode = GPResult.E_FAIL;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_ReadRadiusY ---- " + ex.ToString();
            }
            return gpResult;
        }

        // This property is not supported in Frames Polish and Gradient.
        /// <summary>
        /// Read the mapping mode.
        /// </summary>
        /// <param name="xmlnodeObj">XmlNode - Linear Brush XmlNode.</param>
        /// <param name="strMappingMode">The gradient mapping mode.</param>
        /// <returns>GPResult. Returns the mapping mode.</returns>
        public GPResult ReadMappingMode(XmlNode xmlnodeObj, out string strMappingMode)
        {
            GPResult gpResult = new GPResult();
            strMappingMode = null;
            try
            {
                gpResult.ErrorCode = GPResult.E_FAIL;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_ReadMappingMode ---- " + ex.ToString();
            }
            return gpResult;
        }

        // This property is not supported in Frames Polish and Gradient.
        /// <summary>
        /// Read the spread method.
        /// </summary>
        /// <param name="xmlnodeObj">XmlNode - Linear Brush XmlNode.</param>
        /// <param name="strSpreadMethod">The gradient spread method.</param>
        /// <returns>GPResult. Returns the spread method.</returns>
        public GPResult ReadSpreadMethod(XmlNode xmlnodeObj, out string strSpreadMethod)
        {
            GPResult gpResult = new GPResult();
            strSpreadMethod = null;
            try
            {
                gpResult.ErrorCode = GPResult.E_FAIL;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_ReadSpreadMethod ---- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Read the gradient stops.
        /// </summary>
        /// <param name="xmlnodeObj">XmlNode - Linear Brush XmlNode.</param>
        /// <param name="lstgpfpGradientStop">GPFPGradientStop collection list.</param>
        /// <returns>GPResult. Returns the list of GPFPGradientStop.</returns>
        public GPResult ReadGradientStops(XmlNode xmlnodeObj, out List<GPFPGradientStop> lstgpfpGradientStop)
        {
            GPResult gpResult = new GPResult();
            lstgpfpGradientStop = null;
            try
            {
                if (xmlnodeObj != null)
                {
                    // Only the property-element forms of gradient stops are accepted. An attribute
                    // or any other element is rejected with a message, while the error code is
                    // left at its default.
                    if ((new List<string>(){"LinearGradientBrush.GradientStops","RadialGradientBrush.GradientStops"}).Contains(xmlnodeObj.LocalName) == false)
                    {
                        gpResult.ErrorMessage = "GPFPXamlParser_ReadGradientStops---- The attribute passed is not theGradientStops attribute.";
                        return gpResult;
                    }

                    lstgpfpGradientStop = new List<GPFPGradientStop>();
                    for (int i = 0; i < xmlnodeObj.ChildNodes.Count; i++)
                    {
                        GPFPGradientStop gpfpGradientObj = new GPFPGradientStop();
                        if (xmlnodeObj.LocalName == "LinearGradientBrush.GradientStops" || 
                                xmlnodeObj.LocalName == "RadialGradientBrush.GradientStops")
                        {
                            XmlNode xmlnodeGradObj = null;
                            // GetNextElement advances i past non-element children, so the loop
                            // index follows the position in ChildNodes rather than the stop count.
                            if (GPResult.FAILED(gpResult = GetNextElement(xmlnodeObj.ChildNodes, ref i, out xmlnodeGradObj)))
                            {
                                break;
                            }

                            // Each stop must carry both Color and Offset attributes. If either is
                            // missing, the indexer returns null and the exception path reports
                            // E_EXCEPTION.
                            if (xmlnodeGradObj.Attributes["Color"].Value.Length != 0)
                            {
                                gpfpGradientObj.Color = xmlnodeGradObj.Attributes["Color"].Value;
                            }
                            else
                            {
                                gpResult.ErrorMessage = "GPFPXamlParser_ReadGradientStops---- The attribute passed is not valid GradientStops attribute.";
                                // When the loop stops early, the stops parsed so far stay in the
                                // list, while gpResult keeps whatever code it had. Callers should
                                // check the code before trusting the list.
                                break;
                            }

                            if (xmlnodeGradObj.Attributes["Offset"].Value.Length != 0)
                            {
                                double dOffset = 0;
                                if (!double.TryParse(xmlnodeGradObj.Attributes["Offset"].Value,
                                                                NumberStyles.Any,
                                                                CultureInfo.InvariantCulture.NumberFormat,
                                                                out dOffset))
                                {
                                    gpResult.ErrorMessage = "GPFPXamlParser_ReadGradientStops\"---The value of Offset---\"" +
                                                            xmlnodeGradObj.Attributes["Offset"].Value +
                                                            "\" is not a valid double value.";
                                    break;
                                }
                                gpfpGradientObj.Offset = dOffset;
                            }
                            else
                            {
                                gpResult.ErrorMessage = "GPFPXamlParser_ReadGradientStops---- The attribute Offset is empty";
                                break;
                            }
                        }
                        else
                        {
                            gpResult.ErrorMessage = "GPFPXamlParser_ReadGradientStops---- The attribute passed is not theGradientStops attribute.";
                            break;
                        }

                        lstgpfpGradientStop.Add(gpfpGradientObj);
                    }
                }
                else
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_ReadGradientStops---- The XMLNode object is null.";
                    return gpResult;
                }
                // S_OK is set only when nothing has marked the result as failed. A break after a
                // message-only error depends on the code GetNextElement last returned.
                if (!GPResult.FAILED(gpResult))
                    gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_ReadGradientStops ---- " + ex.ToString();
            }
            return gpResult;
        }


        /// <summary>
        /// To set the gradient stops.
        /// </summary>
        /// <param name="xmlnodeObj">XmlNode - Linear Brush XmlNode.</param>
        /// <param name="lstgpfpGradientStop">GPFPGradientStop collection list.</param>
        /// <returns>GPResult.</returns>
        public GPResult SetGradientStops(XmlNode xmlnodeObj, List<GPFPGradientStop> lstgpfpGradientStop)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (xmlnodeObj != null)
                {
                    if ((new List<string>(){"LinearGradientBrush.GradientStops","RadialGradientBrush.GradientStops"}).Contains(xmlnodeObj.LocalName) == false)
                    {
                        gpResult.ErrorMessage = "GPFPXamlParser_ReadGradientStops---- The attribute passed is not theGradientStops attribute.";
                        return gpResult;
                    }

                    int iStop = 0;
                    for (int i = 0; i < xmlnodeObj.ChildNodes.Count; i++)
                    {
                        if (xmlnodeObj.LocalName == "LinearGradientBrush.GradientStops" ||
                                xmlnodeObj.LocalName == "RadialGradientBrush.GradientStops")
                        {
                            XmlNode xmlnodeGradObj = null;
                            if (GPResult.FAILED(gpResult = GetNextElement(xmlnodeObj.ChildNodes, ref i, out xmlnodeGradObj)))
                            {
                                break;
                            }

                            // lstgpfpGradientStop is indexed by a stop counter, not by the child
                            // position i, so comments or whitespace among the children do not
                            // shift the indices.
                            xmlnodeGradObj.Attributes["Color"].Value = lstgpfpGradientStop[iStop++].Color;
                        }
                    }
                }
                // This reports success even after a failed GetNextElement break, because the code
                // is overwritten here without a check.
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_SetGradientStops ---- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Process the ContextColor in the XPS file for the SolidColor and Gradient colors.
        /// </summary>
        /// <param name="sbColor">Color string.</param>
        /// <param name="sbReturn">If matches return the solid color.
        /// Otherwise return the Gradient stops colors.</param>
        /// <returns>GPResult. 
        /// Returns whether it is either SolidColorBrush or GradientBrush strings from the ContextColor.</returns>
        public GPResult ProcessContextColor(StringBuilder sbColor, out StringBuilder sbReturn)
        {
            GPResult gpResult = new GPResult();
            sbReturn = null;
            try
            {
                StringBuilder sbPath = null;
                // The caller must pass a string that begins with "ContextColor". The prefix is
                // removed by length, so any other leading text is cut off without being checked.
                sbColor = sbColor.Remove(0, "ContextColor".Length);
                // This assumes at least one character follows the prefix. A bare "ContextColor"
                // throws on the index and is reported as E_EXCEPTION.
                while (sbColor[0] == ' ')
                {
                    sbColor.Remove(0, 1);
                }
                if (GPResult.FAILED(gpResult = ResolvePath(sbColor, string.Empty, out sbPath)))
                {
                    gpResult.ErrorMessage = "Error in resolving color.";
                    return gpResult;
                }
                // After resolving, the last space separates the profile path from the
                // comma-separated values. For "/x.icc 1,0.5,0.2,0.1", the parts are "1", "0.5",
                // "0.2" and "0.1".
                string[] strParts = sbPath.ToString().Substring(sbPath.ToString().LastIndexOf(' ') + 1).Split(',');
                float[] pVal = null;
                // The first comma part is skipped, so only the parts after it become colour
                // channel values; in the example above that gives 0.5, 0.2 and 0.1. A single part
                // leaves pVal null, which is rejected below.
                if (1 < strParts.Length)
                {
                    pVal = new float[strParts.Length - 1];
                    for (int i1 = 1; i1 < strParts.Length; i1++)
                    {
                        double dVal = 0;
                        if (double.TryParse(strParts[i1], NumberStyles.Any, CultureInfo.InvariantCulture.NumberFormat, out dVal))
                        {
                            pVal[i1 - 1] = (float)dVal;
                        }
                        else
                        {
                            // A parse failure leaves pVal allocated, so the null check below does
                            // not stop execution. The remaining steps still run with the channels
                            // that were filled in.
                            gpResult.ErrorCode = GPResult.E_FAIL;
                            gpResult.ErrorMessage = "Invalid ContextColor Format.";
                            break;
                        }
                    }
                }
                if (null == pVal)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Invalid ContextColor.";
                    return gpResult;
                }
                // If the resolved path has no space, LastIndexOf returns -1 and Substring throws,
                // which is reported as E_EXCEPTION.
                string strURI = sbPath.ToString().Substring(0, sbPath.ToString().LastIndexOf(' '));
                Uri uri = new Uri(strURI);
                Color color1 = Color.FromValues(pVal, uri);
                // Rebuilding the colour from R, G and B alone drops the profile and sets alpha to
                // full opacity. The returned text is therefore always an opaque sRGB "#AARRGGBB"
                // value.
                Color color = Color.FromRgb(color1.R, color1.G, color1.B);
                sbReturn = new StringBuilder();
                sbReturn.Append(color.ToString(CultureInfo.InvariantCulture.NumberFormat));
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_ProcessContextColor(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Get the visual brush element.
        /// </summary>
        /// <param name="xmlnodeObj">Visual brush XmlNode.</param>
        /// <param name="brushObj">Out parameter. Return the visual brush element.</param>
        /// <returns>GPResult.</returns>
        public GPResult GetBrushElement(XmlNode xmlnodeObj, out GPFPVisualBrushVisualElement brushObj)
        {
            GPResult gpResult = new GPResult();
            brushObj = null;
            try
            {
                // xmlnodeObj must not be null; a null node throws here and is reported as
                // E_EXCEPTION.
                string strLocalName = xmlnodeObj.LocalName;

                if ("VisualBrush" == strLocalName)
                {
                    GPFPVisualBrushVisualElement gpfpBrushObj = null;
                    bool bGotVisual = false;
                    if (xmlnodeObj.HasChildNodes)
                    {
                        XmlNode childNode = null;
                        for (int i1 = 0; i1 < xmlnodeObj.ChildNodes.Count; i1++)
                        {
                            if (GPResult.FAILED(gpResult = GetNextElement(xmlnodeObj.ChildNodes, ref i1, out childNode)))
                            {
                                break;
                            }
                            // To handle <VisualBrush.Visual>..</VisualBrush.Visual>
                            if (childNode.LocalName == "VisualBrush.Visual")
                            {
                                bGotVisual = true;
                                gpfpBrushObj = new GPFPVisualBrushVisualElement(childNode, this, null);  
                                if (GPResult.FAILED(gpResult = InvokeInit(gpfpBrushObj)))
                                {
                                    return gpResult;
                                }
                                break;
                            }
                        }
                    }
                    if (false == bGotVisual)
                    {
                        // When there is no child form, the Visual attribute is used instead. This
                        // object is not passed to InvokeInit, unlike the child-element case.
                        if ((null != xmlnodeObj.Attributes) &&
                            (null != xmlnodeObj.Attributes["Visual"])) 
                        {
                            gpfpBrushObj = new GPFPVisualBrushVisualElement(xmlnodeObj.Attributes["Visual"], this, null);
                            
                        }
                    }
                    brushObj = gpfpBrushObj;
                }
                // A node that is not a VisualBrush returns S_OK with a null brushObj. A failed
                // InvokeInit in the loop above returns before reaching this point.
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_GetBrushElement ---- " + ex.ToString();
            }
            return gpResult;
        }
        /// <summary>
        /// Read the Viewbox.
        /// </summary>
        /// <param name="xmlnodeObj">XmlNode - Visual Attribute XmlNode.</param>
        /// <param name="strViewBox">Viewbox string</param>
        /// <returns>GPResult. Returns the viewbox string.</returns>
        public GPResult ReadViewBox(XmlNode xmlnodeObj, out string strViewBox)
        {
            GPResult gpResult = new GPResult();
            strViewBox = null;
            try
            {
                if (xmlnodeObj == null)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                    return gpResult;
                }

                XmlAttribute xmlAttributeObj = xmlnodeObj as XmlAttribute;
                if (xmlAttributeObj == null)
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_ReadViewBox---- The xmlNode object is not an attribute type.";
                    return gpResult;
                }
                if ("Viewbox" != xmlAttributeObj.LocalName)
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_ReadViewBox  ---- The attribute passed is notthe Viewbox attribute.";
                    return gpResult;
                }
                strViewBox = xmlAttributeObj.Value;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_ReadViewBox ---- " + ex.ToString();
            }
            return gpResult;
        }

        // This property is not supported in Frames Polish and Gradient.
        /// <summary>
        /// Read the viewbox units.
        /// </summary>
        /// <param name="xmlnodeObj">XmlNode - Visual Attribute XmlNode.</param>
        /// <param name="strViewBoxUnits">Viewbox units.</param>
        /// <returns>GPResult. Returns the Viewbox units.</returns>
        public GPResult ReadViewBoxUnits(XmlNode xmlnodeObj, out string strViewBoxUnits)
        {
            GPResult gpResult = new GPResult();
            strViewBoxUnits = null;
            try
            {
                // Always reports E_FAIL; ViewboxUnits is not read from the markup.
                gpResult.ErrorCode = GPResult.E_FAIL;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_ReadViewBoxUnits ---- " + ex.ToString();
            }
            return gpResult;
        }

        // This property is not supported in Frames Polish and Gradient.
        /// <summary>
        /// Read the ViewPort.
        /// </summary>
        /// <param name="xmlnodeObj">XmlNode - Visual Attribute XmlNode.</param>
        /// <param name="strViewPort">Viewport string.</param>
        /// <returns>GPResult. Returns the ViewPort.</returns>
        public GPResult ReadViewPort(XmlNode xmlnodeObj, out string strViewPort)
        {
            GPResult gpResult = new GPResult();
            strViewPort = null;
            try
            {
                gpResult.ErrorCode = GPResult.E_FAIL;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_ReadViewPort ---- " + ex.ToString();
            }
            return gpResult;
        }

        // This property is not supported in Frames Polish and Gradient.
        /// <summary>
        /// Read the ViewPort units.
        /// </summary>
        /// <param name="xmlnodeObj">XmlNode - Visual Attribute XmlNode.</param>
        /// <param name="strViewPortUnits">Viewport units.</param>
        /// <returns>GPResult. Returns the ViewPort units.</returns>
        public GPResult ReadViewPortUnits(XmlNode xmlnodeObj, out string strViewPortUnits)
        {
            GPResult gpResult = new GPResult();
            strViewPortUnits = null;
            try
            {
                gpResult.ErrorCode = GPResult.E_FAIL;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_ReadViewPortUnits ---- " + ex.ToString();
            }
            return gpResult;
        }
        /// <summary>
        /// Read the imagesource.
        /// </summary>
        /// <param name="xmlnodeObj">XmlNode - Image source XmlNode.</param>
        /// <param name="strImageSource">The Image source.</param>
        /// <returns>GPResult. Returns the Image source.</returns>
        public GPResult ReadImageSource(XmlNode xmlnodeObj, out string strImageSource)
        {
            GPResult gpResult = new GPResult();
            strImageSource = null;
            try
            {
                if (xmlnodeObj == null)
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_ReadImageSource---- The XMLNode object is null.";
                    return gpResult;
                }

                XmlAttribute xmlAttributeObj = xmlnodeObj as XmlAttribute;
                if (xmlAttributeObj == null)
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_ReadImageSource---- The xmlNode object is not an attribute type.";
                    return gpResult;
                }
                if ("ImageSource" != xmlAttributeObj.LocalName)
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_ReadImageSource  ---- The attribute passed is notthe ImageSource attribute.";
                    return gpResult;
                }
                strImageSource = xmlAttributeObj.Value;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_ReadImageSource ---- " + ex.ToString();
            }
            return gpResult;
        }

        // This property is not supported in Frames Polish and Gradient.
        /// <summary>
        /// Read the tile.
        /// </summary>
        /// <param name="xmlnodeObj">XmlNode - Image source XmlNode.</param>
        /// <param name="strTile">The tile.</param>
        /// <returns>GPResult. Returns the tile.</returns>
        public GPResult ReadTile(XmlNode xmlnodeObj, out string strTile)
        {
            GPResult gpResult = new GPResult();
            strTile = null;
            try
            {
                gpResult.ErrorCode = GPResult.E_FAIL;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_ReadTile ---- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Read the linear gradient end point.
        /// </summary>
        /// <param name="xmlnodeObj">XmlNode - Linear Brush XmlNode.</param>
        /// <param name="strEndPoint">The end point of the linear brush.</param>
        /// <returns>GPResult. Returns the linear gradient end point.</returns>
        public GPResult ReadLineargradientEndPt(XmlNode xmlnodeObj, out string strEndPoint)
        {
            GPResult gpResult = new GPResult();
            strEndPoint = null;
            try
            {
                // A null node is accepted as success with a null point, so the caller applies its
                // own default start or end point.
                if (xmlnodeObj != null)
                {
                    XmlAttribute xmlAttributeObj = xmlnodeObj as XmlAttribute;
                    if (xmlAttributeObj == null)
                    {
                        gpResult.ErrorMessage = "GPFPXamlParser_ReadLineargradientEndPt---- The xmlNode object is not an attribute type.";
                        return gpResult;
                    }
                    strEndPoint = xmlAttributeObj.Value;
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_ReadLineargradientEndPt ---- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Read the linear gradient start point.
        /// </summary>
        /// <param name="xmlnodeObj">XmlNode - Linear Brush XmlNode.</param>
        /// <param name="strStartPoint">The start point of the linear brush.</param>
        /// <returns>GPResult. Returns the linear gradient start point.</returns>
        public GPResult ReadLineargradientStartPt(XmlNode xmlnodeObj, out string strStartPoint)
        {
            GPResult gpResult = new GPResult();
            strStartPoint = null;
            try
            {
                if (xmlnodeObj != null)
                {
                    XmlAttribute xmlAttributeObj = xmlnodeObj as XmlAttribute;
                    if (xmlAttributeObj == null)
                    {
                        gpResult.ErrorMessage = "GPFPXamlParser_ReadLineargradientStartPt---- The xmlNode object is not an attribute type.";
                        return gpResult;
                    }
                    strStartPoint = xmlAttributeObj.Value;
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_ReadLineargradientStartPt ---- " + ex.ToString();
            }
            return gpResult;

        }
        /// <summary>
        /// Read the stroke dash array.
        /// </summary>
        /// <param name="xmlnodeObj">XmlNode - Path Geometry XmlNode.</param>
        /// <param name="strStrokeDashArray">The stroke dash array.</param>
        /// <returns>GPResult. Returns the stroke dash array.</returns>
        public GPResult ReadStrokeDashArray(XmlNode xmlnodeObj, out string strStrokeDashArray)
        {
            GPResult gpResult = new GPResult();
            // A missing attribute, or a node that is not an attribute, yields an empty string with
            // S_OK, not null.
            strStrokeDashArray = string.Empty;
            try
            {
                if (xmlnodeObj != null)
                {
                    XmlAttribute xmlAttributeObj = xmlnodeObj as XmlAttribute;
                    if (xmlAttributeObj != null)
                        strStrokeDashArray = xmlAttributeObj.Value;
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_ReadStrokeDashArray ---- " + ex.ToString();
            }
            return gpResult;

        }

        // This property is not supported in Frames Polish and Gradient.
        /// <summary>
        /// Read the stroke dash cap.
        /// </summary>
        /// <param name="xmlnodeObj">XmlNode - Path Geometry XmlNode.</param>
        /// <param name="strStrokeDashCap">The stroke dash cap.</param>
        /// <returns>GPResult. Returns the stroke dash cap.</returns>
        public GPResult ReadStrokeDashCap(XmlNode xmlnodeObj, out string strStrokeDashCap)
        {
            GPResult gpResult = new GPResult();
            strStrokeDashCap = null;
            try
            {
                gpResult.ErrorCode = GPResult.E_FAIL;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_ReadStrokeDashCap ---- " + ex.ToString();
            }
            return gpResult;

        }

        // This property is not supported in Frames Polish and Gradient.
        /// <summary>
        /// Read the stroke end line cap.
        /// </summary>
        /// <param name="xmlnodeObj">XmlNode - Path Geometry XmlNode.</param>
        /// <param name="strStrokeEndLineCap">The stroke end line cap.</param>
        /// <returns>GPResult. Returns the stroke end line cap.</returns>
        public GPResult ReadStrokeEndLineCap(XmlNode xmlnodeObj, out string strStrokeEndLineCap)
        {
            GPResult gpResult = new GPResult();
            strStrokeEndLineCap = null;
            try
            {
                gpResult.ErrorCode = GPResult.E_FAIL;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_ReadStrokeEndLineCap ---- " + ex.ToString();
            }
            return gpResult;

        }

        // This property is not supported in Frames Polish and Gradient.
        /// <summary>
        /// Read the stroke dash offset.
        /// </summary>
        /// <param name="xmlnodeObj">XmlNode - Path Geometry XmlNode.</param>
        /// <param name="strStrokeDashOffset">The stroke dash offset.</param>
        /// <returns>GPResult. Returns the stroke dash offset.</returns>
        public GPResult ReadStrokeDashOffset(XmlNode xmlnodeObj, out string strStrokeDashOffset)
        {
            GPResult gpResult = new GPResult();
            strStrokeDashOffset = null;
            try
            {
                gpResult.ErrorCode = GPResult.E_FAIL;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_ReadStrokeDashOffset ---- " + ex.ToString();
            }
            return gpResult;

        }
        /// <summary>
        /// Read the stroke line join.
        /// </summary>
        /// <param name="xmlnodeObj">XmlNode - Path Geometry XmlNode.</param>
        /// <param name="strStrokeLineJoin">The stroke line join.</param>
        /// <returns>GPResult. Returns the stroke line join.</returns>
        public GPResult ReadStrokeLineJoin(XmlNode xmlnodeObj, out string strStrokeLineJoin)
        {
            GPResult gpResult = new GPResult();
            strStrokeLineJoin = null;
            try
            {
                if (xmlnodeObj != null)
                {

                    XmlAttribute xmlAttributeObj = xmlnodeObj as XmlAttribute;
                    if (xmlAttributeObj == null)
                    {
                        gpResult.ErrorMessage = "GPFPXamlParser_ReadStrokeLineJoin---- The xmlNode object is not an attribute type.";
                        return gpResult;
                    }
                    strStrokeLineJoin = xmlAttributeObj.Value;
                }
                else
                {
                    // With no attribute present, the line join defaults to "Miter", while the
                    // other stroke readers leave their output null or empty.
                    strStrokeLineJoin = "Miter";
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_ReadStrokeDashOffset ---- " + ex.ToString();
            }
            return gpResult;

        }

        // This property is not supported in Frames Polish and Gradient.
        /// <summary>
        /// Read the stroke start line cap.
        /// </summary>
        /// <param name="xmlnodeObj">XmlNode - Path Geometry XmlNode.</param>
        /// <param name="strStrokeStartLineCap">The stroke start line cap.</param>
        /// <returns>GPResult. Returns the stroke start line cap.</returns>
        public GPResult ReadStrokeStartLineCap(XmlNode xmlnodeObj, out string strStrokeStartLineCap)
        {
            GPResult gpResult = new GPResult();
            strStrokeStartLineCap = null;
            try
            {
                gpResult.ErrorCode = GPResult.E_FAIL;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_ReadStrokeDashOffset ---- " + ex.ToString();
            }
            return gpResult;

        }
        /// <summary>
        /// Read the stroke miter limit.
        /// </summary>
        /// <param name="xmlnodeObj">XmlNode - Path Geometry XmlNode.</param>
        /// <param name="strStrokeMiterLimit">The stroke miter limit.</param>
        /// <returns>GPResult. Returns the stroke miter limit.</returns>
        public GPResult ReadStrokeMiterLimit(XmlNode xmlnodeObj, out string strStrokeMiterLimit)
        {
            GPResult gpResult = new GPResult();
            strStrokeMiterLimit = null;
            try
            {
                if (xmlnodeObj != null)
                {
                    XmlAttribute xmlAttributeObj = xmlnodeObj as XmlAttribute;
                    if (xmlAttributeObj == null)
                    {
                        gpResult.ErrorMessage = "GPFPXamlParser_ReadStrokeMiterLimit---- The xmlNode object is not an attribute type.";
                        return gpResult;
                    }
                    strStrokeMiterLimit = xmlAttributeObj.Value;
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_ReadStrokeMiterLimit ---- " + ex.ToString();
            }
            return gpResult;

        }
        /// <summary>
        /// Read the stroke thickness.
        /// </summary>
        /// <param name="xmlnodeObj">XmlNode - Path Geometry XmlNode.</param>
        /// <param name="dStrokeThickness">The stroke thickness.</param>
        /// <returns>GPResult. Returns the stroke thickness.</returns>
        public GPResult ReadStrokeThickness(XmlNode xmlnodeObj, out double dStrokeThickness)
        {
            GPResult gpResult = new GPResult();
            // The stroke thickness defaults to 1 and is returned with S_FALSE when the attribute
            // is missing. A failed parse overwrites it with 0.
            dStrokeThickness = 1;
            try
            {
                if (xmlnodeObj == null)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                    return gpResult;
                }

                XmlAttribute xmlAttributeObj = xmlnodeObj as XmlAttribute;
                if (xmlAttributeObj == null)
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_ReadStrokeThickness---- The xmlNode object is not an attribute type.";
                    return gpResult;
                }
                if ("StrokeThickness" != xmlAttributeObj.LocalName)
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_ReadStrokeThickness---- The attribute passed is not theStrokeThickness attribute.";
                    return gpResult;
                }

                if (false == double.TryParse(xmlAttributeObj.Value,
                                        NumberStyles.Any,
                                        CultureInfo.InvariantCulture.NumberFormat,
                                        out dStrokeThickness))
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_ReadStrokeThickness---- The value of StrokeThickness is not a\"" +
                                            xmlAttributeObj.Value.ToString(CultureInfo.InvariantCulture.NumberFormat) +
                                            "\" is not a valid double value.";
                    return gpResult;
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_ReadStrokeThickness ---- " + ex.ToString();
            }
            return gpResult;
        }
        /// <summary>
        /// Get the pathgeometry.
        /// </summary>
        /// <param name="xmlnodeObj">Xmlnode of the path geometry.</param>
        /// <param name="pathgeoObj">Path geometry instance.</param>
        /// <returns>GPResult.</returns>
        public GPResult GetPathgeometry(XmlNode xmlnodeObj, double dPathExtraSize, out GPFPPathGeometry pathgeoObj)
        {
            GPResult gpResult = new GPResult();
            pathgeoObj = null;
            try
            {
                string strData = null;
                if (xmlnodeObj != null)
                {

                    XmlAttribute xmlAttributeObj = xmlnodeObj as XmlAttribute;
                    if (xmlAttributeObj != null)
                    {
                        string[] strArr = null;
                        string strToken = string.Empty;
                        // Any value containing "StaticResource" is treated as a resource reference
                        // and resolved up the tree; all other values are parsed as inline path
                        // data.
                        if (xmlAttributeObj.Value.Contains("StaticResource") == true)
                        {
                            // Splitting on single spaces expects exactly two tokens, such as
                            // "{StaticResource key}". Extra spaces or a different layout leave
                            // strToken empty, and the attribute is then blanked below.
                            strArr = xmlAttributeObj.Value.Trim().Split(' ');
                            if ((strArr != null) && (2 == strArr.Length))
                                strToken = strArr[1];
                            strToken = strToken.TrimEnd('}');
                            if (strToken.Length == 0)
                            {
                                // An unresolvable reference is wiped from the document instead of
                                // being left in place, so later readers of this attribute see an
                                // empty value.
                                xmlAttributeObj.Value = "";
                                gpResult.ErrorCode = GPResult.S_OK;
                                return gpResult;
                            }
                            XmlNode objParent = xmlAttributeObj.OwnerElement;
                            XmlNode resNode = null;                            
                            // The search starts at the element's parent rather than at the owning
                            // element itself, because a resource dictionary is a sibling or
                            // ancestor container of the element that references it.
                            objParent = objParent.ParentNode;
                            do
                            {
                                if (objParent == null)
                                {
                                    gpResult.ErrorMessage = "GPFPXamlParser_GetFillBrush---- The parent is null";
                                    break;
                                }
                                // Only resource collections whose collectionNode is exactly this
                                // ancestor are consulted. A collection attached to another node is
                                // skipped even when it defines the same key.
                                foreach (ResourceCollection resObj in m_ltResources)
                                {
                                    if (resObj.collectionNode == objParent)
                                    {
                                        // A key that exists but maps to something other than a
                                        // GPFPElementDefault stops the search of this collection,
                                        // and the walk then moves on to the next ancestor up the
                                        // tree.
                                        if (!(resObj.ResourceHashTable[strToken] is GPFPElementDefault))
                                            break;

                                        GPFPElementDefault gpfpElementObj = resObj.ResourceHashTable[strToken] as GPFPElementDefault;
                                        resNode = gpfpElementObj.XmlNode;
                                        break;
                                    }
                                }
                                // The walk continues upward until it runs out of parents or finds
                                // a match. A nearer ancestor therefore shadows a farther one that
                                // defines the same key.
                                if (objParent != null)
                                    objParent = objParent.ParentNode;
                            }
                            while ((objParent != null) && (resNode == null));

                            if (resNode != null)
                            {
                                // A reference that resolves to nothing is still reported as
                                // success with pathgeoObj left null, so callers must treat a null
                                // geometry as "no geometry" rather than as an error.
                                gpResult = GetPathgeometryFromNode(resNode, dPathExtraSize, out pathgeoObj);
                                if (GPResult.FAILED(gpResult))
                                {
                                    return gpResult;
                                }
                            }
                            gpResult.ErrorCode = GPResult.S_OK;
                            return gpResult;
                        }
                        else
                        {
                            strData = xmlAttributeObj.Value;
                            // If parsing the data fails, the failing result falls through to the
                            // final return with its code unchanged.
                            gpResult = GetGeometryFromData(strData, dPathExtraSize, out pathgeoObj);
                            if (!GPResult.FAILED(gpResult))
                            {
                                gpResult.ErrorCode = GPResult.S_OK;
                                return gpResult;
                            }
                        }
                    }
                    else if (0 < xmlnodeObj.ChildNodes.Count)
                    {
                        XmlNode childNode = null;
                        int i1 = 0;
                        // Only the first element child is used as the geometry. Any further
                        // element children are ignored.
                        if (GPResult.FAILED(gpResult = GetNextElement(xmlnodeObj.ChildNodes, ref i1, out childNode)))
                        {
                            return gpResult;
                        }
                        gpResult = GetPathgeometryFromNode(childNode, dPathExtraSize, out pathgeoObj);
                        if (!GPResult.FAILED(gpResult))
                        {
                            gpResult.ErrorCode = GPResult.S_OK;
                        }
                        return gpResult;
                    }
                    else
                    {
                        // An attribute-less, childless node is treated as having no geometry,
                        // which counts as success and leaves pathgeoObj null.
                        gpResult.ErrorCode = GPResult.S_OK;
                        return gpResult;
                    }
                }
                else
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_GetPathgeometry---- The XMLNode object is null.";
                    return gpResult;
                }
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_GetPathgeometry ---- " + ex.ToString();
            }
            return gpResult;
        }
    }
}
