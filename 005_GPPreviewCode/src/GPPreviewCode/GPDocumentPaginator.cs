/*
 * Presents pages of an IGPXPSDocumentData to WPF as a DocumentPaginator, so a viewer or printer
 * can read them. Init must run first to store the document that GetPage reads from. The page count
 * only grows through AddPage, and AddPage and UpdatePage raise PagesChanged so the consumer asks
 * for those pages again. GetPage turns the 0-based WPF index into the 1-based index the document
 * uses, lays out the returned fixed page and wraps it in a DocumentPage.
 */
using System;
using MIREVO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;

namespace GPPreviewCode
{
    class GPDocumentPaginator : DocumentPaginator
    {
        /// <summary>
        /// Stored and returned by PageSize only. GetPage sizes each page from its own fixed page,
        /// not from this value.
        /// </summary>
        private Size _docPageSize = new Size();

        private IGPXPSDocumentData _igpXPSDocument = null;
        /// <summary>
        /// Number of pages announced so far. Only AddPage raises it, and PageCount reports it.
        /// </summary>
        private UInt32 _unPageCount = 0;

        /// <summary>
        /// A null argument returns E_INVALIDARG and keeps the current document.
        /// </summary>
        public GPResult Init(IGPXPSDocumentData igpXPSDocument)
        {
            GPResult gpResult = new GPResult();

            try
            {
                if (igpXPSDocument == null)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid IGPXPSDocument";
                }
                else
                {
                    _igpXPSDocument = igpXPSDocument;
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Init(...) :- " + exp.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Each call announces one new page at the 0-based index count minus one. For example, the
        /// third call raises PagesChanged(2, 1).
        /// </summary>
        public GPResult AddPage()
        {
            GPResult gpResult = new GPResult();

            try
            {
                //
                // Increment page count
                //

                _unPageCount++;

                //
                // Raise page event
                //

                OnPagesChanged(new PagesChangedEventArgs((int)_unPageCount - 1, 1));
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "AddPage(...) :- " + exp.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Takes a 1-based page number, so page 3 raises a change for the 0-based WPF index 2.
        /// </summary>
        public GPResult UpdatePage(UInt32 unPageIndex)
        {
            GPResult gpResult = new GPResult();

            try
            {
                //
                // Raise page event
                //

                OnPagesChanged(new PagesChangedEventArgs((int)unPageIndex - 1, 1));
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "UpdatePage(...) :- " + exp.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// The outcome of every call is stored in App.GPReportError, because the return value is
        /// only the page. If Init was not called, the null document throws and the call ends as
        /// E_EXCEPTION with a null page.
        /// </summary>
        public override DocumentPage GetPage(int nPageIndex)
        {
            GPResult gpResult = new GPResult();
            DocumentPage dPageRes = null;

            try
            {
                UInt32 unMissingCount = 0;
                IGPFixedPage igpFixedPage = null;

                gpResult = _igpXPSDocument.GetPage((UInt32)(nPageIndex + 1), out igpFixedPage, out unMissingCount);
                // A page the document cannot yet supply counts as a success and gives
                // DocumentPage.Missing, so the viewer can ask for it again later.
                if (igpFixedPage == null)
                {
                    dPageRes = DocumentPage.Missing;
                    gpResult.ErrorCode = GPResult.S_OK;
                }
                else
                {
                    System.Windows.Documents.FixedPage uiFixedPage = null;

                    using (igpFixedPage)
                    {
                        // A failed Freeze or GetFixedPage jumps past page building, which leaves
                        // dPageRes null and keeps the failing result.
                        if (GPResult.FAILED(gpResult = igpFixedPage.Freeze()))
                            goto LReturnError;

                        //
                        // Get the WPF FixedPage
                        //

                        if (GPResult.FAILED(gpResult = igpFixedPage.GetFixedPage(out uiFixedPage)))
                            goto LReturnError;
                    }

                    // The page is measured and arranged at its own width and height, so its visual
                    // is laid out before being handed over.
                    var sizeUI = new Size(uiFixedPage.Width, uiFixedPage.Height);
                    uiFixedPage.Measure(sizeUI);
                    uiFixedPage.Arrange(new Rect(new Point(), sizeUI));
                    uiFixedPage.UpdateLayout();

                    ContainerVisual cVisual = new ContainerVisual();
                    cVisual.Children.Add(uiFixedPage);
                    // The bleed box and content box are left as empty rectangles.
                    dPageRes = new DocumentPage(cVisual, sizeUI, new Rect(), new Rect());
                    gpResult.ErrorCode = GPResult.S_OK;
                }

            LReturnError:
                {
                }
            }
            catch (Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetPage(...) :- " + exp.ToString();
            }

            App.GPReportError = gpResult;
            return dPageRes;
        }

        public override bool IsPageCountValid
        {
            // Always reported as valid, even while pages are still being added.
            get { return true; }
        }

        public override int PageCount
        {
            get { return (int)_unPageCount; }
        }

        public override Size PageSize
        {
            get { return _docPageSize; }
            set { _docPageSize = value; }
        }

        public override IDocumentPaginatorSource Source
        {
            get { return null; }
        }
    }
}
