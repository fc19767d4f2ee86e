/*
 * Holds the controller, target print queue and queue reader and writer passed to Init, hands them
 * to pipeline filters, and creates new sequence, document and page objects. Init must succeed
 * before RequestReader or RequestWriter, which otherwise return E_FAIL. PropertyBag is the
 * controller's dictionary, shared by every filter that uses this communicator.
 */
using System;
using System.Collections.Generic;
using System.Windows.Xps.Serialization;
using System.Printing;

using MIREVO;

namespace GPPreviewCode
{
    class GPPrintCommunicator : IGPPrintCommunicator
    {
        private IGPController _igpMainController;
        private IGPQueueReader _igpPrintReader;
        private IGPQueueWriter _igpPrintWriter;
        /// <summary>
        /// Set to true only after Init has checked its arguments; both Request methods test it.
        /// </summary>
        private bool _bInitFlag = false;
        private PrintQueue _pqTargetPrinter;

        public GPPrintCommunicator()
        {
        }

        public GPResult Init(IGPController mainIGPController, PrintQueue pqTargetPrinter, IGPQueueReader igpPrintReader, IGPQueueWriter igpPrintWriter)
        {
            var gpResult = new GPResult();
            try
            {
                // pqTargetPrinter is not checked, so TargetPrintQueue can be null after a
                // successful Init.
                if ((null == mainIGPController) || (null == igpPrintReader) || (null == igpPrintWriter))
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid Init(...) parameters";
                    return gpResult;
                }

                _igpMainController = mainIGPController;
                _pqTargetPrinter = pqTargetPrinter;

                _igpPrintReader = igpPrintReader;
                _igpPrintWriter = igpPrintWriter;
                _bInitFlag = true;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Init(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        #region IGPPrintCommunicator Members

        public IGPFixedDocumentSequence GetNewIGPFixedDocumentSequence()
        {
            return (IGPFixedDocumentSequence)(new GPFixedDocumentSequence());
        }

        public IGPFixedDocument GetNewIGPFixedDocument()
        {
            return (IGPFixedDocument)(new GPFixedDocument());
        }

        public IGPFixedPage GetNewIGPFixedPage()
        {
            // 816 × 1056 units at 96 per inch is 8.5 × 11 inches.
            return (IGPFixedPage)(new GPFixedPage(816, 1056)); //Default LTR Letter Portrait Size
        }

        public IGPFixedPage GetNewIGPFixedPage(double dWidth, double dHeight)
        {
            return (IGPFixedPage)(new GPFixedPage(dWidth, dHeight));
        }

        /// <summary>
        /// No copy is made: each call returns the controller's own dictionary, so a change made by
        /// one filter is seen by all. Before Init the controller field is null.
        /// </summary>
        public Dictionary<string, object> PropertyBag
        {
            get { return _igpMainController.PropertyBag; }
        }

        /// <summary>
        /// Hands out the same reader instance to every caller.
        /// </summary>
        public GPResult RequestReader(out IGPQueueReader iPrintReader)
        {
            var gpResult = new GPResult();
            iPrintReader = null;
            try
            {
                if (false == _bInitFlag)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Init(...) of communicator is not called";
                    return gpResult;
                }

                iPrintReader = _igpPrintReader;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "RequestReader(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        public GPResult RequestWriter(out IGPQueueWriter iPrintWriter)
        {
            var gpResult = new GPResult();
            iPrintWriter = null;
            try
            {
                if (false == _bInitFlag)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Init(...) of communicator is not called";
                    return gpResult;
                }

                iPrintWriter = _igpPrintWriter;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "RequestWriter(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        public PrintQueue TargetPrintQueue
        {
            get { return _pqTargetPrinter; }
        }

        #endregion
    }
}
