/*
 * Converts page and element status between value structs and compact uid strings whose parts are
 * separated by '_', so the status can be kept in a single text field. Each encoder builds its
 * string part by part from the struct. Each decoder splits on '_' and reads the parts by position,
 * starting from defaults, so a missing trailing part leaves its fields at the default. Exceptions
 * inside each method's body are caught and reported as E_EXCEPTION in the returned GPResult; the
 * out value keeps whatever was filled in before the exception.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MIREVO;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace GPUTIL
{
    /// <summary>
    /// GPPageUIDStruct.
    /// </summary>
    public struct GPPageUIDStruct
    {
        /// <summary>
        /// Each field maps to one position in the page uid: the state comes from the first '_'
        /// segment, appearance and whiteness from the second, and the removed text, image and
        /// graphics counts from the third, fourth and fifth.
        /// </summary>
        private EPageState ePageState;
        private EPageAppearance ePageAppearance;
        private bool bIsNonWhitePage;
        private int nRemovedText;
        private int nRemovedImages;
        private int nRemovedGraphics;
        
        #region Public Members...

        public EPageState PageState
        {
            get { return ePageState; }
            set { ePageState = value; }
        }

        public EPageAppearance PageAppearance
        {
            get { return ePageAppearance; }
            set { ePageAppearance = value; }
        }

        public bool IsNonWhitePage
        {
            get { return bIsNonWhitePage; }
            set { bIsNonWhitePage = value; }
        }

        public int RemovedText
        {
            get { return nRemovedText; }
            set { nRemovedText = value; }
        }

        public int RemovedGraphics
        {
            get { return nRemovedGraphics; }
            set { nRemovedGraphics = value; }
        }

        public int RemovedImages
        {
            get { return nRemovedImages; }
            set { nRemovedImages = value; }
        }

        #endregion Public Members
    }

    /// <summary>
    /// GPElementUidStruct.
    /// </summary>
    public struct GPElementUidStruct
    {
        /// <summary>
        /// Each field maps to a position in the element uid: state in the first '_' segment,
        /// appearance and whiteness in the second, and type, request kind and opacity packed
        /// together in the third. A freshly constructed struct has opacity 0, which
        /// EncodeElementUid writes as 1.
        /// </summary>
        private EElementState eElementState;
        private EElementAppearance eElementAppearance;
        private bool bIsNonWhiteElement;
        private EElementType eElementType;
        private EElementRequestType eRequestType;
        private double dOpacity;

        #region Public Members...

        public bool IsNonWhiteElement
        {
            get { return bIsNonWhiteElement; }
            set { bIsNonWhiteElement = value; }
        }

        public double ElementOpacity
        {
            get { return dOpacity; }
            set { dOpacity = value; }
        }

        public EElementState ElementState
        {
            get { return eElementState; }
            set { eElementState = value; }
        }

        public EElementAppearance ElementAppearance
        {
            get { return eElementAppearance; }
            set { eElementAppearance = value; }
        }

        public EElementType ElementType
        {
            get { return eElementType; }
            set { eElementType = value; }
        }

        public EElementRequestType RequestType
        {
            get { return eRequestType; }
            set { eRequestType = value; }
        }

        #endregion Public Members
    }

    /// <summary>
    /// GPPageDecoderEncoder.
    /// </summary>
    public static class GPPageDecoderEncoder
    {
        /// <summary>
        /// Fills obj from a page uid such as "GPRM_GRP-W_3_1_0", which decodes to a removed,
        /// grayscale, white page with 3 text, 1 image and 0 graphics removals. Segments beyond the
        /// fifth are ignored, and a null or empty uid yields the defaults below with S_OK.
        /// </summary>
        public static GPResult DecodePageUid(string strUid, out GPPageUIDStruct obj)
        {
            GPResult gpResult = new GPResult();
            obj = new GPPageUIDStruct();
            try
            {
                // These defaults stand for any segment the uid does not supply, so "GPRM" alone
                // gives a removed, original, non-white page with all counts 0.
                obj.PageState = EPageState.eGPEnabledPage;
                obj.PageAppearance = EPageAppearance.eGPOriginal;
                obj.IsNonWhitePage = true;
                obj.RemovedText = 0;
                obj.RemovedImages = 0;
                obj.RemovedGraphics = 0;
                if (!string.IsNullOrEmpty(strUid))
                {
                    string[] strPerPage = strUid.Split(new char[] { '_' });
                    // Split without options returns at least one element, so this test holds for
                    // any non-empty uid.
                    if (1 <= strPerPage.Length)
                    {
                        string str = strPerPage[0];
                        // Only an exact, case-sensitive "GPRM" marks the page removed; any other
                        // first segment, including "gprm", means enabled.
                        if ("GPRM" == str)
                        {
                            obj.PageState = EPageState.eGPRemovedPage;
                        }
                        else
                        {
                            obj.PageState = EPageState.eGPEnabledPage;
                        }
                    }
                    if (2 <= strPerPage.Length)
                    {
                        string str = strPerPage[1];
                        // Unlike the state test, this prefix check ignores case, and anything not
                        // starting with "ORP" counts as grayscale, not only "GRP".
                        if (strPerPage[1].StartsWith("ORP", StringComparison.OrdinalIgnoreCase))
                        {
                            obj.PageAppearance = EPageAppearance.eGPOriginal;
                        }
                        else
                        {
                            obj.PageAppearance = EPageAppearance.eGPGrayScale;
                        }
                        // The whiteness flag is read only when the segment is exactly five
                        // characters, like "ORP-W"; a longer or shorter segment, or a fifth
                        // character other than 'O' or 'W', keeps the default non-white.
                        if (5 == str.Length)
                        {
                            if (str[3].Equals('-'))
                            {
                                char c = str[4];
                                switch (c)
                                {
                                    case 'O':
                                        obj.IsNonWhitePage = true;
                                        break;
                                    case 'W':
                                        obj.IsNonWhitePage = false;
                                        break;
                                }
                            }
                        }
                    }
                    if (3 <= strPerPage.Length)
                    {
                        // Counts are parsed with the invariant culture. An empty or non-numeric
                        // segment, as in "GPEN_ORP-O__1_0", throws and is reported as E_EXCEPTION,
                        // with obj keeping the fields already set.
                        obj.RemovedText = Convert.ToInt32(strPerPage[2], CultureInfo.InvariantCulture);
                    }
                    if (4 <= strPerPage.Length)
                    {
                        obj.RemovedImages = Convert.ToInt32(strPerPage[3], CultureInfo.InvariantCulture);
                    }
                    if (5 <= strPerPage.Length)
                    {
                        obj.RemovedGraphics = Convert.ToInt32(strPerPage[4], CultureInfo.InvariantCulture);
                    }
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPPageDecoderEncoder_DecodeUid(...) :- " + e.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Builds the uid as state prefix, appearance tag, whiteness letter and the three counts; a
        /// removed grayscale white page with counts 3, 1 and 0 gives "GPRM_GRP-W_3_1_0". An enum
        /// value that matches no case adds nothing, so the string then lacks that part.
        /// </summary>
        public static GPResult EncodePageUid(GPPageUIDStruct obj, out string strUid)
        {
            GPResult gpResult = new GPResult();
            strUid = string.Empty;
            try
            {
                strUid = string.Empty;
                switch (obj.PageState)
                {
                    case EPageState.eGPRemovedPage:
                        strUid = "GPRM_";
                        break;
                    case EPageState.eGPEnabledPage:
                        strUid = "GPEN_";
                        break;
                }
                switch (obj.PageAppearance)
                {
                    case EPageAppearance.eGPOriginal:
                        strUid = strUid + "ORP-";
                        break;
                    case EPageAppearance.eGPGrayScale:
                        strUid = strUid + "GRP-";
                        break;
                }
                if (obj.IsNonWhitePage)
                {
                    strUid = strUid + "O_";
                }
                else
                {
                    strUid = strUid + "W_";
                }
                strUid = strUid + obj.RemovedText + "_" + obj.RemovedImages + "_" + obj.RemovedGraphics;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPPageDecoderEncoder_EncodePageUid(...) :- " + e.ToString();
            }
            return gpResult;
        }
    }

    /// <summary>
    /// GPElementDecoderEncoder.
    /// </summary>
    public static class GPElementDecoderEncoder
    {
        /// <summary>
        /// Fills obj from an element uid such as "GPEN_ORE-O_I1-0.5", which decodes to enabled,
        /// original, non-white, an image, a user request and opacity 0.5. When the uid is empty or
        /// has missing segments, the defaults below stand: an enabled, original, non-white text
        /// element from filter criteria with opacity 1.
        /// </summary>
        public static GPResult DecodeElementUid(string strUid, out GPElementUidStruct obj)
        {
            GPResult gpResult = new GPResult();
            obj = new GPElementUidStruct();
            try
            {
                obj.ElementState = EElementState.eGPEnabledElement;
                obj.ElementAppearance = EElementAppearance.eGPOriginal;
                obj.IsNonWhiteElement = true;
                obj.ElementType = EElementType.eText;
                obj.RequestType = EElementRequestType.eFilterCriteria;
                obj.ElementOpacity = 1;
                if (!string.IsNullOrEmpty(strUid))
                {
                    string[] strUids = strUid.Split(new char[] { '_' });
                    if (1 <= strUids.Length)
                    {
                        string str = strUids[0];
                        if ("GPRM" == str)
                        {
                            obj.ElementState = EElementState.eGPRemovedElement;
                        }
                        else
                        {
                            obj.ElementState = EElementState.eGPEnabledElement;
                        }
                    }
                    if (2 <= strUids.Length)
                    {
                        string str = strUids[1];
                        if (strUids[1].StartsWith("ORE", StringComparison.OrdinalIgnoreCase))
                        {
                            obj.ElementAppearance = EElementAppearance.eGPOriginal;
                        }
                        else
                        {
                            obj.ElementAppearance = EElementAppearance.eGPGrayScale;
                        }
                        // Unlike the page decoder, this accepts a segment of five or more
                        // characters, so "ORE-Ox" still sets the flag from its fifth character.
                        if (5 <= str.Length)
                        {
                            if (str[3].Equals('-'))
                            {
                                char c = str[4];
                                switch (c)
                                {
                                    case 'O':
                                        obj.IsNonWhiteElement = true;
                                        break;
                                    case 'W':
                                        obj.IsNonWhiteElement = false;
                                        break;
                                }
                            }
                        }
                    }
                    if (3 <= strUids.Length)
                    {
                        string str = strUids[2];
                        // The third segment packs a type letter, a request digit and an optional
                        // opacity. A segment shorter than two characters throws on indexing and
                        // ends as E_EXCEPTION, and an unknown type letter keeps eText.
                        switch (str[0].ToString())
                        {
                            case "T":
                                obj.ElementType = EElementType.eText;
                                break;
                            case "I":
                                obj.ElementType = EElementType.eImage;
                                break;
                            case "G":
                                obj.ElementType = EElementType.eGraphics;
                                break;
                        }
                        // Any character other than '0' counts as a user request, not only '1'.
                        if ("0" == str[1].ToString())
                        {
                            obj.RequestType = EElementRequestType.eFilterCriteria;
                        }
                        else
                        {
                            obj.RequestType = EElementRequestType.eUserRequest;
                        }
                        // Opacity follows a '-' at index 2, so "T0-0.25" parses 0.25 from the text
                        // after the first three characters. A segment of exactly two characters,
                        // like "T0", leaves opacity at its default of 1.
                        if(2 < str.Length)
                        {
                            if (str[2].Equals('-'))
                            {
                                obj.ElementOpacity = double.Parse(str.Remove(0, 3), CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                obj.ElementOpacity = 1;
                            }
                        }
                    }
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPElementDecoderEncoder_DecodeElementUid(...) :- " + e.ToString();
            }
            return gpResult;
        }
        
        /// <summary>
        /// Assembles the parts in the order the decoder reads them, so an enabled, original,
        /// non-white image from a user request at opacity 0.5 becomes "GPEN_ORE-O_I1-0.5". Opacity
        /// is written with the invariant culture, which the decoder's invariant parse reads back.
        /// </summary>
        public static GPResult EncodeElementUid(GPElementUidStruct obj, out string strUid)
        {
            GPResult gpResult = new GPResult();
            strUid = string.Empty;
            try
            {
                switch (obj.ElementState)
                {
                    case EElementState.eGPRemovedElement:
                        strUid = "GPRM_";
                        break;
                    case EElementState.eGPEnabledElement:
                        strUid = "GPEN_";
                        break;
                }
                switch (obj.ElementAppearance)
                {
                    case EElementAppearance.eGPOriginal:
                        strUid = strUid + "ORE-";
                        break;
                    case EElementAppearance.eGPGrayScale:
                        strUid = strUid + "GRE-";
                        break;
                }
                if (obj.IsNonWhiteElement)
                {
                    strUid = strUid + "O_";
                }
                else
                {
                    strUid = strUid + "W_";
                }
                switch (obj.ElementType)
                {
                    case EElementType.eText:
                        strUid = strUid + "T";
                        break;
                    case EElementType.eImage:
                        strUid = strUid + "I";
                        break;
                    case EElementType.eGraphics:
                        strUid = strUid + "G";
                        break;
                }
                switch (obj.RequestType)
                {
                    case EElementRequestType.eFilterCriteria:
                        strUid = strUid + "0";
                        break;
                    case EElementRequestType.eUserRequest:
                        strUid = strUid + "1";
                        break;
                }
                // A zero opacity, which is what an unassigned struct holds, is encoded as 1, so
                // zero does not survive a round trip. The change touches only this by-value copy,
                // not the caller's struct.
                if (0 == obj.ElementOpacity)
                {
                    obj.ElementOpacity = 1;
                }
                strUid = strUid + "-" + obj.ElementOpacity.ToString(CultureInfo.InvariantCulture);
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPElementDecoderEncoder_EncodeElementUid(...) :- " + e.ToString();
            }
            return gpResult;
        }
    }
}
