/*
 * Judges path and glyph elements by their fill and stroke brushes, reporting whether an element is
 * white (bIsWhite) or transparent enough to remove (bRemove). CheckElementColor and
 * CheckOpacityInFill get the fill and stroke, and read the stroke only when the fill alone would
 * qualify or when there is no fill. The brush helpers look at a brush's own opacity first and then
 * at its color strings. Those strings are parsed in '#' hex and 'sc#' forms by CheckForWhiteColor
 * and CheckColorForOpacity. A failing call's GPResult is passed back unchanged through a goto, and
 * exceptions become E_EXCEPTION with the exception text.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.IO;

namespace TalriVo
{
    /// <summary>
    /// Holds static helpers only; the private constructor prevents instances.
    /// </summary>
    internal class GPFPFilterHelperCommon
    {
        private GPFPFilterHelperCommon() { }

        #region ########## COMMON FUNCTIONS USED FOR BUTTON ESIGNS, SPATAIL GRADIENTS AND TEXTURED BACKGROUNDS :- ##################

        #region --------------Main Functions For Checking The elements color----------------

        /// <summary>
        /// To Check the elements color is White Or Not.
        /// </summary>
        /// <param name="gpfpElement">Elements</param>
        /// <param name="bIsWhite">Color Is White Or Not</param>
        /// <returns>Result GPResult Success or failure</returns>
        public static MIREVO.GPResult CheckElementColor(MIREVO.GPFPElement gpfpElement, out bool bIsWhite)
        {
            // bIsWhite ends true when the fill is white or transparent and the stroke, if any, is
            // too, or when the element has neither. A transparent, non-white fill with no stroke
            // leaves it false, because only the stroke checks turn transparency into white.
            MIREVO.GPResult gpResult = new MIREVO.GPResult();
            bIsWhite = false;
            bool bIsTransparent = false;

            try
            {
                MIREVO.GPFPFill gpFPFill = null;
                MIREVO.GPFPStroke gpFPStroke = null;
                MIREVO.IGPFPBrush gpFPBrush = null;
                MIREVO.GPFPProperties gpFPProperties = null;

                gpResult = gpfpElement.GetProperties(out gpFPProperties);
                // A failing result is returned as it came, with bIsWhite still false.
                if (MIREVO.GPResult.FAILED(gpResult))
                {
                    goto END_PROCESSING;
                }

                #region################## To Check the Properties of Path :--

                // The as cast gives null for properties of any other type, so the GetFill call
                // below throws and the method returns E_EXCEPTION.
                MIREVO.GPFPPathProperties gpPathProperties = gpFPProperties as MIREVO.GPFPPathProperties;

                // Fill and stroke are both fetched before either is used; a null out value means
                // the element has none.
                gpResult = gpPathProperties.GetFill(out gpFPFill);
                if (MIREVO.GPResult.FAILED(gpResult))
                {
                    goto END_PROCESSING;
                }

                gpResult = gpPathProperties.GetStroke(out gpFPStroke);
                if (MIREVO.GPResult.FAILED(gpResult))
                {
                    goto END_PROCESSING;
                }

                //To Check the Properties Of Fill And Stroke
                if (null != gpFPFill)
                {
                    // To Get the Brush From the Fill like Solid Color Brush,Gradient Brush and etc...
                    gpResult = gpFPFill.GetBrush(false, out gpFPBrush);

                    if (MIREVO.GPResult.FAILED(gpResult))
                    {
                        goto END_PROCESSING;
                    }

                    //To Check The Color of Fills
                    gpResult = CheckBrushColorAndOpacity(gpFPBrush, out bIsWhite, out bIsTransparent);
                    // Both flags now describe the fill, and the stroke check below overwrites
                    // them.
                    if (MIREVO.GPResult.FAILED(gpResult))
                    {
                        goto END_PROCESSING;
                    }

                    //If the Fill Color is White.han     To Check the Stoke Color Too to Delete.
                    if ((true == bIsTransparent || true == bIsWhite) && (null != gpFPStroke))
                    {
                        //To Check the Stoke Color To Delete the Element
                        //If Fill is White And Stroke is Not.
                        gpResult = gpFPStroke.GetBrush(false, out gpFPBrush);
                        if (MIREVO.GPResult.FAILED(gpResult))
                        {
                            goto END_PROCESSING;
                        }

                        // From here on, bIsWhite reflects only the stroke.
                        gpResult = CheckBrushColorAndOpacity(gpFPBrush, out bIsWhite, out bIsTransparent);
                        if (MIREVO.GPResult.FAILED(gpResult))
                        {
                            goto END_PROCESSING;
                        }

                        // A stroke that is transparent but not white is still accepted as white.
                        if (false == bIsWhite)
                        {
                            if (bIsTransparent)
                            {
                                bIsWhite = true;
                            }
                        }
                    }
                }
                else if (null != gpFPStroke)
                {
                    //To Check the Stoke Color To Delete the Element
                    gpResult = gpFPStroke.GetBrush(false, out gpFPBrush);
                    if (MIREVO.GPResult.FAILED(gpResult))
                    {
                        goto END_PROCESSING;
                    }

                    // With no fill, the stroke alone decides, and transparency counts as white.
                    gpResult = CheckBrushColorAndOpacity(gpFPBrush, out bIsWhite, out bIsTransparent);
                    if (MIREVO.GPResult.FAILED(gpResult))
                    {
                        goto END_PROCESSING;
                    }

                    if (false == bIsWhite)
                    {
                        if (bIsTransparent)
                        {
                            bIsWhite = true;
                        }
                    }
                }
                else if ((null == gpFPStroke) && (null == gpFPFill))
                {
                    // An element with neither fill nor stroke counts as white.
                    bIsWhite = true;
                }

                // This is reached only when every call above succeeded. The result object is the
                // last one a callee returned, now marked S_OK.
                gpResult.ErrorCode = MIREVO.GPResult.S_OK;
                #endregion //------------END OF CHECKING PATH PROPERTIES

            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPFilterHelperComman-:CheckElementColor(...) :- " + ex.ToString();
            }

        // The label sits outside try, so gotos from inside return the failing callee's result
        // directly.
        END_PROCESSING:
            return gpResult;
        }

        /// <summary>
        /// To Check the IGPFPBrush Interface is SolidColorBrush Or Gradient Brush.
        /// </summary>
        /// <param name="iGPFPBrush">Brush of the Element</param>
        /// <param name="bIsWhite">Color Is White Or Not</param>
        /// <param name="bTransparent">Color Is Transparent Or Not</param>
        /// <returns>Result GPResult Success or failure</returns>
        private static MIREVO.GPResult CheckBrushColorAndOpacity(MIREVO.IGPFPBrush igpfpBrush, out bool bIsWhite, out bool bTransparent)
        {
            // Solid brushes are judged by their color and gradients by all their stops. Any other
            // brush type returns S_OK with both flags false. A brush opacity below 0.01 marks it
            // transparent without reading colors, and bIsWhite then stays false.
            MIREVO.GPResult gpResult = new MIREVO.GPResult();
            bIsWhite = false;
            bTransparent = false;

            try
            {
                if (MIREVO.GPFPBrushType.GPFPSolidColor == igpfpBrush.GetBrushType())
                {
                    // The as cast relies on GetBrushType matching the concrete class; a mismatch
                    // gives null, and the call on it is caught below as an exception.
                    MIREVO.GPFPSolidColorBrush gpFPSolidBrush = igpfpBrush as MIREVO.GPFPSolidColorBrush;

                    string strColor = null;
                    double dOpacity = 1;

                    // Opacity is read before color so that a nearly invisible brush is judged
                    // transparent whatever its color.
                    gpResult = gpFPSolidBrush.GetOpacity(false, out dOpacity);
                    if (MIREVO.GPResult.FAILED(gpResult))
                    {
                        goto OUT_OF_FUNCTION;
                    }
                    // For example, opacity 0.005 stops here with bTransparent true, while 0.01
                    // goes on to the color.
                    if (dOpacity < 0.01)
                    {
                        gpResult.ErrorCode = MIREVO.GPResult.S_OK;
                        bTransparent = true;
                        goto OUT_OF_FUNCTION;
                    }

                    gpResult = gpFPSolidBrush.GetColor(false, out strColor);
                    if (MIREVO.GPResult.FAILED(gpResult))
                    {
                        goto OUT_OF_FUNCTION;
                    }

                    // Both flags come from the color string, so a color with zero alpha is
                    // transparent even when the brush opacity is 1.
                    gpResult = CheckForWhiteColor(strColor, out bIsWhite, out bTransparent);
                    if (MIREVO.GPResult.FAILED(gpResult))
                    {
                        goto OUT_OF_FUNCTION;
                    }
                }
                else if (MIREVO.GPFPBrushType.GPFPLinearGradient == igpfpBrush.GetBrushType())
                {
                    List<MIREVO.GPFPGradientStop> lstGradientStop = new List<MIREVO.GPFPGradientStop>();

                    MIREVO.GPFPLinearGradientBrush gpFPLinearGradientBrush = igpfpBrush as MIREVO.GPFPLinearGradientBrush;

                    double dOpacity = 1;                    

                    // Gradient opacity is checked first, as for solid brushes.
                    gpResult = gpFPLinearGradientBrush.GetOpacity(false, out dOpacity);
                    if (MIREVO.GPResult.FAILED(gpResult))
                    {
                        goto OUT_OF_FUNCTION;
                    }

                    if (dOpacity < 0.01)
                    {
                        gpResult.ErrorCode = MIREVO.GPResult.S_OK;
                        bTransparent = true;
                        goto OUT_OF_FUNCTION;
                    }

                    gpResult = gpFPLinearGradientBrush.GetGradientStop(false, out lstGradientStop);
                    // A null stop list returns with both flags false and the code GetGradientStop
                    // gave.
                    if (MIREVO.GPResult.FAILED(gpResult) || null == lstGradientStop)
                    {
                        goto OUT_OF_FUNCTION;
                    }

                    //To Check the Color in GradientStop, If the Color is White Or Not.
                    int iCount = 0;
                    // To Flag a stop that is neither white nor transparent
                    bool bFlag = false;
                    // The first stop that is neither white nor transparent ends the loop and
                    // leaves both flags false, so the brush is not white.
                    for (int iloop = 0; iloop < lstGradientStop.Count; iloop++)
                    {

                        // The out flags are overwritten for each stop; after the loop they hold
                        // only the last stop's values until the block below sets them.
                        gpResult = CheckForWhiteColor(lstGradientStop[iloop].Color, out bIsWhite, out bTransparent);
                        if (MIREVO.GPResult.FAILED(gpResult))
                        {
                            goto OUT_OF_FUNCTION;
                        }

                        // iCount counts transparent stops, whether white or not.
                        if (true == bTransparent)
                        {
                            iCount++;
                        }
                        // if the color is not white that the path shoudlnot be removed.
                        if (false == bIsWhite && (false == bTransparent))
                        {
                            gpResult.ErrorCode = MIREVO.GPResult.S_OK;
                            bFlag = true;
                            break;
                        }

                    }

                    // If every stop was white or transparent, the brush counts as white.
                    if (!bFlag)
                    {

                        bIsWhite = true;

                        // The brush is transparent only when every stop was. For example, three
                        // stops with one transparent give iCount 1, so bTransparent is false. An
                        // empty list gives white and not transparent.
                        bTransparent = ((0 == iCount) || (lstGradientStop.Count != iCount)) ? false : true;
                    }
                }
                else if (MIREVO.GPFPBrushType.GPFPRadialGradient == igpfpBrush.GetBrushType())
                {
                    List<MIREVO.GPFPGradientStop> lstGradientStop = new List<MIREVO.GPFPGradientStop>();

                    MIREVO.GPFPRadialGradientBrush gpFPRadialGradientBrush = igpfpBrush as MIREVO.GPFPRadialGradientBrush;

                    double dOpacity = 1;

                    gpResult = gpFPRadialGradientBrush.GetOpacity(false, out dOpacity);
                    if (MIREVO.GPResult.FAILED(gpResult))
                    {
                        goto OUT_OF_FUNCTION;
                    }

                    if (dOpacity < 0.01)
                    {
                        gpResult.ErrorCode = MIREVO.GPResult.S_OK;
                        bTransparent = true;
                        goto OUT_OF_FUNCTION;
                    }

                    gpResult = gpFPRadialGradientBrush.GetGradientStop(false, out lstGradientStop);
                    if (MIREVO.GPResult.FAILED(gpResult))
                    {
                        goto OUT_OF_FUNCTION;
                    }

                    //To Check the Color in GradientStop, If the Color is White Or Not.
                    int iCount = 0;
                    // To Flag a stop that is neither white nor transparent
                    bool bFlag = false;
                    for (int iloop = 0; iloop < lstGradientStop.Count; iloop++)
                    {
                        // Each radial stop is judged the same way as a linear stop.
                        gpResult = CheckForWhiteColor(lstGradientStop[iloop].Color, out bIsWhite, out bTransparent);
                        if (MIREVO.GPResult.FAILED(gpResult))
                        {
                            goto OUT_OF_FUNCTION;
                        }

                        if (true == bTransparent)
                        {
                            iCount++;
                        }
                        // if the color is not white that the path shoudlnot be removed.
                        if (false == bIsWhite && (false == bTransparent))
                        {
                            gpResult.ErrorCode = MIREVO.GPResult.S_OK;
                            bFlag = true;
                            break;
                        }
                    }

                    if (!bFlag)
                    {
                        bIsWhite = true;

                        // An empty stop list gives iCount 0, equal to Count 0, so the brush is
                        // reported as both white and transparent.
                        bTransparent = (lstGradientStop.Count == iCount) ? true : false;
                    }
                }

                // This is reached for every brush type, unhandled ones included, unless a goto
                // skipped it.
                gpResult.ErrorCode = MIREVO.GPResult.S_OK;

            // Gotos land here inside try and skip the S_OK above, so a callee's failure is
            // returned; the early opacity exits set S_OK themselves.
            OUT_OF_FUNCTION: ;

            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPFilterHelperComman --- CheckBrushColor(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// To Check the String is White Or Not.
        /// </summary>
        /// <param name="strColor">String representation of Color </param>
        /// <param name="bIsWhite">Color Is White Or Not</param>
        /// <returns>Result GPResult Success or failure</returns>
        private static MIREVO.GPResult CheckForWhiteColor(string strColor, out bool bIsWhite, out bool bTransparent)
        {
            // The flags are set only for '#' and 'sc#' strings. A '{StaticResource' reference, or
            // a named color such as 'White', returns S_OK with both flags false.
            MIREVO.GPResult gpResult = new MIREVO.GPResult();
            string[] strAttributeValues = null;

            bIsWhite = false;
            bTransparent = false;

            try
            {
                if (null == strColor)
                {
                    gpResult.ErrorMessage = "GPOptimizationFilter --- CheckColor(...) :- Color is Null";
                }

                string strOpacity = null;

                // To Check The Resources Color.
                if (strColor.StartsWith("{StaticResource", StringComparison.OrdinalIgnoreCase))
                {
                    // Resource references are not resolved, so they never count as white.
                    gpResult.ErrorCode = MIREVO.GPResult.S_OK;
                }
                else
                {
                    #region******** CHECK FORMAT SPECIFIC COLOR STRING HANDLING. -****

                    // To Check Normal Color By #FFFFFFFF Like that
                    if (strColor.StartsWith("#", StringComparison.OrdinalIgnoreCase))
                    {
                        int iHexNum = 0xFF;
                        int iR = 0;
                        int iG = 0;
                        int iB = 0;

                        // Color is Hexa representation and values start after '#' And first two represents the opacity of the Color.
                        strColor = strColor.Substring(1, strColor.Length - 1);
                        // The hex form needs at least six digits after '#'. With eight, the first
                        // two are alpha and are cut off; with fewer than six, Substring throws and
                        // E_EXCEPTION is returned.
                        if (8 == strColor.Length)
                        {
                            strOpacity = strColor.Substring(0, 2);
                            strColor = strColor.Remove(0, 2); 
                        }
                        // Each channel is a two-digit hex pair, and non-hex characters throw as
                        // well.
                        iR = Convert.ToInt32(strColor.Substring(0, 2), 16);
                        iG = Convert.ToInt32(strColor.Substring(2, 2), 16);
                        iB = Convert.ToInt32(strColor.Substring(4, 2), 16);

                        // Near-white also counts, since each channel only needs to be 250 or more.
                        // '#FFFAFBFC' gives 250, 251 and 252 and is white, while '#F9FFFF' has R
                        // 249 and is not.
                        if ((250) <= iR && 255 >= (iR) &&
                           (250) <= iG && 255 >= (iG) &&
                           (250) <= iB && 255 >= (iB))
                        {
                            bIsWhite = true;
                        }

                        // To Check Transparent Or Not.
                        if (false == string.IsNullOrEmpty(strOpacity))
                        {
                            // Only alpha 00 is transparent: '#01FFFFFF' is white but not
                            // transparent, and '#00FFFFFF' is both.
                            iHexNum = Convert.ToInt32(strOpacity, 16);
                            if (0 == iHexNum)
                            {
                                bTransparent = true;
                            }
                        }
                    }
                    else if (strColor.StartsWith("sc#", StringComparison.OrdinalIgnoreCase))
                    {
                        // The channels start at 0 and alpha at 1, so a value count other than
                        // three or four yields a color that is neither white nor transparent.
                        double dR = 0;
                        double dG = 0;
                        double dB = 0;
                        double dOpacity = 1;

                         // To Remove sc#
                        strColor = strColor.Substring(3);

                        // After 'sc#' come comma-separated floats, with alpha first when four are
                        // given; with three, alpha keeps its default of 1.
                        string strData = strColor.Trim();
                        strAttributeValues = strData.Split(',');

                        if ((4) == strAttributeValues.Length)
                        {
                            // NumberStyles.Number allows surrounding spaces and a sign but no
                            // exponent, so ' 1' parses and '1e0' fails. A failed parse sets a
                            // message and jumps past S_OK.
                            if ((!double.TryParse(strAttributeValues[0], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out dOpacity)))
                            {
                                gpResult.ErrorMessage = "GPFPFilterHelperCommon_CheckForWhiteColor---- The value is not a\"" + strAttributeValues[0] + "\" is not a valid double value."; 
                                goto END_PROCESSING;
                            }
                            if (false == double.TryParse(strAttributeValues[1], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out dR))
                            {
                                gpResult.ErrorMessage = "GPFPFilterHelperCommon_CheckForWhiteColor---- The value is not a\"" + strAttributeValues[0] + "\" is not a valid double value.";
                                goto END_PROCESSING;
                            }
                            if (false == double.TryParse(strAttributeValues[2], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out dG))
                            {
                                gpResult.ErrorMessage = "GPFPFilterHelperCommon_CheckForWhiteColor---- The value is not a\"" + strAttributeValues[0] + "\" is not a valid double value.";
                                goto END_PROCESSING;
                            }
                            if (false == double.TryParse(strAttributeValues[3], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out dB))
                            {
                                gpResult.ErrorMessage = "GPFPFilterHelperCommon_CheckForWhiteColor---- The value is not a\"" + strAttributeValues[0] + "\" is not a valid double value.";
                                goto END_PROCESSING;
                            }
                        }
                        else if ((3) == strAttributeValues.Length)
                        {
                            if (false == double.TryParse(strAttributeValues[0], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out dR))
                            {
                                gpResult.ErrorMessage = "GPFPFilterHelperCommon_CheckForWhiteColor---- The value is not a\"" + strAttributeValues[0] + "\" is not a valid double value.";
                                goto END_PROCESSING;
                            }
                            if (false == double.TryParse(strAttributeValues[1], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out dG))
                            {
                                gpResult.ErrorMessage = "GPFPFilterHelperCommon_CheckForWhiteColor---- The value is not a\"" + strAttributeValues[0] + "\" is not a valid double value.";
                                goto END_PROCESSING;
                            }
                            if (false == double.TryParse(strAttributeValues[2], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out dB))
                            {
                                gpResult.ErrorMessage = "GPFPFilterHelperCommon_CheckForWhiteColor---- The value is not a\"" + strAttributeValues[0] + "\" is not a valid double value.";
                                goto END_PROCESSING;
                            }
                        }

                        // White needs each channel exactly 1, as in 'sc#1,1,1,1'; a channel of
                        // 0.999 is not white.
                        if ((1) == dR && (1) == dG && (1) == dB)
                        {
                            bIsWhite = true;
                        }
                        // For example, 'sc#0.005,1,1,1' is both white and transparent.
                        if (dOpacity < 0.01)
                        {
                            bTransparent = true;
                        }
                    }
                    #endregion//**************************END OF CHECKING FORMAT SPECIFIC COLOR STRING HANDLING.

                    // Set for both formats and for strings that match neither.
                    gpResult.ErrorCode = MIREVO.GPResult.S_OK;
                }

            END_PROCESSING:;

            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPFilterHelperComman --- CheckColor(...) :- " + ex.ToString();
            }

            return gpResult;
        }


        #endregion//------END OF MAIN FUNCTION FOR CHECK THE COLORS OF ELEMNT

        #region ----------FUNCTIONS TO CHECK THE BRUSH OF THE ELEMENT AND FIND THE BRUSH IS TRANSPARENT OR NOT -----

        /// <summary>
        /// To Check the Brush Of Elements Are Transparent or not.
        /// </summary>
        /// <param name="igpFPBrush">IGPFPBrush of the Element</param>
        /// <param name="bRemove">Transparent or Not</param>
        /// <returns>Result GPResult Success or failure</returns>
        public static MIREVO.GPResult CheckBrushOpacity(MIREVO.IGPFPBrush igpFPBrush, out bool bRemove)
        {
            // Only solid color brushes can set bRemove; gradients and other brush types return
            // S_OK with bRemove false.
            MIREVO.GPResult gpResult = new MIREVO.GPResult();
            bRemove = false;

            try
            {
                //To Check whether the brush contain the Color or Not
                if (MIREVO.GPFPBrushType.GPFPSolidColor == igpFPBrush.GetBrushType())
                {
                    MIREVO.GPFPSolidColorBrush gpFPSolidBrush = igpFPBrush as MIREVO.GPFPSolidColorBrush;
                    double dOpacity = 1;

                    // The brush's own opacity is checked first; below 0.01 the color is never
                    // read.
                    gpResult = gpFPSolidBrush.GetOpacity(false, out dOpacity);
                    if (MIREVO.GPResult.FAILED(gpResult))
                    {
                        goto END_PROCESSING;
                    }

                    if (dOpacity < 0.01)
                    {
                        bRemove = true;
                        gpResult.ErrorCode = MIREVO.GPResult.S_OK;
                        goto END_PROCESSING;
                    }

                    string strColor = string.Empty;
                    
                    gpResult = gpFPSolidBrush.GetColor(false, out strColor);
                    if (MIREVO.GPResult.FAILED(gpResult))
                    {
                        goto END_PROCESSING;
                    }

                    // The color string can make the brush removable even at full brush opacity, as
                    // with '#00FF0000'.
                    gpResult = CheckColorForOpacity(strColor, out bRemove);
                    if (MIREVO.GPResult.FAILED(gpResult))
                    {
                        goto END_PROCESSING;
                    }
                }

                gpResult.ErrorCode = MIREVO.GPResult.S_OK;

            END_PROCESSING: ;
            
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPFilterHelperComman --- CheckBrushOpacity(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// To Check the Color of the String is transparent or not by checking value of Opacity
        /// </summary>
        /// <param name="strColor">String representation of Color</param>
        /// <param name="bRemove">Transparent or Not</param>
        /// <returns>Result GPResult Success or failure</returns>
        private static MIREVO.GPResult CheckColorForOpacity(string strColor, out bool bRemove)
        {
            // Looks only at alpha. A hex color is removable when its alpha pair is 00, and an sc#
            // color when the first of four values is below 0.01. Six-digit hex, three-value sc#
            // and other strings keep bRemove false and return S_OK.
            MIREVO.GPResult gpResult = new MIREVO.GPResult();
            string[] strAttributeValues = null;

            bRemove = false;

            try
            {
                // Null or empty input returns with a message, bRemove false and no S_OK.
                if (string.IsNullOrEmpty(strColor))
                {
                    gpResult.ErrorMessage = "GPFPFilterHelperCommon_CheckColorForOpacity(...) :- Color is Null/Empty.";
                    goto END_PROCESSING;
                }

                string strOpacity = string.Empty;
                // To Check Normal Color By #FFFFFFFF Like that
                if (strColor.StartsWith("#", StringComparison.OrdinalIgnoreCase))
                {
                    int iOpacityValue = 1;

                    // Color is Hexa representation and values start after '#'
                    strColor = strColor.Substring(1, strColor.Length - 1);
                    // The alpha pair is only read, not removed, because the RGB digits are not
                    // used here.
                    if (8 == strColor.Length)
                    {
                        strOpacity = strColor.Substring(0, 2);
                    }

                    if (false == string.IsNullOrEmpty(strOpacity))
                    {
                        // A non-hex pair fails TryParse and returns with a message instead of
                        // throwing.
                        if (!(int.TryParse(strOpacity, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out iOpacityValue)))
                        {
                            gpResult.ErrorMessage = "GPFPFilterHelperCommon_CheckColorForOpacity(...) :- ---- The value of Opacity is not a\"" + strOpacity + "\" is not a valid Integer value.";
                            goto END_PROCESSING;
                        }

                        if (0 == iOpacityValue)
                        {
                            bRemove = true;
                        }
                    }
                }
                else if (strColor.StartsWith("sc#", StringComparison.OrdinalIgnoreCase))
                {
                    double dOpacity = 1;

                    // With three values dOpacity stays 1, so the color is kept.
                    strColor = strColor.Substring(3);

                    string strData = strColor.Trim();
                    strAttributeValues = strData.Split(',');

                    if ((4) == strAttributeValues.Length)
                    {
                        if (false == double.TryParse(strAttributeValues[0], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out dOpacity))
                        {
                            gpResult.ErrorMessage = "GPFPFilterHelperCommon_CheckColorForOpacity(...)---- The value of Opacity is not a\"" + strAttributeValues[0] + "\" is not a valid double value.";
                            goto END_PROCESSING;
                        }
                    }

                    if (dOpacity < 0.01)
                    {
                        bRemove = true;
                    }
                }

                gpResult.ErrorCode = MIREVO.GPResult.S_OK;

            END_PROCESSING: ;

            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPFilterHelperComman --- CheckColorForOpacity(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// To Check the Opacity in Fill of The Element, if it is transparent or not.
        /// </summary>
        /// <param name="gpFPElement">IGPFPElement</param>
        /// <param name="gpFPProperties">Properties of the Element</param>
        /// <param name="bRemove">Transparent or Not</param>
        /// <returns>Result GPResult Success or failure</returns>
        public static MIREVO.GPResult CheckOpacityInFill(MIREVO.GPFPElement gpFPElement, MIREVO.GPFPProperties gpFPProperties, out bool bRemove)
        {
            // Takes properties the caller already fetched and casts them by element type. They
            // must be path properties for a path and glyphs properties for a glyph, otherwise the
            // cast throws and E_EXCEPTION is returned. Elements of other types return S_OK with
            // bRemove false.
            MIREVO.GPResult gpResult = new MIREVO.GPResult();
            bRemove = false;
            
            try
            {
                MIREVO.GPFPFill gpFPFill = null;
                MIREVO.IGPFPBrush gpFPBrush = null;
                MIREVO.GPFPStroke gpFPStroke = null;

                //To Check the Elements Opacity.
                if (MIREVO.GPFPElementType.GPFPPath == gpFPElement.GetElementType())
                {
                    #region //If The Element Type is Path.
                    // The explicit cast throws on other property types instead of yielding null.
                    MIREVO.GPFPPathProperties gpFPPathProp = (MIREVO.GPFPPathProperties)gpFPProperties;

                    gpResult = gpFPPathProp.GetFill(out gpFPFill);
                    if (MIREVO.GPResult.FAILED(gpResult))
                    {
                        goto END_PROCESSING;
                    }

                    gpResult = gpFPPathProp.GetStroke(out gpFPStroke);
                    if (MIREVO.GPResult.FAILED(gpResult))
                    {
                        goto END_PROCESSING;
                    }

                    if (null != gpFPFill)
                    {
                        gpResult = gpFPFill.GetBrush(false, out gpFPBrush);
                        if (MIREVO.GPResult.FAILED(gpResult))
                        {
                            goto END_PROCESSING;
                        }

                        // An opaque fill ends the path check as kept; the stroke is read only when
                        // the fill is removable.
                        gpResult = CheckBrushOpacity(gpFPBrush, out bRemove);
                        if (MIREVO.GPResult.FAILED(gpResult))
                        {
                            goto END_PROCESSING;
                        }

                        if ((true == bRemove) && (null != gpFPStroke))
                        {
                            gpResult = gpFPStroke.GetBrush(false, out gpFPBrush);
                            if (MIREVO.GPResult.FAILED(gpResult))
                            {
                                goto END_PROCESSING;
                            }

                            // bRemove is replaced by the stroke's verdict, so a path with a
                            // transparent fill and a visible stroke is kept.
                            gpResult = CheckBrushOpacity(gpFPBrush, out bRemove);

                            if (MIREVO.GPResult.FAILED(gpResult))
                            {
                                goto END_PROCESSING;
                            }
                        }
                    }
                    else if (null != gpFPStroke)
                    {
                        gpResult = gpFPStroke.GetBrush(false, out gpFPBrush);
                        if (MIREVO.GPResult.FAILED(gpResult))
                        {
                            goto END_PROCESSING;
                        }

                        // With no fill, the stroke alone decides.
                        gpResult = CheckBrushOpacity(gpFPBrush, out bRemove);

                        if (MIREVO.GPResult.FAILED(gpResult))
                        {
                            goto END_PROCESSING;
                        }
                    }
                    else
                    {
                        // A path with no fill and no stroke is removable.
                        bRemove = true;
                    }
                    #endregion//END OF PATH ELEMENT CHECKING PROPERTIES
                }
                else if (MIREVO.GPFPElementType.GPFPGlyph == gpFPElement.GetElementType())
                {
                    #region //If the Element Type is Glyph
                    // Glyphs are judged by their fill only, and no stroke is read.
                    MIREVO.GPFPGlyphsProperties gpFPGlyphProp = (MIREVO.GPFPGlyphsProperties)gpFPProperties;

                    gpResult = gpFPGlyphProp.GetFill(out gpFPFill);
                    if (MIREVO.GPResult.FAILED(gpResult))
                    {
                        goto END_PROCESSING;
                    }

                    if (null != gpFPFill)
                    {
                        gpResult = gpFPFill.GetBrush(false, out gpFPBrush);
                        if (MIREVO.GPResult.FAILED(gpResult))
                        {
                            goto END_PROCESSING;
                        }

                        gpResult = CheckBrushOpacity(gpFPBrush, out bRemove);
                        if (MIREVO.GPResult.FAILED(gpResult))
                        {
                            goto END_PROCESSING;
                        }
                    }
                    else
                    {
                        // A glyph without a fill is removable.
                        bRemove = true;
                    }
                    #endregion//EMND OF GLYPH ELEMENT CHECKING PROPERTIES
                }

                // This is reached for every element type when no call failed.
                gpResult.ErrorCode = MIREVO.GPResult.S_OK;          

            END_PROCESSING: ;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPFilterHelperComman----CheckOpacityInFill(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        #endregion//-----------------------END OF BRUSH TRANSPARENCY CHECK FUNCTIONS


    }
}
#endregion //#################END OF BUTTON DESIGNS,SPATIALGRADIENTS,TEXTUREDBACKGROUND COMMON FUNCTIONS
