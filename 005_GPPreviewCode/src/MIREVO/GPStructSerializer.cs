using System;
using System.Runtime.InteropServices;

namespace MIREVO
{
    /// <summary>
    /// Generic Serializer/DeSerializer(Marshalar/De-Marshaler) Class
    /// </summary>
    internal class GPStructSerializer
    {
        /// <summary>
        /// Disable Instancing
        /// </summary>
        private GPStructSerializer()
        {
            //Intentionally left empty to avoid instance generation
        }

        /// <summary>
        /// De Serialize using Marshalling.
        /// </summary>
        /// <param name="byteArray">Byte array to be converted</param>
        /// <param name="objType">Structure type</param>
        /// <param name="objStructure">out struct reference</param>
        /// <returns>GPResult object - Error code - GPResult.S_OK on success</returns>
        public static GPResult DeSerialize(byte[] byteArray, Type objType, out object objStructure)
        {
            // The default handle is unallocated, so the finally block can test IsAllocated even
            // when the method returns before pinning.
            GPResult gpResult = new GPResult();
            GCHandle objPinnedArray = new GCHandle();

            // objStructure stays null on every failure path, so callers can rely on it only when
            // the result is S_OK.
            objStructure = null;

            try
            {
                if (null == byteArray)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Invalid the byte array";
                    return gpResult;
                }

                //Pin the array, because GC may shift it from one to other place.
                objPinnedArray = GCHandle.Alloc(byteArray, GCHandleType.Pinned);
                if (!objPinnedArray.IsAllocated)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "GC Handle not allocated";
                    return gpResult;
                }

                IntPtr pinnedPtr = objPinnedArray.AddrOfPinnedObject();
                if (IntPtr.Zero == pinnedPtr)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Invalid pinned pointer";
                    return gpResult;
                }

                //copy the byte[] to struct object
                objStructure = Marshal.PtrToStructure(pinnedPtr, objType);
                gpResult.ErrorCode = GPResult.S_OK;
                // Free clears this local handle, so the finally block skips a second Free. The
                // finally block still releases the pin on early returns or if PtrToStructure
                // throws.
                objPinnedArray.Free();
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "DeSerialize(...) :- " + ex.ToString();
            }
            finally
            {
                try
                {
                    if (objPinnedArray.IsAllocated)
                        objPinnedArray.Free();
                }
                catch (Exception ex)
                {
                    // A failure to free replaces the result, even after a successful copy.
                    gpResult.ErrorCode = GPResult.E_EXCEPTION;
                    gpResult.ErrorMessage = "DeSerialize(...) :- " + ex.ToString();
                }

            }

            return gpResult;
        }

    }
}
