using System;
using System.Collections.Generic;
using System.Linq;
using MIREVO;
using GPUTIL;

namespace TalriVo
{
  /// <summary>
  /// The filter that marks pages holding only images as removed
  /// </summary>
  internal class GPOnlyImagesFilter : IGPPipelineFilter, IGPEscape
  {
    #region Member Variables
    /// <summary>
    /// The bool proerty which decides the shut down of the Filter.
    /// Once it is set to true, no more streaming happens.
    /// </summary>
    private bool _bShutdownFilter;

    /// <summary>
    /// The filter Q reader
    /// </summary>
    private IGPQueueReader _igpQueueReader;

    /// <summary>
    /// The filter Q writer
    /// </summary>
    private IGPQueueWriter _igpQueueWriter;

    /// <summary>
    /// The interface to communicator
    /// </summary>
    private IGPPipelineCommunicator _igpFilterCommunicator;

    /// <summary>
    /// Filter Enabled for Processing.
    /// </summary>
    private bool _bIsFilterEnabled;

    #endregion Member Variables

    #region Private Methods

    /// <summary>
    /// Reads the devmode to decide whether the filter is enabled, then passes the fixed document 
    /// sequence on to the next filter in the pipeline.
    /// </summary>
    /// <param name="igpFDS">The Metro fixed document sequence</param>
    /// <returns>Success or Failure status</returns>
    private GPResult ProcessFDS(IGPFixedDocumentSequence igpFDS)
    {
      GPResult gpResult = new GPResult();

      try
      {
        GPDevmode gpDevmode = (GPDevmode)((Dictionary<string, object>)_igpFilterCommunicator.PropertyBag)["GP DEVMODE PROPERTY"];
        // The flag is set only when the value is exactly 1 and is never reset here, so once a
        // sequence enables the filter it stays enabled for the rest of the run.
        if (1 == gpDevmode.Devmode.RulesProfile.RulesDev.bPagesOnlyImages)
        {
          _bIsFilterEnabled = true;
        }
       
        // The devmode must be read before any page arrives, because ProcessFP checks
        // _bIsFilterEnabled for every page that follows this sequence.
        gpResult = _igpQueueWriter.SendFDS(igpFDS);
      }
      catch (Exception ex)
      {
        gpResult.ErrorCode = GPResult.E_EXCEPTION;
        gpResult.ErrorMessage = "ProcessFDS(...) :- " + ex.ToString();
      }

      return gpResult;
    }

    /// <summary>
    /// The FD handler must primarily start with a call to GpSendFD() to pass the fixed document on to 
    /// the next filter in the pipeline. With SendFD(), this filter gives the responsibility for the 
    /// fixed document to a different filter that is in the next stage of the pipeline.
    /// </summary>
    /// <param name="igpFD">The Metro fixed document</param>
    /// <returns>Success or Failure status</returns>
    private GPResult ProcessFD(IGPFixedDocument igpFD)
    {
      GPResult gpResult = new GPResult();

      try
      {
        gpResult = _igpQueueWriter.SendFD(igpFD);
      }
      catch (Exception ex)
      {
        gpResult.ErrorCode = GPResult.E_EXCEPTION;
        gpResult.ErrorMessage = "ProcessFD(...) :- " + ex.ToString();
      }

      return gpResult;
    }

    /// <summary>
    /// Marks the fixed page as removed when it holds only images, then passes it on to the 
    /// next filter in the pipeline with SendFP().
    /// </summary>
    /// <param name="igpFP">The Metro fixed page</param>
    /// <returns>Success or Failure status</returns>
    private GPResult ProcessFP( IGPFixedPage igpFP)
    {
      GPResult gpResult = new GPResult();

      try
      {
        // When the filter is off, pages pass through untouched, without the IGPFixedPageExt cast
        // or any write-back.
        if (true == _bIsFilterEnabled)
        {
          GPFPFixedPage fixedPageElement;
          IGPFixedPageExt igpfpExt = igpFP as IGPFixedPageExt;
          if (null == igpfpExt)
          {
            gpResult.ErrorCode = GPResult.E_FAIL;
            gpResult.ErrorMessage = "GPPrintOnlyText: ProcessFP :- igfp is not of type IGPFPExt";
            return gpResult;
          }

          gpResult = igpfpExt.GetGPFPFixedPage(out fixedPageElement);
          if (GPResult.FAILED(gpResult))
          {
            return gpResult;
          }

          // Page is already modified by Page or Word filter 
          if (false == fixedPageElement.Uid.StartsWith("GPRM_", StringComparison.OrdinalIgnoreCase))
          {
            // Starts as true so that a page with no non-white path that is not removed counts as a
            // mismatch; only an image-filled non-white path sets it to false and lets the page be
            // removed.
            bool isMisMatch = true;
            // The result of the scan is replaced by the decode and encode results further down, so
            // a failed scan still leaves the page unremoved when isMisMatch stayed true.
            gpResult = MarkImagePage(fixedPageElement, ref isMisMatch);
            // False here means the scan found at least one non-white image path and then reached
            // the end without meeting live text or a non-image fill. A page holding only removed
            // glyphs and image paths is therefore removed. A failed scan never removes the page.
            if (false == isMisMatch && false == GPResult.FAILED(gpResult))
            {
              GPPageUIDStruct gpPageUIDStruct;
              gpResult = GPPageDecoderEncoder.DecodePageUid(fixedPageElement.Uid, out gpPageUIDStruct);
              if (GPResult.FAILED(gpResult))
              {
                return gpResult;
              }
              // Only the page state changes; the rest of the decoded UID fields are written back
              // unchanged through EncodePageUid.
              gpPageUIDStruct.PageState = EPageState.eGPRemovedPage;
              string szPageUid;
              gpResult = GPPageDecoderEncoder.EncodePageUid(gpPageUIDStruct, out szPageUid);
              if (GPResult.FAILED(gpResult))
              {
                return gpResult;
              }
              fixedPageElement.Uid = szPageUid;

              // The description is set only on pages this filter removed, so the preview can tell
              // why the page is missing.
              igpFP.PageRemovedDescription = Properties.Resources.IDS_ONLYIMAGESFILTER_REMOVED_DESCRIPTION;
            }

          }

          // The page element is written back even when nothing was changed, so every enabled page
          // goes through SetGPFPFixedPage before it is sent on.
          gpResult = igpfpExt.SetGPFPFixedPage(fixedPageElement);
          if (GPResult.FAILED(gpResult))
          {
            return gpResult;
          }
        }

        gpResult = _igpQueueWriter.SendFP(igpFP);
      }
      catch (Exception ex)
      {
        gpResult.ErrorCode = GPResult.E_EXCEPTION;
        gpResult.ErrorMessage = "ProcessFP(...) :- " + ex.ToString();
      }

      return gpResult;
    }

    /// <summary>
    /// Called when the filter has finished processing
    /// </summary>
    /// <param name="gpFilterResult">The result of the filter's processing</param>
    /// <returns>Success or Failure status</returns>
    private static GPResult FilterFinished(GPResult gpFilterResult)
    {
      GPResult gpResult = new GPResult();

      try
      {
        gpResult.ErrorCode = GPResult.S_OK;
      }
      catch (Exception ex)
      {
        gpResult.ErrorCode = GPResult.E_EXCEPTION;
        gpResult.ErrorMessage = "FilterFinished(...) :- " + ex.ToString();
      }

      return gpResult;
    }

    /// <summary>
    /// Walks the top-level elements of the page and sets isMisMatch to true on the first live glyph
    /// or non-white path without an image brush. Nested canvases are searched by the overload below
    /// and share the same flag.
    /// </summary>
    private GPResult MarkImagePage(GPFPFixedPage fixedPageElement, ref bool isMisMatch)
    {
      GPResult gpResult = new GPResult();
      try
      {
        gpResult.ErrorCode = GPResult.S_FALSE;
        IGPFPIterator iIter;
        gpResult = fixedPageElement.GetIterartor(out iIter);
        if (!GPResult.FAILED(gpResult))
        {
          while (true)
          {
            GPFPElement element;
            gpResult = iIter.GetNextElement(out element);
            // A null element marks the end of the page, so the loop ends with gpResult still
            // successful.
            if (GPResult.FAILED(gpResult) || null == element)
            {
              break;
            }

            if (GPFPElementType.GPFPCanvas == element.GetElementType())
            {
              gpResult = MarkImagePage((GPFPCanvasElement)element, ref isMisMatch);
              if (true == GPResult.FAILED(gpResult))
              {
                break;
              }

              // A mismatch inside a nested canvas ends the scan of the page at once; later
              // elements cannot undo it.
              if (true == isMisMatch)
              {
                break;
              }
              continue;
            }

            if (GPFPElementType.GPFPGlyph == element.GetElementType())
            {
              // Glyphs whose UID has the removed prefix were taken out by an earlier filter and do
              // not count as text.
              if (true == element.Uid.StartsWith("GPRM_", StringComparison.OrdinalIgnoreCase))
              {
                continue;
              }

              isMisMatch = true;
              break;
            }

            if (GPFPElementType.GPFPPath == element.GetElementType())
            {
              GPElementUidStruct eUid;

              // A path UID that cannot be decoded stops the scan and makes the result a failure,
              // leaving isMisMatch as it was.
              gpResult = GPElementDecoderEncoder.DecodeElementUid(element.Uid, out eUid);
              if (GPResult.FAILED(gpResult))
              {
                break;
              }

              // Removed paths and white paths are skipped, so they neither confirm nor block an
              // image-only page.
              if (EElementState.eGPRemovedElement != eUid.ElementState)
              {
                if (true == eUid.IsNonWhiteElement)
                {
                  GPFPPathElement pathElement = (GPFPPathElement)element;
                  GPFPProperties fpProperties = null;
                  pathElement.GetProperties(out fpProperties);

                  GPFPPathProperties fpPathProperties = fpProperties as GPFPPathProperties;

                  GPFPFill fpFill = null;
                  // fpPathProperties is null when the properties are not path properties, and this
                  // call then throws; the catch below turns that into E_EXCEPTION.
                  fpPathProperties.GetFill(out fpFill);

                  IGPFPBrush brush = null;
                  if (null != fpFill)
                  {
                    fpFill.GetBrush(false, out brush);
                  }

                  // A path with no fill counts as a mismatch, the same as a solid or gradient
                  // brush.
                  if (brush as GPFPImageBrush == null)
                  {
                    isMisMatch = true;
                    break;
                  }

                  // Any later image path sets this to false again, but a later mismatch breaks the
                  // loop before it can be cleared.
                  isMisMatch = false;
                }
              }
            }
          }

          // The status of the last step is turned into S_OK so that the caller sees success after
          // a normal end of elements.
          if (!GPResult.FAILED(gpResult))
          {
            gpResult.ErrorCode = GPResult.S_OK;
          }
        }
      }
      catch (Exception ex)
      {
        gpResult.ErrorCode = GPResult.E_EXCEPTION;
        gpResult.ErrorMessage = "GPOnlyImageFilter_MarkImagePage" + ex.ToString();
      }

      return gpResult;
    }

    /// <summary>
    /// Same rules as the page overload, applied to the children of a canvas. It recurses for
    /// canvases nested inside canvases, and any mismatch is passed up through the shared flag.
    /// </summary>
    private GPResult MarkImagePage(GPFPCanvasElement canvasElement, ref bool isMisMatch)
    {
      GPResult gpResult = new GPResult();
      try
      {
        gpResult.ErrorCode = GPResult.S_FALSE;
        IGPFPIterator iIter;
        gpResult = canvasElement.GetIterartor(out iIter);
        if (!GPResult.FAILED(gpResult))
        {
          while (true)
          {
            GPFPElement element;
            gpResult = iIter.GetNextElement(out element);
            if (GPResult.FAILED(gpResult) || null == element)
            {
              break;
            }

            if (GPFPElementType.GPFPCanvas == element.GetElementType())
            {
              gpResult = MarkImagePage((GPFPCanvasElement)element, ref isMisMatch);
              if (true == GPResult.FAILED(gpResult))
              {
                break;
              }

              if (true == isMisMatch)
              {
                break;
              }
              continue;
            }

            if (GPFPElementType.GPFPGlyph == element.GetElementType())
            {
              if (true == element.Uid.StartsWith("GPRM_", StringComparison.OrdinalIgnoreCase))
              {
                continue;
              }

              isMisMatch = true;
              break;
            }

            if (GPFPElementType.GPFPPath == element.GetElementType())
            {
              GPElementUidStruct eUid;

              gpResult = GPElementDecoderEncoder.DecodeElementUid(element.Uid, out eUid);
              if (GPResult.FAILED(gpResult))
              {
                break;
              }

              if (EElementState.eGPRemovedElement != eUid.ElementState)
              {
                if (true == eUid.IsNonWhiteElement)
                {
                  GPFPPathElement pathElement = (GPFPPathElement)element;
                  GPFPProperties fpProperties = null;
                  pathElement.GetProperties(out fpProperties);

                  GPFPPathProperties fpPathProperties = fpProperties as GPFPPathProperties;

                  GPFPFill fpFill = null;
                  fpPathProperties.GetFill(out fpFill);
                  IGPFPBrush brush = null;
                  if (null != fpFill)
                  {
                    fpFill.GetBrush(false, out brush);
                  }

                  if (brush as GPFPImageBrush == null)
                  {
                    isMisMatch = true;
                    break;
                  }

                  isMisMatch = false;
                }
              }
            }
          }

          if (!GPResult.FAILED(gpResult))
          {
            gpResult.ErrorCode = GPResult.S_OK;
          }
        }
      }
      catch (Exception ex)
      {
        gpResult.ErrorCode = GPResult.E_EXCEPTION;
        gpResult.ErrorMessage = "GPOnlyImageFilter_MarkImagePage" + ex.ToString();
      }

      return gpResult;
    }

    #endregion Private Methods

    #region IGPPipelineFilter Interface Implementation
    /// <summary>
    /// Initialization routine to initialize the filter.
    /// </summary>
    /// <param name="iFilterCommunicator">The communicator’s interface (to be used by all the filters)</param>
    /// <returns>Success or Failure status</returns>
    public GPResult InititalizeFilter(IGPPipelineCommunicator iFilterCommunicator)
    {
      GPResult gpResult = new GPResult();

      try
      {
        if (null == iFilterCommunicator)
        {
          gpResult.ErrorCode = GPResult.E_INVALIDARG;
          gpResult.ErrorMessage = "Invalid Filter Communicator interface";
          return gpResult;
        }

        _igpFilterCommunicator = iFilterCommunicator;

        // The writer is requested only after the reader was obtained; if either request fails,
        // that failure is returned and the filter cannot stream.
        gpResult = iFilterCommunicator.RequestReader(out _igpQueueReader);
        if (false == GPResult.FAILED(gpResult))
        {
          gpResult = iFilterCommunicator.RequestWriter(out _igpQueueWriter);
        }
      }
      catch (Exception ex)
      {
        gpResult.ErrorCode = GPResult.E_EXCEPTION;
        gpResult.ErrorMessage = "InitializeFilter(...) :- " + ex.ToString();
      }

      return gpResult;
    }

    /// <summary>
    /// Populates the UI Elements to be rendered in File Properties Panel in the UI
    /// </summary>
    /// <param name="uiElementsList">OUT:List of UI elements(not supported)</param>
    /// <returns>Success or Failure status</returns>
    public GPResult PopulateUIElements(out List<GPUIElement> uiElementsList)
    {
      GPResult gpResult = new GPResult();
      uiElementsList = null;
      gpResult.ErrorCode = GPResult.E_NOTIMPL;
      return gpResult;
    }

    /// <summary>
    /// Sets the shutdown flag for this filter. Once the shutdown flag is true, 
    /// StartOperation will stop processing and return.
    /// </summary>
    /// <returns>Success or Failure status</returns>
    public GPResult ShutdownFilter()
    {
      GPResult gpResult = new GPResult();

      try
      {
        _bShutdownFilter = true;
        gpResult.ErrorCode = GPResult.S_OK;
      }
      catch (Exception ex)
      {
        gpResult.ErrorCode = GPResult.E_EXCEPTION;
        gpResult.ErrorMessage = "ShutdownFilter(...) :- " + ex.ToString();
      }

      return gpResult;
    }

    /// <summary>
    /// Starts the operation of this filter: reads the parts from the queue one by one, processes 
    /// each fixed document sequence, fixed document and fixed page, and passes it on to the next 
    /// filter, until the queue is empty, a step fails or the filter is shut down.
    /// </summary>
    /// <returns>Success or Failure status</returns>
    public GPResult StartOperation()
    {
      GPResult gpResult = new GPResult();

      try
      {
        IGPXPSData igpXPSPart = null;
        // The shutdown flag is checked once per part, so a part already taken from the queue is
        // still processed and sent on.
        while (false == _bShutdownFilter)
        {
          gpResult = _igpQueueReader.GetParts(out igpXPSPart);
          // A null part with a successful result is the normal end of the queue, and the loop ends
          // with that success status.
          if (true == GPResult.FAILED(gpResult) || null == igpXPSPart)
          {
            break;
          }

          if (GPXPSPartType.eFDS == igpXPSPart.PartType)
          {
            IGPFixedDocumentSequence igpFDS = igpXPSPart.XPSPart as IGPFixedDocumentSequence;
            if (true == GPResult.FAILED(gpResult = ProcessFDS(igpFDS)))
            {
              break;
            }
          }
          else if (GPXPSPartType.eFD == igpXPSPart.PartType)
          {
            IGPFixedDocument igpFD = igpXPSPart.XPSPart as IGPFixedDocument;

            if (true == GPResult.FAILED(gpResult = ProcessFD(igpFD)))
            {
              break;
            }
          }
          else if (GPXPSPartType.eFP == igpXPSPart.PartType)
          {
            IGPFixedPage igpFP = igpXPSPart.XPSPart as IGPFixedPage;

            if (true == GPResult.FAILED(gpResult = ProcessFP(igpFP)))
            {
              break;
            }
          }
          else
          {
            // An unknown part type stops the stream, and the parts after it are never forwarded.
            gpResult.ErrorCode = GPResult.E_FAIL;
            gpResult.ErrorMessage = "Invalid GP XPS Part Type";
            break;
          }
          igpXPSPart = null;
        }

        // The result of FilterFinished is ignored, so the returned status is always the status of
        // the loop.
        GPResult.FAILED(FilterFinished(gpResult));
      }
      catch (Exception ex)
      {
        gpResult.ErrorCode = GPResult.E_EXCEPTION;
        gpResult.ErrorMessage = "StartOperation(...) :- " + ex.ToString();
      }

      return gpResult;
    }

    /// <summary>
    /// Callback from Preview for atomic pages changes.
    /// </summary>
    /// <param name="selectedPagesList">Changed list of pages</param>
    /// <param name="eLocation">Updation request state</param>
    /// <returns>failure or success status</returns>
    public GPResult UpdatePagesUI(List<uint> selectedPagesList, EGPUpdateLocation eLocation)
    {
      GPResult gpResult = new GPResult();

      gpResult.ErrorCode = GPResult.E_NOTIMPL;

      return gpResult;
    }

    /// <summary>
    /// Callback  from Preview for atomic element changes
    /// </summary>
    /// <param name="gpSelectedElements">Changed list of elements</param>
    /// <returns>failure or success status</returns>
    public GPResult UpdateElementsUI(GPPageSelectedElements gpSelectedElements)
    {
      GPResult gpResult = new GPResult();
      gpResult.ErrorCode = GPResult.E_NOTIMPL;

      return gpResult;
    }
    #endregion //IGPPipelineFilter Interface Implementation

    #region IGPEscape Interface Implementation

    /// <summary>
    /// Demand Printing Escape mechanism to execution custom commands.
    /// </summary>
    /// <param name="nEscapeID">Application-defined escape code</param>
    /// <param name="objParameters">Structure or value that is/are dependent on the escape code specified by nEscapeID</param>
    /// <returns>Success or failure status</returns>
    public GPResult Escape(int nEscapeID, object[] objParameters)
    {
      return new GPResult() { ErrorCode = GPResult.E_NOTIMPL };

    }

    #endregion //IGPEscape Interface Implementation
  }
}
