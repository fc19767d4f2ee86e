/*
 * Keeps one machine-wide license state in a single shared manager object. The state lives in the
 * registry as an encrypted binary default value, with plain Name, Company and ID string values
 * beside it. CreateInstance builds the instance and loads that value through
 * GetCurrentLicenseInfo, which decrypts it and unpacks a marshalled GPLICENSEINFO struct followed
 * by an array of earlier unique IDs. A typed key string goes through GetLicenseKeyDataFromString
 * (clean, base32-decode, decrypt, split), then ApplyLicenseKey (merge into a proposed state), and
 * SetLicenseInfo writes it back (pad, encrypt, store). ValidateLicense advances the trial day
 * counter against the stored dates and can persist it, and most methods report through a
 * MIREVO.GPResult code and message instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Runtime.InteropServices;
using System.IO;
using System.Text.RegularExpressions;
namespace SolviTec
{
    /// <summary>
    /// Instances come only from CreateInstance, because the constructor is private, and all callers
    /// share the one static instance. Its fields are the working copy of the registry state: Init
    /// fills them on creation, and SetLicenseInfo refreshes them on each write, so code that reads
    /// the properties sees the last loaded or written state.
    /// </summary>
    public class GPLicenseManager
    {
        /// <summary>
        /// Path under Registry.ClassesRoot that must already exist; SetLicenseInfo and
        /// GetCurrentLicenseInfo both stop with E_ELEMENTNOTFOUND when it is absent, and neither
        /// creates it.
        /// </summary>
        private const string m_strRegGPLicensePath = @"CLSID\{47506D2C-44B1-4f36-8A76-45AC7943503B}";
        /// <summary>
        /// Subkey below the path above; its default value holds the encrypted blob and its named
        /// values hold Name, Company and ID. SetLicenseInfo creates it when missing, but
        /// GetCurrentLicenseInfo reports E_DISPLAYERROR instead.
        /// </summary>
        private const string m_strRegGPLicenseKeyName = @"Aspen";
        /// <summary>
        /// The one shared instance; CreateInstance fills it lazily and DeleteInstance clears it so
        /// the next CreateInstance reloads from the registry.
        /// </summary>
        private static GPLicenseManager m_gpLicenseManager = null;
        /// <summary>
        /// True once a key is known to be applied: Init sets it for a non-zero stored UniqueID,
        /// RegisterLicense sets it after a successful save, and RemoveExistingLicense clears it.
        /// </summary>
        private bool m_bLicenseExists;
        /// <summary>
        /// Working copy of the stored license struct; every write path serializes this (or a state
        /// built from it) into the registry blob.
        /// </summary>
        private GPLICENSEINFO m_gpLicenseInfo = new GPLICENSEINFO();
        /// <summary>
        /// Unique IDs of keys applied before the current one, in insertion order;
        /// SerializeLicenseInfo appends them after the struct, and SetNewUniqueID decides which old
        /// IDs enter it.
        /// </summary>
        private List<uint> m_ltPreviousUnique = new List<uint>();
        /// <summary>
        /// Holder name read from the registry by Init and replaced by SetLicenseInfo only when it
        /// is given a non-empty value.
        /// </summary>
        private string m_strCompanyName = string.Empty;
        private string m_strName = string.Empty;
        private string m_strLicenseID = string.Empty;
        /// <summary>
        /// Starts true and is set true again at the start of every ValidateLicense(bool) call, so
        /// it reads false only after a validation, or a registration, that passed.
        /// </summary>
        private bool m_bLicenseExpired = true;
        /// <summary>
        /// Encrypt and Decrypt derive block and key sizes from array lengths, so these 16-byte
        /// arrays give a 128-bit block and key for decrypting typed license keys.
        /// </summary>
        private static byte[] byteLicenseIV = new byte[16];
        private static byte[] byteLicenseKEY = new byte[16];
        /// <summary>
        /// The 32-byte arrays give Rijndael a 256-bit key and a 256-bit block for the registry
        /// blob, which is why SetLicenseInfo pads data to multiples of 32 bytes.
        /// </summary>
        private static byte[] byteRegistryKEY = new byte[32];
        private static byte[] byteRegistryIV = new byte[32];

        /// <summary>
        /// Private so that the only way to get an instance is CreateInstance, which also runs Init.
        /// </summary>
        private GPLicenseManager()
        {
        }

        /// <summary>
        /// This method will save the instance of the GP License manager before updating the License.
        /// This class instance can be used to restore to previous state as term "license" is used loosely here to covers temporary uninstalled thing also.
        /// </summary>
        public MIREVO.GPResult SaveInstance(out GPLicenseManager gpLicenseManager)
        {
            // Default result; it is replaced by the success or exception code below before
            // returning.
            MIREVO.GPResult gpResult = new MIREVO.GPResult();
            gpLicenseManager = null;

            try
            {
                // MemberwiseClone is shallow: the clone gets the struct field and strings, but
                // refers to the same m_ltPreviousUnique list object as this instance, so list
                // changes made later through either are seen by both.
                gpLicenseManager = MemberwiseClone() as GPLicenseManager;

                gpResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPLicenseManager_SaveInstance(...):-" + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// This method will restore the license to the saved license state, by writing to the registry.
        /// </summary>
        public MIREVO.GPResult RestoreLicense()
        {
            // Pairs with SaveInstance: calling this on the saved clone writes its struct, ID
            // history and names back to the registry and into its own fields.
            MIREVO.GPResult gpResult = new MIREVO.GPResult();

            try
            {
                // ToArray runs before SetLicenseInfo clears the list, so the IDs survive the Clear
                // even when the list is shared with the live instance.
                gpResult = SetLicenseInfo(m_gpLicenseInfo, m_ltPreviousUnique.ToArray(), m_strName, m_strCompanyName, m_strLicenseID);
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPLicenseManager_RestoreLicense(...):-" + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Called once by CreateInstance to load the stored state into the fields; a missing root
        /// path is passed up as an error, while any other load failure falls back to the default
        /// license.
        /// </summary>
        private MIREVO.GPResult Init()
        {
            MIREVO.GPResult gpResult = new MIREVO.GPResult();

            try
            {
                uint[] unPrevUniqueArray = null;

                // Fills the struct, the ID history and the three names straight into the fields
                // through ref and out, so the fields hold whatever was loaded before the result is
                // checked.
                gpResult = GetCurrentLicenseInfo(ref m_gpLicenseInfo, out unPrevUniqueArray, out m_strCompanyName, out m_strName, out m_strLicenseID);

                if (MIREVO.GPResult.SUCCEEDED(gpResult))
                {
                    // A zero UniqueID means no key has been applied, the same test
                    // IsDefaultLicense uses, so only a stored non-zero ID marks the license as
                    // existing.
                    if (m_gpLicenseInfo.UniqueID != 0)
                    {
                        m_bLicenseExists = true;
                    }

                    if (unPrevUniqueArray != null)
                    {
                        m_ltPreviousUnique.AddRange(unPrevUniqueArray);
                    }
                }
                else if (MIREVO.GPResult.E_ELEMENTNOTFOUND != gpResult.ErrorCode)
                {
                    if (!MIREVO.GPResult.FAILED(gpResult = GetDefaultLicense(ref m_gpLicenseInfo)))
                    {
                        // S_FALSE tells the caller that defaults are in use instead of stored
                        // data; the original error message is not kept because GetDefaultLicense
                        // returned a fresh result.
                        gpResult.ErrorCode = MIREVO.GPResult.S_FALSE;
                    } 
                }
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Init(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Puts the field into a non-expired EnterprisePreviewOnly state, the type
        /// ValidateLicense(bool) accepts without any date checks; the other struct members are left
        /// as they were.
        /// </summary>
        private MIREVO.GPResult GetDefaultLicense(ref GPLICENSEINFO m_gpLicenseInfo)
        {
            MIREVO.GPResult gpResult = new MIREVO.GPResult();

            try
            {
                this.m_gpLicenseInfo.TrialExpired = false;
                this.m_gpLicenseInfo.LicenseType = EGPLicenseType.EnterprisePreviewOnly;

                gpResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetDefaultLicense(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Produces an expired EnterpriseSuiteTrial with all counters and the unique ID zeroed and
        /// the dates stamped with today in the dd/MM/yyyy form the date parsers expect.
        /// </summary>
        private MIREVO.GPResult GetDefaultTrailExpiredLicense(ref GPLICENSEINFO m_gpLicenseInfo)
        {
            MIREVO.GPResult gpResult = new MIREVO.GPResult();

            try
            {
                this.m_gpLicenseInfo.TrialExpired = true;
                this.m_gpLicenseInfo.LicenseType = EGPLicenseType.EnterpriseSuiteTrial;
                this.m_gpLicenseInfo.NumDaysElapsed = 0;
                this.m_gpLicenseInfo.PrevUIDCount = 0;
                this.m_gpLicenseInfo.TrialDays = 0;
                this.m_gpLicenseInfo.UniqueID = 0;
                this.m_gpLicenseInfo.InstallDate = System.DateTime.Now.ToString("dd/MM/yyyy",System.Globalization.CultureInfo.InvariantCulture);
                this.m_gpLicenseInfo.ExpiryDate = System.DateTime.Now.ToString("dd/MM/yyyy",System.Globalization.CultureInfo.InvariantCulture);
                m_gpLicenseInfo.PreviousDay = System.DateTime.Now.ToString("dd/MM/yyyy",System.Globalization.CultureInfo.InvariantCulture);

                gpResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetDefaultTrailExpiredLicense(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// With PaddingMode.None the input length must be a whole number of blocks (the IV length),
        /// otherwise FlushFinalBlock throws and the result becomes E_EXCEPTION with a null output.
        /// </summary>
        private static MIREVO.GPResult Encrypt(byte[] bytePlainData, byte[] byteKEY, byte[] byteIV, out byte[] byteCipheredData)
        {
            MIREVO.GPResult gpResult = new MIREVO.GPResult();
            byteCipheredData = null;

            try
            {
                RijndaelManaged rijndaelManaged = new RijndaelManaged();
                rijndaelManaged.Padding = PaddingMode.None;
                rijndaelManaged.Mode = CipherMode.CBC;
                // Block size follows the IV length, so the 32-byte registry IV gives a 256-bit
                // block; Rijndael allows this and plain AES does not, which is why RijndaelManaged
                // is used.
                rijndaelManaged.BlockSize = byteIV.Length * 8;
                rijndaelManaged.KeySize = byteKEY.Length * 8;
                ICryptoTransform iCrypto = rijndaelManaged.CreateEncryptor(byteKEY, byteIV);

                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(ms, iCrypto, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(bytePlainData, 0, bytePlainData.Length);
                        // Flushing the final block before reading the memory stream makes sure
                        // every ciphertext block is in it when ToArray copies it.
                        cryptoStream.FlushFinalBlock();
                        byteCipheredData = ms.ToArray();
                    }
                }

                gpResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                byteCipheredData = null;
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Encrypt(...) :-" + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Reverse of Encrypt with the same settings; a ciphertext that is not a whole number of
        /// blocks makes the stream throw, giving E_EXCEPTION and a null output.
        /// </summary>
        private static MIREVO.GPResult Decrypt(byte[] byteCipheredData, byte[] byteKEY, byte[] byteIV, out byte[] bytePlainData)
        {
            MIREVO.GPResult gpResult = new MIREVO.GPResult();
            bytePlainData = null;

            try
            {
                RijndaelManaged rijndaelManaged = new RijndaelManaged();
                rijndaelManaged.Padding = PaddingMode.None;
                rijndaelManaged.Mode = CipherMode.CBC;
                rijndaelManaged.BlockSize = byteIV.Length * 8;
                rijndaelManaged.KeySize = byteKEY.Length * 8;
                ICryptoTransform iCrypto = rijndaelManaged.CreateDecryptor(byteKEY, byteIV);

                using (MemoryStream ms = new MemoryStream(byteCipheredData))
                {
                    using (CryptoStream cryptoStream = new CryptoStream(ms, iCrypto, CryptoStreamMode.Read))
                    {
                        // With no padding the plaintext is exactly as long as the ciphertext, so
                        // the output buffer takes that length; for a 96-byte blob the buffer is 96
                        // bytes.
                        bytePlainData = new byte[byteCipheredData.Length];
                        cryptoStream.Read(bytePlainData, 0, bytePlainData.Length);
                    }
                }

                gpResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                bytePlainData = null;
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Decrypt(...) :-" + ex.ToString();
            }

            return gpResult;
        }


        /// <summary>
        /// Reads the blob layout SerializeLicenseInfo writes: Marshal.SizeOf(GPLICENSEINFO) bytes
        /// of struct, then PrevUIDCount 4-byte IDs, with any trailing zero padding from
        /// SetLicenseInfo left unread.
        /// </summary>
        private static MIREVO.GPResult DeserializeLicenseInfo(byte[] byteArray, out GPLICENSEINFO gpLicenseInfo, out uint[] unPrevUniqueArray)
        {
            MIREVO.GPResult gpResult = new MIREVO.GPResult();
            GCHandle unmanagedLicenseInfo = new GCHandle();
            GCHandle unmanagedPrevUnique = new GCHandle();

            gpLicenseInfo = new GPLICENSEINFO();
            unPrevUniqueArray = null;

            try
            {
                // A null buffer is the only input rejected before pinning; it returns E_INVALIDARG
                // with an empty struct and a null ID array.
                if (byteArray == null)
                {
                    gpResult.ErrorCode = MIREVO.GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid Serialized bytes.";
                }
                else
                {
                    // The byte array is pinned so its address stays fixed while PtrToStructure and
                    // ReadByte read through a raw pointer; the finally block unpins it.
                    unmanagedLicenseInfo = GCHandle.Alloc(byteArray, GCHandleType.Pinned);

                    if (!unmanagedLicenseInfo.IsAllocated)
                    {
                        gpResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                        gpResult.ErrorMessage = "GCHandle.Alloc(...) failed.";
                    }
                    else
                    {
                        IntPtr ptrLicenseInfo = unmanagedLicenseInfo.AddrOfPinnedObject();

                        if (IntPtr.Zero == ptrLicenseInfo)
                        {
                            gpResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                            gpResult.ErrorMessage = "AddrOfPinnedObject(...) failed";
                        }
                        else
                        {
                            // Copies the struct fields out of the blob's first Marshal.SizeOf
                            // bytes using the struct's marshalling layout.
                            gpLicenseInfo = (GPLICENSEINFO)Marshal.PtrToStructure(ptrLicenseInfo, typeof(GPLICENSEINFO));

                            // With no earlier IDs the ID array stays null, which Init and
                            // SetLicenseInfo both treat as an empty history.
                            if (0 >= gpLicenseInfo.PrevUIDCount)
                            {
                                gpResult.ErrorCode = MIREVO.GPResult.S_OK;
                            }
                            else
                            {
                                // Byte count of the trailing ID list; for PrevUIDCount 3 this is
                                // 12 bytes read from offset Marshal.SizeOf(struct).
                                int nSize = (int)gpLicenseInfo.PrevUIDCount * sizeof(uint);
                                // Moves the read pointer past the struct so the loop below starts
                                // at the first trailing ID.
                                ptrLicenseInfo = (IntPtr)(ptrLicenseInfo.ToInt64() + Marshal.SizeOf(gpLicenseInfo));
                                unPrevUniqueArray = new uint[gpLicenseInfo.PrevUIDCount];
                                // The new uint array is pinned too, so bytes can be written into
                                // it through its address.
                                unmanagedPrevUnique = GCHandle.Alloc(unPrevUniqueArray, GCHandleType.Pinned);

                                if (!unmanagedPrevUnique.IsAllocated)
                                {
                                    gpResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                                    gpResult.ErrorMessage = "GCHandle.Alloc(...) failed.";
                                }
                                else
                                {
                                    IntPtr ptrPrevUnique = unmanagedPrevUnique.AddrOfPinnedObject();

                                    if (IntPtr.Zero == ptrPrevUnique)
                                    {
                                        gpResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                                        gpResult.ErrorMessage = "AddrOfPinnedObject(...) failed";
                                    }
                                    else
                                    {
                                        // Copies byte by byte, keeping the stored byte order of
                                        // each ID, from the blob's tail into the pinned uint
                                        // array.
                                        for (int cnt = 0; cnt < nSize; cnt++)
                                        {
                                            byte byteData = Marshal.ReadByte(ptrLicenseInfo, cnt);
                                            Marshal.WriteByte(ptrPrevUnique, cnt, byteData);
                                        }

                                        gpResult.ErrorCode = MIREVO.GPResult.S_OK;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "DeserializeLicenseInfo(.1.) :-" + ex.ToString();
            }
            finally
            {
                // Each handle is freed only if it was allocated, because an early exit may leave
                // one or both unallocated; a failure while freeing overwrites the result with
                // E_EXCEPTION.
                try
                {
                    if (unmanagedLicenseInfo.IsAllocated)
                    {
                        unmanagedLicenseInfo.Free();
                    }

                    if (unmanagedPrevUnique.IsAllocated)
                    {
                        unmanagedPrevUnique.Free();
                    }
                }
                catch (System.Exception ex)
                {
                    gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                    gpResult.ErrorMessage = "DeserializeLicenseInfo(.2.) :-" + ex.ToString();
                }

            }
            return gpResult;
        }

        /// <summary>
        /// Builds the blob DeserializeLicenseInfo reads: the marshalled struct followed by the IDs,
        /// so the buffer is struct size plus 4 bytes per ID; a 2-entry history adds 8 bytes.
        /// </summary>
        private static MIREVO.GPResult SerializeLicenseInfo(GPLICENSEINFO gpLicenseInfo, uint[] unPrevUniqueArray, out byte[] byteArray)
        {
            MIREVO.GPResult gpResult = new MIREVO.GPResult();
            GCHandle unmanagedLicenseInfo = new GCHandle();
            GCHandle unmanagedPrevUnique = new GCHandle();

            byteArray = null;
            try
            {
                int nLicenseStructSize = 0;
                nLicenseStructSize = Marshal.SizeOf(gpLicenseInfo);
                int nPrevUniqueIDCount = 0;

                // A null array is written as an empty history with PrevUIDCount 0 and no trailing
                // bytes.
                if (unPrevUniqueArray != null)
                {
                    nPrevUniqueIDCount = unPrevUniqueArray.Length;
                }

                int nSize = nPrevUniqueIDCount * sizeof(uint);
                byteArray = new byte[nLicenseStructSize + nSize];

                unmanagedLicenseInfo = GCHandle.Alloc(byteArray, GCHandleType.Pinned);
                if (!unmanagedLicenseInfo.IsAllocated)
                {
                    gpResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                    gpResult.ErrorMessage = "GCHandle.Alloc(...) failed.";
                }
                else
                {
                    IntPtr ptrLicenseInfo = unmanagedLicenseInfo.AddrOfPinnedObject();

                    if (IntPtr.Zero == ptrLicenseInfo)
                    {
                        gpResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                        gpResult.ErrorMessage = "AddrOfPinnedObject(...) failed";
                    }
                    else
                    {
                        // The count is set from the actual array length just before marshalling,
                        // so the stored count always matches the number of IDs appended after it.
                        gpLicenseInfo.PrevUIDCount = (uint)nPrevUniqueIDCount;
                        // fDeleteOld is false because the target is a freshly zeroed byte array
                        // holding no earlier marshalled data to release.
                        Marshal.StructureToPtr(gpLicenseInfo, ptrLicenseInfo, false);

                        if (0 >= nSize)
                        {
                            gpResult.ErrorCode = MIREVO.GPResult.S_OK;
                        }
                        else
                        {
                            // Moves the write pointer to just past the struct, where the IDs
                            // begin.
                            ptrLicenseInfo = (IntPtr)(ptrLicenseInfo.ToInt64() + nLicenseStructSize);
                            unmanagedPrevUnique = GCHandle.Alloc(unPrevUniqueArray, GCHandleType.Pinned);
                            if (!unmanagedPrevUnique.IsAllocated)
                            {
                                gpResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                                gpResult.ErrorMessage = "GCHandle.Alloc(...) failed.";
                            }
                            else
                            {
                                IntPtr ptrPrevUnique = unmanagedPrevUnique.AddrOfPinnedObject();

                                if (IntPtr.Zero == ptrPrevUnique)
                                {
                                    gpResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                                    gpResult.ErrorMessage = "AddrOfPinnedObject(...) failed";
                                }
                                else
                                {
                                    // Copies the pinned uint array's bytes as they lie in memory,
                                    // the same byte order DeserializeLicenseInfo copies back.
                                    for (int cnt = 0; cnt < nSize; cnt++)
                                    {
                                        byte byteData = Marshal.ReadByte(ptrPrevUnique, cnt);
                                        Marshal.WriteByte(ptrLicenseInfo, cnt, byteData);
                                    }
                                    gpResult.ErrorCode = MIREVO.GPResult.S_OK;
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SerializeLicenseInfo(.1.) :-" + ex.ToString();
            }
            finally
            {
                // Unpins both buffers whenever they were pinned; a failure here replaces the
                // result with E_EXCEPTION.
                try
                {
                    if (unmanagedLicenseInfo.IsAllocated)
                    {
                        unmanagedLicenseInfo.Free();
                    }
                    if (unmanagedPrevUnique.IsAllocated)
                    {
                        unmanagedPrevUnique.Free();
                    }
                }
                catch (System.Exception ex)
                {
                    gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                    gpResult.ErrorMessage = "SerializeLicenseInfo(.2.) :-" + ex.ToString();
                }
            }
            
            return gpResult;
        }

        /// <summary>
        /// Updates the in-memory struct and history first and then writes the encrypted blob and
        /// any non-empty names to the registry; if a registry step fails, the fields already hold
        /// the new values while the registry keeps the old ones.
        /// </summary>
        private MIREVO.GPResult SetLicenseInfo(GPLICENSEINFO gpLicenseInfo, uint[] unPrevUniqueIDArray, string strName, string strCompanyName, string strLicenseID)
        {
            MIREVO.GPResult gpResult = new MIREVO.GPResult();

            try
            {
                m_gpLicenseInfo = gpLicenseInfo;
                // The list is cleared and refilled rather than swapped, so anything else sharing
                // this list object (such as a SaveInstance clone) sees the new contents.
                m_ltPreviousUnique.Clear();

                if (unPrevUniqueIDArray != null)
                {
                    m_ltPreviousUnique.AddRange(unPrevUniqueIDArray);
                }
                // Needs CreateSubKey rights on the root path because the license subkey may be
                // created below it.
                using (RegistryKey registryRootKey = Registry.ClassesRoot.OpenSubKey(m_strRegGPLicensePath, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.CreateSubKey | RegistryRights.QueryValues))
                {
                    if (registryRootKey == null)
                    {
                        gpResult.ErrorCode = MIREVO.GPResult.E_ELEMENTNOTFOUND;
                        gpResult.ErrorMessage = "CLSID" + @"\" + @"{47506D2C-44B1-4f36-8A76-45AC7943503B} entry is missing from HKCR. Please repair the package.";
                        goto bailFalse;
                    }
                    else
                    {
                        // Opened with only QueryValues rights to test for existence; if missing,
                        // the subkey is created so the reopen below can succeed.
                        using (RegistryKey registryKeyLicense = registryRootKey.OpenSubKey(m_strRegGPLicenseKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.QueryValues))
                        {
                            if (registryKeyLicense == null)
                            {
                                registryRootKey.CreateSubKey(m_strRegGPLicenseKeyName);
                            }
                        }

                        // Reopened with SetValue rights, which the blob and name writes below
                        // need.
                        using (RegistryKey registryKeyRunDLL = registryRootKey.OpenSubKey(m_strRegGPLicenseKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.QueryValues | RegistryRights.SetValue))
                        {
                            if (registryKeyRunDLL == null)
                            {
                                gpResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                                gpResult.ErrorMessage = "Aspen key is missing.";
                                goto bailFalse;
                            }
                            else
                            {
                                byte[] byteLicenseInfo = null;
                                // A serialization failure keeps its own error code and message in
                                // gpResult because the goto skips the success assignment.
                                if (MIREVO.GPResult.FAILED(gpResult = SerializeLicenseInfo(gpLicenseInfo, unPrevUniqueIDArray, out byteLicenseInfo)))
                                {
                                    goto bailFalse;
                                }

                                // Rounds the blob length up to the next multiple of 32 bytes, the
                                // 256-bit block the registry cipher needs without padding: 70
                                // gives ((69/32)+1)*32 = 96, while 64 stays 64.
                                int nSize = (((byteLicenseInfo.Length - 1) / 32) + 1) * 32;
                                byte[] byteDataPacket = new byte[nSize];

                                int nIndex;
                                // Copies the blob and zero-fills the tail; DeserializeLicenseInfo
                                // never reads these extra bytes because it stops after
                                // PrevUIDCount IDs.
                                for (nIndex = 0; nIndex < nSize; nIndex++)
                                {
                                    if (nIndex < byteLicenseInfo.Length)
                                    {
                                        byteDataPacket[nIndex] = byteLicenseInfo[nIndex];
                                    }
                                    else
                                    {
                                        byteDataPacket[nIndex] = 0x00;
                                    }
                                }

                                byte[] byteCipheredLicenseInfo = null;

                                if (MIREVO.GPResult.FAILED(gpResult = Encrypt(byteDataPacket, byteRegistryKEY, byteRegistryIV, out byteCipheredLicenseInfo)))
                                {
                                    goto bailFalse;
                                }

                                // The empty name writes the key's default value as REG_BINARY, the
                                // same value GetCurrentLicenseInfo reads back with GetValue("").
                                registryKeyRunDLL.SetValue("", byteCipheredLicenseInfo, RegistryValueKind.Binary);
                                // Empty or null names are skipped, so callers pass string.Empty to
                                // keep the stored values; RemoveExistingLicense passes a single
                                // space to overwrite them.
                                if (!string.IsNullOrEmpty(strName))
                                {
                                    registryKeyRunDLL.SetValue("Name", strName);
                                    m_strName = strName;
                                }

                                if (!string.IsNullOrEmpty(strCompanyName))
                                {
                                    registryKeyRunDLL.SetValue("Company", strCompanyName);
                                    m_strCompanyName = strCompanyName;
                                }

                                if (!string.IsNullOrEmpty(strLicenseID))
                                {
                                    registryKeyRunDLL.SetValue("ID", strLicenseID);
                                    m_strLicenseID = strLicenseID;
                                }
                            }
                        }
                    }
                }

                // Reached only when no goto fired; each goto jumps past it, so gpResult keeps the
                // error from the failing step.
                gpResult.ErrorCode = MIREVO.GPResult.S_OK;
            bailFalse:
                ;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Reads the raw registry state without touching any fields. Missing root path gives
        /// E_ELEMENTNOTFOUND, missing subkey or empty blob gives E_DISPLAYERROR with a resource
        /// message, and otherwise the blob is decrypted and unpacked into the ref and out
        /// parameters.
        /// </summary>
        private static MIREVO.GPResult GetCurrentLicenseInfo(ref GPLICENSEINFO gpLicenseInfo, out uint[] unPrevUniqueIDArray, out string strCompanyName, out string strName, out string strLicenseID)
        {
            MIREVO.GPResult gpResult = new MIREVO.GPResult();

            unPrevUniqueIDArray = null;
            strCompanyName = string.Empty;
            strName = string.Empty;
            strLicenseID = string.Empty;
            try
            {
                byte[] byteCipheredLicenseInfo = null;

                // Only QueryValues rights are requested, enough to open the subkey below and read
                // its values.
                using (RegistryKey registryRootKey = Registry.ClassesRoot.OpenSubKey(@m_strRegGPLicensePath, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.QueryValues))
                {
                    if (registryRootKey == null)
                    {
                        gpResult.ErrorCode = MIREVO.GPResult.E_ELEMENTNOTFOUND;
                        gpResult.DisplayErrorMessage = GartaTec.Properties.GPStringResource.IDS_ERR_PREV_REGISTRATION_FAILED;
                        gpResult.ErrorMessage = "Previous registration failed. \nReinstall product.";
                        goto bailFalse;
                    }

                    using (RegistryKey registryKeyLicense = registryRootKey.OpenSubKey(m_strRegGPLicenseKeyName, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.QueryValues))
                    {
                        if (registryKeyLicense == null)
                        {
                            gpResult.ErrorCode = MIREVO.GPResult.E_DISPLAYERROR;
                            gpResult.DisplayErrorMessage = GartaTec.Properties.GPStringResource.IDS_ERR_PREV_REGISTRATION_FAILED;
                            gpResult.ErrorMessage = "Previous registration failed. Reinstall product.";
                            goto bailFalse;
                        }
                        else
                        {
                            // A default value stored as anything but binary makes this cast throw,
                            // which ends in E_EXCEPTION; the names default to empty strings when
                            // their values are absent.
                            byteCipheredLicenseInfo = (byte[])registryKeyLicense.GetValue("", null);
                            strCompanyName = registryKeyLicense.GetValue("Company", string.Empty).ToString();
                            strName = registryKeyLicense.GetValue("Name", string.Empty).ToString();
                            strLicenseID = registryKeyLicense.GetValue("ID", string.Empty).ToString();
                        }
                    }
                }

                if (byteCipheredLicenseInfo == null || byteCipheredLicenseInfo.Length == 0)
                {
                    gpResult.ErrorCode = MIREVO.GPResult.E_DISPLAYERROR;
                    gpResult.DisplayErrorMessage = GartaTec.Properties.GPStringResource.IDS_ERR_PREV_REGISTRATION_FAILED;
                    gpResult.ErrorMessage = "Previous registration failed. Reinstall product.";
                }
                else
                {
                    byte[] byteLicenseInfo = null;

                    // A decrypt failure returns before deserializing, so the ref struct keeps
                    // whatever the caller passed in.
                    if (MIREVO.GPResult.FAILED(gpResult = Decrypt(byteCipheredLicenseInfo, byteRegistryKEY, byteRegistryIV, out byteLicenseInfo)))
                    {
                        goto bailFalse;
                    }

                    // Deserializing replaces the ref struct with the unpacked one and fills the ID
                    // array, which stays null for an empty history.
                    if (MIREVO.GPResult.FAILED(gpResult = DeserializeLicenseInfo(byteLicenseInfo, out gpLicenseInfo, out unPrevUniqueIDArray)))
                    {
                        goto bailFalse;
                    }

                    gpResult.ErrorCode = MIREVO.GPResult.S_OK;
                }
            bailFalse:
                ;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetCurrentLicenseInfo(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Replaces the struct's UniqueID and decides whether the old ID joins the history list.
        /// The type tested is the one in the struct before the caller assigns the new key's type.
        /// </summary>
        private static MIREVO.GPResult SetNewUniqueID(uint unUniqueID, List<uint> ltPrevUniqueID, ref GPLICENSEINFO gpLicenseInfo)
        {
            // Starts as S_OK because this method only reports exceptions.
            MIREVO.GPResult gpResult = new MIREVO.GPResult(string.Empty, MIREVO.GPResult.S_OK);

            try
            {
                uint unCurrentUniqueID = gpLicenseInfo.UniqueID;
                // Written before the history check, so the new ID is set even when the old one is
                // not recorded.
                gpLicenseInfo.UniqueID = unUniqueID;

                if ((EGPLicenseType.HomePremium == gpLicenseInfo.LicenseType) || (EGPLicenseType.AnalyticsOnlyTrial == gpLicenseInfo.LicenseType) || (EGPLicenseType.EnterprisePreviewOnlyTrial == gpLicenseInfo.LicenseType) || (EGPLicenseType.EnterprisePAOnlyTrial == gpLicenseInfo.LicenseType) || (EGPLicenseType.EnterpriseSuiteTrial == gpLicenseInfo.LicenseType))
                {
                    // Unique ID can be activated any number of times for Professional editions.
                    if (0 != unCurrentUniqueID && !ltPrevUniqueID.Contains(unCurrentUniqueID))
                    {
                        // Example: history [5], current ID 9, new ID 12, type
                        // EnterpriseSuiteTrial; 9 is absent, so history becomes [5, 9]. A zero
                        // current ID is never recorded.
                        ltPrevUniqueID.Add(unCurrentUniqueID);
                    }
                }
                else
                {
                    // Unique ID can be activated any single time for Premium editions, as it is time locked.
                    if (0 != unCurrentUniqueID && 0 == ltPrevUniqueID.Count)
                    {
                        // Only the first non-zero old ID is ever kept: history [] with current 9
                        // gives [9], and a later change from 12 to 15 leaves [9] untouched.
                        ltPrevUniqueID.Add(unCurrentUniqueID);
                    }
                }
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetNewUniqueID(...) :- " + ex.ToString();
            }
            
            return gpResult;
        }

        /// <summary>
        /// Splits a decrypted key of at least 15 bytes (fewer makes an index throw and gives
        /// E_EXCEPTION): byte 0 packs type, trial flag and duration; bytes 1–3 count; bytes 4–6
        /// expiry year, month, day; bytes 7–10 unique ID; bytes 11–14 signature.
        /// </summary>
        private static MIREVO.GPResult GetGPLicenseKeyDataFromBytes(byte[] byteGPLicenseKey, out GPLicenseKeyData gpLicenseKeyData)
        {
            MIREVO.GPResult gpResult = new MIREVO.GPResult();
            gpLicenseKeyData = null;

            try
            {
                byte byteCryptoBit = 0x07; // 0000 0111
                // The low three bits give the type, so a value from 0 to 7.
                byte byteLicenseType = (byte)(byteGPLicenseKey[0] & byteCryptoBit);

                byteCryptoBit = 0xF0; // 1111 0000
                // The high four bits are masked but not shifted, so durations are compared as
                // multiples of 16: byte 0 = 0x2B gives duration 0x20, type 3 and the trial bit
                // set.
                byte byteLicenseDuration = (byte)(byteGPLicenseKey[0] & byteCryptoBit);

                byteCryptoBit = 0x08; // 0000 1000
                byte byteTrialBit = (byte)(byteGPLicenseKey[0] & byteCryptoBit);

                // GetName returns null when the number matches no enum member, and Enum.Parse
                // below then throws, so an undefined type or duration ends as E_EXCEPTION.
                string strLicenseType = System.Enum.GetName(typeof(ELicenseType), byteLicenseType);
                string strLicenseDuration = System.Enum.GetName(typeof(ETrialDuration), byteLicenseDuration);
                bool   bTrialBit = false;

                if (0x08 == byteTrialBit)
                {
                    bTrialBit = true;
                }

                byte[] byteLicenseCount = new byte[4];

                int nCnt = 0;
                // Copies bytes 1–3 into the low three bytes and zeroes the top byte, giving a
                // 24-bit count; on a little-endian machine bytes 0x10, 0x00, 0x00 read as 16.
                for (nCnt = 1; nCnt <= 3; nCnt++)
                {
                    byteLicenseCount[nCnt-1] = byteGPLicenseKey[nCnt];
                }
                // After the loop nCnt is 4, so this zeroes byteLicenseCount[3], the high byte.
                byteLicenseCount[nCnt-1] = 0x00;

                uint unLicenseCount = BitConverter.ToUInt32(byteLicenseCount, 0);

                // Byte 4 is a year offset within the current century: with the current year at
                // C*100+50 and byte 4 at 30, the candidate C*100+30 is earlier than now, so the
                // check below moves it to the next century.
                int unLicenseYear = (System.DateTime.Today.Year / 100) * 100 + byteGPLicenseKey[4];

                if (System.DateTime.Today.Year > unLicenseYear)
                {
                    unLicenseYear += 100;
                }

                System.DateTime dtLicenseExpiry;

                try
                {
                     // An impossible month or day (such as month 13) makes the constructor throw;
                     // that is reported as S_FALSE with no key data, which callers test for
                     // explicitly.
                     dtLicenseExpiry = new DateTime(unLicenseYear, byteGPLicenseKey[5], byteGPLicenseKey[6]);
                }
                catch (System.Exception)
                {
                    gpResult.ErrorCode = MIREVO.GPResult.S_FALSE;
                    goto bailFalse;
                }

                byte[] byteUniqueID = new byte[4];

                for (nCnt = 7; nCnt <= 10; nCnt++)
                {
                    byteUniqueID[nCnt - 7] = byteGPLicenseKey[nCnt];
                }

                // The unique ID is read with the machine's byte order, the same way as the count
                // above.
                uint unUniqueID = BitConverter.ToUInt32(byteUniqueID, 0);

                byte[] byteLicenseSignature = new byte[4];

                for (nCnt = 11; nCnt <= 14; nCnt++)
                {
                    byteLicenseSignature[nCnt - 11] = byteGPLicenseKey[nCnt];
                }

                // Four ASCII characters that IsGPLicenseKeyDataValid compares with its expected
                // signature.
                string strLicenseSignature = System.Text.Encoding.ASCII.GetString(byteLicenseSignature);

                // Populate gpLicenseKeyData
                gpLicenseKeyData = new GPLicenseKeyData();
                gpLicenseKeyData.LicenseCount = unLicenseCount;
                gpLicenseKeyData.LicenseExpiry = dtLicenseExpiry;
                gpLicenseKeyData.Signature = strLicenseSignature;
                gpLicenseKeyData.UniqueID = unUniqueID;
                gpLicenseKeyData.IsTrialExtendable = bTrialBit;
                gpLicenseKeyData.LicenseType = (ELicenseType)System.Enum.Parse(typeof(ELicenseType), strLicenseType);
                gpLicenseKeyData.LicenseDuration = (ETrialDuration)System.Enum.Parse(typeof(ETrialDuration), strLicenseDuration);

                gpResult.ErrorCode = MIREVO.GPResult.S_OK;
            bailFalse:
                ;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetGPLicenseKeyDataFromBytes(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Turns the typed key into key data: normalise the text, keep its first 26 characters,
        /// base32-decode, decrypt with the 16-byte license key and IV, then split the bytes; bad
        /// text gives E_INVALIDARG, and a bad expiry date comes back as S_FALSE.
        /// </summary>
        private static MIREVO.GPResult GetLicenseKeyDataFromString(string strLicenseKey, out GPLicenseKeyData gpLicenseKeyData)
        {
            MIREVO.GPResult gpResult = new MIREVO.GPResult();
            gpLicenseKeyData = null;

            try
            {
                // Case and separators are dropped first, so "AB-cd ef" and "abcdef" are the same
                // key.
                strLicenseKey = strLicenseKey.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                strLicenseKey = strLicenseKey.Replace("-", string.Empty);
                strLicenseKey = strLicenseKey.Replace(" ", string.Empty);

                // After the removals above, any character outside ASCII letters and digits rejects
                // the key.
                Regex regexValidCharacters = new Regex("[^0-9A-Za-z]");
                if (regexValidCharacters.IsMatch(strLicenseKey))
                {
                    gpResult.ErrorCode = MIREVO.GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid License Key.";
                }
                else if (30 > strLicenseKey.Length)
                {
                    gpResult.ErrorCode = MIREVO.GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid License Key.";
                }
                else
                {
                    // Only the first 26 characters carry data; positions 27 to 32 become 'x', so
                    // the trailing characters, including the five RegisterLicense stores as the
                    // license ID, never affect the decoded bytes.
                    strLicenseKey = strLicenseKey.Remove(26) + "xxxxxx";
                    byte[] byteGPLicenseKey = null;

                    Base32Encoder base32Encoder = new Base32Encoder();

                    if (MIREVO.GPResult.FAILED(gpResult = base32Encoder.Decode(strLicenseKey, out byteGPLicenseKey)))
                    {
                        goto bailFalse;
                    }

                    if (null == byteGPLicenseKey || 0 == byteGPLicenseKey.Length)
                    {
                        gpResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                        gpResult.ErrorMessage = "Base32 Decoding failed.";
                    }
                    else
                    {
                        byte[] byteDecryptedLicenseKey = null;
                        // The decoded bytes must be a whole number of 16-byte blocks, because
                        // Decrypt uses no padding; otherwise the result is E_EXCEPTION.
                        if (MIREVO.GPResult.FAILED(gpResult = GPLicenseManager.Decrypt(byteGPLicenseKey, byteLicenseKEY, byteLicenseIV, out byteDecryptedLicenseKey)))
                        {
                            goto bailFalse;
                        }

                        // The parse result is returned as is, so its S_FALSE for an impossible
                        // date reaches the callers' S_FALSE checks.
                        gpResult = GetGPLicenseKeyDataFromBytes(byteDecryptedLicenseKey, out gpLicenseKeyData);
                    }
                }
            bailFalse:
                ;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetLicenseKeyData(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// A key is valid only with the expected four-character signature and the
        /// EnterprisePreviewOnly type; a null key, any other signature or any other type gives
        /// false with S_OK, so an invalid key is not an error here.
        /// </summary>
        private static MIREVO.GPResult IsGPLicenseKeyDataValid(GPLicenseKeyData gpLicenseKeyData, out bool bIsValid)
        {
            MIREVO.GPResult gpResult = new MIREVO.GPResult(string.Empty, MIREVO.GPResult.S_OK);
            bIsValid = false;

            try
            {
                if (gpLicenseKeyData != null)
                {
                    if ("GL20" == gpLicenseKeyData.Signature)
                    {
                        if (ELicenseType.EnterprisePreviewOnly == gpLicenseKeyData.LicenseType)
                        {
                            bIsValid = true;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "IsGPLicenseKeyDataValid(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Builds the state the key would produce without changing any field. It returns S_FALSE
        /// for an invalid key, and bIsAcceptable is true only when the resulting state is not
        /// trial-expired. Callers decide whether to save it.
        /// </summary>
        private MIREVO.GPResult ApplyLicenseKey(GPLicenseKeyData gpLicenseKeyData, out GPLICENSEINFO gpLicenseInfo, out List<uint> ltPrevUniqueID, out bool bIsLicenseValid, out bool bIsAcceptable)
        {
            MIREVO.GPResult gpResult = new MIREVO.GPResult(string.Empty, MIREVO.GPResult.S_OK);
            bIsLicenseValid = false;
            bIsAcceptable = false;
            gpLicenseInfo = new GPLICENSEINFO();
            ltPrevUniqueID = null;

            try
            {
                if (gpLicenseKeyData == null)
                {
                    gpResult.ErrorCode = MIREVO.GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid License Key Data.";
                }
                else
                {
                    // Validate LicenseKey agains current configuration
                    if (MIREVO.GPResult.FAILED(gpResult = IsGPLicenseKeyDataValid(gpLicenseKeyData, out bIsLicenseValid)))
                    {
                        goto bailFalse;
                    }

                    // An invalid key stops here with S_FALSE, and gpLicenseInfo stays an empty
                    // struct with a null history.
                    if (false == bIsLicenseValid)
                    {
                        gpResult.ErrorCode = MIREVO.GPResult.S_FALSE;
                        goto bailFalse;
                    }

                    // The proposed state starts from the current struct and a new list holding the
                    // current history, so history edits below do not reach m_ltPreviousUnique.
                    gpLicenseInfo = m_gpLicenseInfo;
                    ltPrevUniqueID = new List<uint>();
                    ltPrevUniqueID.AddRange(m_ltPreviousUnique);

                    // A key of unlimited duration is always applied, even if its ID was used
                    // before, and maps to the matching non-trial type.
                    if (ETrialDuration.Unlimited == gpLicenseKeyData.LicenseDuration)
                    {
                        if (MIREVO.GPResult.FAILED(gpResult = SetNewUniqueID(gpLicenseKeyData.UniqueID, ltPrevUniqueID, ref gpLicenseInfo)))
                        {
                            goto bailFalse;
                        }

                        // Applying an unlimited key clears any earlier trial expiry.
                        gpLicenseInfo.TrialExpired = false;

                        switch (gpLicenseKeyData.LicenseType)
                        {
                            case ELicenseType.HomePremium:
                                {
                                    gpLicenseInfo.LicenseType = EGPLicenseType.HomePremium;
                                }
                                break;
                            case ELicenseType.AnalyticsOnly:
                                {
                                    gpLicenseInfo.LicenseType = EGPLicenseType.AnalyticsOnly;
                                }
                                break;
                            case ELicenseType.EnterprisePreviewOnly:
                                {
                                    gpLicenseInfo.LicenseType = EGPLicenseType.EnterprisePreviewOnly;
                                }
                                break;
                            case ELicenseType.EnterprisePAOnly:
                                {
                                    gpLicenseInfo.LicenseType = EGPLicenseType.EnterprisePAOnly;
                                }
                                break;
                            case ELicenseType.EnterpriseSuite:
                                {
                                    gpLicenseInfo.LicenseType = EGPLicenseType.EnterpriseSuite;
                                }
                                break;
                            default:
                                {
                                    gpResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                                    gpResult.ErrorMessage = "Invalid License Type.";
                                }
                                break;
                        }
                        // The default branch sets E_FAIL, and this check stops before
                        // bIsAcceptable is computed.
                        if (MIREVO.GPResult.FAILED(gpResult))
                        {
                            goto bailFalse;
                        }
                    }
                    else
                    {
                        // A time-limited key is applied only when its ID is neither the current
                        // one nor in the history; a reused ID goes to the else branch, which
                        // returns S_OK with bIsAcceptable false.
                        if (gpLicenseInfo.UniqueID != gpLicenseKeyData.UniqueID && !ltPrevUniqueID.Contains(gpLicenseKeyData.UniqueID))
                        {
                            uint unOldUniqueID = gpLicenseInfo.UniqueID;

                            if (MIREVO.GPResult.FAILED(gpResult = SetNewUniqueID(gpLicenseKeyData.UniqueID, ltPrevUniqueID, ref gpLicenseInfo)))
                            {
                                goto bailFalse;
                            }

                            // A new trial starts when the key is marked extendable or when this is
                            // the machine's first key (no history and current ID 0). Otherwise
                            // only the ID changes, and acceptability follows the current
                            // TrialExpired flag.
                            if (gpLicenseKeyData.IsTrialExtendable || (0 == ltPrevUniqueID.Count && 0 == unOldUniqueID))
                            {
                                gpLicenseInfo.TrialExpired = false;

                                switch (gpLicenseKeyData.LicenseType)
                                {
                                    case ELicenseType.HomePremium:
                                        {
                                            gpLicenseInfo.LicenseType = EGPLicenseType.HomePremiumTrial;
                                        }
                                        break;
                                    case ELicenseType.AnalyticsOnly:
                                        {
                                            gpLicenseInfo.LicenseType = EGPLicenseType.AnalyticsOnlyTrial;
                                        }
                                        break;
                                    case ELicenseType.EnterprisePreviewOnly:
                                        {
                                            gpLicenseInfo.LicenseType = EGPLicenseType.EnterprisePreviewOnlyTrial;
                                        }
                                        break;
                                    case ELicenseType.EnterprisePAOnly:
                                        {
                                            gpLicenseInfo.LicenseType = EGPLicenseType.EnterprisePAOnlyTrial;
                                        }
                                        break;
                                    case ELicenseType.EnterpriseSuite:
                                        {
                                            gpLicenseInfo.LicenseType = EGPLicenseType.EnterpriseSuiteTrial;
                                        }
                                        break;
                                    default:
                                        {
                                            gpResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                                            gpResult.ErrorMessage = "Invalid License Type.";
                                        }
                                        break;
                                }
                                if (MIREVO.GPResult.FAILED(gpResult))
                                {
                                    goto bailFalse;
                                }

                                // The key's expiry date is an absolute limit that ValidateLicense
                                // and GetLicenseTrialExpiryDate check alongside the day count.
                                gpLicenseInfo.ExpiryDate = gpLicenseKeyData.LicenseExpiry.ToString("dd/MM/yyyy",System.Globalization.CultureInfo.InvariantCulture);
                                // PreviousDay and InstallDate are both set to today, so
                                // ValidateLicense counts elapsed days from this moment.
                                gpLicenseInfo.PreviousDay = System.DateTime.Today.ToString("dd/MM/yyyy",System.Globalization.CultureInfo.InvariantCulture);
                                gpLicenseInfo.InstallDate = System.DateTime.Today.ToString("dd/MM/yyyy",System.Globalization.CultureInfo.InvariantCulture);
                                gpLicenseInfo.NumDaysElapsed = 0;
                                // 30 is set first so that any duration not listed below keeps a
                                // 30-day trial.
                                gpLicenseInfo.TrialDays = 30;

                                switch (gpLicenseKeyData.LicenseDuration)
                                {
                                    case ETrialDuration.Trial15Days:
                                        {
                                            gpLicenseInfo.TrialDays = 15;
                                        }
                                        break;
                                    case ETrialDuration.Trial30Days:
                                        {
                                            gpLicenseInfo.TrialDays = 30;
                                        }
                                        break;
                                    case ETrialDuration.Trial45Days:
                                        {
                                            gpLicenseInfo.TrialDays = 45;
                                        }
                                        break;
                                    case ETrialDuration.Trial60Days:
                                        {
                                            gpLicenseInfo.TrialDays = 60;
                                        }
                                        break;
                                    case ETrialDuration.Trial6Months:
                                        {
                                            gpLicenseInfo.TrialDays = 180;
                                        }
                                        break;
                                    case ETrialDuration.TrialOneYear:
                                        {
                                            gpLicenseInfo.TrialDays = 365;
                                        }
                                        break;
                                    default:
                                        {
                                            // Keep Thirty Days as default.
                                        }break;
                                }
                            }
                        }
                        else
                        {
                            goto bailFalse;
                        }
                    }

                    // Acceptable means the proposed state is not trial-expired; a key reaching
                    // here through the non-new-trial path inherits that flag from the current
                    // state.
                    if (false == gpLicenseInfo.TrialExpired)
                    {
                        bIsAcceptable = true;
                    }
                }
            bailFalse:
                ;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ApplyLicenseKey(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Turns a stored state into a display state and date: the five non-trial types are
        /// Unlimited, and a trial is Expired or runs until the earlier of today plus remaining days
        /// and the stored expiry date.
        /// </summary>
        private static MIREVO.GPResult GetLicenseTrialExpiryDate(GPLICENSEINFO gpLicenseInfo, out ELicenseState eLicenseState, out System.DateTime dtExpiryDate)
        {
            MIREVO.GPResult gpResult = new MIREVO.GPResult(string.Empty, MIREVO.GPResult.S_OK);
            dtExpiryDate = System.DateTime.Today;
            eLicenseState = ELicenseState.Expired;

            try
            {
                if ((EGPLicenseType.HomePremium == gpLicenseInfo.LicenseType) || (EGPLicenseType.AnalyticsOnly == gpLicenseInfo.LicenseType) || (EGPLicenseType.EnterprisePreviewOnly == gpLicenseInfo.LicenseType) || (EGPLicenseType.EnterprisePAOnly == gpLicenseInfo.LicenseType) || (EGPLicenseType.EnterpriseSuite == gpLicenseInfo.LicenseType))
                {
                    eLicenseState = ELicenseState.Unlimited;
                }
                else
                {
                    if (gpLicenseInfo.TrialExpired)
                    {
                        eLicenseState = ELicenseState.Expired;
                    }
                    else
                    {
                        // It is a trial.
                        eLicenseState = ELicenseState.Trial;
                        // Computed before the check below, so when elapsed days exceed TrialDays
                        // this unsigned subtraction wraps around but the value is never used.
                        uint unRemainingDays = gpLicenseInfo.TrialDays - gpLicenseInfo.NumDaysElapsed;
                        if (gpLicenseInfo.NumDaysElapsed > gpLicenseInfo.TrialDays)
                        {
                            eLicenseState = ELicenseState.Expired;
                        }
                        else
                        {
                            // Example: TrialDays 30 and NumDaysElapsed 12 give today + 18 days;
                            // reaching exactly TrialDays gives today itself, which still counts as
                            // Trial.
                            dtExpiryDate = dtExpiryDate.AddDays(unRemainingDays);

                            System.DateTime dtMaxLimit = new DateTime();

                            // An unparsable stored expiry returns S_FALSE with the state still
                            // Trial and the date already advanced.
                            if (false == DateTime.TryParseExact(gpLicenseInfo.ExpiryDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dtMaxLimit))
                            {
                                gpResult.ErrorCode = MIREVO.GPResult.S_FALSE;
                                gpResult.ErrorMessage = "Failed to Parse Expiry Date.";
                                goto bailFalse;
                            }

                            // The stored expiry caps the result: if today + 18 days falls after
                            // it, the stored date is reported instead.
                            if (0 > dtMaxLimit.CompareTo(dtExpiryDate))
                            {
                                dtExpiryDate = dtMaxLimit;
                            }

                            // Only a date strictly before today marks the trial expired, which can
                            // happen when the capped expiry date has passed.
                            if (0 < System.DateTime.Today.CompareTo(dtExpiryDate))
                            {
                                eLicenseState = ELicenseState.Expired;
                            }
                        }
                    }
                }
            bailFalse:
                ;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetLicenseTrialExpiryDate(...) :- " + ex.ToString();
            }

            return gpResult;
        }

		/// <summary>
		/// Applies a typed key and saves it when it is valid and acceptable. An invalid key or an
		/// impossible date gives S_FALSE; a valid but unacceptable key gives S_OK and saves
		/// nothing. Name and company are written only if non-empty.
		/// </summary>
		public MIREVO.GPResult RegisterLicense(string strLicenseKey, string strName, string strCompanyName)
		{
            MIREVO.GPResult gpResult = new MIREVO.GPResult();

            try
            {
                {
                    GPLicenseKeyData gpLicenseKeyData = null;

                    // Both failures and S_FALSE (an impossible expiry date) stop here, and that
                    // result is returned.
                    if (!MIREVO.GPResult.FAILED(gpResult = GetLicenseKeyDataFromString(strLicenseKey, out gpLicenseKeyData)) && gpResult.ErrorCode != MIREVO.GPResult.S_FALSE)
                    {
                        GPLICENSEINFO gpLicenseInfo;
                        List<uint> ltPrevUniqueID = null;
                        bool bIsLicenseValid = false;
                        bool bIsAcceptable = false;

                        if (!MIREVO.GPResult.FAILED(gpResult = ApplyLicenseKey(gpLicenseKeyData, out gpLicenseInfo, out ltPrevUniqueID, out bIsLicenseValid, out bIsAcceptable)))
                        {
                            if (false == bIsLicenseValid)
                            {
                                gpResult.ErrorCode = MIREVO.GPResult.S_FALSE;
                            }
                            else if (false == bIsAcceptable)
                            {
                                // A valid but unacceptable key, such as a reused trial ID, is
                                // reported as S_OK with nothing saved, so callers cannot tell it
                                // from success by the code alone.
                                gpResult.ErrorCode = MIREVO.GPResult.S_OK;
                            }
                            else
                            {
                                // Takes the last five characters of the key as typed, before
                                // dashes are removed: a key ending in "-AB12C" stores "AB12C". The
                                // 30-character check above guarantees the string is long enough.
                                string strLicenseID = strLicenseKey.Substring(strLicenseKey.Length - 5);

                                if (!MIREVO.GPResult.FAILED(gpResult = SetLicenseInfo(gpLicenseInfo, ltPrevUniqueID.ToArray(), strName, strCompanyName, strLicenseID)))
                                {
                                    // The flags are set only after the registry write succeeded;
                                    // the struct and history fields were already replaced inside
                                    // SetLicenseInfo.
                                    m_bLicenseExpired = false;
                                    m_bLicenseExists = true;   // Once later on we can uninstall the license, we set this to "false".
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "RegisterLicense(...) :- " + ex.ToString();
            }
            finally
            {
                if (MIREVO.GPResult.SUCCEEDED(gpResult))
                {
                    // Sends the update notification whenever the final result counts as succeeded,
                    // including the no-save outcomes above. Its result is tested but discarded, so
                    // a notification failure never changes what RegisterLicense returns.
                    MIREVO.GPResult.FAILED(SDLGCommunicator.SendLicenseUpdateNotification());
                }
            }

			return gpResult;
		}

        /// <summary>
        /// Maps each of the ten license types to its localized display name; any other value gives
        /// E_FAIL with an empty name.
        /// </summary>
        private static MIREVO.GPResult GetLicenseTypeNameFromType(EGPLicenseType eLicenseType, out string strLicenseType)
        {
            MIREVO.GPResult gpResult = new MIREVO.GPResult(string.Empty, MIREVO.GPResult.S_OK);
            strLicenseType = string.Empty;

            try
            {
                switch (eLicenseType)
                {
                    case EGPLicenseType.HomePremium:
                        {
                            strLicenseType = GartaTec.Properties.GPStringResource.IDS_LICENSEMANAGER_LICENSETYPE_HOMEPREMIUM;
                        }
                        break;
                    case EGPLicenseType.HomePremiumTrial:
                        {
                            strLicenseType = GartaTec.Properties.GPStringResource.IDS_LICENSEMANAGER_LICENSETYPE_HOMETRIAL;
                        }
                        break;
                    case EGPLicenseType.AnalyticsOnly:
                        {
                            strLicenseType = GartaTec.Properties.GPStringResource.IDS_LICENSEMANAGER_LICENSETYPE_ANALYTICSONLY;
                        }
                        break;
                    case EGPLicenseType.AnalyticsOnlyTrial:
                        {
                            strLicenseType = GartaTec.Properties.GPStringResource.IDS_LICENSEMANAGER_LICENSETYPE_ANALYTICSONLYTRIAL;
                        }
                        break;
                    case EGPLicenseType.EnterprisePreviewOnly:
                        {
                            strLicenseType = GartaTec.Properties.GPStringResource.IDS_LICENSEMANAGER_LICENSETYPE_PREVIEWONLY;
                        }
                        break;
                    case EGPLicenseType.EnterprisePreviewOnlyTrial:
                        {
                            strLicenseType = GartaTec.Properties.GPStringResource.IDS_LICENSEMANAGER_LICENSETYPE_PREVIEWONLYTRIAL;
                        }
                        break;
                    case EGPLicenseType.EnterprisePAOnly:
                        {
                            strLicenseType = GartaTec.Properties.GPStringResource.IDS_LICENSEMANAGER_LICENSETYPE_PAONLY;
                        }
                        break;
                    case EGPLicenseType.EnterprisePAOnlyTrial:
                        {
                            strLicenseType = GartaTec.Properties.GPStringResource.IDS_LICENSEMANAGER_LICENSETYPE_PAONLYTRIAL;
                        }
                        break;
                    case EGPLicenseType.EnterpriseSuite:
                        {
                            strLicenseType = GartaTec.Properties.GPStringResource.IDS_LICENSEMANAGER_LICENSETYPE_ENTSUITE;
                        }
                        break;
                    case EGPLicenseType.EnterpriseSuiteTrial:
                        {
                            strLicenseType = GartaTec.Properties.GPStringResource.IDS_LICENSEMANAGER_LICENSETYPE_ENTSUITETRIAL;
                        }
                        break;
                    default:
                        {
                            gpResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                            gpResult.ErrorMessage = "Invalid License Type";
                        }
                        break;
                }
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetLicenseTypeNameFromType(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Only drops the shared reference; registry and earlier-handed instances are untouched,
        /// and the next CreateInstance builds and loads a fresh instance.
        /// </summary>
        public static void DeleteInstance()
        {
            m_gpLicenseManager = null;
        }

        /// <summary>
        /// Creates and loads the shared instance on first use and returns it on every later call
        /// without reloading.
        /// </summary>
        public static MIREVO.GPResult CreateInstance(out GPLicenseManager gpLicenseManger)
        {
            MIREVO.GPResult gpResult = new MIREVO.GPResult(string.Empty, MIREVO.GPResult.S_OK);
            gpLicenseManger = null;

            try
            {
                if (m_gpLicenseManager == null)
                {
                    m_gpLicenseManager = new GPLicenseManager();

                    // When Init fails, the out parameter stays null but the static field keeps the
                    // new instance, so the next call skips Init and returns that instance.
                    if (MIREVO.GPResult.FAILED(gpResult = m_gpLicenseManager.Init()))
                    {
                        goto bailFalse; 
                    }
                }
                // Reached after a non-failing Init, including the S_FALSE default-license
                // fallback.
                gpLicenseManger = m_gpLicenseManager;
            bailFalse:
                ;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "CreateInstance(...) :- " + ex.ToString();
            }

            return gpResult;
        }
        
        /// <summary>
        /// Takes the license off the machine while keeping its history. It clears the unique ID and
        /// marks the state trial-expired. It converts a non-trial type to its trial counterpart and
        /// saves. strExpiryDate is always the expired message, and strLicenseType names the
        /// converted type.
        /// </summary>
        public MIREVO.GPResult RemoveExistingLicense(out string strLicenseType, out string strExpiryDate)
        {

            MIREVO.GPResult gpResult = new MIREVO.GPResult();
            strLicenseType = string.Empty;
            strExpiryDate = GartaTec.Properties.GPStringResource.IDS_LICENSEDIALOG_TEXT_MSG_EXPIRED;

            try
            {
                GPLICENSEINFO gpLicenseInfo = m_gpLicenseInfo;
                List<uint> ltPrevUniqueID = new List<uint>();
                ltPrevUniqueID.AddRange(m_ltPreviousUnique);
                // Marking the proposed state expired keeps this machine from reverting to a
                // running trial after removal.
                gpLicenseInfo.TrialExpired = true;

                // Setting ID 0 records the removed ID in the history according to SetNewUniqueID's
                // rules, which test the type before the trial conversion below.
                if (!MIREVO.GPResult.FAILED(gpResult = SetNewUniqueID((uint)0, ltPrevUniqueID, ref gpLicenseInfo)))
                {
                    if (EGPLicenseType.HomePremium == gpLicenseInfo.LicenseType)
                    {
                        gpLicenseInfo.LicenseType = EGPLicenseType.HomePremiumTrial;
                    }
                    else if (EGPLicenseType.AnalyticsOnly == gpLicenseInfo.LicenseType)
                    {
                        gpLicenseInfo.LicenseType = EGPLicenseType.AnalyticsOnlyTrial;
                    }
                    else if (EGPLicenseType.EnterprisePreviewOnly == gpLicenseInfo.LicenseType)
                    {
                        gpLicenseInfo.LicenseType = EGPLicenseType.EnterprisePreviewOnlyTrial;
                    }
                    else if (EGPLicenseType.EnterprisePAOnly == gpLicenseInfo.LicenseType)
                    {
                        gpLicenseInfo.LicenseType = EGPLicenseType.EnterprisePAOnlyTrial;
                    }
                    else if (EGPLicenseType.EnterpriseSuite == gpLicenseInfo.LicenseType)
                    {
                        gpLicenseInfo.LicenseType = EGPLicenseType.EnterpriseSuiteTrial;
                    }

                    if (!MIREVO.GPResult.FAILED(gpResult = GetLicenseTypeNameFromType(gpLicenseInfo.LicenseType, out strLicenseType)))
                    {
                        // Single spaces are used because SetLicenseInfo skips empty strings; a
                        // space is non-empty, so the stored Name, Company and ID are actually
                        // overwritten.
                        m_strName = " ";
                        m_strCompanyName = " ";
                        m_strLicenseID = " ";
                        if (!MIREVO.GPResult.FAILED(gpResult = SetLicenseInfo(gpLicenseInfo, ltPrevUniqueID.ToArray(), m_strName, m_strCompanyName, m_strLicenseID)))
                        {
                            // The flags change only after the registry write succeeded.
                            m_bLicenseExpired = true;
                            m_bLicenseExists = false;
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "RemoveExistingLicense(...) :-" + ex.ToString();
            }
            
            return gpResult;
        }

        /// <summary>
        /// Updates the expiry flag and day counter from the current date, optionally saving them.
        /// EnterprisePreviewOnly never expires; a trial already marked expired stays expired;
        /// otherwise install, expiry and trial-length checks run before days since PreviousDay are
        /// added to NumDaysElapsed.
        /// </summary>
        public MIREVO.GPResult ValidateLicense(bool bUpdateLicenseInfoInReg)
        {
            MIREVO.GPResult gpResult = new MIREVO.GPResult(string.Empty, MIREVO.GPResult.S_OK);
            // Reset first so that every branch not explicitly passing leaves the license expired,
            // including date parse failures.
            m_bLicenseExpired = true;

            try
            {
                #region Simple Conditional Validation based on License Type

                if (EGPLicenseType.EnterprisePreviewOnly == m_gpLicenseInfo.LicenseType)
                {
                    m_bLicenseExpired = false;
                }

                #endregion Simple Conditional Validation based on License Type

                #region Complex License Validation based on License Type

                else if (false == m_gpLicenseInfo.TrialExpired)
                {
                    #region Check and Update NumDaysElapsed

                    System.DateTime dtInstallDate = new System.DateTime();
                   
                    if (false == DateTime.TryParseExact(m_gpLicenseInfo.InstallDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dtInstallDate))
                    {
                        gpResult.ErrorCode = MIREVO.GPResult.S_FALSE;
                        gpResult.ErrorMessage = "Failed to Parse Installed Date.";
                    }
                    else if (0 <= System.DateTime.Today.CompareTo(dtInstallDate))
                    {
                        System.DateTime dtExpiryDate = new System.DateTime();

                        if (false == DateTime.TryParseExact(m_gpLicenseInfo.ExpiryDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dtExpiryDate))
                        {
                            gpResult.ErrorCode = MIREVO.GPResult.S_FALSE;
                            gpResult.ErrorMessage = "Failed to Parse Expiry Date.";
                        }
                        else if (0 >= System.DateTime.Today.CompareTo(dtExpiryDate))
                        {
                            // The trial may not outlast install date plus TrialDays, whatever the
                            // elapsed count says.
                            System.DateTime dtMaxLimit = dtInstallDate.AddDays(m_gpLicenseInfo.TrialDays);
                            if (0 >= System.DateTime.Today.CompareTo(dtMaxLimit))
                            {
                                System.DateTime dtPrevDate = new System.DateTime();

                                if (false == DateTime.TryParseExact(m_gpLicenseInfo.PreviousDay, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dtPrevDate))
                                {
                                    gpResult.ErrorCode = MIREVO.GPResult.S_FALSE;
                                    gpResult.ErrorMessage = "Failed to Parse Previous Date.";
                                }
                                else
                                {
                                    // Days since the last validation are added as an absolute
                                    // value, so moving the clock back 3 days still adds 3; two
                                    // calls on the same day add 0.
                                    TimeSpan elapsedTime = System.DateTime.Today.Subtract(dtPrevDate);
                                    m_gpLicenseInfo.NumDaysElapsed += (uint)Math.Abs(elapsedTime.Days);

                                    // Example: NumDaysElapsed 10 and PreviousDay 3 days ago give
                                    // 13, and with TrialDays 30 the trial stays valid; the last
                                    // day, 30 of 30, still passes.
                                    if (m_gpLicenseInfo.TrialDays >= m_gpLicenseInfo.NumDaysElapsed)
                                    {
                                        m_bLicenseExpired = false;
                                    }
                                    else
                                    {
                                        // Trial is expired.
                                    }
                                }
                            }
                            else
                            {
                                // Trial period is expired.
                            }
                        }
                        else
                        {
                            // License is expired.
                        }
                    }
                    else
                    {
                        // Clock has been wound back. Trial expired.
                    }


                    #endregion Check and Update NumDaysElapsed

                }

                #endregion Complex License Validation based on License Type
                // Writing the result into TrialExpired makes expiry sticky: once true, the
                // day-counting branch above is never entered again.
                m_gpLicenseInfo.TrialExpired = m_bLicenseExpired;
                // Stamping today means the next call counts only the days after this one.
                m_gpLicenseInfo.PreviousDay = System.DateTime.Today.ToString("dd/MM/yyyy",System.Globalization.CultureInfo.InvariantCulture);
                
                if (bUpdateLicenseInfoInReg)
                {
                    // Empty names keep the stored Name, Company and ID; this result replaces any
                    // S_FALSE from a date parse failure above.
                    gpResult = SetLicenseInfo(m_gpLicenseInfo, m_ltPreviousUnique.ToArray(), string.Empty, string.Empty, string.Empty);
                }
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ValidateLicense(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Refreshes the in-memory state with ValidateLicense(false), which saves nothing, and then
        /// reports names, the type's display name and the state and expiry from
        /// GetLicenseTrialExpiryDate.
        /// </summary>
        public MIREVO.GPResult GetLicenseInfo(out string strLicenseType, out ELicenseState eLicenseState, out System.DateTime dtExpiryDate, out string strUserName, out string strCompanyName, out string strLicenseID)
        {
            MIREVO.GPResult gpResult = new MIREVO.GPResult();
            dtExpiryDate = System.DateTime.Today;
            eLicenseState = ELicenseState.Expired;
            strLicenseType = string.Empty;
            strUserName = string.Empty;
            strCompanyName = string.Empty;
            strLicenseID = string.Empty;
            try
            {
                if (!MIREVO.GPResult.FAILED(gpResult = ValidateLicense(false)))
                {
                    strUserName = m_strName;
                    strCompanyName = m_strCompanyName;
                    strLicenseID = m_strLicenseID;
                    if (!MIREVO.GPResult.FAILED(gpResult = GetLicenseTypeNameFromType(m_gpLicenseInfo.LicenseType, out strLicenseType)))
                    {
                        if (!MIREVO.GPResult.FAILED(gpResult = GetLicenseTrialExpiryDate(m_gpLicenseInfo, out eLicenseState, out dtExpiryDate)))
                        {
                            gpResult.ErrorCode = MIREVO.GPResult.S_OK;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetLicenseInfo(...) :- " + ex.ToString();
            } 

            return gpResult;
        }

        /// <summary>
        /// Uses the last counted NumDaysElapsed without revalidating, and gives 0 when elapsed days
        /// reach or exceed TrialDays.
        /// </summary>
        public MIREVO.GPResult GetRemainingTrialDays(out uint remainingTrailDays)
        {
            MIREVO.GPResult gpResult = new MIREVO.GPResult();
            remainingTrailDays = 0;
            try
            {
                // The comparison keeps the unsigned subtraction from wrapping: TrialDays 30 and
                // elapsed 12 give 18, while elapsed 31 gives 0.
                if (m_gpLicenseInfo.TrialDays > m_gpLicenseInfo.NumDaysElapsed)
                {
                    remainingTrailDays = m_gpLicenseInfo.TrialDays - m_gpLicenseInfo.NumDaysElapsed;
                }
                gpResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = MIREVO.GPResult.S_FALSE;
                MIREVO.GPResult.LogException("GetReportData(...):" + ex.ToString());
            }
            return gpResult;
        }

		/// <summary>
		/// Previews a typed key without saving. It refreshes the current state, applies the key to
		/// a copy, and reports validity and acceptability. It also gives the resulting type's
		/// display name and an expiry text: the unlimited message, the expired message or a long
		/// date.
		/// </summary>
		public MIREVO.GPResult ValidateLicense(string strLicenseKey, out bool bIsLicenseValid, out string strLicenseType, out string strExpiryDate, out bool bIsLicenseAcceptable)
		{
			MIREVO.GPResult gpResult = new MIREVO.GPResult();
			bIsLicenseAcceptable = false;
			bIsLicenseValid = false;
			strLicenseType = string.Empty;
			strExpiryDate = string.Empty;

			try
			{
				if (!MIREVO.GPResult.FAILED(gpResult = ValidateLicense(false)))
				{
					GPLicenseKeyData gpLicenseKeyData = null;

					if (!MIREVO.GPResult.FAILED(gpResult = GetLicenseKeyDataFromString(strLicenseKey, out gpLicenseKeyData)) && gpResult.ErrorCode != MIREVO.GPResult.S_FALSE)
					{
						GPLICENSEINFO gpLicenseInfo;
						List<uint> ltPrevUniqueID = null;

						// The proposed state from ApplyLicenseKey, not the field, is what the type
						// name and expiry text below describe.
						if (!MIREVO.GPResult.FAILED(gpResult = ApplyLicenseKey(gpLicenseKeyData, out gpLicenseInfo, out ltPrevUniqueID, out bIsLicenseValid, out bIsLicenseAcceptable)))
						{
							if (false == bIsLicenseValid)
							{
								gpResult.ErrorCode = MIREVO.GPResult.S_FALSE;
							}
							else if (!MIREVO.GPResult.FAILED(gpResult = GetLicenseTypeNameFromType(gpLicenseInfo.LicenseType, out strLicenseType)))
							{
								System.DateTime dtExpiryDate;
								ELicenseState eLicenseState;

								if (!MIREVO.GPResult.FAILED(gpResult = GetLicenseTrialExpiryDate(gpLicenseInfo, out eLicenseState, out dtExpiryDate)))
								{
                                    if (ELicenseState.Unlimited == eLicenseState)
                                    {
                                        strExpiryDate = GartaTec.Properties.GPStringResource.IDS_LICENSEDIALOG_TEXT_MSG_UNLIMITED;
                                    }
                                    else if (ELicenseState.Expired == eLicenseState)
                                    {
                                        strExpiryDate = GartaTec.Properties.GPStringResource.IDS_LICENSEDIALOG_TEXT_MSG_EXPIRED;
                                    }
                                    else
                                    {
                                        strExpiryDate = dtExpiryDate.ToLongDateString();
                                    }

									gpResult.ErrorCode = MIREVO.GPResult.S_OK;
								}
							}
						}
					}
				}
			}
			catch (System.Exception ex)
			{
				gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "ValidateLicense(...) :- " + ex.ToString();
			}

			return gpResult;
		}

        /// <summary>
        /// The type from the working struct, valid after CreateInstance and refreshed by every
        /// SetLicenseInfo.
        /// </summary>
        public EGPLicenseType LicenseType { get { return m_gpLicenseInfo.LicenseType; } }
        /// <summary>
        /// Reflects the last ValidateLicense, RegisterLicense or RemoveExistingLicense outcome and
        /// starts as true.
        /// </summary>
        public bool IsLicenseExpired { get { return m_bLicenseExpired; } }
        public bool LicenseExist { get { return m_bLicenseExists; } }
        /// <summary>
        /// True when no key ID is applied: on a fresh or default state, or after
        /// RemoveExistingLicense set the ID to 0.
        /// </summary>
        public bool IsDefaultLicense
        {
            get
            {
                if (0 == m_gpLicenseInfo.UniqueID)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Uses the same five non-trial types that GetLicenseTrialExpiryDate reports as Unlimited.
        /// </summary>
        public bool IsLicenseUnlimited 
        {
            get
            {
                if ((EGPLicenseType.HomePremium == m_gpLicenseInfo.LicenseType) || (EGPLicenseType.AnalyticsOnly == m_gpLicenseInfo.LicenseType) || (EGPLicenseType.EnterprisePreviewOnly == m_gpLicenseInfo.LicenseType) || (EGPLicenseType.EnterprisePAOnly == m_gpLicenseInfo.LicenseType) || (EGPLicenseType.EnterpriseSuite == m_gpLicenseInfo.LicenseType))
                {
                    return true;
                }
                return false;
            }
        }
        
    }
}
