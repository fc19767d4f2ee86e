/*
 * Computes page-space bounds for XPS markup. For path geometries it produces rectangles grown by
 * their stroke; for a Glyphs run it builds a box from the Indices string and font metrics. It also
 * reads a render transform given in attribute or element form, and writes path data text for a
 * rect. Every entry point wraps its work in try/catch and reports through a GPResult, turning any
 * thrown exception into E_EXCEPTION with the exception text. For glyphs, GetGlyphRect checks the
 * attributes, loads a GlyphTypeface and hands the strings to ParseGlyphProperty, which walks
 * Indices through ReadGlyphIndex, GetAdvanceWidth and GetGlyphFromCharacter; GetHeight and
 * GetAscent then turn font metrics into the box.
 */
using System;
using System.Xml;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows.Documents;

namespace MIREVO
{
    /// <summary>
    /// This class contains methods to parse the XPS markup and calculate the
    /// bounds of its elements.
    /// </summary>
    public partial class GPFPXamlParser : GPFPProperties, IDisposable
    {
        /// <summary>
        /// Fills rectLst from CalculateNonOverlappedRectArray, grows every rect by the stroke on
        /// all four sides, and unions the results into rectPath. An explicit StrokeThickness node
        /// wins. Otherwise a Stroke node alone implies a thickness of 1, and with neither the rects
        /// stay as computed. Example: a rect at (10,20) sized 30x40 with StrokeThickness 2 becomes
        /// (8,18) sized 34x44.
        /// </summary>
        public GPResult GetNonOverlappedRectList(XmlNode xmlnodeStrokeThickness, GPFPPathGeometry pathGeometryObject, XmlNode xmlStroke,out List<Rect> rectLst, out Rect rectPath)
        { 
            GPResult gpResult = new GPResult();
            // On the null-geometry branch nothing after these assignments runs, so rectLst stays
            // null and rectPath stays empty.
            rectLst = null;
            rectPath = Rect.Empty;
            try
            {
                if (pathGeometryObject == null)
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_GetNonOverlappedRectList---- The pathGeometry object is null.";
                }
                else
                {
                    // The geometry work is delegated here. On success rectLst holds one rect per
                    // entry, and the loop below rewrites each entry in place.
                    gpResult = CalculateNonOverlappedRectArray(pathGeometryObject, out rectLst);
                    if (!GPResult.FAILED(gpResult))
                    {
                        // The thickness text is parsed again for every rect. A bad value is
                        // therefore caught on the first pass and the loop stops there, so the
                        // remaining rects keep their computed size and are not added to rectPath.
                        for (int nIndex = 0; nIndex < rectLst.Count; nIndex++)
                        {
                            if (xmlnodeStrokeThickness != null)
                            {
                                double strokeThickness = 0.0;
                                // NumberStyles.Any with the invariant culture accepts forms such
                                // as "1.5", "+2" or "1e1" and always uses '.' as the decimal
                                // point, whatever the machine's locale.
                                if (!double.TryParse(xmlnodeStrokeThickness.Value, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out strokeThickness))
                                {
                                    gpResult.ErrorMessage = "GPFPXamlParser_GetNonOverlappedRectList---- The value of StrokeThickness is not a"
                                        + "\"" + xmlnodeStrokeThickness.Value + "\" is not a valid double value.";
                                    break;
                                }
                                // Width and height grow by twice the thickness because both
                                // opposite edges move outward. A negative thickness shrinks the
                                // rect. If width or height would fall below zero, the Rect
                                // constructor throws, and the catch turns that into E_EXCEPTION.
                                rectLst[nIndex] = new Rect(rectLst[nIndex].Left - strokeThickness, rectLst[nIndex].Top - strokeThickness,
                                    rectLst[nIndex].Width + (2 * strokeThickness), rectLst[nIndex].Height + (2 * strokeThickness));
                            }
                            else if (xmlStroke != null)
                            {
                                // A Stroke without StrokeThickness is treated as a thickness of 1,
                                // so a 30x40 rect at (10,20) becomes 32x42 at (9,19).
                                double defaultStrokeThickness = 1.0;
                                rectLst[nIndex] = new Rect(rectLst[nIndex].Left - defaultStrokeThickness, rectLst[nIndex].Top - defaultStrokeThickness,
                                    rectLst[nIndex].Width + (2 * defaultStrokeThickness), rectLst[nIndex].Height + (2 * defaultStrokeThickness));
                            }
                            // rectPath starts as Rect.Empty, and a union with an empty rect yields
                            // the other rect. After the first pass rectPath therefore equals the
                            // first grown rect, and it then widens to cover each later one.
                            rectPath.Union(rectLst[nIndex]);
                        }
                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, whether from the geometry calculation, the parse or the Rect
                // constructor, ends up here with its full text appended to the method name in the
                // message.
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_GetNonOverlappedRectList ---- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// This method calculates the list of rects for a geometry and their combined bounding rect. The pathGeometry object is 
        /// the structure PathGeometry that will be used to calculate the rects. The xmlNode object containing the StrokeThickness 
        /// of the path can be used for calculation of the rects. The xmlstroke object containing the Stroke color of the path 
        /// can be used to add a default stroke thickness of 1 into the calculation. The method returns a GPResult to check the 
        /// correctness of the operation.
        /// </summary>
        /// <param name="xmlnodeStrokeThickness">The StrokeThickness node of the path.</param>
        /// <param name="pathGeometryObject">The path geometry.</param>
        /// <param name="xmlStroke">The Stroke node of the path.</param>
        /// <param name="rectLst">The out parameter returns the list of rects.</param>
        /// <param name="rectPath">The out parameter returns the union of the rects.</param>
        /// <returns>Returns a valid GPResult if the action is successful</returns>
        public GPResult GetAllRectList(XmlNode xmlnodeStrokeThickness, GPFPPathGeometry pathGeometryObject, XmlNode xmlStroke, out List<Rect> rectLst, out Rect rectPath)
        {
            // Same flow as GetNonOverlappedRectList, except the rects come from
            // CalculateAllRectArray. The outputs are set to null and Rect.Empty first, so every
            // early exit leaves them defined.
            GPResult gpResult = new GPResult();
            rectLst = null;
            rectPath = Rect.Empty;
            try
            {
                if (pathGeometryObject == null)
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_GetAllRectList---- The pathGeometry object is null.";
                }
                else
                {
                    // On a failed calculation the returned GPResult is passed back unchanged, and
                    // rectLst is whatever the calculation assigned to its out parameter.
                    gpResult = CalculateAllRectArray(pathGeometryObject, out rectLst);
                    if (!GPResult.FAILED(gpResult))
                    {
                        for (int nIndex = 0; nIndex < rectLst.Count; nIndex++)
                        {
                            if (xmlnodeStrokeThickness != null)
                            {
                                double strokeThickness = 0.0;
                                // A parse failure stops the loop at the current rect, so rects
                                // from that point on keep their ungrown size and are left out of
                                // rectPath.
                                if (!double.TryParse(xmlnodeStrokeThickness.Value, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out strokeThickness))
                                {
                                    gpResult.ErrorMessage = "GPFPXamlParser_GetAllRectList---- The value of StrokeThickness is not a"
                                        + "\"" + xmlnodeStrokeThickness.Value + "\" is not a valid double value.";
                                    break;
                                }
                                // Example with StrokeThickness 0.5: a rect at (0,0) sized 10x10
                                // becomes (-0.5,-0.5) sized 11x11.
                                rectLst[nIndex] = new Rect(rectLst[nIndex].Left - strokeThickness, rectLst[nIndex].Top - strokeThickness,
                                                    rectLst[nIndex].Width + (2 * strokeThickness), rectLst[nIndex].Height + (2 * strokeThickness));
                            }
                            else if (xmlStroke != null)
                            {
                                double defaultStrokeThickness = 1.0;
                                rectLst[nIndex] = new Rect(rectLst[nIndex].Left - defaultStrokeThickness, rectLst[nIndex].Top - defaultStrokeThickness,
                                                    rectLst[nIndex].Width + (2 * defaultStrokeThickness), rectLst[nIndex].Height + (2 * defaultStrokeThickness));
                            }
                            // The first grown rect replaces the empty rectPath outright; each
                            // later one widens it to the smallest rect covering both.
                            rectPath.Union(rectLst[nIndex]);
                        }
                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the calculation or the Rect constructor are reported here with
                // the method name prefixed.
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_GetAllRectList ---- " + ex.ToString();
            }
            return gpResult;

        }
        /// <summary>
        /// Single-rect counterpart of the two list methods. It gets the geometry's bounding rect
        /// from CalculateBoundingRect and grows it by the stroke on every side, using
        /// StrokeThickness when present and 1 when only Stroke is present.
        /// </summary>
        public GPResult GetBoundingRect(XmlNode xmlnodeStrokeThickness, GPFPPathGeometry pathGeometryObject, XmlNode xmlStroke, out Rect rectObject)
        {
            GPResult gpResult = new GPResult();
            // rectObject stays Rect.Empty until the calculation assigns it, and that is what the
            // caller receives when the geometry is null.
            rectObject = Rect.Empty;
            try
            {
                if (pathGeometryObject == null)
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_GetBoundingRect---- The pathGeometry object is null.";
                }
                else
                {
                    gpResult = CalculateBoundingRect(pathGeometryObject, out rectObject);
                    if (!GPResult.FAILED(gpResult))
                    {
                        if (xmlnodeStrokeThickness != null)
                        {
                            double strokeThickness = 0.0;
                            // Unlike the list methods, a bad thickness returns at once, so
                            // rectObject keeps the ungrown bounds from the calculation.
                            if (!double.TryParse(xmlnodeStrokeThickness.Value, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out strokeThickness))
                            {
                                gpResult.ErrorMessage = "GPFPXamlParser_GetBoundingRect---- The value of StrokeThickness is not a"
                                    + "\"" + xmlnodeStrokeThickness.Value + "\" is not a valid double value.";
                                return gpResult;
                            }
                            // Example: bounds at (5,5) sized 100x20 with StrokeThickness 3 become
                            // (2,2) sized 106x26.
                            rectObject = new Rect(rectObject.Left - strokeThickness, rectObject.Top - strokeThickness,
                                rectObject.Width + (2 * strokeThickness), rectObject.Height + (2 * strokeThickness));
                        }
                        else if (xmlStroke != null)
                        {
                            double defaultStrokeThickness = 1.0;
                            // Only a Stroke is present, so the default thickness of 1 applies:
                            // bounds at (5,5) sized 100x20 become (4,4) sized 102x22.
                            rectObject = new Rect(rectObject.Left - defaultStrokeThickness, rectObject.Top - defaultStrokeThickness,
                                rectObject.Width + (2 * defaultStrokeThickness), rectObject.Height + (2 * defaultStrokeThickness));
                        }
                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception, including one from the Rect constructor on a negative size, is
                // reported here.
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_GetBoundingRect ---- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// This method parses the property of a Gplyphs and returns the Gylyph indices
        /// count, minimum x offset, maximum y offset and toal advance width.
        /// </summary>
        /// <param name="fontFace">The first parameter of the type GlyphTypeFace that 
        /// represents the glyphtypeface objectcreated from the .ttf file 
        /// containing the glyphtypeface information.</param>
        /// <param name="indices">The second parameter indicates the glyph indices.</param>
        /// <param name="unicodeString">The third parameter indicates the unicode string
        /// of the glyph.</param>
        /// <param name="sideways">The fourth parameter indicates whether the is sideways 
        /// or not.</param>
        /// <param name="dFontSize">The fifth parameter represents the fontsize of the 
        /// rendering em.</param>
        /// <param name="minXOffset">The out parameter returns the minimum x offset 
        /// of a glyph.</param>
        /// <param name="minYOffset">The out parameter returns the minimum y offset 
        /// of a glyph.</param>
        /// <param name="maxYOffset">The out parameter returns the maximum y offset 
        /// of a glyph.</param>
        /// <param name="glyphIndicesCount">The out parameter returns the number of 
        /// glyphs from the indices string.</param>
        /// <param name="dTotalAdvanceWidth">The out parameter returns the total 
        /// advance width of the glyph.</param>
        /// <param name="dMoveOriginX">The out parameter returns the total move origin in
        /// X axis.</param>
        /// <returns>This method returns a GPResult.</returns>
        private GPResult ParseGlyphProperty(GlyphTypeface fontFace, string indices,
                string unicodeString, bool sideways, double dFontSize,
                out double minXOffset, out double minYOffset, out double maxYOffset,
                out int glyphIndicesCount, out double dTotalAdvanceWidth, out double dMoveOriginX)
        {
            // Every output is zeroed first, so callers read defined values even when parsing stops
            // early or throws.
            GPResult gpResult = new GPResult();
            
            minXOffset = 0.0;
            maxYOffset = 0.0;
            minYOffset = 0.0;
            dTotalAdvanceWidth = 0.0;
            glyphIndicesCount = 0;
            dMoveOriginX = 0.0;
            
            try
            {
                bool bHasXOffset = false;
                bool bHasMaxYOffset = false;
                bool bHasMinYOffset = false;
                // Advances and offsets in Indices are hundredths of an em, and GetAdvanceWidth
                // returns font advances in the same unit. Multiplying by fontSize/100 therefore
                // gives page units. Example: font size 12 gives 0.12, and an advance of 50 becomes
                // 6.
                double renderEmToUnit = dFontSize / 100.0;
                
                // clusterMapIndex is the position in unicodeString that the current glyph maps to.
                // clusterCharCount and clusterGlyphCount start at 1 and change only when
                // ReadGlyphIndex meets cluster notation.
                int clusterMapIndex = 0;
                int clusterCharCount = 1;
                int clusterGlyphCount = 1;
                bool wasInCluster = false;
                // glyphAdavnce carries over between fields of one entry. The font advance set by
                // the glyph-index field is replaced only when an advance field follows it in the
                // same entry.
                double glyphAdavnce = 0.0;
                ushort glyphIndex = 0;
                double offsetX = 0.0;
                double offsetY = 0.0;
                
                // bStartWhiteSpaceToFindLine turns true once a non-space character has been
                // reached. Until then, space glyphs count as leading spaces, and their advance
                // moves the origin instead of widening the run.
                bool bWhiteSpaceFound = false;
                bool bStartWhiteSpaceToFindLine = false;
                double maxXOffset = 0.0;

                // When the Unicode string begins with ESCAPE_CHARACTERS, mapping starts at index
                // 2. The characters before that position get no glyph and add no advance, even in
                // the tail loop.
                if (unicodeString.StartsWith(ESCAPE_CHARACTERS))
                {
                    clusterMapIndex = 2;
                }
                // With no Indices this loop is skipped, and every glyph comes from the tail loop
                // further down, one per remaining character.
                if (!string.IsNullOrEmpty(indices))
                {
                    int tokenIndex = 0;
                    int beginToken = 0;

                    // The loop runs one step past the end of indices so that the final field,
                    // which has no trailing separator, is still handled. On that step cNth is
                    // '\0', and nColon == indices.Length acts as the terminator.
                    for (int nColon = 0; nColon <= indices.Length;
                        ++nColon)
                    {
                        /// <summary>
                        /// Start searching for white space
                        /// </summary>
                        if (unicodeString.Length > clusterMapIndex)
                        {
                            // This state check runs once per character of indices, not once per
                            // glyph, and tests the character the current glyph maps to. A leading
                            // space leaves the start flag false. The first non-space sets the
                            // flag, and any space after that sets bWhiteSpaceFound.
                            if ((unicodeString[clusterMapIndex] != ' ') &&
                                (bStartWhiteSpaceToFindLine == false))
                            {
                                bStartWhiteSpaceToFindLine = true;
                            }
                            else if ((unicodeString[clusterMapIndex] == ' ') &&
                                (bStartWhiteSpaceToFindLine != false))
                            {
                                bWhiteSpaceFound = true;
                            }
                            else if (unicodeString[clusterMapIndex] != ' ')
                            {
                                if (bStartWhiteSpaceToFindLine)
                                {
                                    if (bWhiteSpaceFound)
                                    {
                                        maxXOffset = 0.0f;
                                        bWhiteSpaceFound = false;
                                    }
                                }
                            }

                        }
                        /// <summary>
                        /// Stop searching for white space
                        /// </summary>
                        char cNth = (nColon < indices.Length) ? indices[nColon] : '\0';
                        // ',' separates the fields of one glyph entry and ';' ends the entry. The
                        // fields come in the order glyph index (with an optional cluster prefix),
                        // advance, x offset, y offset, so tokenIndex 0 to 3 selects the case
                        // below.
                        if ((',' == cNth) || (';' == cNth) || (nColon == indices.Length))
                        {
                            // subStr is the text between the previous separator and this one. It
                            // is empty for adjacent separators, as in "36,,5", which means that
                            // field is omitted.
                            int count = nColon - beginToken;
                            string subStr = indices.Substring(beginToken, count);
                            switch (tokenIndex)
                            {
                                case 0:
                                    {
                                        if (0 == subStr.Length)
                                        {
                                            // An empty glyph-index field maps the current Unicode
                                            // character through the font's character map. If
                                            // clusterMapIndex is past the end of unicodeString,
                                            // the indexer throws and the catch reports
                                            // E_EXCEPTION.
                                            glyphIndex = GetGlyphFromCharacter(fontFace,
                                                  unicodeString[clusterMapIndex]);
                                        }
                                        else
                                        {
                                            // ReadGlyphIndex may also open a cluster, setting
                                            // wasInCluster and the two cluster counts used when
                                            // this entry finishes. The break below leaves only the
                                            // switch, so control goes on to the checks after it.
                                            if (GPResult.FAILED(gpResult = ReadGlyphIndex(subStr,
                                                ref wasInCluster, ref clusterGlyphCount,
                                                ref clusterCharCount, ref glyphIndex)))
                                            {
                                                gpResult.ErrorMessage = "Glyphs Index Required If NoUnicode";
                                                break;
                                            }
                                        }
                                        // The font advance is read now so that it stands as the
                                        // default when the entry has no advance field.
                                        // GetAdvanceWidth throws if the glyph index is not in the
                                        // font.
                                        glyphAdavnce = GetAdvanceWidth(fontFace, glyphIndex, sideways);
                                        ++tokenIndex;
                                        beginToken = nColon + 1;
                                        // A ',' means more fields follow in this entry, so the
                                        // glyph is not counted yet. A ';' or the end of indices
                                        // finishes the entry with just the index.
                                        if ((';' != cNth) && (nColon != indices.Length))
                                        {
                                            continue;
                                        }
                                        // Finishing an entry counts the glyph and adds its
                                        // advance. A leading space (one before any non-space) goes
                                        // to dMoveOriginX, which GetGlyphRect adds to OriginX so
                                        // the box starts after it. Every other glyph widens
                                        // dTotalAdvanceWidth. Example at font size 10: a leading
                                        // space with advance 30 adds 3 to dMoveOriginX.
                                        glyphIndicesCount = glyphIndicesCount + 1;
                                        if (unicodeString.Length > clusterMapIndex)
                                        {
                                            if (' ' == unicodeString[clusterMapIndex] &&
                                                !bStartWhiteSpaceToFindLine)
                                            {
                                                dMoveOriginX = dMoveOriginX + (glyphAdavnce *
                                                                renderEmToUnit);
                                            }
                                            else
                                            {
                                                dTotalAdvanceWidth = dTotalAdvanceWidth +
                                                                    (glyphAdavnce * renderEmToUnit);
                                            }
                                            /// <summary>
                                            /// If white space was found then add the 
                                            /// glyph width to the max x offset
                                            /// </summary>
                                            if (' ' == unicodeString[clusterMapIndex])
                                            {
                                                if (bWhiteSpaceFound)
                                                {
                                                    maxXOffset += (glyphAdavnce * renderEmToUnit);
                                                }
                                            }

                                        }
                                        else
                                        {
                                            // Glyphs past the end of unicodeString have no
                                            // character to test, so their advance always widens
                                            // the run.
                                            dTotalAdvanceWidth = dTotalAdvanceWidth +
                                                                (glyphAdavnce * renderEmToUnit);
                                        }

                                        // Inside a cluster, clusterGlyphCount (the second number in
                                        // the brackets) is counted down once per glyph entry; when
                                        // it reaches zero the Unicode index jumps ahead by
                                        // clusterCharCount (the first number). Outside a
                                        // cluster, each glyph consumes one character.
                                        if (wasInCluster)
                                        {
                                            --clusterGlyphCount;
                                            if (0 == clusterGlyphCount)
                                            {
                                                clusterMapIndex += clusterCharCount;
                                                wasInCluster = false;
                                            }
                                        }
                                        else { ++clusterMapIndex; }
                                        // Resetting tokenIndex and beginToken readies the parser
                                        // for the next entry. The continue skips the checks after
                                        // the switch, so those run only when a case breaks.
                                        tokenIndex = 0;
                                        beginToken = nColon + 1;
                                        continue;
                                    }
                                case 1:
                                    {
                                        // An empty or whitespace advance field keeps the font
                                        // advance from the glyph-index field. Double.Parse throws
                                        // on non-numeric text, and the catch reports that as
                                        // E_EXCEPTION.
                                        if (!IsEmpty(subStr))
                                        {
                                            // Example: "60" at font size 20 adds 60 × 0.2 = 12
                                            // when the entry finishes.
                                            glyphAdavnce = Double.Parse(subStr, CultureInfo.InvariantCulture);
                                            if (0 > glyphAdavnce)
                                            {
                                                // A negative advance sets the message and leaves the
                                                // switch, so the rest of this case does not run for
                                                // the entry.
                                                gpResult.ErrorMessage = "Glyphs Advance Width Cannot -ve";
                                                break;
                                            }
                                        }
                                        ++tokenIndex;
                                        beginToken = nColon + 1;
                                        if ((';' != cNth) && (nColon != indices.Length)) { continue; }
                                        // These completion steps are the same as in the
                                        // glyph-index case; only the advance used may differ.
                                        glyphIndicesCount = glyphIndicesCount + 1;
                                        if (unicodeString.Length > clusterMapIndex)
                                        {
                                            if (' ' == unicodeString[clusterMapIndex] &&
                                                !bStartWhiteSpaceToFindLine)
                                            {
                                                dMoveOriginX = dMoveOriginX + (glyphAdavnce *
                                                                renderEmToUnit);
                                            }
                                            else
                                            {
                                                dTotalAdvanceWidth = dTotalAdvanceWidth +
                                                                    (glyphAdavnce * renderEmToUnit);
                                            }

                                            /// <summary>
                                            /// If white space was found then add the 
                                            /// glyph width to the max x offset
                                            /// </summary>
                                            if (' ' == unicodeString[clusterMapIndex])
                                            {
                                                if (bWhiteSpaceFound)
                                                {
                                                    maxXOffset += (glyphAdavnce * renderEmToUnit);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            dTotalAdvanceWidth = dTotalAdvanceWidth +
                                                                    (glyphAdavnce * renderEmToUnit);
                                        }

                                        if (wasInCluster)
                                        {
                                            --clusterGlyphCount;
                                            if (0 == clusterGlyphCount)
                                            {
                                                clusterMapIndex += clusterCharCount;
                                                wasInCluster = false;
                                            }
                                        }
                                        else { ++clusterMapIndex; }
                                        tokenIndex = 0;
                                        beginToken = nColon + 1;
                                        continue;
                                    }
                                case 2:
                                    {
                                        // The x offset is scaled like the advance, so 10 at font
                                        // size 12 becomes 1.2. The first offset seen initializes
                                        // minXOffset, so a run whose only x offset is positive
                                        // reports that value rather than 0. Entries without an x
                                        // offset leave it unchanged.
                                        if (!IsEmpty(subStr))
                                        {
                                            offsetX = Double.Parse(subStr, CultureInfo.InvariantCulture);
                                            if (0 != offsetX)
                                            {
                                                offsetX = offsetX * renderEmToUnit;
                                            }
                                            if (false == bHasXOffset)
                                            {
                                                minXOffset = offsetX;
                                                bHasXOffset = true;
                                            }
                                            if (offsetX < minXOffset)
                                            {
                                                minXOffset = offsetX;
                                            }
                                        }
                                        ++tokenIndex;
                                        beginToken = nColon + 1;
                                        // A ',' here means a y offset follows in the same entry.
                                        if ((';' != cNth) && (nColon != indices.Length)) { continue; }
                                        glyphIndicesCount = glyphIndicesCount + 1;
                                        if (unicodeString.Length > clusterMapIndex)
                                        {
                                            if (' ' == unicodeString[clusterMapIndex] &&
                                                !bStartWhiteSpaceToFindLine)
                                            {
                                                dMoveOriginX = dMoveOriginX + (glyphAdavnce *
                                                                renderEmToUnit);
                                            }
                                            else
                                            {
                                                dTotalAdvanceWidth = dTotalAdvanceWidth +
                                                                    (glyphAdavnce * renderEmToUnit);
                                            }
                                            /// <summary>
                                            /// If white space was found then add the 
                                            /// glyph width to the max x offset
                                            /// </summary>
                                            if (' ' == unicodeString[clusterMapIndex])
                                            {
                                                if (bWhiteSpaceFound)
                                                {
                                                    maxXOffset += (glyphAdavnce * renderEmToUnit);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            dTotalAdvanceWidth = dTotalAdvanceWidth +
                                                                    (glyphAdavnce * renderEmToUnit);
                                        }

                                        if (wasInCluster)
                                        {
                                            --clusterGlyphCount;
                                            if (0 == clusterGlyphCount)
                                            {
                                                clusterMapIndex += clusterCharCount;
                                                wasInCluster = false;
                                            }
                                        }
                                        else { ++clusterMapIndex; }
                                        tokenIndex = 0;
                                        beginToken = nColon + 1;
                                        continue;
                                    }
                                case 3:
                                    {
                                        if (!IsEmpty(subStr))
                                        {
                                            // The y offset is scaled the same way and tracked as
                                            // both the largest and the smallest value seen.
                                            // GetGlyphRect raises the box by maxYOffset and adds
                                            // the spread between the two to its height. Example:
                                            // offsets 5 and -3 at font size 10 give maxYOffset 0.5
                                            // and minYOffset -0.3.
                                            offsetY = Double.Parse(subStr, CultureInfo.InvariantCulture);
                                            if (0 != offsetY)
                                            {
                                                offsetY = offsetY * renderEmToUnit;
                                            }
                                            if (false == bHasMaxYOffset)
                                            {
                                                maxYOffset = offsetY;
                                                bHasMaxYOffset = true;
                                            }
                                            if (offsetY > maxYOffset)
                                            {
                                                maxYOffset = offsetY;
                                            }

                                            if (false == bHasMinYOffset)
                                            {
                                                minYOffset = offsetY;
                                                bHasMinYOffset = true;
                                            }
                                            if (offsetY < minYOffset)
                                            {
                                                minYOffset = offsetY;
                                            }
                                        }
                                        ++tokenIndex;
                                        beginToken = nColon + 1;
                                        // After the y offset only ';' or the end of indices
                                        // finishes the entry. A further ',' moves tokenIndex to 4
                                        // and so to the default case.
                                        if ((';' != cNth) && (nColon != indices.Length)) { continue; }
                                        glyphIndicesCount = glyphIndicesCount + 1;
                                        if (unicodeString.Length > clusterMapIndex)
                                        {
                                            if (' ' == unicodeString[clusterMapIndex] &&
                                                !bStartWhiteSpaceToFindLine)
                                            {
                                                dMoveOriginX = dMoveOriginX + (glyphAdavnce *
                                                                renderEmToUnit);
                                            }
                                            else
                                            {
                                                dTotalAdvanceWidth = dTotalAdvanceWidth +
                                                                    (glyphAdavnce * renderEmToUnit);
                                            }
                                            /// <summary>
                                            /// If white space was found then add the 
                                            /// glyph width to the max x offset
                                            /// </summary>
                                            if (' ' == unicodeString[clusterMapIndex])
                                            {
                                                if (bWhiteSpaceFound)
                                                {
                                                    maxXOffset += (glyphAdavnce * renderEmToUnit);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            dTotalAdvanceWidth = dTotalAdvanceWidth +
                                                                    (glyphAdavnce * renderEmToUnit);
                                        }

                                        if (wasInCluster)
                                        {
                                            --clusterGlyphCount;
                                            if (0 == clusterGlyphCount)
                                            {
                                                clusterMapIndex += clusterCharCount;
                                                wasInCluster = false;
                                            }
                                        }
                                        else { ++clusterMapIndex; }
                                        tokenIndex = 0;
                                        beginToken = nColon + 1;
                                        continue;
                                    }
                                // A fifth comma-separated field in one entry lands here and leaves
                                // the switch.
                                default:
                                    {
                                        gpResult.ErrorMessage = "Glyphs Too Many Commas";
                                        break;
                                    }
                            }

                            // This point is reached only when a case breaks out of the switch: a
                            // failed ReadGlyphIndex, a negative advance, or too many fields. If
                            // the mapping position has already run past unicodeString, the whole
                            // loop stops here.
                            if (unicodeString.Length <= clusterMapIndex)
                            {
                                gpResult.ErrorMessage = "Glyphs Unicode String Is TooShort";
                                break;
                            }
                            // At an entry end after such a break, a space character stops the
                            // whole loop. Otherwise the current character is mapped through the
                            // font and counted with its font advance, always into
                            // dTotalAdvanceWidth.
                            if ((';' == cNth) || (nColon == indices.Length))
                            {
                                if (' ' == unicodeString[clusterMapIndex]) { break; }
                                glyphIndex = GetGlyphFromCharacter(fontFace,
                                             unicodeString[clusterMapIndex]);
                                glyphAdavnce = GetAdvanceWidth(fontFace, glyphIndex,
                                               sideways);
                                glyphIndicesCount = glyphIndicesCount + 1;
                                dTotalAdvanceWidth = dTotalAdvanceWidth + (glyphAdavnce * renderEmToUnit);
                                if (wasInCluster)
                                {
                                    --clusterGlyphCount;
                                    if (0 == clusterGlyphCount)
                                    {
                                        clusterMapIndex += clusterCharCount;
                                        wasInCluster = false;
                                    }
                                }
                                else { ++clusterMapIndex; }
                                tokenIndex = 0;
                                beginToken = nColon + 1;
                            }
                        }
                    }
                }
                // Characters left over after indices is used up, or all characters when indices is
                // empty, each become one glyph from the font's character map with the font
                // advance. Example: unicodeString "AB" with no indices, font size 20 and advances
                // of 0.6 and 0.5 em gives 12 + 10 = 22 and a count of 2.
                if (unicodeString != null)
                {
                    for (; clusterMapIndex < unicodeString.Length; ++clusterMapIndex)
                    {
                        // A cluster still open here means its glyph count never reached zero while
                        // indices lasted, so the message is set and the tail loop stops.
                        if (true == wasInCluster)
                        {
                            gpResult.ErrorMessage = "Glyphs Index Required Within Cluster";
                            break;
                        }
                        if (unicodeString.Length <= clusterMapIndex)
                        {
                            gpResult.ErrorMessage = "Glyphs Unicode String Is Too Short";
                            break;
                        }
                        // The space tracking continues here, but unlike in the Indices loop every
                        // advance, leading spaces included, goes into dTotalAdvanceWidth.
                        if (' ' == unicodeString[clusterMapIndex] && bStartWhiteSpaceToFindLine != false)
                        {
                            bWhiteSpaceFound = true;
                        }
                        else if (unicodeString[clusterMapIndex] != ' ')
                        {
                            if (bStartWhiteSpaceToFindLine)
                            {
                                if (bWhiteSpaceFound)
                                {
                                    maxXOffset = 0.0;
                                    bWhiteSpaceFound = false;
                                }
                            }
                        }

                        // A character missing from the font's map resolves to glyph 0 through
                        // GetGlyphFromCharacter instead of failing.
                        glyphIndex = GetGlyphFromCharacter(fontFace,
                                     unicodeString[clusterMapIndex]);
                        glyphIndicesCount = glyphIndicesCount + 1;
                        glyphAdavnce = GetAdvanceWidth(fontFace, glyphIndex,
                                       sideways);
                        dTotalAdvanceWidth = dTotalAdvanceWidth + (glyphAdavnce * renderEmToUnit);
                        /// <summary>
                        /// If white space was found then add the 
                        /// glyph width to the max x offset
                        /// </summary>
                        if (' ' == unicodeString[clusterMapIndex])
                        {
                            if (bWhiteSpaceFound)
                            {
                                maxXOffset += (glyphAdavnce * renderEmToUnit);
                            }
                        }
                    }
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                // Exceptions from Double.Parse, an out-of-range string index or a glyph missing
                // from the advance tables all arrive here.
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_ParseGlyphPropery ---- " + exc.ToString();
            }
            
            return gpResult;
        }

        /// <summary>
        /// This static method parses a string valueSpec to a bool inCluster, two int 
        /// glyphClusterSize and characterClusterSize and a ushort glyphIndex. Then it
        /// reads the glyph index from the valueSpec string.
        /// </summary>
        /// <param name="valueSpec">The first parameter ia a string.</param>
        /// <param name="inCluster">The second parameter is a ref bool.</param>
        /// <param name="glyphClusterSize">The third parameter is a ref int.</param>
        /// <param name="characterClusterSize">The fourth parameter is a ref int.</param>
        /// <param name="glyphIndex">The fifth parameter is a ref ushort.</param>
        /// <returns>This method returns a GPResult. </returns>
        public static GPResult ReadGlyphIndex(string valueSpec,
              ref bool inCluster, ref int glyphClusterSize, ref int characterClusterSize, ref ushort glyphIndex)
        {
            // Accepts either a plain glyph index such as "36" or a cluster prefix followed by an
            // optional index, such as "(2:1)36" or "(3)". Example: "(2:1)36" sets
            // characterClusterSize to 2, glyphClusterSize to 1, inCluster to true and glyphIndex
            // to 36. The ref values keep their previous contents whenever the text does not set
            // them.
            GPResult gpResult = new GPResult();
            
            try
            {
                string glyphSpec = valueSpec;
                // Only the first '(', the first ')' and the first ':' in the text are examined.
                int openingBracketIdx = valueSpec.IndexOf('(');
                if (-1 != openingBracketIdx)     /// Cluster notation present
                {
                    // S_FALSE is the code returned by every early exit in this branch except the
                    // bad-leading-character case, which sets E_FAIL.
                    gpResult.ErrorCode = GPResult.S_FALSE;
                    int i;
                    for (i = 0; i < openingBracketIdx; ++i)       /// Weed out extra characters before '('
                    {
                        // Only whitespace may come before the bracket: "  (2)36" passes, while
                        // "x(2)36" fails.
                        if (!Char.IsWhiteSpace(valueSpec[i]))
                        { 
                            gpResult.ErrorCode = GPResult.E_FAIL;
                            gpResult.ErrorMessage = "Glyphs Cluster BadCharacters Before Bracket";
                            break;
                        }
                    }
                    if (GPResult.FAILED(gpResult))
                    {
                        return gpResult;
                    }
                
                    // A new bracket while an earlier cluster still has glyphs to consume is
                    // rejected, so clusters cannot overlap.
                    if (inCluster)                  /// Nested cluster notation found? 
                    {
                        gpResult.ErrorMessage = "Glyphs Cluster NoNested Clusters";
                        return gpResult; 
                    }

                    int closingBracketIdx = valueSpec.IndexOf(')');
                    // The closing bracket must exist and leave at least one character between the
                    // brackets, so "(2" and "()" are rejected.
                    if ((-1 == closingBracketIdx) || (closingBracketIdx <= openingBracketIdx + 1))
                    {
                        gpResult.ErrorMessage = "Glyphs Cluster No Matching Bracket";
                        return gpResult;
                    }
                    // Without ':' the bracket holds only the character count, and the cluster
                    // spans one glyph: "(3)" maps three characters to one glyph.
                    int colonIdx = valueSpec.IndexOf(':');
                    if (-1 == colonIdx)
                    {
                        /// Only characters specified
                        string charCluster = valueSpec.Substring(openingBracketIdx + 1, closingBracketIdx - (openingBracketIdx + 1));
                        // Int32.Parse throws on empty or non-numeric text, and the catch turns
                        // that into E_EXCEPTION.
                        characterClusterSize = Int32.Parse(charCluster, CultureInfo.InvariantCulture);
                        glyphClusterSize = 1;
                    }
                    else
                    {
                        // The separator needs at least one character on each side inside the
                        // brackets, so "(:1)" and "(2:)" fail.
                        if ((colonIdx <= openingBracketIdx + 1) ||
                            (colonIdx >= closingBracketIdx - 1))
                        {
                            gpResult.ErrorMessage = "Glyphs Cluster Misplaced Separator";
                            return gpResult;
                        }
                        string charCluster = valueSpec.Substring(openingBracketIdx + 1, colonIdx - (openingBracketIdx + 1));
                        characterClusterSize = Int32.Parse(charCluster, CultureInfo.InvariantCulture);
                        string glyphCluster =
                            valueSpec.Substring(colonIdx + 1, closingBracketIdx - (colonIdx + 1));
                        glyphClusterSize = Int32.Parse(glyphCluster, CultureInfo.InvariantCulture);
                    }
                    inCluster = true;
                    // Whatever follows ')' is the glyph index itself.
                    glyphSpec = valueSpec.Substring(closingBracketIdx + 1);
                }

                // No index text, as in "(2:1)" or "(2:1)  ", returns S_FALSE and leaves glyphIndex
                // as it was. The cluster state set above still stands.
                if (IsEmpty(glyphSpec))
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                    return gpResult;
                }
                // UInt16.Parse accepts 0 to 65535 with surrounding whitespace. Larger, negative or
                // non-numeric text throws and is reported as E_EXCEPTION.
                glyphIndex = UInt16.Parse(glyphSpec, CultureInfo.InvariantCulture);
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_Read Glyph Index :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// This static method gets the Advanced Width / Height for a sideways string.
        /// </summary>
        /// <param name="glyphTypeface">The first parameter is the Glyph face.</param>
        /// <param name="glyphIndex">The second parameter is the glyphIndex.</param>
        /// <param name="sideways">The third parameter is a bool sideways.</param>
        /// <returns>This method returns a double that is the advance width.</returns>
        public static double GetAdvanceWidth(GlyphTypeface glyphTypeface, ushort glyphIndex, bool sideways)
        {
            // GlyphTypeface advances are fractions of an em. Sideways text advances vertically, so
            // AdvanceHeights is used then. The result is scaled by 100 to hundredths of an em, the
            // unit of the Indices advance field, so 0.55 becomes 55. A glyph index missing from
            // the dictionary throws KeyNotFoundException.
            double dAdvanceWidth = sideways ? glyphTypeface.AdvanceHeights[glyphIndex] :
                                    glyphTypeface.AdvanceWidths[glyphIndex];
            // calculate the percentage unit
            return (dAdvanceWidth * 100.0);
        }

        /// <summary>
        /// This method returns the ushort from a character map as
        /// given by the (char) character.
        /// </summary>
        /// <param name="glyphTypeface">The first parameter is the GlyphFace.</param>
        /// <param name="character">The second parameter is a character that is input.</param>
        /// <returns>The method returns a ushort.</returns>
        public static ushort GetGlyphFromCharacter(GlyphTypeface glyphTypeface, char character)
        {
            ushort glyph;
            // TryGetValue leaves glyph at 0 when the character has no mapping, so unmapped
            // characters resolve to glyph 0. The char is widened to its UTF-16 code unit, so each
            // surrogate half is looked up on its own.
            glyphTypeface.CharacterToGlyphMap.TryGetValue((int)character, out glyph);
            return glyph;
        }

        /// <summary>
        /// Returns true for "" and for text made only of whitespace, such as "  ". A null string
        /// throws NullReferenceException from the foreach.
        /// </summary>
        public static bool IsEmpty(string s)
        {
            foreach (char c in s)
            {
                if (!Char.IsWhiteSpace(c))
                {
                    return false; 
                }
            }
            return true; 
        }
        
        /// <summary>
        /// The lowest bit of the bidi level decides direction: even levels give true (left to
        /// right) and odd ones false, so 0 and 2 give true and 1 gives false.
        /// </summary>
        private bool IsLeftToRight(int _bidiLevel)
        {
            return ((_bidiLevel & 0x1) == 0);
        }

        /// <summary>
        /// This static method gets the ascent from the bottom of the text block
        /// to the baseline of the glyph
        /// </summary>
        /// <param name="IsSideways">The first parameter is a bool IsSideways </param>
        /// <param name="_renderingEmSize">The second parameter is a double renderingEmSize</param>
        ///  <param name="_glyphTypeface">The third parameter is Glyph face</param>
        /// <returns>method returns a double</returns>
        public static double GetAscent(bool IsSideways,double _renderingEmSize, GlyphTypeface _glyphTypeface)
        {
            // For sideways text the ascent is half the scaled font height. Otherwise the font's
            // Baseline, a fraction of an em, is scaled by the em size. Examples: Height 1.2 at
            // size 20 gives 12 sideways, and Baseline 0.9 at size 20 gives 18.
            if (IsSideways) //Typographically 
            {
                return _renderingEmSize * _glyphTypeface.Height / 2.0;
            }
            else
            {
                return _glyphTypeface.Baseline * _renderingEmSize;
            }
        }

        /// <summary>
        /// This method returns the height of the Glyph Typeface.
        /// </summary>
        /// <param name="_glyphTypeface">The first parameter is the Glyph face.</param>
        /// <param name="_renderingEmSize">The second parameter is the renderingEmSize.</param>
        /// <returns>The height of the glyph typeface at the rendering size.</returns>
        private double GetHeight(GlyphTypeface _glyphTypeface, double _renderingEmSize)
        {
            // Height is a fraction of an em, so Height 1.15 at size 20 gives 23.
            return _glyphTypeface.Height * _renderingEmSize;
        }

        /// <summary>
        /// This method gets the bounding box of a glyph run.
        /// </summary>
        /// <param name="xmlnodeIndices">The first parameter is the XmlNode Indices.</param>
        /// <param name="xmlnodeOriginX">The second parameter is the XmlNode OriginX.</param>
        /// <param name="xmlnodeOriginY">The third parameter is the XmlNode OriginY.</param>
        /// <param name="xmlnodeFontUri">The fourth parameter is the XmlNode FontUri.</param>
        /// <param name="xmlnodeFontSize">The fifth parameter is the XmlNode FontSize.</param>
        /// <param name="xmlnodeUnicodeString">The sixth parameter is the Xmlnode UnicodeString.</param>
        /// <param name="xmlnodeSideWays">The seventh parameter is the XmlNode Sideways.</param>
        /// <param name="xmlBidiLevel">The eighth parameter is the XmlNode BidiLevel.</param>
        /// <param name="xmlStyleSimulations">The nineth parameter is the XmlNode StyleSimulations.</param>
        /// <param name="matrixTransform">The tenth parameter is the GPFPMatrixTransform.</param>
        /// <param name="rectBounds">Th eeleventh parameter is (out) a Rect RectBounds.</param>
        /// <returns>This method returns a GPResult.</returns>
        public GPResult GetGlyphRect(XmlNode xmlnodeIndices, XmlNode xmlnodeOriginX,
            XmlNode xmlnodeOriginY, XmlNode xmlnodeFontUri, XmlNode xmlnodeFontSize,
            XmlNode xmlnodeUnicodeString, XmlNode xmlnodeSideWays, XmlNode xmlBidiLevel,
            XmlNode xmlStyleSimulations, GPFPMatrixTransform matrixTransform, out Rect rectBounds)
        {
            // rectBounds starts as a zero rect at (0,0), and that is what callers receive on every
            // error path.
            GPResult gpResult = new GPResult();
            rectBounds = new Rect();

            try
            {
                string indices = string.Empty;
                double dOriginX = 0.0;
                double dOriginY = 0.0;
                int nBidiLevel = 0;
                double dFontSize = 0.0;
                string strFontUri = null;
                string strUnicodeString = string.Empty;
                bool isSideWays = false;

                // The checks run in a fixed order and stop at the first problem: FontSize,
                // BidiLevel, FontUri, Indices, OriginX, OriginY, UnicodeString, IsSideways,
                // StyleSimulations. FontSize, FontUri, OriginX and OriginY must be present.
                // Indices, BidiLevel, UnicodeString, IsSideways and StyleSimulations may be null.
                if (xmlnodeFontSize == null)
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_GetGlyphRect---- The attribute passed isnot the Font size attribute.";
                }
                else if (!(xmlnodeFontSize is XmlAttribute))
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_GetGlyphRect---- The attribute passed isnot the FontSize attribute.";
                }
                else if (!double.TryParse(xmlnodeFontSize.Value, System.Globalization.NumberStyles.Any,
                    CultureInfo.InvariantCulture, out dFontSize))
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_GetGlyphRect---- The value of the font size "
                        + "\"" + xmlnodeFontSize.Value.ToString(CultureInfo.InvariantCulture) + "\""
                        + " is not a valid double value.";
                }
                else
                {

                    if (xmlBidiLevel != null)
                    {
                        if (!(xmlBidiLevel is XmlAttribute))
                        {
                            gpResult.ErrorMessage = "GPFPXamlParser_GetGlyphRect---- The attribute passed isnot the Bidi Level attribute.";
                            return gpResult;
                        }
                        // With NumberStyles.Any an integral value such as "1.0" is accepted, but
                        // "1.5" has a fractional part and returns an error.
                        if (!Int32.TryParse(xmlBidiLevel.Value, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out nBidiLevel))
                        {
                            gpResult.ErrorMessage = "GPFPXamlParser_GetGlyphRect---- The value of bidi level "
                                + "\"" + xmlBidiLevel.Value.ToString(CultureInfo.InvariantCulture) + "\"" +
                                " is not a valid int value.";
                            return gpResult;
                        }
                    }

                    // FontUri and Indices are also matched by local name, so an attribute with
                    // another name is rejected even if its value would work. The other attributes
                    // are checked only for being attributes.
                    if (xmlnodeFontUri == null)
                    {
                        gpResult.ErrorMessage = "GPFPXamlParser_GetGlyphRect---- The attribute passed isnot the FontUri attribute.";
                    }
                    else if (!(xmlnodeFontUri is XmlAttribute))
                    {
                        gpResult.ErrorMessage = "GPFPXamlParser_GetGlyphRect---- The attribute passed isnot the FontUri attribute.";
                    }
                    else if ("FontUri" != xmlnodeFontUri.LocalName)
                    {
                        gpResult.ErrorMessage = "GPFPXamlParser_GetGlyphRect---- The attribute passed isnot the FontUri attribute.";
                    }
                    else
                    {
                        // The value is later passed to new Uri, which throws for a relative path,
                        // and that exception is reported as E_EXCEPTION.
                        strFontUri = xmlnodeFontUri.Value as string;
                        if (xmlnodeIndices != null)
                        {
                            if (!(xmlnodeIndices is XmlAttribute))
                            {
                                gpResult.ErrorMessage = "GPFPXamlParser_GetGlyphRect---- The attribute passed isnot the Indices attribute.";
                                return gpResult;
                            }
                            if ("Indices" != xmlnodeIndices.LocalName)
                            {
                                gpResult.ErrorMessage = "GPFPXamlParser_GetGlyphRect---- The attribute passed isnot the Indices attribute.";
                                return gpResult;
                            }
                            indices = xmlnodeIndices.Value;
                        }
                        if (string.IsNullOrEmpty(indices))
                        {
                            for (int charIndex = 0; charIndex < strUnicodeString.Length; ++charIndex)
                            {
                                indices = indices + ";";
                            }
                        }


                        if (xmlnodeOriginX == null)
                        {
                            gpResult.ErrorMessage = "GPFPXamlParser_GetGlyphRect---- The attribute passed isnot the OriginX attribute.";
                        }
                        else if (!(xmlnodeOriginX is XmlAttribute))
                        {
                            gpResult.ErrorMessage = "GPFPXamlParser_GetGlyphRect---- The attribute passed isnot the OriginX attribute.";
                        }
                        else if (!double.TryParse(xmlnodeOriginX.Value, System.Globalization.NumberStyles.Any,
                            CultureInfo.InvariantCulture, out dOriginX))
                        {
                            gpResult.ErrorMessage = "GPFPXamlParser_GetGlyphRect---- The value of OriginX is not a"
                                               + "\"" + xmlnodeOriginX.Value.ToString(CultureInfo.InvariantCulture) + "\"" +
                                               " is not a valid double value.";
                        }
                        else if (xmlnodeOriginY == null)
                        {
                            gpResult.ErrorMessage = "GPFPXamlParser_GetGlyphRect---- The attribute passed isnot the OriginY attribute.";
                        }
                        else if (!(xmlnodeOriginY is XmlAttribute))
                        {
                            gpResult.ErrorMessage = "GPFPXamlParser_GetGlyphRect---- The attribute passed isnot the OriginY attribute.";
                        }
                        else if (!double.TryParse(xmlnodeOriginY.Value, System.Globalization.NumberStyles.Any,
                            CultureInfo.InvariantCulture, out dOriginY))
                        {
                            gpResult.ErrorMessage = "GPFPXamlParser_GetGlyphRect---- The value of OriginY is not a"
                                             + "\"" + xmlnodeOriginY.Value.ToString(CultureInfo.InvariantCulture) + "\"" +
                                             " is not a valid double value.";
                        }
                        else
                        {

                            // With no UnicodeString attribute the string stays empty, so every
                            // glyph must come from Indices, and the tail loop in
                            // ParseGlyphProperty adds nothing.
                            if (xmlnodeUnicodeString != null)
                            {
                                if (xmlnodeUnicodeString is XmlAttribute)
                                {
                                    strUnicodeString = xmlnodeUnicodeString.Value as string;
                                }
                                else
                                {
                                    gpResult.ErrorMessage = "GPFPXamlParser_GetGlyphRect---- The attribute passed isnot the UnicodeString attribute.";
                                    return gpResult;
                                }
                            }

                            if (xmlnodeSideWays != null)
                            {
                                if (xmlnodeSideWays is XmlAttribute)
                                {
                                    // Only the exact text "false" turns sideways off. Any other
                                    // value, including "False" or "0", counts as sideways.
                                    if ("false" == xmlnodeSideWays.Value)
                                    {
                                        isSideWays = false;
                                    }
                                    else
                                    {
                                        isSideWays = true;
                                    }
                                }
                                else
                                {
                                    gpResult.ErrorMessage = "GPFPXamlParser_GetGlyphRect---- The attribute passed isnot the IsSideWay attribute.";
                                    return gpResult;
                                }
                            }
                            // A StyleSimulations node that is not an attribute ends the method
                            // with an error.
                            if (xmlStyleSimulations != null)
                            {
                                if (xmlStyleSimulations is XmlAttribute)
                                {
                                    switch (xmlStyleSimulations.Value)
                                    {
                                        case "ItalicSimulation":
                                            break;
                                        case "BoldSimulation":
                                            break;
                                        case "BoldItalicSimulation":
                                            break;
                                    }
                                }
                                else
                                {
                                    gpResult.ErrorMessage = "GPFPXamlParser_GetGlyphRect---- The attribute passed isnot the StyleSimulations attribute.";
                                    return gpResult;
                                }
                            }
                            Uri fontPath = new Uri(strFontUri);
                            // Building the typeface opens the font named by the URI. If the
                            // constructor throws, the catch reports E_EXCEPTION.
                            GlyphTypeface fontFace = new GlyphTypeface(fontPath);
                            double minXOffset = 0.0;
                            double minYOffset = 0.0;
                            double maxYOffset = 0.0;
                            int glyphIndicesCount = 0;
                            double dTotalAdvanceWidth = 0.0;
                            double dMoveOriginX = 0.0;
                            
                            if (!GPResult.FAILED(gpResult = ParseGlyphProperty(fontFace, indices,
                                                            strUnicodeString, isSideWays, dFontSize,
                                                            out minXOffset, out minYOffset, out maxYOffset,
                                                            out glyphIndicesCount,
                                                            out dTotalAdvanceWidth, out dMoveOriginX)))
                            {
                                // The box starts after the leading spaces and at the smallest x
                                // offset. Its top is the OriginY baseline raised by the ascent and
                                // the largest y offset, and its height is the font height plus the
                                // y-offset spread. Example: OriginX 100, OriginY 200, size 20, one
                                // leading space of 0.25 em, Baseline 0.9, Height 1.15, no offsets
                                // and a total advance of 40 give x 105, y 182, width 40, height
                                // 23.
                                dOriginX = dOriginX + dMoveOriginX;
                                double textHeight = GetHeight(fontFace, dFontSize);
                                double ascent = GetAscent(isSideWays, dFontSize, fontFace);
                                double abs1 = System.Math.Abs(maxYOffset - minYOffset);
                                rectBounds = new Rect(dOriginX + minXOffset , dOriginY - maxYOffset - ascent,
                                    dTotalAdvanceWidth,(textHeight + abs1));
                                gpResult.ErrorCode = GPResult.S_OK;
                            }
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_GetGlyphRect :- " + ex.ToString();
            }
            return gpResult;


        }

        /// <summary>
        /// This method reads the Render Transform matrix for the Geometry in
        /// the Path stream.
        /// </summary>
        /// <param name="xmlnodeObj">The first parameter is a XmlNode object.</param>
        /// <param name="gpFptransformObj">The second parameter is the  
        /// is the (out) parameter gpFptransformobject.</param>
        /// <returns>This method returns a GPResult.</returns>
        public GPResult ReadRenderTransform(XmlNode xmlnodeObj, 
                        out Matrix gpFptransformObj)
        {
            // Accepts three shapes: a RenderTransform attribute whose value is matrix text, an
            // element whose first child element is a MatrixTransform, or an element whose first
            // attribute is Matrix. The matrix text holds six numbers,
            // m11,m12,m21,m22,offsetX,offsetY, so "1,0,0,1,10,20" moves by (10,20).
            GPResult gpResult = new GPResult();
            
            // Identity is returned whenever no matrix is read, so a null node yields S_FALSE with
            // a transform that leaves points unchanged.
            gpFptransformObj = Matrix.Identity;
            
            try
            {
                /// <summary>
                /// Check if XmlNode is present.
                /// </summary>
                if (null == xmlnodeObj)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    // MatrixConverter.ConvertFromString throws on malformed text, and the catch
                    // reports that as E_EXCEPTION.
                    MatrixConverter transformMatrix = new MatrixConverter();

                    /// <summary>
                    /// Check if this XmNode is something or an XmlAttribute.
                    /// </summary>
                    XmlAttribute xmlAttribNode = xmlnodeObj as XmlAttribute;
                    if (xmlAttribNode != null)
                    {
                        if (xmlAttribNode.LocalName != "RenderTransform")
                        {
                            gpResult.ErrorMessage = "GPFPXamlParser_ReadRenderTransform---- The attribute passed is not the " +
                                "RenderTransform attribute.";
                            return gpResult;
                        }
                        string transformDesc = xmlAttribNode.Value as string;
                        gpFptransformObj = (Matrix)
                            transformMatrix.ConvertFromString(transformDesc);
                    }
                    else if (xmlnodeObj.ChildNodes.Count != 0)
                    {
                        // GetNextElement starts at child index 0 and returns the element it finds
                        // in nodeChild. Only that one child is examined.
                        XmlNode nodeChild = null;
                        int i = 0;

                        /// <summary>
                        /// Get the next element.
                        /// </summary>
                        if (GPResult.FAILED(gpResult = GetNextElement(
                            xmlnodeObj.ChildNodes, ref i, out nodeChild)))
                        {
                            return gpResult;
                        }
                        if (nodeChild.LocalName != "MatrixTransform")
                        {
                            gpResult.ErrorMessage = "GPFPXamlParser_ReadRenderTransform---- The" +
                                        " attribute passed is not theRenderTransform attribute.";
                            return gpResult;
                        }
                        
                        // A MatrixTransform without a Matrix attribute makes the indexer return
                        // null and the Value access throw, which is reported as E_EXCEPTION.
                        string strMatrix = nodeChild.Attributes["Matrix"].Value;
                        gpFptransformObj = (Matrix)
                            transformMatrix.ConvertFromString(strMatrix);
                    }
                    else
                    {
                        if (xmlnodeObj.Attributes.Count == 0)
                        {
                            gpResult.ErrorMessage = "GPFPXamlParser_ReadRenderTransform---- The" +
                                    " attribute passed is not theRenderTransform attribute.";
                            return gpResult;
                        }

                        // Only the first attribute is checked, so Matrix must be the element's
                        // first attribute.
                        if (xmlnodeObj.Attributes[0].LocalName != "Matrix")
                        {
                            gpResult.ErrorMessage = "GPFPXamlParser_ReadRenderTransform---- The attribute" +
                                  " passed is not theRenderTransform attribute.";
                            return gpResult;
                        }
                        string strMatrix = xmlnodeObj.Attributes[0].Value;
                        gpFptransformObj = (Matrix)
                            transformMatrix.ConvertFromString(strMatrix);

                    }
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_ReadRenderTransform ---- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Writes the rect as path markup: a move to the top-left corner, lines to the top-right,
        /// bottom-right and bottom-left corners, then a close. Example: a rect at (10,20) sized
        /// 30x40 gives "M10,20L40,20 40,60 10,60z". Numbers use the invariant culture, so the
        /// decimal point is always '.'.
        /// </summary>
        public GPResult GetDataFromRect(Rect rectObj, out StringBuilder strData)
        {
            GPResult gpResult = new GPResult();
            // strData is created before the try, so callers always get a builder, which after an
            // exception may hold a partial path.
            strData = new StringBuilder();
            try
            {
                strData.Append("M");
                    strData.Append(rectObj.X.ToString(CultureInfo.InvariantCulture));
                    strData.Append(',');
                    strData.Append(rectObj.Y.ToString(CultureInfo.InvariantCulture));
                    strData.Append("L");
                    strData.Append(rectObj.Right.ToString(CultureInfo.InvariantCulture));
                    strData.Append(',');
                    strData.Append(rectObj.Top.ToString(CultureInfo.InvariantCulture));
                    strData.Append(" ");
                    strData.Append(rectObj.Right.ToString(CultureInfo.InvariantCulture));
                    strData.Append(',');
                    strData.Append(rectObj.Bottom.ToString(CultureInfo.InvariantCulture));
                    strData.Append(" ");
                    strData.Append(rectObj.Left.ToString(CultureInfo.InvariantCulture));
                    strData.Append(',');
                    strData.Append(rectObj.Bottom.ToString(CultureInfo.InvariantCulture));
                    strData.Append("z");
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXmlParser_GetData ------" + e.ToString(); 
            }
            return gpResult;
        }
    }
}
