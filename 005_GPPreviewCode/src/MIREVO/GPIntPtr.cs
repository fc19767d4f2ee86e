/*
 * Owns one block of unmanaged memory taken with Marshal.AllocHGlobal and released with
 * FreeHGlobal, either through Free or by the finalizer when the object is collected. Alloc frees
 * any earlier block before taking a new one. Copy allocates its own block and copies the bytes
 * into it. Detach moves the pointer to a new object and clears this one, so each block is released
 * through a single owner.
 */
using System;
using System.Runtime.InteropServices;

namespace MIREVO
{
  
    #region GPIntPointer Class
    public class GPIntPtr
    {
        /// <summary>
        /// IntPtr.Zero means no block is held; both release paths check for it before calling
        /// FreeHGlobal.
        /// </summary>
        private IntPtr _nPtr = IntPtr.Zero;

        /// <summary>
        /// Byte length of the held block, reset to zero whenever the block is released or detached.
        /// </summary>
        private uint _unSize = 0;

        #region Destructor
        /// <summary>
        /// Frees any block still held when the object is collected; exceptions raised here are
        /// swallowed.
        /// </summary>
        ~GPIntPtr()
        {
            try
            {
                if (IntPtr.Zero != _nPtr)
                {
                    Marshal.FreeHGlobal(_nPtr);
                    _nPtr = IntPtr.Zero;
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Properties
        public IntPtr Ptr
        {
            get
            {
                return _nPtr;
            }
        }

        public uint Size
        {
            get
            {
                return _unSize;
            }
        }
        #endregion

        #region Method(s)
        public GPResult Alloc(uint unSize)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // The previous block is released first, so calling Alloc again does not leave the
                // old block allocated.
                if (!GPResult.FAILED(gpResult = Free()))
                {
                    _nPtr = Marshal.AllocHGlobal((int)unSize);
                    _unSize = unSize;
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Alloc(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        public GPResult Free()
        {
            GPResult gpResult = new GPResult(string.Empty, GPResult.S_OK);
            try
            {
                if (IntPtr.Zero != _nPtr)
                {
                    Marshal.FreeHGlobal(_nPtr);
                    _nPtr = IntPtr.Zero;
                }
                // Size is reset even when no block was held.
                _unSize = 0;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Free(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Whatever the value of bShallowCopy, a new block is allocated and the bytes are copied
        /// one at a time, so each object frees only its own block.
        /// </summary>
        public GPResult Copy(GPIntPtr gpIntPtr, bool bShallowCopy)
        {
            GPResult gpResult = new GPResult(string.Empty, GPResult.S_OK);
            try
            {
                if (!GPResult.FAILED(gpResult = Alloc(gpIntPtr.Size)))
                {
                    byte buff = 0x00;

                    // Copies gpIntPtr.Size bytes one by one, by index, into the block just
                    // allocated.
                    for (int nIndex = 0; nIndex < gpIntPtr.Size; nIndex++)
                    {
                        buff = Marshal.ReadByte(gpIntPtr.Ptr, nIndex);
                        Marshal.WriteByte(Ptr, nIndex, buff);
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Copy(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        public GPIntPtr Detach()
        {
            GPIntPtr gpIntPtr = null;
            GPResult gpResult = new GPResult(string.Empty, GPResult.S_OK);

            try
            {
                gpIntPtr = new GPIntPtr();
                // The new object takes over the pointer and size, and this one is cleared, so only
                // the returned object's Free or finalizer releases the block.
                gpIntPtr._nPtr = Ptr;
                gpIntPtr._unSize = Size;

                _nPtr = IntPtr.Zero;
                _unSize = 0;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Detach(...) :- " + ex.ToString();
            }
            return gpIntPtr;
        }
        #endregion
    }
    #endregion
}
