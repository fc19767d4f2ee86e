/*
 * Debounces mouse-wheel notifications. Each MouseWheelStop call records a request and wakes a
 * single background STA thread. That thread waits until no new request has arrived for 50 ms, then
 * invokes the stored callback with a scroll-change action. The stack, the manual-reset event and
 * the lock object act together as a signalled queue where only the presence of requests matters,
 * because a pop empties the stack and resets the event in one locked step. The callback passed in
 * most recently is the one invoked.
 */
using MIREVO;
using System;
using System.Collections.Generic;
using System.Threading;

namespace TalriVo
{
    class GPMouseWheelExt : IDisposable
    {
        /// <summary>
        /// The values pushed are always 1; only the count is ever read.
        /// </summary>
        private Stack<int> _MouseWheelRequestStack = new Stack<int>();
        /// <summary>
        /// Signalled while requests are pending; it is set on push and reset on pop under the same
        /// lock, so the signal and the stack contents stay in step.
        /// </summary>
        private ManualResetEvent _MouseWheelStackRWLock = new ManualResetEvent(false);
        private object _MouseWheelLockObject = new object();
        Thread _threadOnMouseWheel;
        private DelegateViewChanged _viewChanged;
        private enum EActionType
        {
            push,
            pop,
            size
        }

        /// <summary>
        /// It is the method to notify the last mouse wheel move action to stop
        /// </summary>
        /// <returns></returns>
        public GPResult MouseWheelStop(DelegateViewChanged viewChanged)
        {
            GPResult result = new GPResult();
            int sizeOfStack;
            try
            {
                if (null != viewChanged)
                {
                    _viewChanged = viewChanged;

                    // Push the view change request
                    SynchronizeMouseWheel(EActionType.push, out sizeOfStack);

                    // The thread is created on the first call; later calls only push and signal.
                    if (_threadOnMouseWheel == null)
                    {
                        _threadOnMouseWheel = new System.Threading.Thread(MouseWheelThreadProc);
                        _threadOnMouseWheel.IsBackground = true;
                        _threadOnMouseWheel.SetApartmentState(System.Threading.ApartmentState.STA);   // Only for STA thread
                        _threadOnMouseWheel.Start();
                    }
                    result.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "MouseWheelStop(...) :-" + ex.ToString();
            }
            return result;
        }

        private void MouseWheelThreadProc()
        {
            GPResult result = new GPResult(string.Empty, GPResult.S_OK);
            int sizeOfStack = 0;
            try
            {
                while (true)
                {
                    // Blocks until at least one request is pending, then discards all pending
                    // requests at once.
                    _MouseWheelStackRWLock.WaitOne();
                    SynchronizeMouseWheel(EActionType.pop, out sizeOfStack);

                    // After the 50 ms pause, a non-zero count means the wheel moved again. The
                    // callback is then skipped, and because the event is set again, the next
                    // WaitOne returns at once and restarts the pause. The callback runs only after
                    // 50 ms with no new request.
                    Thread.Sleep(50);

                    SynchronizeMouseWheel(EActionType.size, out sizeOfStack);

                    if (sizeOfStack == 0)
                    {
                        // A failed callback result ends the loop, and with it the thread.
                        if (GPResult.FAILED(result = _viewChanged(EViewChangeAction.eScrollChange)))
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "MouseWheelThreadProc(...) :-" + ex.ToString();
            }
        }

        private void SynchronizeMouseWheel(EActionType eAction, out int sizeOfStack)
        {
            lock (_MouseWheelLockObject)
            {
                sizeOfStack = 0;
                switch (eAction)
                {
                    case EActionType.push:
                        _MouseWheelRequestStack.Push(1);
                        _MouseWheelStackRWLock.Set();
                        break;
                    case EActionType.pop:
                        // Pop then Clear collapses any burst of pushes into one; Reset makes the
                        // next WaitOne block until a new push arrives.
                        _MouseWheelRequestStack.Pop();
                        _MouseWheelRequestStack.Clear();
                        _MouseWheelStackRWLock.Reset();
                        break;
                    case EActionType.size:
                        sizeOfStack = _MouseWheelRequestStack.Count;
                        break;
                    default:
                        break;
                }
            }
            
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the wait handle; the worker is a background thread, so it does not keep the
        /// process alive.
        /// </summary>
        private void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (_MouseWheelStackRWLock != null)
                    _MouseWheelStackRWLock.Close();
            }
        }
    }
}
