/*
 * Serves the parts of an XPS print document one call at a time: first the fixed document sequence,
 * then each fixed document followed by its pages. Parts written back are passed on to a print
 * helper. Before a part is returned, the helper resolves its print ticket at job, document or page
 * scope, and that ticket is stored on the part. An optional list of page numbers, counted from 1
 * across all documents, limits which pages are served. Init must run first; GetParts keeps its
 * position in the index fields between calls, and the color and grayscale page counts are filled
 * lazily on first read.
 */
using System;
using System.Collections.Generic;
using System.Printing;
using MIREVO;

namespace GPPreviewCode
{
	class GPPrintQueueReaderWriter : IGPQueueReader, IGPQueueWriter, IGPPrintQueueRWExt
	{
		private GPXPSPrintDocument _xpsDoc;
		private IGPPrintHelper _igpPrintHelper;
		private bool _bInitFlag = false;
		/// <summary>
		/// Index of the next page to consider within the current fixed document; it is reset to 0
		/// when moving on to the next document.
		/// </summary>
		private int _nPageIndex = 0;
		/// <summary>
		/// Index of the current fixed document; -1 means the sequence part has not been returned
		/// yet.
		/// </summary>
		private int _nDocRefIndex = -1;
		private int _nOldDocRefIndex = -1; //Document(relative to Schema) Part
		/// <summary>
		/// Requested page numbers, sorted ascending. GetParts removes each entry once its page is
		/// served, so the list shrinks over the run.
		/// </summary>
		private List<UInt32> _printSelectedPages = null;
		private bool _bPrintSelectedPages = false;
		/// <summary>
		/// Pages passed over so far across all documents. It is incremented before the comparison,
		/// so the first page counts as 1.
		/// </summary>
		UInt32 _unTotalPageIndex = 0;
		private int _nTotalColorPageCount = 0;
		private int _nTotalBWPageCount = 0;

        #region ComputeTotalPageCount
        /// <summary>
        /// Adds one to the grayscale count for each page that is grayscale or belongs to a
        /// non-color job, and one to the color count otherwise. It adds to the existing counts, so
        /// it relies on the properties calling it only while both counts are zero.
        /// </summary>
        private GPResult ComputeTotalPageCount()
        {
            GPResult gpResult = new GPResult(String.Empty, GPResult.S_OK);
            try
            {
                if (_xpsDoc != null)
                {
                    GPXPSPrintDocumentFDS gpXPSFDS = null;
                    if (!GPResult.FAILED(_xpsDoc.GetFDS(null, out gpXPSFDS)))
                    {
                        foreach (GPXPSPrintDocumentFD fd in gpXPSFDS.Children)
                        {
                            foreach (IGPFixedPage page in fd.Children)
                            {
                                if (page.IsPageGrayScale || !_igpPrintHelper.IsColorJob)
                                    _nTotalBWPageCount++;
                                else
                                    _nTotalColorPageCount++;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ComputeTotalPageCount(...) :- " + ex.ToString();
            }
            return gpResult;
        }
        #endregion

		public GPPrintQueueReaderWriter()
		{}

		public int TotalColorPageCount
		{
			get
			{
				// Zero in both counts means not yet computed, so a document with no pages is
				// walked again on each read. A failed count is ignored and zero is returned.
				if (0 == _nTotalColorPageCount && 0 == _nTotalBWPageCount)
					GPResult.FAILED(ComputeTotalPageCount());
				
				return _nTotalColorPageCount;
			}
		}
		public int TotalBWPageCount
		{
			get
			{
				if (0 == _nTotalColorPageCount && 0 == _nTotalBWPageCount)
					GPResult.FAILED(ComputeTotalPageCount());

				return _nTotalBWPageCount;
			}
		}

		/// <summary>
		/// The document and helper are required. The page list may be null or empty, in which case
		/// every page is served.
		/// </summary>
		public GPResult Init(GPXPSPrintDocument xpsDoc, List<UInt32> printSelectedPages, IGPPrintHelper igpPrintHelper)
		{
			GPResult gpResult = new GPResult();
			try
			{
				if (xpsDoc == null || igpPrintHelper == null)
				{
					gpResult.ErrorCode = GPResult.E_INVALIDARG;
					gpResult.ErrorMessage = "Invalid Init(...) parameters";
				}
				else
				{
					_printSelectedPages = printSelectedPages;
					if (null != _printSelectedPages && 0 < _printSelectedPages.Count)
					{
						_bPrintSelectedPages = true;
						// Sorts the caller's own list in place, since the field keeps the same
						// reference, so GetParts can match pages against the first entry; GetParts
						// also empties this same list.
						_printSelectedPages.Sort();
					}
					_xpsDoc = xpsDoc;
					_igpPrintHelper = igpPrintHelper;
					_bInitFlag = true;
					gpResult.ErrorCode = GPResult.S_OK;
				}
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "Init(...) :- " + ex.ToString();
			}
			return gpResult;
		}
		/// <summary>
		/// Each call yields at most one part. The first call returns the sequence; after that, for
		/// each document, the first call returns the document and later calls return its pages in
		/// order. When all documents are done, or the selected pages are used up, it returns a
		/// non-failed result with a null part, which marks the end.
		/// </summary>
		public GPResult GetParts(out IGPXPSData xpsPart)
		{
			GPResult gpResult = new GPResult();
			xpsPart = null;		
			try
			{
				if (!_bInitFlag)
				{
					gpResult.ErrorCode = GPResult.E_FAIL;
					gpResult.ErrorMessage = "Init(...) not called";
				}
				else if (-1 == _nDocRefIndex)
				{
					GPXPSPrintDocumentFDS gpXPSFDS = null;
					if (!GPResult.FAILED(gpResult = _xpsDoc.GetFDS(null, out gpXPSFDS)))
					{
						IGPFixedDocumentSequence igpFDS = gpXPSFDS.RootObject;
						PrintTicket igpFDSPT = null;
                        // The sequence's ticket is resolved at job scope and written back onto the
                        // sequence object itself.
                        if (!GPResult.FAILED(gpResult = _igpPrintHelper.ResolvePrintTicket(((IGPXPSCommon)igpFDS).PartPrintTicket, PrintTicketScope.JobScope, out igpFDSPT)))
						{
							((IGPXPSCommon)igpFDS).PartPrintTicket = igpFDSPT;
							xpsPart = new GPXPSData(GPXPSPartType.eFDS, igpFDS);
							_nDocRefIndex = 0;
							gpResult.ErrorCode = GPResult.S_OK;
						}
					}
				}
				else
				{
					gpResult.ErrorCode = GPResult.S_OK;
					GPXPSPrintDocumentFDS gpXPSFDS = null;
					if (!GPResult.FAILED(gpResult = _xpsDoc.GetFDS(null, out gpXPSFDS)))
					{
						// Loops only to step past a finished document; every other path breaks or
						// returns after at most one part.
						while (gpXPSFDS.Children.Count > _nDocRefIndex)
						{
							GPXPSPrintDocumentFD gpXPSFD = null;
							if (GPResult.FAILED(gpResult = gpXPSFDS.SyncGet(_nDocRefIndex, out gpXPSFD)))
								break;

							// The first visit to a document returns the document part and records
							// its index, so the next call goes on to its pages.
							if (_nOldDocRefIndex != _nDocRefIndex)
							{
								IGPFixedDocument igpFD = gpXPSFD.RootObject;
								PrintTicket igpFDPT = null;
                                if (GPResult.FAILED(gpResult = _igpPrintHelper.ResolvePrintTicket(((IGPXPSCommon)igpFD).PartPrintTicket, PrintTicketScope.DocumentScope, out igpFDPT)))
									break;
								((IGPXPSCommon)igpFD).PartPrintTicket = igpFDPT;
								xpsPart = new GPXPSData(GPXPSPartType.eFD, igpFD);
								_nOldDocRefIndex = _nDocRefIndex;
								gpResult.ErrorCode = GPResult.S_OK;
								break;
							}
							
							// Finds the page to serve. Example: selected pages {2} in a three-page
							// document, starting at page index 0. The first pass counts page 1,
							// which is not 2, and moves to index 1; the second pass counts page 2,
							// removes it and breaks, so index 1 is served. The next call counts
							// page 3, finds the list empty and ends the run.
							while (true)
							{
								if (gpXPSFD.Children.Count <= _nPageIndex)
									break;
								_unTotalPageIndex++;
								if (!_bPrintSelectedPages)
									break;
								// All requested pages have been served; both indices jump past
								// their ends, so later calls skip the loop and return no part.
								if (0 == _printSelectedPages.Count)
								{
									_nPageIndex = gpXPSFD.Children.Count;
									_nDocRefIndex = gpXPSFDS.Children.Count;
									gpResult.ErrorCode = GPResult.S_OK;
									return gpResult;
								}
								if (_unTotalPageIndex == _printSelectedPages[0])
								{
									_printSelectedPages.RemoveAt(0);
									break;
								}
								_nPageIndex++;
							}

							// The page is copied into a new page object, so the resolved ticket is
							// set on the copy rather than on the page taken from the document.
							IGPFixedPage igpFP = new GPFixedPage(816, 1056);
							IGPFixedPage igpIPFP = null;
							if (GPResult.FAILED(gpXPSFD.SyncGet(_nPageIndex, out igpIPFP)))
								break;

							// A null page at an index equal to the page count marks the end of
							// this document. Any other null page ends the call with no part.
							if (null == igpIPFP)
							{
								if (gpXPSFD.Children.Count != _nPageIndex)
									break;
								_nPageIndex = 0;
								_nDocRefIndex++;
								// Go on in this call to the next document start, so the caller
								// gets no call without a part between the last page and it.
								continue;
							}
							else
							{
								if (GPResult.FAILED(gpResult = igpFP.CopyFrom(igpIPFP)))
									break;

								PrintTicket igpFPPT = null;
								if (GPResult.FAILED(gpResult = _igpPrintHelper.ResolvePrintTicket(((IGPXPSCommon)igpFP).PartPrintTicket, PrintTicketScope.PageScope, out igpFPPT)))
									break;
								((IGPXPSCommon)igpFP).PartPrintTicket = igpFPPT;
								// Advances past the served page so the next call starts from the
								// following one.
								xpsPart = new GPXPSData(GPXPSPartType.eFP, igpFP);
								_nPageIndex++;
								gpResult.ErrorCode = GPResult.S_OK;
								break;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "GetParts(...) :- " + ex.ToString();
			}
			return gpResult;
		}
		/// <summary>
		/// Each Send method only checks that Init has run, then passes the part to the helper's
		/// matching print method and returns the helper's result as it is.
		/// </summary>
		public GPResult SendFDS(IGPFixedDocumentSequence fixedDocumentSequence)
		{
			GPResult gpResult = new GPResult();
			try
			{
				if (!_bInitFlag)
				{
					gpResult.ErrorCode = GPResult.E_FAIL;
					gpResult.ErrorMessage = "Init(...) not called";
				}
				else
				{
					gpResult = _igpPrintHelper.PrintFDS(fixedDocumentSequence);
				}
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "SendFDS(...) :- " + ex.ToString();
			}
			return gpResult;
		}
		public GPResult SendFD(IGPFixedDocument fixedDocument)
		{
			GPResult gpResult = new GPResult();
			try
			{
				if (!_bInitFlag)
				{
					gpResult.ErrorCode = GPResult.E_FAIL;
					gpResult.ErrorMessage = "Init(...) not called";
				}
				else
				{
					gpResult = _igpPrintHelper.PrintFD(fixedDocument);
				}
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "SendFD(...) :- " + ex.ToString();
			}
			return gpResult;
		}
		public GPResult SendFP(IGPFixedPage fixedPage)
		{
			GPResult gpResult = new GPResult();
			try
			{
				if (!_bInitFlag)
				{
					gpResult.ErrorCode = GPResult.E_FAIL;
					gpResult.ErrorMessage = "Init(...) not called";
				}
				else
				{
					gpResult = _igpPrintHelper.PrintFP(fixedPage);
				}
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "SendFP(...) :- " + ex.ToString();
			}
			return gpResult;
		}
	}
}
