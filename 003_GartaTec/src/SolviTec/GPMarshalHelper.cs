using System;
using System.Linq;
using System.Runtime.InteropServices;
using MIREVO;

namespace SolviTec
{
    /// <summary>
    /// Class provides interfaces or methods
    /// to marshal native Win32 SDK calls
    /// to .NET manged call
    /// </summary>
    public sealed class GPMarshalHelper
    {
        /// <summary>
        /// Private constructor, so the class is never instantiated; every member is static and is
        /// called through the type.
        /// </summary>
        private GPMarshalHelper()
        {
        }

        /// <summary>
        /// Copies obj into a fresh unmanaged block sized by Marshal.SizeOf. On success the caller
        /// owns intPtr and must release it with FreeStructurePtr. Failures come back in the
        /// result's error code rather than as a thrown exception.
        /// </summary>
        public static GPResult AllocStructurePtr(object obj, out IntPtr intPtr)
        {
            GPResult gpRes = new GPResult();

            // Init the IntPtr to NULL
            intPtr = System.IntPtr.Zero;

            // Sizing from the object means obj has to be a type with a marshalable layout, or
            // SizeOf throws and the catch reports E_EXCEPTION.
            try
            {
                // now allocate the neccessary memory
                intPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(obj));

                // now copy the structure into the allocated memory
                System.Runtime.InteropServices.Marshal.StructureToPtr(obj, intPtr, false);

                // All done
                gpRes.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                // If StructureToPtr throws after AllocHGlobal has succeeded, intPtr is still set
                // to the new block, so the caller can free it.
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "AllocStructurePtr(...) :- " + e.ToString();
            }

            return gpRes;

        }//AllocStructurePtr()

        /// <summary>
        /// Releases only memory from AllocHGlobal, such as the block AllocStructurePtr returns;
        /// each pointer has to be freed exactly once.
        /// </summary>
        public static GPResult FreeStructurePtr(IntPtr intPtr)
        {
            GPResult gpRes = new GPResult();

            try
            {
                // Now Free the Global Heap Memory by calling FreeHGlobal
                System.Runtime.InteropServices.Marshal.FreeHGlobal(intPtr);
                gpRes.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "FreeStructurePtr(...) :- " + e.ToString();
            }

            return gpRes;

        }//FreeStructurePtr()

        /// <summary>
        /// Builds an instance of objType from the raw bytes by pinning the array and reading
        /// through its address. The array has to hold at least Marshal.SizeOf(objType) bytes,
        /// because PtrToStructure reads that many with no length check. On a null array the result
        /// is E_INVALIDARG and objStructure stays null.
        /// </summary>
        public static GPResult ByteArrayToStructure(byte[] byteArray, System.Type objType, out object objStructure)
        {
            GPResult gpRes = new GPResult();

            // Init the GCHANDLE
            GCHandle gch = new GCHandle();

            // Init the structure objType
            objStructure = null;

            // The handle can be freed in two places, here and in finally, and the IsAllocated
            // check in finally stops a second Free.
            try
            {
                // Validate the input parameters
                if (byteArray == null)
                {
                    gpRes.ErrorCode = GPResult.E_INVALIDARG;
                    gpRes.ErrorMessage = "Invalid Parameters.";
                }
                else
                {
                    // Allocated the Global Managed Memory
                    gch = GCHandle.Alloc(byteArray, GCHandleType.Pinned);

                    // Now check whether the GCHandle is Allocated or not?
                    if (!gch.IsAllocated)
                    {
                        gpRes.ErrorCode = GPResult.E_INVALIDARG;
                        gpRes.ErrorMessage = "Unable to Allocated.";
                    }
                    else
                    {
                        // Now get the pointer to the object
                        IntPtr intPtr = gch.AddrOfPinnedObject();

                        // check wether the IntPtr is Zero or not?
                        if (intPtr == IntPtr.Zero)
                        {
                            // IntPtr is NULL
                            // bail out
                            gpRes.ErrorCode = GPResult.E_INVALIDARG;
                            gpRes.ErrorMessage = "Invalid Pinned Object Ptr.";
                        }
                        else
                        {
                            // Now set the object from the pointer
                            objStructure = (object)System.Runtime.InteropServices.Marshal.PtrToStructure(intPtr, objType);

                            // All done here
                            gpRes.ErrorCode = GPResult.S_OK;

                            // Managed Memeory got to be released
                            gch.Free();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // When PtrToStructure throws, the handle is still pinned, so the finally block is
                // what releases it.
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "ByteArrayToStructure(.1.) :- " + e.ToString();
            }
            finally
            {
                // A failure while freeing replaces any earlier result, which means a success can
                // be reported as E_EXCEPTION.
                try
                {
                    if (gch.IsAllocated)
                    {
                        gch.Free();
                    }
                }
                catch (Exception e)
                {
                    gpRes.ErrorCode = GPResult.E_EXCEPTION;
                    gpRes.ErrorMessage = "ByteArrayToStructure(.2.) :- " + e.ToString();
                }
            }

            return gpRes;

        }//ByteArrayToStructure()

        /// <summary>
        /// Returns a new array holding the marshaled bytes of obj, sized by Marshal.SizeOf. A null
        /// obj gives E_INVALIDARG and a null byteArray.
        /// </summary>
        public static GPResult StructureToByteArray(object obj, out byte[] byteArray)
        {
            GPResult gpRes = new GPResult();

            // Initialize the Out Data
            byteArray = null;

            // Now init the IntPtr
            System.IntPtr intPtr = System.IntPtr.Zero;
            // The bytes go through a temporary unmanaged block, because StructureToPtr writes only
            // to a pointer. The finally block always frees that block, whether the call succeeds
            // or fails.
            try
            {
                // Check for the null arguments
                if (obj == null)
                {
                    gpRes.ErrorCode = GPResult.E_INVALIDARG;
                    gpRes.ErrorMessage = "Invalid Parameters.";
                }
                else
                {
                    //
                    // Get the Size Marshalling the Size of the structure
                    //
                    int size = System.Runtime.InteropServices.Marshal.SizeOf(obj);

                    // Now Alloc the Memory
                    byteArray = new byte[size];

                    // Get the IntPtr Handle
                    intPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);

                    // Now get the Byte array from the structure
                    System.Runtime.InteropServices.Marshal.StructureToPtr(obj, intPtr, false);

                    // Assign the Values
                    System.Runtime.InteropServices.Marshal.Copy(intPtr, byteArray, 0, size);

                    // All done here
                    gpRes.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception e)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "StructureToByteArray(.1.) :- " + e.ToString();
            }
            finally
            {
                // Free the allocated Memory
                try
                {
                    // intPtr is still Zero when the null check fails or when AllocHGlobal throws,
                    // so nothing gets freed on those paths.
                    if (IntPtr.Zero != intPtr)
                    {
                        // Free the Memory used
                        System.Runtime.InteropServices.Marshal.FreeHGlobal(intPtr);
                    }
                }
                catch (Exception e)
                {
                    gpRes.ErrorCode = GPResult.E_EXCEPTION;
                    gpRes.ErrorMessage = "StructureToByteArray(.2.) :- " + e.ToString();
                }
            }

            return gpRes;

        }//StructureToByteArray()

        /// <summary>
        /// Return the Array of bytes from Native Ptr
        /// </summary>
        /// <param name="nPtrData"></param>
        /// <param name="unSize"></param>
        /// <param name="byteArray"></param>
        /// <returns>GPResult</returns>
        public static GPResult PtrToByteArray(IntPtr nPtrData, uint unSize, out byte[] byteArray)
        {
            // unSize is taken on trust: the block at nPtrData has to be at least that long. A
            // value above int.MaxValue wraps negative in the cast, Copy throws, and the result is
            // E_EXCEPTION.
            GPResult gpRes = new GPResult();

            // Initialize the Out Data
            byteArray = null;

            try
            {
                // Validate the input parameters
                if (nPtrData == IntPtr.Zero)
                {
                    gpRes.ErrorCode = GPResult.E_INVALIDARG;
                    gpRes.ErrorMessage = "Invalid Parameters.";
                }
                else
                {
                    // When unSize is 0, the result is an empty array and S_OK.
                    byteArray = new byte[unSize];

                    // Now copy from the IntPtr to the byte array
                    System.Runtime.InteropServices.Marshal.Copy(nPtrData, byteArray, 0, (int)unSize);

                    // All done here
                    gpRes.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception e)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "PtrToByteArray(...) :- " + e.ToString();
            }

            return gpRes;

        }//PtrToByteArray()

        /// <summary>
        /// Return the String held in the byte array
        /// </summary>
        /// <param name="byteArray"></param>
        /// <param name="strOut"></param>
        /// <returns>GPResult</returns>
        public static GPResult ByteArrayToString(byte[] byteArray, out string strOut)
        {
            // Reads a null-terminated string from the pinned bytes using PtrToStringAuto, which on
            // Windows means UTF-16. The buffer has to hold a terminator, because the read does not
            // stop at the array's end. A null array gives E_INVALIDARG and an empty strOut.
            GPResult gpRes = new GPResult();

            // Init the GCHANDLE
            GCHandle gch = new GCHandle();

            // Init the output string
            strOut = System.String.Empty;

            try
            {
                // Validate the input parameters
                if (byteArray == null)
                {
                    gpRes.ErrorCode = GPResult.E_INVALIDARG;
                    gpRes.ErrorMessage = "Invalid Parameters.";
                }
                else
                {
                    // Allocated the Global Managed Memory
                    gch = GCHandle.Alloc(byteArray, GCHandleType.Pinned);

                    // Now check whether the GCHandle is Allocated or not?
                    if (!gch.IsAllocated)
                    {
                        gpRes.ErrorCode = GPResult.E_INVALIDARG;
                        gpRes.ErrorMessage = "Unable to Allocated.";
                    }
                    else
                    {
                        // Now get the pointer to the object
                        IntPtr intPtr = gch.AddrOfPinnedObject();

                        // check wether the IntPtr is Zero or not?
                        if (intPtr == IntPtr.Zero)
                        {
                            // IntPtr is NULL
                            // bail out
                            gpRes.ErrorCode = GPResult.E_INVALIDARG;
                            gpRes.ErrorMessage = "Invalid Pinned Object Ptr.";
                        }
                        else
                        {
                            // Now read the string from the buffer
                            strOut = System.Runtime.InteropServices.Marshal.PtrToStringAuto(intPtr);

                            // All done here
                            gpRes.ErrorCode = GPResult.S_OK;

                            // Managed Memeory got to be released
                            gch.Free();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "ByteArrayToString(.1.) :- " + e.ToString();
            }
            finally
            {
                // The same double-free guard as in ByteArrayToStructure: the handle is freed only
                // while it is still allocated.
                try
                {
                    if (gch.IsAllocated)
                    {
                        gch.Free();
                    }

                }
                catch (Exception e)
                {
                    gpRes.ErrorCode = GPResult.E_EXCEPTION;
                    gpRes.ErrorMessage = "ByteArrayToString(.2.) :- " + e.ToString();
                }
            }

            return gpRes;

        }//ByteArrayToString()

    }//GPMarshalHelper{}
}
