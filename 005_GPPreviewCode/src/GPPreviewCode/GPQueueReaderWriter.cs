/*
 * Passes XPS parts from a writer to a reader through an in-memory queue, so the two can run on
 * different threads. Send methods wrap each part and enqueue it. GetParts blocks on a manual-reset
 * event until a part is queued or the stream has ended, then dequeues the part. Every queue change
 * goes through Synchronize under one lock, which also sets and resets the event. Init must be
 * called before any send or read; QueueCompleted or QueueAbort ends the stream, and Dispose closes
 * the event.
 */
using System;
using System.Threading;
using MIREVO;
using System.Collections.Generic;


namespace GPPreviewCode
{
    public class GPQueueReaderWriter : IGPQueueReader, IGPQueueWriter, IGPQueueRWExt, IDisposable
    {
        enum EActionType
        {
            eIncrement = 0, //Used for SendData function
            eDecrement = 1, //Used for GetParts function
            eComplete = 2    //Used for QueueCompleted
        }

        /// <summary>
        /// Signaled while the queue holds parts or the stream has ended. It is reset only when a
        /// dequeue empties the queue before completion, so the reader then blocks until more parts
        /// arrive.
        /// </summary>
        ManualResetEvent _QueueRWLock = new ManualResetEvent(false);
        private Queue<IGPXPSData> _filterRWQueue;
        /// <summary>
        /// Once true, Synchronize ignores every action and SendData drops parts. It is set by
        /// QueueAbort, or when the queue is empty after completion.
        /// </summary>
        private bool _bAbortQueue = false;
        /// <summary>
        /// Set by QueueCompleted. It tells an empty queue apart from a finished one, and makes
        /// GetData report S_OK rather than S_FALSE at the end.
        /// </summary>
        private bool _bQueueCompleted = false;
        Object _LockObject = new Object();

        #region Synchronize
        /// <summary>
        /// Does nothing after an abort, so a completion that arrives after QueueAbort is not
        /// recorded and late sends are not queued.
        /// </summary>
        private void Synchronize(EActionType eAction, ref IGPXPSData igpXPSData)
        {
            if (!_bAbortQueue)
            {
                lock (_LockObject)
                {
                    switch (eAction)
                    {
                        case EActionType.eIncrement:
                            _filterRWQueue.Enqueue(igpXPSData);
                            // Only the step from 0 to 1 needs to signal, since the event stays set
                            // while the queue is non-empty.
                            if (1 == _filterRWQueue.Count)
                                _QueueRWLock.Set();
                            break;

                        case EActionType.eDecrement:
                            igpXPSData = _filterRWQueue.Dequeue();
                            if (0 == _filterRWQueue.Count)
                            {   //We are utilizing asynchronous reader mode, there is a chance that the reader may say 
                                //Queue is complete even when parts from the writer are being appended to the reader. This can 
                                //happen when the reader requests multiple data chunks in quick succession. If the writer slows, 
                                //then the Queue count will become zero and our bQueueCompletedBit will be set. 
                                //We handle this issue by using _bQueueCompleted to know this condition. 
                                if(!_bQueueCompleted)
                                    _QueueRWLock.Reset();                            
                                else
                                    _bAbortQueue = true;
                            }
                            break;

                        // If parts are still queued, the last dequeue sets the abort flag; if none
                        // are, the reader is woken now so it sees the end.
                        case EActionType.eComplete:
                            _bQueueCompleted = true;
                            if (0 == _filterRWQueue.Count)
                            {
                                _bAbortQueue = true;
                                _QueueRWLock.Set();
                            }
                            break;
                    }
                }
            }
        }
        #endregion

        #region GetData
        /// <summary>
        /// Returns a part with S_OK, or a null part: S_OK if the stream was completed and drained,
        /// S_FALSE if it was aborted before completion. Example: two parts are sent, then
        /// QueueCompleted is called. The first two calls return the parts, and the second dequeue
        /// empties the queue and sets the abort flag. The third call then returns S_OK with null.
        /// </summary>
        private GPResult GetData(out IGPXPSData igpXPSData)
        {
            GPResult gpResult = new GPResult();
            igpXPSData = null;

            try
            {
                // Blocks, with no timeout, until a part is queued or the stream ends.
                _QueueRWLock.WaitOne();
                if (_bAbortQueue)
                {
                    if (_bQueueCompleted)
                        gpResult.ErrorCode = GPResult.S_OK;
                    else
                        gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    // If an abort is set between the check above and this call, Synchronize does
                    // nothing and a null part is returned with S_OK.
                    Synchronize(EActionType.eDecrement, ref igpXPSData);
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetData(...) :- " + ex.ToString();
            }
            return gpResult;
        }
        #endregion

        #region SendData
        /// <summary>
        /// After an abort the part is not queued and S_FALSE is returned.
        /// </summary>
        private GPResult SendData(IGPXPSData igpXPSData)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (_bAbortQueue)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    Synchronize(EActionType.eIncrement, ref igpXPSData);
                    gpResult.ErrorCode = GPResult.S_OK;
                }

            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SendData(...) :- " + ex.ToString();
            }
            return gpResult;
        }
        #endregion

        #region Public Members
        /// <summary>
        /// Creates the queue. A send before this fails with E_EXCEPTION because the queue is still
        /// null, and calling Init again replaces the queue along with any parts still in it.
        /// </summary>
        public GPResult Init()
        {
            GPResult gpResult = new GPResult();
            try
            {
                _filterRWQueue = new Queue<IGPXPSData>();
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Create(...) :- " + ex.ToString();
            }
            return gpResult;        
        }
        /// <summary>
        /// Thin wrapper over GetData; the same blocking and end rules apply.
        /// </summary>
        public GPResult GetParts(out IGPXPSData igpXPSData)
        {
            GPResult gpResult = new GPResult();
            igpXPSData = null;

            try
            {
                gpResult = GetData(out igpXPSData);
            }                
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetParts(...) :- " + ex.ToString();
            }
            return gpResult;
        }
        public GPResult SendFDS(IGPFixedDocumentSequence igpFDS)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Null parts are rejected, so the queue never holds null and a null part from
                // GetParts never comes from a send.
                if (null == igpFDS)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid Argument in SendFDS(...)";
                }
                else
                {
                    GPXPSData gpXPSData = new GPXPSData(GPXPSPartType.eFDS, igpFDS);
                    gpResult = SendData(gpXPSData);
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SendFDS(...) :- " + ex.ToString();
            }
            return gpResult;      
        }
        public GPResult SendFD(IGPFixedDocument igpFD)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (null == igpFD)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid Argument in SendFD(...)";
                }
                else
                {
                    GPXPSData gpXPSData = new GPXPSData(GPXPSPartType.eFD, igpFD);
                    gpResult = SendData(gpXPSData);
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SendFD(...) :- " + ex.ToString();
            }
            return gpResult;
        }
        public GPResult SendFP(IGPFixedPage igpFP)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (null == igpFP)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid Argument in SendFP(...)";
                }
                else
                {
                    GPXPSData gpXPSData = new GPXPSData(GPXPSPartType.eFP, igpFP);
                    // The page is frozen before it is queued; if freezing fails, the page is not
                    // queued and that result is returned.
                    if (!GPResult.FAILED(gpResult = igpFP.Freeze()))
                        gpResult = SendData(gpXPSData);
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SendFP(...) :- " + ex.ToString();
            }
            return gpResult;         
        }
        /// <summary>
        /// Wakes a blocked reader. Without a prior QueueCompleted the reader gets S_FALSE, and
        /// parts still queued are not delivered.
        /// </summary>
        public GPResult QueueAbort()
        {
            GPResult gpResult = new GPResult();
            try
            {
                _bAbortQueue = true;
                _QueueRWLock.Set();
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "QueueAbort(...) :- " + ex.ToString();
            }
            return gpResult;
        }
        /// <summary>
        /// May be called while parts are still queued; the reader drains them before it sees the
        /// end.
        /// </summary>
        public GPResult QueueCompleted()
        {
            GPResult gpResult = new GPResult();
            try
            {
                IGPXPSData igpXPSData = null;
                Synchronize(EActionType.eComplete, ref igpXPSData);
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "QueueCompleted(...) :- " + ex.ToString();
            }
            return gpResult;
        }
        #endregion

        #region Object Dispose
        /// <summary>
        /// Closes the event only when called from Dispose; no finalizer is declared here, so the
        /// false path does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _QueueRWLock.Close();
            }
        }
		public void Dispose() 
		{
            Dispose(true);
            GC.SuppressFinalize(this);
		}
        #endregion
    }
}
