/*
 * Acts as the last filter of a print pipeline: it pulls XPS parts from a queue reader, adds them
 * to a document data object, commits it and then tells the presentation layer that printing
 * finished. InititalizeFilter stores the communicator, takes the document data from it and
 * requests the reader, and SetUIInterface supplies the presentation used at the end.
 * StartOperation blocks on a manual-reset event until Escape receives PP_STARTPRINT, then reads
 * parts until the reader fails, returns no part, or ShutdownFilter sets the flag. The event and
 * the flag are the state shared with the callers of Escape and ShutdownFilter, and the UI update
 * members report E_NOTIMPL.
 */
using System;
using System.Threading;
using System.Collections.Generic;

using MIREVO;

namespace GPPreviewCode
{
    class GPPipelineSink : IGPPipelineFilter, IGPEscape, IDisposable
    {
        #region
        //Private Vars
        private ManualResetEvent _hPPInputSyncEvent = new ManualResetEvent(false);
        /// <summary>
        /// Checked only at the top of each loop pass in StartOperation, so a shutdown takes effect
        /// after the current GetParts call returns.
        /// </summary>
        private bool _bShutdownFilter;

        private IGPQueueReader _igpQueueReader = null;
        private IGPPipelineCommunicator _igpPipelineCommunicator = null;
        private IGPPresentation _igpPresentation = null;
        private IGPXPSDocumentData _igpXPSDocumentData = null;

        /// <summary>
        /// Maps the bool from Set to S_OK or E_FAIL; an exception, such as setting the event after
        /// Dispose closed it, becomes E_EXCEPTION.
        /// </summary>
        private GPResult SetPPInputSyncEvent()
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (!_hPPInputSyncEvent.Set())
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Failed to Set Preview Param Input Sync Event.";
                }
                else
                {
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetPPInputSyncEvent(...) :- " + exc.ToString();
            }
            return (gpResult);
        }
        #endregion

        #region
        //IGPPipelineFilter Interface - Pleae refer GP Core Filter Documentation for Details
        public GPResult SetUIInterface(IGPPresentation gpPresentation)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // A null interface is rejected and any previously stored presentation is kept.
                if (gpPresentation == null)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid GP Presentation interface";
                    return (gpResult);
                }
                _igpPresentation = gpPresentation;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetUIInterface(...) :- " + exc.ToString();
            }
            return (gpResult);
        }
        public GPResult InititalizeFilter(IGPPipelineCommunicator igpPipelineCommunicator)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (igpPipelineCommunicator == null)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid Filter Communicator interface";
                }
                else
                {
                    _igpPipelineCommunicator = igpPipelineCommunicator;
                    // If the communicator does not also implement IGPPipelineCommunicatorExt, the
                    // cast throws and the catch reports E_EXCEPTION, though the communicator field
                    // is already assigned.
                    _igpXPSDocumentData = ((IGPPipelineCommunicatorExt)_igpPipelineCommunicator).XPSDocumentData;
                    // The reader request's result becomes this method's result.
                    gpResult = igpPipelineCommunicator.RequestReader(out _igpQueueReader);
                }
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "InitializeFilter(...) :- " + exc.ToString();
            }
            return (gpResult);
        }
        public GPResult PopulateUIElements(out List<GPUIElement> uiElementsList)
        {
            GPResult gpResult = new GPResult();

            // The out parameter must be assigned even though nothing is built.
            uiElementsList = null;
            gpResult.ErrorCode = GPResult.E_NOTIMPL;
            return (gpResult);
        }
        public GPResult ShutdownFilter()
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Only raises the flag and does not set the event, so a StartOperation still
                // blocked in WaitOne stays blocked until PP_STARTPRINT arrives.
                _bShutdownFilter = true;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ShutdownFilter(...) :- " + exc.ToString();
            }
            return (gpResult);
        }
        public GPResult StartOperation()
        {
            GPResult gpResult = new GPResult();
            IGPXPSData _gpXPSData = null;
            try
            {
                if (_igpXPSDocumentData == null)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Invalid XPS Document Interface";
                    return (gpResult);
                }
                if (_igpPipelineCommunicator == null)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Invalid Object - _igpPipelineCommunicator.";
                    return(gpResult);
                }

                // Blocks with no timeout until Escape handles PP_STARTPRINT.
                _hPPInputSyncEvent.WaitOne();
                while (!_bShutdownFilter)
                {
                    // A failing code or a null part ends the loop; a null part with a non-failing
                    // code is the normal end of input.
                    if (GPResult.FAILED(gpResult = _igpQueueReader.GetParts(out _gpXPSData)) ||
                        (_gpXPSData == null))
                        break;
                    // A sequence part calls Create before adding, so the document data is set up
                    // before the document and page parts that follow are appended.
                    if (GPXPSPartType.eFDS == _gpXPSData.PartType)
                    {
                        //Initialize the XPSData adding
                        if (GPResult.FAILED(gpResult = _igpXPSDocumentData.Create()))
                            break;
                        // The as cast yields null if the part object is not of the expected
                        // interface, and that null is passed to Add unchanged.
                        IGPFixedDocumentSequence igpFDSeq = (_gpXPSData.XPSPart as IGPFixedDocumentSequence);
                        if (GPResult.FAILED(gpResult = _igpXPSDocumentData.Add(igpFDSeq)))
                            break;
                    }
                    else if (_gpXPSData.PartType == GPXPSPartType.eFD)
                    {
                        IGPFixedDocument igpFD = (_gpXPSData.XPSPart as IGPFixedDocument);
                        if (GPResult.FAILED(gpResult = _igpXPSDocumentData.Add(igpFD)))
                            break;
                    }
                    else if (GPXPSPartType.eFP == _gpXPSData.PartType)
                    {
                        IGPFixedPage igpFP = (_gpXPSData.XPSPart as IGPFixedPage);
                        if (GPResult.FAILED(gpResult = _igpXPSDocumentData.Add(igpFP)))
                            break;
                    }
                    else
                    {
                        // Any part type other than sequence, document or page stops the loop with
                        // E_FAIL.
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        gpResult.ErrorMessage = "Invalid GP XPS Part Type";
                        break;
                    }
                    _gpXPSData = null;
                }
                if (!GPResult.FAILED(gpResult))
                {
                    // A non-failing code that is not S_OK, as left by the last GetParts call, is
                    // turned into E_FAIL with an abort message.
                    if (gpResult.ErrorCode != GPResult.S_OK)
                    {
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        gpResult.ErrorMessage = "Pipeline aborted";
                    }
                    else if (_bShutdownFilter ||
                             !GPResult.FAILED(gpResult = _igpXPSDocumentData.Commit()))
                    {
                        // Reached when shutdown was requested, where the || short-circuits and
                        // Commit is skipped, or when Commit succeeded; if SetUIInterface was never
                        // called the null presentation throws and the catch reports E_EXCEPTION.
                        gpResult = _igpPresentation.PrintPipelineFinished();
                    }
                }
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "StartOperation(...) :- " + exc.ToString();
            }
            finally
            {
                // The finally also runs on the early returns above, so any failing result,
                // including E_EXCEPTION from the catch, triggers RaiseCommitFailure whenever
                // document data exists.
                if (GPResult.FAILED(gpResult) && _igpXPSDocumentData != null)
                {
                    //If some error happens RaiseCommitFailure
                    _igpXPSDocumentData.RaiseCommitFailure();
                }
            }
            return (gpResult);
        }
        public GPResult UpdatePagesUI(List<uint> selectedPagesList, EGPUpdateLocation eLocation)
        {
            GPResult gpResult = new GPResult();

            gpResult.ErrorCode = GPResult.E_NOTIMPL;
            return (gpResult);
        }
        public GPResult UpdateElementsUI(GPPageSelectedElements gpSelectedElements)
        {
            GPResult gpResult = new GPResult();

            gpResult.ErrorCode = GPResult.E_NOTIMPL;
            return (gpResult);
        }
        #endregion

        #region
        //IGPEscape Interface - Pleae refer GP Core Filter Documentation for Details
        public GPResult Escape(int nEscapeID, object[] objParameters)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // The integer is cast straight to the enum, so an unknown ID falls to the default
                // case and yields E_NOTIMPL.
                GPEscapeID eID = (GPEscapeID)nEscapeID;
                switch (eID)
                {
                    case GPEscapeID.PP_STARTPRINT:
                        gpResult = SetPPInputSyncEvent();
                        break;
                    default:
                        gpResult.ErrorCode = GPResult.E_NOTIMPL;
                        break;
                }
            }
            catch (Exception exc)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Escape(...) :- " + exc.ToString();
            }
            return (gpResult);
        }
        #endregion

        #region
        /// <summary>
        /// Only the managed event is released, and only when called with true; the class declares
        /// no finalizer, so the false path does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _hPPInputSyncEvent.Close();
            }
        }
        #endregion

        #region
        //Public IDisposable Interface Method
        public void Dispose()
        {
            // Closes the sync event; any later Escape with PP_STARTPRINT or StartOperation wait
            // then fails through their catch blocks.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
