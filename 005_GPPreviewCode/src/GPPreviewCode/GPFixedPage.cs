/*
 * Keeps one XPS fixed page in up to four forms: a XAML string, a byte stream, a WPF FixedPage, and
 * an XmlDocument paired with a GPFPFixedPage wrapper. A form is built only when a caller asks for
 * one that is not yet present. Setters and CopyFrom adopt one form and discard the others, while
 * getters build the requested form from whichever one exists and cache it. When a page is parsed
 * or adopted, its Uid is decoded through GPPageDecoderEncoder to reset the removed, grayscale and
 * removed-content flags, and the cached size is updated. One lock object guards all of this state,
 * and Freeze with Refresh lets a page whose FixedPage belongs to another thread be rebuilt from
 * its bytes on the calling thread. Every operation reports through a GPResult, turning any
 * exception into E_EXCEPTION with the exception text.
 */
using System;
using System.Collections.Generic;
using System.Windows.Documents;          // FixedDocument
using System.Windows.Markup;             // XamlReader, XamlWriter, XamlParseException
using System.Globalization;              // CultureInfo, because of exception messages
using System.IO;                         // Stream, Directory, Path, File
using System.Threading;                  // Thread, ThreadPriority
using System.Printing;                   // PrintTicket
using System.Xml;                        // XmlReader, XmlDocument, XmlElement, XmlNodeList
using System.Windows;                    // Rect

using MIREVO;                             // GPResult, GPError, IGPFixedPage
using GPUTIL;                            // GPPageUIDStruct, GPPageDecoderEncoder

namespace GPPreviewCode
{
    /// <summary>
    /// Page wrapper whose content forms are converted on demand; the IDisposable members release
    /// the stream and the GPFP objects it owns.
    /// </summary>
    internal class GPFixedPage : GPXPSCommon, IGPFixedPage, IDisposable, MIREVO.IGPFixedPageExt
    {
        #region Constructors / Destructor

        /// <summary>
        /// Width and height are in device-independent pixels, and the defaults give a US Letter
        /// page at 96 DPI. Until another form is set, the content is an empty FixedPage element of
        /// this size.
        /// </summary>
        public GPFixedPage(double dWidth = DefaultPaperWidth, double dHeight = DefaultPaperHeight) : base()
        {
            _dFixedPageWidth = dWidth;
            _dFixedPageHeight = dHeight;

            // This XmlDocument is created without a GPFPFixedPage, so members that require both
            // still treat the XAML string below as the content.
            _xmlDocument = new XmlDocument();
            // Formatting with the invariant culture keeps a dot as the decimal separator, so a
            // width of 793.7 is written as Width="793.7" even where the local culture uses a
            // comma.
            _strFixedPageXAML = string.Format(CultureInfo.InvariantCulture, EmptyFixedPageContentFormatter,
                                        _dFixedPageWidth, _dFixedPageHeight);
        }

        /// <summary>
        /// Runs the same cleanup as an explicit Dispose call; Dispose suppresses finalization, so
        /// this runs only for pages that were never disposed.
        /// </summary>
        ~GPFixedPage()
        {
            Dispose();
        }

        #endregion Constructors / Destructor

        #region Constants / Statics

        private const double DefaultPaperWidth = 816.0d;     // 8.5 inches x 96 DPI = 816 pixels;
        private const double DefaultPaperHeight = 1056.0d;   // 11.0 inches x 96 DPI = 1056 pixels;

        /// <summary>
        /// Template for a page with no children; {0} and {1} receive width and height, so the
        /// defaults yield a FixedPage element with Width="816" and Height="1056".
        /// </summary>
        public const string EmptyFixedPageContentFormatter = "<FixedPage Width=\"{0}\" Height=\"{1}\" xmlns=\"http://schemas.microsoft.com/xps/2005/06\" xml:lang=\"und\"/>";

        #endregion Constants / Statics

        #region Private members

        /// <summary>
        /// Holds the parsed markup. It counts as the page content only when it and _gpFPFixedPage
        /// are both non-null, and in that case it takes precedence over the stream for output.
        /// </summary>
        private XmlDocument _xmlDocument;
        /// <summary>
        /// Wrapper built over the first child of _xmlDocument; it is disposed and replaced together
        /// with _gpFPXamlParser.
        /// </summary>
        private MIREVO.GPFPFixedPage _gpFPFixedPage;
        /// <summary>
        /// Parser handed to _gpFPFixedPage; this page owns it and disposes it whenever the wrapper
        /// is dropped.
        /// </summary>
        private MIREVO.GPFPXamlParser _gpFPXamlParser;
        /// <summary>
        /// Serialized page bytes. The position is not kept at zero, so readers either seek to the
        /// start or use WriteTo and ToArray, which take the whole buffer.
        /// </summary>
        private MemoryStream _dataStream;
        /// <summary>
        /// WPF page object; it belongs to the Dispatcher of the thread that loaded or supplied it,
        /// which is what IsAccessible checks.
        /// </summary>
        private FixedPage _fixedPage;
        /// <summary>
        /// Cached markup text; an empty string means the text form is absent, not that the page is
        /// blank.
        /// </summary>
        private string _strFixedPageXAML = string.Empty;
        private string _strPageRemoved = string.Empty;
        private bool _bIsPageRemoved = false;
        private bool _bIsPageGrayScale = false;
        /// <summary>
        /// Not derived from the page Uid; only the setter, CopyFrom(Stream) and copies between
        /// pages change it.
        /// </summary>
        private bool _bIsPhysicalPage = true;
        private bool _bIsTextRemoved = false;
        private bool _bIsImagesRemoved = false;
        private bool _bIsGraphicsRemoved = false;
        /// <summary>
        /// Cached size, updated when a form is adopted or parsed. It is zero after CopyFrom(Stream)
        /// until a later call reads the size from the page.
        /// </summary>
        private double _dFixedPageWidth = 0.0d;
        private double _dFixedPageHeight = 0.0d;
        /// <summary>
        /// Guards every field. Monitor locks are reentrant, so a method can call another one while
        /// holding the lock without blocking itself, as Refresh does with Freeze and GetFixedPage
        /// and SaveToFile does with CopyTo.
        /// </summary>
        private readonly object _LockObject = new object();
        /// <summary>
        /// Copied into each new parser and included in the XAML error messages.
        /// </summary>
        private string _strPagePath = string.Empty;

        #endregion Private members

        #region Private methods GPResult Has Side-Effects

        /// <summary>
        /// Makes sure a byte form exists unless the XmlDocument/GPFPFixedPage pair already holds
        /// the page, and prefers the XAML string over the FixedPage as its source. When the pair is
        /// present it returns S_OK with _dataStream possibly still null, so callers check the pair
        /// before using the stream. Every caller already holds _LockObject.
        /// </summary>
        private GPResult ReFetchDataStream()
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (null == _dataStream)
                {
                    if (null == _gpFPFixedPage || null == _xmlDocument)
                    {
                        if (!string.IsNullOrEmpty(_strFixedPageXAML))
                        {
                            // UTF-8 matches the decoding in GetFixedPageXAML, so text round-trips
                            // through the stream unchanged.
                            _dataStream = new MemoryStream( System.Text.Encoding.UTF8.GetBytes(_strFixedPageXAML));
                        }
                        else if (null != _fixedPage)
                        {
                            _dataStream = new MemoryStream();
                            // XamlWriter leaves the position at the end of the written markup;
                            // readers rewind or copy the whole buffer.
                            XamlWriter.Save(_fixedPage, _dataStream);
                        }

                        // Reached when neither the text nor the FixedPage form exists, so the page
                        // has no content in any form.
                        if (null == _dataStream)
                        {
                            gpResult.ErrorCode = GPResult.E_FAIL;
                            gpResult.ErrorMessage = "Invalid FixedPage Data Stream.";
                            goto FinishUp;
                        }
                    }
                }

                gpResult.ErrorCode = GPResult.S_OK;
            FinishUp:;
            }
            catch (Exception cEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Freeze(...) :- " + cEx.ToString();
            }

            return (gpResult);
        }
        /// <summary>
        /// Copies this page into another GPFixedPage by writing the target's private fields: print
        /// ticket, description, flags, size, a byte copy of the stream and a fresh clone of the
        /// XmlDocument pair. The target's text and FixedPage forms are cleared, so the target
        /// rebuilds them from the copied data. Only this page's lock is taken here; CopyFrom holds
        /// the target's lock around the call.
        /// </summary>
        private GPResult CopyTo(MIREVO.IGPFixedPage igpFixedPage)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (null == igpFixedPage)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "IGPFixedPage interface is null.";
                    goto FinishUp;
                }

                lock (_LockObject)
	            {
                    // The cast throws for any other IGPFixedPage implementation, and the catch
                    // below reports that as E_EXCEPTION.
                    GPFixedPage gpFixedPage = (GPFixedPage)igpFixedPage;

                    PrintTicket pt = null;
                    // This is the base class overload taking a PrintTicket, not this method. A
                    // failure there stops the copy before any target field changes.
                    if (GPResult.FAILED(gpResult = this.CopyTo(out pt)))
                    {
                        goto FinishUp;
                    }

                    gpFixedPage.PartPrintTicket = pt;
                    gpFixedPage._strPageRemoved = this.PageRemovedDescription;

                    gpFixedPage._bIsPageRemoved = this.IsPageRemoved;
                    gpFixedPage._bIsPageGrayScale = this.IsPageGrayScale;
                    gpFixedPage._bIsPhysicalPage = this.IsPhysicalPage;
                    gpFixedPage._bIsTextRemoved = this.IsTextRemoved;
                    gpFixedPage._bIsImagesRemoved = this.IsImagesRemoved;
                    gpFixedPage._bIsGraphicsRemoved = this.IsGraphicsRemoved;

                    // The cached size is copied as it stands; it is not read again from the
                    // content.
                    gpFixedPage._dFixedPageWidth = this.Width;
                    gpFixedPage._dFixedPageHeight = this.Height;
                    // Builds this page's stream if needed, so a page held only as XAML text or a
                    // FixedPage still reaches the target as bytes.
                    if (GPResult.FAILED( gpResult = ReFetchDataStream()))
                    {
                        goto FinishUp;
                    }

                    // The target's previous forms are dropped before the new data arrives, so
                    // nothing stale remains beside it.
                    gpFixedPage._fixedPage = null;
                    gpFixedPage._strFixedPageXAML = string.Empty;
                    if (null != gpFixedPage._dataStream)
                    {
                        gpFixedPage._dataStream.Close();
                        gpFixedPage._dataStream = null;
                    }
                    if (null != _dataStream)
                    {
                        gpFixedPage._dataStream = new MemoryStream();
                        gpFixedPage._dataStream.Seek(0, SeekOrigin.Begin);

                        if ((gpFixedPage._dataStream.CanWrite) && (_dataStream.CanRead))
                        {
                            // WriteTo copies the full source buffer whatever its current position,
                            // and leaves the target stream positioned at its end.
                            _dataStream.WriteTo(gpFixedPage._dataStream);
                        }
                        else
                        {
                            // At this point the target has already lost its text, its FixedPage
                            // and its old stream.
                            gpResult.ErrorCode = GPResult.E_FAIL;
                            gpResult.ErrorMessage = "Unable to Read/Write the Data Stream.";
                            goto FinishUp;
                        }
                    }

                    if (null != gpFixedPage._gpFPFixedPage)
                    {
                        gpFixedPage._gpFPFixedPage.Dispose();
                        gpFixedPage._gpFPFixedPage = null;
                    }
                    if (null != gpFixedPage._gpFPXamlParser)
                    {
                        gpFixedPage._gpFPXamlParser.Dispose();
                        gpFixedPage._gpFPXamlParser = null;
                    }
                    // The target's pair is cleared even when this page has none, so the target's
                    // content is then only the copied stream.
                    gpFixedPage._xmlDocument = null;
                    if (null != _gpFPFixedPage && null != _xmlDocument)
                    {
                        gpFixedPage._gpFPXamlParser = new MIREVO.GPFPXamlParser();
                        // The clone is reloaded from OuterXml with no resolver, so the target gets
                        // its own document and wrapper instead of sharing this page's nodes.
                        gpFixedPage._xmlDocument = new XmlDocument() { XmlResolver = null };
                        gpFixedPage._xmlDocument.LoadXml(_xmlDocument.OuterXml);
                        gpFixedPage._gpFPFixedPage = new MIREVO.GPFPFixedPage(gpFixedPage._xmlDocument.FirstChild, gpFixedPage._gpFPXamlParser);
                    }
		        }

                gpResult.ErrorCode = GPResult.S_OK;
            FinishUp:;
            }
            catch (Exception cEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "CopyTo(...) :- " + cEx.ToString();
            }

            return (gpResult);
        }

        #endregion Private methods GPResult Has Side-Effects

        #region Public methods

        /// <summary>
        /// Must be set before the page is parsed to reach the parser, because GetGPFPFixedPage
        /// copies it only into newly built parsers.
        /// </summary>
        public string PagePath
        {
            get
            {
                return (_strPagePath);
            }
            set
            {
                _strPagePath = value;
            }
        }

        #region Public methods GPResult Has Side-Effects

        /// <summary>
        /// Reads the flags and size again from the page Uid. When the XmlDocument pair is present,
        /// the GPFPFixedPage supplies the Uid and size; otherwise the FixedPage does, and it is
        /// loaded first if needed.
        /// </summary>
        public GPResult Refresh()
        {
            GPResult gpResult = new GPResult();
            try
            {
                lock (_LockObject)
                {
                    if (null != _gpFPFixedPage && null != _xmlDocument)
                    {
                        GPPageUIDStruct gpPageUidStruct;
                        if (GPResult.FAILED(gpResult = GPPageDecoderEncoder.DecodePageUid(_gpFPFixedPage.Uid, out gpPageUidStruct)))
                        {
                            goto FinishUp;
                        }

                        // Only the removed state and the grayscale appearance map to the first two
                        // flags. Any nonzero removed count marks that content type as removed:
                        // RemovedImages of 2 sets IsImagesRemoved, 0 clears it.
                        _bIsPageRemoved = (EPageState.eGPRemovedPage == gpPageUidStruct.PageState);
                        _bIsPageGrayScale = (EPageAppearance.eGPGrayScale == gpPageUidStruct.PageAppearance);
                        _bIsTextRemoved = (0 < gpPageUidStruct.RemovedText);
                        _bIsImagesRemoved = (0 < gpPageUidStruct.RemovedImages);
                        _bIsGraphicsRemoved = (0 < gpPageUidStruct.RemovedGraphics);

                        _dFixedPageWidth = _gpFPFixedPage.FixedPageWidth;
                        _dFixedPageHeight = _gpFPFixedPage.FixedPageHeight;

                        gpResult.ErrorCode = GPResult.S_OK;
                        goto FinishUp;
                    }

                    if (!IsAccessible)                 // We ARE in a Different thread!!!
                    {
                        // Freeze keeps the page as bytes and drops the FixedPage, so the
                        // GetFixedPage call below loads a new one owned by this thread.
                        if (GPResult.FAILED(gpResult = Freeze()))
                        {
                            goto FinishUp;
                        }
                    }

                    // Loads the FixedPage if it is absent; when it was already cached, only the
                    // decode below updates the flags.
                    FixedPage fixedPage = null;
                    if (GPResult.FAILED(gpResult = GetFixedPage(out fixedPage)))
                    {
                        goto FinishUp;
                    }

                    GPPageUIDStruct gpPageUidStruct2;
                    if (GPResult.FAILED(gpResult = GPPageDecoderEncoder.DecodePageUid(fixedPage.Uid, out gpPageUidStruct2)))
                    {
                        goto FinishUp;
                    }

                    _bIsPageRemoved = (EPageState.eGPRemovedPage == gpPageUidStruct2.PageState);
                    _bIsPageGrayScale = (EPageAppearance.eGPGrayScale == gpPageUidStruct2.PageAppearance);
                    _bIsTextRemoved = (0 < gpPageUidStruct2.RemovedText);
                    _bIsImagesRemoved = (0 < gpPageUidStruct2.RemovedImages);
                    _bIsGraphicsRemoved = (0 < gpPageUidStruct2.RemovedGraphics);

                    // The size comes from the FixedPage properties, not from the Uid.
                    _dFixedPageWidth = fixedPage.Width;
                    _dFixedPageHeight = fixedPage.Height;
                }

                gpResult.ErrorCode = GPResult.S_OK;
            FinishUp:;
            }
            catch (Exception cEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Refresh(...) :- " + cEx.ToString();
            }

            return (gpResult);
        }

        #endregion Public methods GPResult Has Side-Effects

        /// <summary>
        /// Copies through the source's private CopyTo while this page's lock is held. The source's
        /// lock is taken inside that call, so both pages are locked during the copy.
        /// </summary>
        public GPResult CopyFrom(MIREVO.IGPFixedPage igpFixedPage)   // igpFixedPage -> this
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (null == igpFixedPage)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid IGPFixedPage Interface.";
                    goto FinishUp;
                }

                lock (_LockObject)
                {
                    GPFixedPage gpFixedPage = (GPFixedPage)igpFixedPage;

                    if (GPResult.FAILED(gpResult = gpFixedPage.CopyTo(this)))
                    {
                        goto FinishUp;
                    }
                }

            FinishUp:;
            }
            catch (Exception cEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "CopyFrom(...) :- " + cEx.ToString();
            }

            return (gpResult);
        }
        /// <summary>
        /// Replaces the page with a byte copy of the stream. Every other form is discarded first,
        /// and the flags, description and print ticket return to their defaults.
        /// </summary>
        public GPResult CopyFrom(Stream dataInStream)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (null == dataInStream)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Data In Stream is null.";
                    goto FinishUp;
                }

                lock (_LockObject)
                {
                    if (null != _dataStream)
                    {
                        _dataStream.Close();
                        _dataStream = null;
                    }

                    if (null != _gpFPFixedPage)
                    {
                        _gpFPFixedPage.Dispose();
                        _gpFPFixedPage = null;
                    }
                    if (null != _gpFPXamlParser)
                    {
                        _gpFPXamlParser.Dispose();
                        _gpFPXamlParser = null;
                    }
                    _xmlDocument = null;

                    _fixedPage = null;
                    _strFixedPageXAML = string.Empty;

                    _dataStream = new MemoryStream();
                    // The input must support seeking; otherwise Seek throws and the result is
                    // E_EXCEPTION, with the old forms already discarded.
                    dataInStream.Seek(0, SeekOrigin.Begin);

                    if ((dataInStream.CanRead) && (_dataStream.CanWrite))
                    {
                        int len = -1;
                        // ReadByte returns 0 to 255 for a byte and -1 at the end, so the loop
                        // copies every byte from the start of the input.
                        while (-1 != (len = dataInStream.ReadByte()))
                        {
                            _dataStream.WriteByte((byte)len);
                        }
                    }
                    else
                    {
                        // The old content is already discarded here, so the page is left holding
                        // an empty stream.
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        gpResult.ErrorMessage = "Unable to Read/Write the Data Stream.";
                        goto FinishUp;
                    }

                    PartPrintTicket = null;
                    PageRemovedDescription = string.Empty;
                    _bIsPageRemoved = false;
                    _bIsPageGrayScale = false;
                    _bIsPhysicalPage = true;
                    _bIsTextRemoved = false;
                    _bIsImagesRemoved = false;
                    _bIsGraphicsRemoved = false;

                    // The size stays zero until Refresh, GetFixedPage or SetGPFPFixedPage reads it
                    // from the page.
                    _dFixedPageWidth = 0.0d;
                    _dFixedPageHeight = 0.0d;
                }

                gpResult.ErrorCode = GPResult.S_OK;
            FinishUp:;
            }
            catch (Exception cEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "CopyFrom(...) :- " + cEx.ToString();
            }

            return (gpResult);
        }
        /// <summary>
        /// Writes the page bytes to the stream from its start. The XmlDocument pair is written when
        /// present; otherwise the stored stream is written, built first from the text or the
        /// FixedPage if needed.
        /// </summary>
        public GPResult CopyTo(Stream dataOutStream)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (null == dataOutStream)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Data Out Stream is null.";
                    goto FinishUp;
                }

                // Rewinding happens before the lock and requires a seekable output stream;
                // otherwise Seek throws and the result is E_EXCEPTION.
                dataOutStream.Seek(0, SeekOrigin.Begin);
                lock (_LockObject)
                {
                    if (GPResult.FAILED(gpResult = ReFetchDataStream()))
                    {
                        goto FinishUp;
                    }

                    if (dataOutStream.CanWrite)
                    {
                        // Checked before the stream, because ReFetchDataStream leaves _dataStream
                        // null when this pair holds the page.
                        if (null != _gpFPFixedPage && null != _xmlDocument)
                        {
                            _xmlDocument.Save(dataOutStream);
                        }
                        else if (_dataStream.CanRead)
                        {
                            _dataStream.WriteTo(dataOutStream);
                        }
                        else
                        {
                            gpResult.ErrorCode = GPResult.E_FAIL;
                            gpResult.ErrorMessage = "Unable to Read the Data Stream.";
                            goto FinishUp;
                        }
                    }
                    else
                    {
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        gpResult.ErrorMessage = "Unable to Write the Data Stream.";
                        goto FinishUp;
                    }
                }

                gpResult.ErrorCode = GPResult.S_OK;
            FinishUp:;
            }
            catch (Exception cEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "CopyTo(...) :- " + cEx.ToString();
            }

            return (gpResult);
        }

        /// <summary>
        /// Writes the markup to the file, creating or overwriting it. When the page holds only a
        /// XAML string or FixedPage object, the stream is built from it first; if no form holds
        /// content, no file is written and the failure is returned.
        /// </summary>
        public GPResult SaveToFile(string strFileName)
        {
            GPResult gpResult = new GPResult();
            try
            {
                lock (_LockObject)
                {
                    // The pair takes precedence, as in CopyTo(Stream), so the file gets the parsed
                    // document rather than any older stream.
                    if (null != _gpFPFixedPage && null != _xmlDocument)
                    {
                        _xmlDocument.Save(strFileName);
                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                    else if (!GPResult.FAILED(gpResult = ReFetchDataStream()))
                    {
                        // FileMode.Create truncates an existing file. CopyTo runs
                        // ReFetchDataStream again under the same lock and finds the stream already
                        // built.
                        using (FileStream dataOutStream = new FileStream(strFileName, FileMode.Create))
                        {
                            if (GPResult.FAILED(gpResult = this.CopyTo(dataOutStream)))
                            {
                                goto FinishUp;
                            }
                            gpResult.ErrorCode = GPResult.S_OK;
                        }
                    }
                }

            FinishUp:;
            }
            catch (Exception cEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SaveToFile(...) :- " + cEx.ToString();
            }

            return (gpResult);
        }

        #region Public methods GPResult Has Side-Effects

        /// <summary>
        /// Keeps the page only as bytes, or as the XmlDocument pair, by building the stream first
        /// and then dropping the text and the thread-bound FixedPage. The next GetFixedPage then
        /// loads a FixedPage on the thread that calls it.
        /// </summary>
        public GPResult Freeze()                 // Called by Different thread
        {
            GPResult gpResult = new GPResult();
            try
            {
                lock (_LockObject)
                {
                    if (GPResult.FAILED(gpResult = ReFetchDataStream()))
                    {
                        goto FinishUp;
                    }

                    // These are dropped only after ReFetchDataStream succeeds, so a failure leaves
                    // the page content intact.
                    _strFixedPageXAML = string.Empty;
                    _fixedPage = null;
                }

                gpResult.ErrorCode = GPResult.S_OK;
            FinishUp:;
            }
            catch (Exception cEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Freeze(...) :- " + cEx.ToString();
            }

            return (gpResult);
        }

        /// <summary>
        /// Returns the cached FixedPage, or loads one from the XmlDocument pair, else from the
        /// stream, building the stream from the XAML text when only the text exists. The load runs
        /// on the calling thread, so that thread owns the result.
        /// </summary>
        public GPResult GetFixedPage(out FixedPage fixedPage)
        {
            GPResult gpResult = new GPResult();
            fixedPage = null;
            try
            {
                lock (_LockObject)
                {
                    if (null == _fixedPage)
                    {
                        if (null != _gpFPFixedPage && null != _xmlDocument)
                        {
                            using (MemoryStream dataStream = new MemoryStream())
                            {
                                _xmlDocument.Save(dataStream);
                                dataStream.Seek(0, SeekOrigin.Begin);

                                // The pair is saved and parsed through a temporary stream;
                                // _dataStream is not filled from it.
                                _fixedPage = XamlReader.Load(XmlReader.Create(dataStream)) as FixedPage;
                            }
                        }
                        else
                        {
                            // The stream created here stays cached, so the text and byte forms
                            // then coexist.
                            if (null == _dataStream && !string.IsNullOrEmpty(_strFixedPageXAML))
                            {
                                _dataStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(_strFixedPageXAML));
                            }
                            if (null != _dataStream)
                            {
                                _dataStream.Seek(0, SeekOrigin.Begin);

                                // If the markup root is not a FixedPage, the cast yields null and
                                // the call fails with E_FAIL; malformed markup throws and becomes
                                // E_EXCEPTION.
                                _fixedPage = XamlReader.Load(XmlReader.Create(_dataStream)) as FixedPage;
                            }
                        }

                        if (null != _fixedPage)
                        {
                            GPPageUIDStruct gpPageUidStruct;
                            // A decode failure returns before the out value is set, but the loaded
                            // page stays cached, so a later call returns it without decoding
                            // again.
                            if (GPResult.FAILED(gpResult = GPPageDecoderEncoder.DecodePageUid(_fixedPage.Uid, out gpPageUidStruct)))
                            {
                                goto FinishUp;
                            }

                            _bIsPageRemoved = (EPageState.eGPRemovedPage == gpPageUidStruct.PageState);
                            _bIsPageGrayScale = (EPageAppearance.eGPGrayScale == gpPageUidStruct.PageAppearance);
                            _bIsTextRemoved = (0 < gpPageUidStruct.RemovedText);
                            _bIsImagesRemoved = (0 < gpPageUidStruct.RemovedImages);
                            _bIsGraphicsRemoved = (0 < gpPageUidStruct.RemovedGraphics);

                            _dFixedPageWidth = _fixedPage.Width;
                            _dFixedPageHeight = _fixedPage.Height;
                        }
                    }
                    fixedPage = _fixedPage;
                }

                if (null == fixedPage)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Invalid FixedPage object.";
                    goto FinishUp;
                }

                gpResult.ErrorCode = GPResult.S_OK;
            FinishUp:;
            }
            catch (Exception cEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetFixedPage(...) :- " + cEx.ToString();
            }

            return (gpResult);
        }

        /// <summary>
        /// Adopts the caller's FixedPage as the only content, disposes the GPFP objects and the
        /// stream, and decodes the flags and size from it. The page then belongs to the thread that
        /// created that FixedPage.
        /// </summary>
        private GPResult SetFixedPage(FixedPage fixedPage)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (null == fixedPage)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid FixedPage object.";
                    goto FinishUp;
                }

                lock (_LockObject)
                {
                    _fixedPage = fixedPage;

                    if (null != _dataStream)
                    {
                        _dataStream.Close();
                        _dataStream = null;
                    }

                    if (null != _gpFPFixedPage)
                    {
                        _gpFPFixedPage.Dispose();
                        _gpFPFixedPage = null;
                    }
                    if (null != _gpFPXamlParser)
                    {
                        _gpFPXamlParser.Dispose();
                        _gpFPXamlParser = null;
                    }
                    _xmlDocument = null;

                    _strFixedPageXAML = string.Empty;

                    GPPageUIDStruct gpPageUidStruct;
                    if (GPResult.FAILED(gpResult = GPPageDecoderEncoder.DecodePageUid(_fixedPage.Uid, out gpPageUidStruct)))
                    {
                        goto FinishUp;
                    }

                    _bIsPageRemoved = (EPageState.eGPRemovedPage == gpPageUidStruct.PageState);
                    _bIsPageGrayScale = (EPageAppearance.eGPGrayScale == gpPageUidStruct.PageAppearance);
                    _bIsTextRemoved = (0 < gpPageUidStruct.RemovedText);
                    _bIsImagesRemoved = (0 < gpPageUidStruct.RemovedImages);
                    _bIsGraphicsRemoved = (0 < gpPageUidStruct.RemovedGraphics);

                    _dFixedPageWidth = _fixedPage.Width;
                    _dFixedPageHeight = _fixedPage.Height;
                }

                gpResult.ErrorCode = GPResult.S_OK;
            FinishUp:;
            }
            catch (Exception cEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetFixedPage(...) :- " + cEx.ToString();
            }

            return (gpResult);
        }

        /// <summary>
        /// Returns the cached text or builds it from the XmlDocument pair, else from the stream.
        /// When no stream exists, the FixedPage is first serialized into a new cached stream. The
        /// built text is cached.
        /// </summary>
        public GPResult GetFixedPageXAML(out string strFixedPageXAML)
        {
            GPResult gpResult = new GPResult();
            strFixedPageXAML = string.Empty;
            try
            {
                lock (_LockObject)
                {
                    // An existing string is returned as it is, without looking at the other forms.
                    if (string.IsNullOrEmpty(_strFixedPageXAML))
                    {
                        if (null != _gpFPFixedPage && null != _xmlDocument)
                        {
                            using (MemoryStream dataStream = new MemoryStream())
                            {
                                _xmlDocument.Save(dataStream);
                                byte[] bytes = dataStream.ToArray();
                                // The saved bytes are decoded as UTF-8 to become the cached
                                // string.
                                _strFixedPageXAML = System.Text.Encoding.UTF8.GetString(bytes);
                            }
                        }
                        else
                        {
                            if (null == _dataStream && null != _fixedPage)
                            {
                                _dataStream = new MemoryStream();
                                XamlWriter.Save(_fixedPage, _dataStream);
                            }
                            if (null != _dataStream)
                            {
                                byte[] bytes = _dataStream.ToArray();
                                _strFixedPageXAML = System.Text.Encoding.UTF8.GetString(bytes);
                            }
                        }
                    }
                    strFixedPageXAML = _strFixedPageXAML;
                }

                // Empty text means no form held content; the message names the page path.
                if (string.IsNullOrEmpty(strFixedPageXAML))
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Invalid GetFixedPage(" + _strPagePath + ") XAML String.";
                    goto FinishUp;
                }

                gpResult.ErrorCode = GPResult.S_OK;
            FinishUp:;
            }
            catch (Exception cEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetFixedPageXAML(...) :- " + cEx.ToString();
            }

            return (gpResult);
        }

        /// <summary>
        /// Replaces the page with the given markup text without parsing it. Other forms are
        /// disposed, and the size resets to the defaults while the flags keep their earlier values,
        /// until Refresh or GetFixedPage parses the text.
        /// </summary>
        public GPResult SetFixedPageXAML(string strFixedPageXAML)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (string.IsNullOrEmpty(strFixedPageXAML))
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid SetFixedPage(" + _strPagePath + ") XAML String.";
                    goto FinishUp;
                }

                lock (_LockObject)
                {
                    _strFixedPageXAML = strFixedPageXAML;

                    if (null != _dataStream)
                    {
                        _dataStream.Close();
                        _dataStream = null;
                    }

                    if (null != _gpFPFixedPage)
                    {
                        _gpFPFixedPage.Dispose();
                        _gpFPFixedPage = null;
                    }
                    if (null != _gpFPXamlParser)
                    {
                        _gpFPXamlParser.Dispose();
                        _gpFPXamlParser = null;
                    }
                    _xmlDocument = null;

                    _fixedPage = null;
                    _dFixedPageWidth = DefaultPaperWidth;
                    _dFixedPageHeight = DefaultPaperHeight;
                }

                gpResult.ErrorCode = GPResult.S_OK;
            FinishUp:;
            }
            catch (Exception cEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetFixedPageXAML(...) :- " + cEx.ToString();
            }

            return (gpResult);
        }
        #endregion Public methods GPResult Has Side-Effects

        public string PageRemovedDescription
        {
            get
            {
                return (_strPageRemoved);
            }
            set
            {
                _strPageRemoved = value;
            }
        }
        /// <summary>
        /// True when no FixedPage is loaded; otherwise it reports whether the calling thread owns
        /// the FixedPage's Dispatcher.
        /// </summary>
        public bool IsAccessible
        {
            get
            {
                bool bIsAccessible = true;
                if (null != _fixedPage)
                {
                    bIsAccessible = _fixedPage.CheckAccess();
                }
                return (bIsAccessible);
            }
        }
        public bool IsPageRemoved
        {
            get
            {
                return (_bIsPageRemoved);
            }
        }
        public bool IsPageGrayScale
        {
            get
            {
                return (_bIsPageGrayScale);
            }
        }
        public bool IsPhysicalPage
        {
            get
            {
                return (_bIsPhysicalPage);
            }
            set
            {
                _bIsPhysicalPage = value;
            }
        }
        public bool IsTextRemoved
        {
            get
            {
                return (_bIsTextRemoved);
            }
        }
        public bool IsImagesRemoved
        {
            get
            {
                return (_bIsImagesRemoved);
            }
        }
        public bool IsGraphicsRemoved
        {
            get
            {
                return (_bIsGraphicsRemoved);
            }
        }
        /// <summary>
        /// Returns the cached value only. Reading it never parses the page, so it can differ from
        /// content set through SetFixedPageXAML or CopyFrom.
        /// </summary>
        public double Width
        {
            get
            {
                return (_dFixedPageWidth);
            }
        }
        public double Height
        {
            get
            {
                return (_dFixedPageHeight);
            }
        }

        #region Public methods GPResult Has Side-Effects

        /// <summary>
        /// Returns the cached wrapper or builds one. It is an empty page of the current size when
        /// no content exists; otherwise the XmlDocument is loaded from the stream. The returned
        /// instance is the one this page holds and disposes, not a copy, and the flags and size are
        /// not updated here.
        /// </summary>
        public GPResult GetGPFPFixedPage(out GPFPFixedPage gpFPFixedPage)
        {
            GPResult gpResult = new GPResult();
            gpFPFixedPage = null;
            try
            {
                lock (_LockObject)
                {
                    if (null == _gpFPFixedPage)
                    {
                        // This happens after Dispose, for example, which clears every form but
                        // keeps the last width and height.
                        if (null == _dataStream && null == _fixedPage && string.IsNullOrEmpty(_strFixedPageXAML))
                        {
                            _xmlDocument = new XmlDocument();
                            _xmlDocument.LoadXml(
                                                 string.Format(CultureInfo.InvariantCulture,
                                                               EmptyFixedPageContentFormatter,
                                                               _dFixedPageWidth,
                                                               _dFixedPageHeight)
                                                );

                            _gpFPXamlParser = new MIREVO.GPFPXamlParser();
                            _gpFPXamlParser.PagePath = _strPagePath;
                            // The wrapper is built over the document's first child, which is the
                            // FixedPage root element of the template here.
                            _gpFPFixedPage = new MIREVO.GPFPFixedPage(_xmlDocument.FirstChild, _gpFPXamlParser);
                        }
                        else
                        {
                            if (GPResult.FAILED(gpResult = ReFetchDataStream()))
                            {
                                goto FinishUp;
                            }

                            _dataStream.Seek(0, SeekOrigin.Begin);
                            // A null resolver keeps the load from fetching external entities or
                            // DTDs referenced by the markup; this also replaces any XmlDocument
                            // left by the constructor.
                            _xmlDocument = new XmlDocument() { XmlResolver = null };
                            _xmlDocument.Load(_dataStream);

                            _gpFPXamlParser = new MIREVO.GPFPXamlParser();
                            _gpFPXamlParser.PagePath = _strPagePath;
                            _gpFPFixedPage = new MIREVO.GPFPFixedPage(_xmlDocument.FirstChild, _gpFPXamlParser);
                        }
                    }
                    gpFPFixedPage = _gpFPFixedPage;
                }

                gpResult.ErrorCode = GPResult.S_OK;
            FinishUp:;
            }
            catch (Exception cEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetGPFPFixedPage(...) :- " + cEx.ToString();
            }

            return (gpResult);
        }

        /// <summary>
        /// Adopts the caller's instance and drops the stream, XAML string and FixedPage object, so
        /// GetFixedPage builds the page again from this instance. The XmlDocument and parser are
        /// kept. Other members treat this instance as the content only while _xmlDocument is
        /// non-null. A null argument returns E_FAIL.
        /// </summary>
        public GPResult SetGPFPFixedPage(GPFPFixedPage gpFPFixedPage)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (null == gpFPFixedPage)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Invalid GPFPFixedPage object.";
                    goto FinishUp;
                }

                lock (_LockObject)
                {
                    _gpFPFixedPage = gpFPFixedPage;

                    if (null != _dataStream)
                    {
                        _dataStream.Close();
                        _dataStream = null;
                    }

                    _strFixedPageXAML = string.Empty;
                    _fixedPage = null;

                    GPPageUIDStruct gpPageUidStruct;
                    // The flags and size come from the adopted instance's Uid and its
                    // FixedPageWidth and FixedPageHeight.
                    if (GPResult.FAILED(gpResult = GPPageDecoderEncoder.DecodePageUid(_gpFPFixedPage.Uid, out gpPageUidStruct)))
                    {
                        goto FinishUp;
                    }

                    _bIsPageRemoved = (EPageState.eGPRemovedPage == gpPageUidStruct.PageState);
                    _bIsPageGrayScale = (EPageAppearance.eGPGrayScale == gpPageUidStruct.PageAppearance);
                    _bIsTextRemoved = (0 < gpPageUidStruct.RemovedText);
                    _bIsImagesRemoved = (0 < gpPageUidStruct.RemovedImages);
                    _bIsGraphicsRemoved = (0 < gpPageUidStruct.RemovedGraphics);

                    _dFixedPageWidth = _gpFPFixedPage.FixedPageWidth;
                    _dFixedPageHeight = _gpFPFixedPage.FixedPageHeight;
                }

                gpResult.ErrorCode = GPResult.S_OK;
            FinishUp:;
            }
            catch (Exception cEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetGPFPFixedPage(...) :- " + cEx.ToString();
            }

            return (gpResult);
        }

        #endregion Public methods GPResult Has Side-Effects

        #endregion Public methods

        #region Public IDisposable Methods

        // Protected implementation of Dispose pattern. 
        protected virtual void Dispose(bool disposing)
        {
            // Only the explicit path releases resources; a false argument does nothing. Size,
            // flags, description and path survive, so a disposed page still answers Width, Height
            // and the flag properties.
            if (disposing)
            {
                lock (_LockObject)
                {
                    if (null != _dataStream)
                    {
                        _dataStream.Close();
                        _dataStream = null;
                    }

                    if (null != _gpFPFixedPage)
                    {
                        _gpFPFixedPage.Dispose();
                        _gpFPFixedPage = null;
                    }
                    if (null != _gpFPXamlParser)
                    {
                        _gpFPXamlParser.Dispose();
                        _gpFPXamlParser = null;
                    }
                    _xmlDocument = null;

                    _fixedPage = null;

                    _strFixedPageXAML = string.Empty;
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed because the cleanup above has already run.
            GC.SuppressFinalize(this);
        }

        #endregion Public IDisposable Methods
    }
}
