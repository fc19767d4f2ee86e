/*
 * Reads and writes per-user printer settings kept as binary values in the registry under
 * HKEY_LOCAL_MACHINE, in a TPIL key whose path includes the SID of the user running the process.
 * Each printer has one value, named by a mangled form of its unique name, holding a packed
 * INTEROP_TARGETPRINTERINFO. The key's unnamed value holds an INTEROP_TPILDEFAULTS blob with a
 * version, new-printer defaults and currency strings. Reads open the key for querying, require the
 * blob length to equal the marshalled struct size, copy the bytes to unmanaged memory and convert
 * them with PtrToStructure; writes go through GetTPILKey and GPMarshalHelper. The defaults and
 * currency setters read the whole blob, change a few fields and write it all back, and each public
 * method reports its outcome as a GPResult, turning exceptions into E_EXCEPTION.
 */
using System;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace SolviTec
{
    #region Wrapper Class for TPIL Registry Read and Write Functionality
    /// <summary>
    /// Every member is static, and each registry path is built from the SID returned by
    /// SysInfo.GetProcessUserSID, so the data read or written belongs to the account the process
    /// runs as rather than to any user passed in.
    /// </summary>
    public sealed class TPILRW
    {
        // Constants
        private const string TPIL_REG_KEY_NAME = "TPIL";        
        
        // TPIL Version (checked against the version stored with the TPIL defaults in the registry.)
        private const ushort usTPILVersion = 2;
        #region Interop Structures
        // Used for marshalling between C# struct and equivalent C++ struct
        // The fields have a sequential layout, in the same order as in the unmanaged (C++) definition.
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct INTEROP_TARGETPRINTERINFO
        {
            /// <summary>
            /// With Pack = 1 there is no padding, so Marshal.SizeOf equals the byte length of a
            /// stored value; GetPrinterInfo rejects any blob whose length differs, so adding,
            /// removing, reordering or resizing a field makes existing registry values unreadable.
            /// </summary>
            public Guid PrinterGUID;        // GUID of the printer.
            public uint unLabel;            // Used in Showing color icon and for Configuration.
            /// <summary>
            /// I1 marshals each bool as a single byte; without it the default four-byte BOOL would
            /// change the struct size and the stored layout.
            /// </summary>
            [MarshalAs(UnmanagedType.I1)]
            public bool bColorOverride;     // User defined, Identifies wehter Printer supports Color printing or not
            [MarshalAs(UnmanagedType.I1)]
            public bool bDuplexOverride;    // User Defined, Is the printer supports Duplex Printing or not
            [MarshalAs(UnmanagedType.I1)]
            public bool bFilePrinter;           // is it file printer or not
            /// <summary>
            /// The nested cost struct is embedded inline, so its own marshalled size is part of the
            /// total checked against the registry blob.
            /// </summary>
            public INTEROP_PRINTCOST PrintCost; // User defined print cost
            /// <summary>
            /// Copied through unchanged in both directions; nothing in this class reads or sets its
            /// bits.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public byte byMask;                // What all values got modified by user
        }
        #endregion

        /// <summary>
        /// The private constructor keeps the class from being instantiated, so callers use only the
        /// static methods.
        /// </summary>
        private TPILRW() { }

        #region .: Printer Specific Information Reading/Writing - INTERFACES :.
        /// <summary>
        /// Get the Target Printer info stored in the registry.
        /// </summary>
        /// <param name="PrinterTargetInfo"></param>
        /// <returns></returns>
        public static MIREVO.GPResult GetPrinterInfo(PrinterInfo PrinterTargetInfo)
        {
            // Fills the caller's PrinterInfo in place rather than returning a new one; only strPUN
            // is read from it, and on any failure the other fields are left as they were.
            MIREVO.GPResult drResult = new MIREVO.GPResult();
            // Declared outside the try so the finally block can free the buffer on every path,
            // including the early returns.
            IntPtr ptrData = IntPtr.Zero;

            try
            {
                // Rejects null or empty names up front; a non-empty name shorter than four
                // characters still fails later, inside GetRegMangledUniqueName.
                if (String.IsNullOrEmpty(PrinterTargetInfo.strPUN))
                {
                    drResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                    drResult.ErrorMessage = "Invalid Parameter - PrinterTargetInfo.strPUN.";
                    return drResult;
                }

                string strUserSID = string.Empty;
                // The assignment inside the test keeps the SID lookup's own result, so its error
                // code and message are what the caller sees.
                if (MIREVO.GPResult.FAILED(drResult = SysInfo.GetProcessUserSID(out strUserSID)))
                {
                    return drResult;
                }                
                string strTPILRegKeyName = "Software\\ZalviDor\\Bratedex\\Users\\" + strUserSID + "\\" + TPIL_REG_KEY_NAME;
                // Opened with QueryValues rights only, which is enough for GetValue; the using
                // block disposes the key before the bytes are converted.
                using (RegistryKey TPILRegKey = Registry.LocalMachine.OpenSubKey(strTPILRegKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree, System.Security.AccessControl.RegistryRights.QueryValues))
                {
                    if (TPILRegKey == null)
                    {
                        drResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                        drResult.ErrorMessage = "Unable to open " + strTPILRegKeyName + " Key.";
                        return drResult;
                    }
                    // Get the mangled printer name
                    string strRegMangledUniqueName = string.Empty;
                    // The value name is the mangled name, so the same mangling must be used here
                    // and in SetPrinterInfo or a written entry would not be found.
                    if (MIREVO.GPResult.FAILED(drResult = TPILRW.GetRegMangledUniqueName(PrinterTargetInfo.strPUN, out strRegMangledUniqueName)))
                    {
                        return drResult;
                    }
                    // Read the printer data from the registry
                    object objTargetPrinterInfo = TPILRegKey.GetValue(strRegMangledUniqueName, null);
                    // A missing value reports E_ELEMENTNOTFOUND, which differs from the E_FAIL
                    // used for a missing key or a blob of the wrong size.
                    if (objTargetPrinterInfo == null)
                    {
                        drResult.ErrorCode = MIREVO.GPResult.E_ELEMENTNOTFOUND;
                        drResult.ErrorMessage = "Printer Details entry in Registry missing for " + PrinterTargetInfo.strPUN;
                        return drResult;
                    }

                    // The cast assumes a REG_BINARY value; a value of another type throws
                    // InvalidCastException, which the catch turns into E_EXCEPTION.
                    byte[] TPILPrinterData = (byte[])objTargetPrinterInfo;
                    // An exact length match is the only check on the blob; its contents, such as
                    // the GUID or the costs, are taken as stored.
                    if (System.Runtime.InteropServices.Marshal.SizeOf(typeof(INTEROP_TARGETPRINTERINFO)) != TPILPrinterData.Length)
                    {
                        drResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                        drResult.ErrorMessage = "Invalid data in the registry - " + PrinterTargetInfo.strPUN;
                        return drResult;
                    }
                    // Copying into unmanaged memory lets Marshal.PtrToStructure apply the declared
                    // layout and bool marshalling to the raw bytes.
                    ptrData = System.Runtime.InteropServices.Marshal.AllocHGlobal(TPILPrinterData.Length);
                    System.Runtime.InteropServices.Marshal.Copy(TPILPrinterData, 0, ptrData, TPILPrinterData.Length);
                }

                // Runs after the key is closed; the struct is copied out as a managed value before
                // the finally frees ptrData.
                INTEROP_TARGETPRINTERINFO newPrinterInfo = (INTEROP_TARGETPRINTERINFO)Marshal.PtrToStructure(ptrData, typeof(INTEROP_TARGETPRINTERINFO));                
                // Populate the PrinterTargetInfo object from the structure.
                PrinterTargetInfo.bColorCapability = newPrinterInfo.bColorOverride;
                // The capability flags are taken from the stored override fields, not from a query
                // to the printer.
                PrinterTargetInfo.bDuplexCapability = newPrinterInfo.bDuplexOverride;
                PrinterTargetInfo.bFilePrinter = newPrinterInfo.bFilePrinter;
                // ColorId is filled from unLabel; the names differ but the value passes through
                // unchanged, and SetPrinterInfo maps it back the same way.
                PrinterTargetInfo.ColorId = newPrinterInfo.unLabel;
                PrinterTargetInfo.dColorInkCost = newPrinterInfo.PrintCost.ColorInkCost;
                PrinterTargetInfo.dBWInkCost = newPrinterInfo.PrintCost.BWInkCost;
                PrinterTargetInfo.dSheetCost = newPrinterInfo.PrintCost.SheetCost;
                PrinterTargetInfo.PrinterGUID = newPrinterInfo.PrinterGUID;
                PrinterTargetInfo.byMask = newPrinterInfo.byMask;
                drResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                drResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                // The ".1." and ".2." tags in the messages separate an exception in the main body
                // from one raised while freeing memory.
                drResult.ErrorMessage = "GetPrinterInfo(.1.) :- " + ex.ToString();
            }
            finally
            {
                // A failure while freeing replaces any earlier result with E_EXCEPTION, even after
                // a successful read.
                try
                {
                    if (IntPtr.Zero != ptrData)
                    {
                        Marshal.FreeHGlobal(ptrData);
                        ptrData = IntPtr.Zero;
                    }
                }
                catch (System.Exception ex)
                {
                    drResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                    drResult.ErrorMessage = "GetPrinterInfo(.2.) :- " + ex.ToString();
                }
            }
            return drResult;
        }
        /// <summary>
        /// Used to update the Target Printer info. by the client
        /// </summary>
        /// <param name="PrinterInfo"></param>
        /// <returns></returns>
        public static MIREVO.GPResult SetPrinterInfo(PrinterInfo PrinterInfo)
        {
            // Writes one printer's entry without reading the existing value first, so every field
            // of the stored struct is replaced by what PrinterInfo holds.
            MIREVO.GPResult drResult = new MIREVO.GPResult();
            // Declared outside the try so the finally can close the key opened by GetTPILKey,
            // which hands ownership to this caller.
            RegistryKey TPILRegKey = null;
            try
            {
                // GetTPILKey opens with full control, since SetValue needs write access that the
                // read paths never request.
                if (MIREVO.GPResult.FAILED(drResult = TPILRW.GetTPILKey(out TPILRegKey)))
                {
                    return drResult;
                }

                // Get the mangled printer name
                string strRegMangledUniqueName = string.Empty;
                // strPUN is not checked for null here; a null or short name raises inside
                // GetRegMangledUniqueName and comes back as its E_EXCEPTION result.
                if (MIREVO.GPResult.FAILED(drResult = TPILRW.GetRegMangledUniqueName(PrinterInfo.strPUN, out strRegMangledUniqueName)))
                {
                    return drResult;
                }

                // Setup the interop structure
                INTEROP_TARGETPRINTERINFO newPrinterInfo;
                // Starts from a zeroed struct, so any field not assigned below is stored as zero.
                newPrinterInfo = new INTEROP_TARGETPRINTERINFO();
                newPrinterInfo.bColorOverride = PrinterInfo.bColorCapability;
                newPrinterInfo.bDuplexOverride = PrinterInfo.bDuplexCapability;
                newPrinterInfo.bFilePrinter = PrinterInfo.bFilePrinter;
                newPrinterInfo.unLabel = PrinterInfo.ColorId;
                newPrinterInfo.PrintCost.BWInkCost = PrinterInfo.dBWInkCost;
                newPrinterInfo.PrintCost.ColorInkCost = PrinterInfo.dColorInkCost;
                newPrinterInfo.PrintCost.SheetCost = PrinterInfo.dSheetCost;
                newPrinterInfo.PrinterGUID = PrinterInfo.PrinterGUID;
                newPrinterInfo.byMask = PrinterInfo.byMask;
                byte[] yTargetTPILPrnterInfo = null;
                // SetValue is reached only when serialization succeeds; otherwise the marshal
                // helper's failing result is returned and the registry is left untouched.
                if (!MIREVO.GPResult.FAILED(drResult = GPMarshalHelper.StructureToByteArray(newPrinterInfo, out yTargetTPILPrnterInfo)))
                {
                    // Creates or overwrites the value named by the mangled name as REG_BINARY, the
                    // type GetPrinterInfo casts back to byte[].
                    TPILRegKey.SetValue(strRegMangledUniqueName, yTargetTPILPrnterInfo, RegistryValueKind.Binary);
                    drResult.ErrorCode = MIREVO.GPResult.S_OK;
                }
            }
            catch (System.Exception ex)
            {
                drResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                drResult.ErrorMessage = "SetPrinterInfo() :- " + ex.ToString();
            }
            finally
            {
                try
                {
                    if (TPILRegKey != null) TPILRegKey.Close();
                }
                catch (System.Exception ex)
                {
                    // Only the message is replaced here; the error code set earlier, possibly
                    // S_OK, is kept.
                    drResult.ErrorMessage = "SetPrinterInfo() finally :- " + ex.ToString();
                }
            }
            return drResult;
        }
        #endregion

        #region .: Default For New Printers - INTERFACES :.
        /// <summary>
        /// Get the Default For New Printers info.
        /// </summary>
        /// <param name="DefPrinterInfo"></param>
        /// <returns></returns>
        public static MIREVO.GPResult GetDefaultPrinterInfo(DefaultPrinterInfo DefPrinterInfo)
        {
            // Copies only the new-printer cost and label fields out of the stored defaults; the
            // version and currency fields are not exposed here.
            MIREVO.GPResult drResult = new MIREVO.GPResult();
            try
            {
                INTEROP_TPILDEFAULTS TPILDefaults;
                TPILDefaults = new INTEROP_TPILDEFAULTS();
                // Any failure in GetDefaultInfo, including a version mismatch, leaves
                // DefPrinterInfo unchanged.
                if (!MIREVO.GPResult.FAILED(drResult = GetDefaultInfo(ref TPILDefaults)))
                {
                    DefPrinterInfo.DefBWInkCost = TPILDefaults.DefForNewPrinter.DefPrintCost.BWInkCost;
                    DefPrinterInfo.DefColorInkCost = TPILDefaults.DefForNewPrinter.DefPrintCost.ColorInkCost;
                    DefPrinterInfo.DefSheetCost = TPILDefaults.DefForNewPrinter.DefPrintCost.SheetCost;
                    DefPrinterInfo.DefColorId = TPILDefaults.DefForNewPrinter.DefLabel;
                    drResult.ErrorCode = MIREVO.GPResult.S_OK;
                }
            }
            catch (System.Exception ex)
            {
                drResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                drResult.ErrorMessage = "GetDefaultTPILInfo() :- " + ex.ToString();
            }
            return drResult;
        }
        /// <summary>
        /// Shared reader of the defaults blob for all defaults and currency methods; the struct
        /// passed by ref is overwritten as soon as the bytes are converted, even if the version
        /// check then fails, so callers use it only after a success.
        /// </summary>
        private static MIREVO.GPResult GetDefaultInfo(ref INTEROP_TPILDEFAULTS TPILDefaults)
        {
            MIREVO.GPResult drResult = new MIREVO.GPResult();
            IntPtr ptrData = IntPtr.Zero;
            try
            {
                // Read from the registry.
                string strUserSID = string.Empty;
                if (MIREVO.GPResult.FAILED(drResult = SysInfo.GetProcessUserSID(out strUserSID)))
                {
                    return drResult;
                }                
                // Same path as in GetPrinterInfo and GetTPILKey; all three must stay in step to
                // address the same key.
                string strTPILRegKeyName = "Software\\ZalviDor\\Bratedex\\Users\\" + strUserSID + "\\" + TPIL_REG_KEY_NAME;
                using (RegistryKey TPILRegKey = Registry.LocalMachine.OpenSubKey(strTPILRegKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree, System.Security.AccessControl.RegistryRights.QueryValues))
                {
                    if (TPILRegKey == null)
                    {
                        drResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                        drResult.ErrorMessage = "TPIL Key " + strTPILRegKeyName + "is missing.";
                        return drResult;
                    }
                    
                    // An empty name reads the key's unnamed default value, where the defaults blob
                    // lives, apart from the per-printer named values.
                    object objTargetPrinterInfo = TPILRegKey.GetValue(string.Empty, null);
                    if (objTargetPrinterInfo == null)
                    {
                        drResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                        drResult.ErrorMessage = "Invalid Object - objTargetPrinterInfo.";
                        return drResult;
                    }

                    byte[] TPILData = (byte[])objTargetPrinterInfo;
                    // The length is checked against the packed struct, so a blob of any other size
                    // is refused before conversion.
                    if (Marshal.SizeOf(typeof(INTEROP_TPILDEFAULTS)) != TPILData.Length)
                    {
                        drResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                        drResult.ErrorMessage = "Invalid TPIL default data.";
                        return drResult;
                    }
                    ptrData = Marshal.AllocHGlobal(TPILData.Length);
                    if (IntPtr.Zero == ptrData)
                    {
                        drResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                        drResult.ErrorMessage = "Failed to allocate memory - pData.";
                        return drResult;
                    }
                    Marshal.Copy(TPILData, 0, ptrData, TPILData.Length);
                }
                // Conversion happens after the key is disposed; the unmanaged copy outlives the
                // using block until the finally frees it.
                TPILDefaults = (INTEROP_TPILDEFAULTS)Marshal.PtrToStructure(ptrData, typeof(INTEROP_TPILDEFAULTS));
                // The version stored in the blob must equal usTPILVersion (2); a blob written with
                // another version is rejected even when its length matches.
                if (TPILRW.usTPILVersion != TPILDefaults.Version)
                {
                    drResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                    drResult.ErrorMessage = "Version not matching";
                    return drResult;
                }
                drResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                drResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                drResult.ErrorMessage = "GetDefaultTPILInfo(.1.) :- " + ex.ToString();
            }
            finally
            {
                try
                {
                    // The buffer is freed on every path, including the version-mismatch return,
                    // because the finally runs after that return.
                    if (IntPtr.Zero != ptrData)
                    {
                        Marshal.FreeHGlobal(ptrData);
                        ptrData = IntPtr.Zero;
                    }
                }
                catch (System.Exception ex)
                {
                    drResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                    drResult.ErrorMessage = "GetDefaultTPILInfo(.2.) :- " + ex.ToString();
                }
            }
            return drResult;
        }
        /// <summary>
        /// Serializes the whole defaults struct and overwrites the unnamed value, so callers pass a
        /// struct first read through GetDefaultInfo; otherwise every field they did not set would
        /// be written as zero.
        /// </summary>
        private static MIREVO.GPResult SetDefaultInfo(INTEROP_TPILDEFAULTS TPILDefaults)
        {
            // overwrites all the default values to the registry
            MIREVO.GPResult drResult = new MIREVO.GPResult();
            RegistryKey TPILRegKey = null;
            try
            {
                if (MIREVO.GPResult.FAILED(drResult = GetTPILKey(out TPILRegKey)))
                {
                    return drResult;
                }
                byte[] TPILData = null;
                // When GPMarshalHelper fails to produce the bytes, its result is returned and
                // nothing is written.
                if (!MIREVO.GPResult.FAILED(drResult = GPMarshalHelper.StructureToByteArray(TPILDefaults, out TPILData)))
                {
                    // Write to Registry.
                    TPILRegKey.SetValue(string.Empty, TPILData, RegistryValueKind.Binary);
                    drResult.ErrorCode = MIREVO.GPResult.S_OK;
                }
            }
            catch (System.Exception ex)
            {
                drResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                drResult.ErrorMessage = "SetTPILDefaultInfo(.1.) :- " + ex.ToString();
            }
            finally
            {
                try
                {
                    if (TPILRegKey != null) TPILRegKey.Close();
                }
                catch (System.Exception ex)
                {
                    drResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                    drResult.ErrorMessage = "SetTPILDefaultInfo(.2.) :- " + ex.ToString();
                }
            }
            return drResult;
        }

        /// <summary>
        /// Set the default fo new printers info in the registry.
        /// </summary>
        /// <param name="DefaultForNewPrinters"></param>
        /// <returns></returns>
        public static MIREVO.GPResult SetDefaultPrinterInfo(DefaultPrinterInfo DefaultForNewPrinters)
        {
            // Read-modify-write: the stored defaults are loaded, four fields are replaced and the
            // whole struct is written back, so the version and currency survive. If no valid
            // defaults exist yet, nothing is written and the read failure is returned.
            MIREVO.GPResult drResult = new MIREVO.GPResult();
            try
            {
                INTEROP_TPILDEFAULTS TPILDefaults;
                TPILDefaults = new INTEROP_TPILDEFAULTS();
                if (!MIREVO.GPResult.FAILED(drResult = GetDefaultInfo(ref TPILDefaults)))
                {
                    TPILDefaults.DefForNewPrinter.DefPrintCost.BWInkCost = DefaultForNewPrinters.DefBWInkCost;
                    TPILDefaults.DefForNewPrinter.DefPrintCost.ColorInkCost = DefaultForNewPrinters.DefColorInkCost;
                    TPILDefaults.DefForNewPrinter.DefPrintCost.SheetCost = DefaultForNewPrinters.DefSheetCost;
                    TPILDefaults.DefForNewPrinter.DefLabel = DefaultForNewPrinters.DefColorId;
                    // SetDefaultInfo's result becomes this method's result.
                    if (!MIREVO.GPResult.FAILED(drResult = SetDefaultInfo(TPILDefaults)))
                    {
                        drResult.ErrorCode = MIREVO.GPResult.S_OK;
                    }
                }
            }
            catch (System.Exception ex)
            {
                drResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                drResult.ErrorMessage = "SetDefaultForNewPrinters(...) :- " + ex.ToString();
            }
            return drResult;
        }
        #endregion

        // Common interfaces called by both functional behaviour apis
        private static MIREVO.GPResult GetRegMangledUniqueName(string strUniqueName, out string strMangledName)
        {
            // Maps a printer unique name to its registry value name: the first two characters
            // become '0' or '1' flags for whether the third and fourth characters are lowercase,
            // and the rest is kept. Example: "abCd-1" gives "10Cd-1", since 'C' is not lowercase
            // and 'd' is.
            MIREVO.GPResult drResult = new MIREVO.GPResult();
            strMangledName = string.Empty;
            try
            {
                // A name shorter than four characters throws IndexOutOfRangeException and a null
                // name throws NullReferenceException; both are caught and returned as E_EXCEPTION.
                char[] charName = strUniqueName.ToCharArray();
                // The first two characters are replaced by the case of the third and fourth characters.
                charName[0] = char.IsLower(charName[2]) ? '0' : '1';
                // char.IsLower is false for digits and symbols, so those positions yield '1' just
                // as uppercase letters do; names that differ only in their first two characters
                // share one value name.
                charName[1] = char.IsLower(charName[3]) ? '0' : '1';
                strMangledName = new string(charName);
                drResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                drResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                drResult.ErrorMessage = "GetRegMangledUniqueName(...) :- " + ex.ToString();
            }
            return drResult;
        }

        #region .: Currency Information Setting and Getting - INTERFACES :.
        /// <summary>
        /// Returns the currency ID and symbol stored in the defaults blob; both outputs stay empty
        /// when the defaults cannot be read.
        /// </summary>
        public static MIREVO.GPResult GetCurrency(out string strCurrenyID, out string strCurrencySymbol)
        {
            MIREVO.GPResult drResult = new MIREVO.GPResult();
            strCurrenyID = string.Empty;
            strCurrencySymbol = string.Empty;
            try
            {
                INTEROP_TPILDEFAULTS TPILDefaults;
                TPILDefaults = new INTEROP_TPILDEFAULTS();
                if (!MIREVO.GPResult.FAILED(drResult = GetDefaultInfo(ref TPILDefaults)))
                {
                    strCurrenyID = TPILDefaults.CurrencyID;
                    strCurrencySymbol = TPILDefaults.CurrencySymbol;
                    drResult.ErrorCode = MIREVO.GPResult.S_OK;
                }
            }
            catch (System.Exception ex)
            {
                drResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                drResult.ErrorMessage = "GetCurrency(...) :- " + ex.ToString();
            }
            return drResult;
        }
        /// <summary>
        /// Like SetDefaultPrinterInfo, it loads the defaults, replaces the two currency strings and
        /// writes the whole struct back, so defaults of the current version must already be stored.
        /// </summary>
        public static MIREVO.GPResult SetCurrency(string strCurrencyID, string strCurrencySymbol)
        {
            MIREVO.GPResult drResult = new MIREVO.GPResult();
            try
            {
                INTEROP_TPILDEFAULTS TPILDefaults;
                TPILDefaults = new INTEROP_TPILDEFAULTS();
                if (!MIREVO.GPResult.FAILED(drResult = GetDefaultInfo(ref TPILDefaults)))
                {
                    TPILDefaults.CurrencyID = strCurrencyID;
                    TPILDefaults.CurrencySymbol = strCurrencySymbol;
                    // The method returns whatever result SetDefaultInfo produced.
                    MIREVO.GPResult.FAILED(drResult = SetDefaultInfo(TPILDefaults));
                }
            }
            catch (System.Exception ex)
            {
                drResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                drResult.ErrorMessage = "SetCurrency(...) :- " + ex.ToString();
            }
            return drResult;
        }
        #endregion

        #region .: Support Functions :.
        /// <summary>
        /// Opens the per-user TPIL key with full control for writing; on success the caller owns
        /// the returned key and must close it, as SetPrinterInfo and SetDefaultInfo do in their
        /// finally blocks.
        /// </summary>
        private static MIREVO.GPResult GetTPILKey(out RegistryKey TPILRegKey)
        {
            MIREVO.GPResult drResult = new MIREVO.GPResult();
            // Holds the same text as TPIL_REG_KEY_NAME, so the write path and the read paths
            // address the same key only while the two match.
            const string c_strKey = "TPIL";
            TPILRegKey = null;
            try
            {
                string strUserSID = string.Empty;
                // When the SID lookup fails, its result is returned as it is and TPILRegKey stays
                // null.
                if (!MIREVO.GPResult.FAILED(drResult = SysInfo.GetProcessUserSID(out strUserSID)))
                {
                    string strTPILRegKeyName = "Software\\ZalviDor\\Bratedex\\Users\\" + strUserSID + "\\" + c_strKey;
                    // OpenSubKey returns null when the key is absent; this method never creates
                    // it, so writes fail until the key exists.
                    TPILRegKey = Registry.LocalMachine.OpenSubKey(strTPILRegKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree, System.Security.AccessControl.RegistryRights.FullControl);
                    if (TPILRegKey == null)
                    {
                        drResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                        drResult.ErrorMessage = "Error while opening TPIL Key - " + strTPILRegKeyName;
                        return drResult;
                    }
                    drResult.ErrorCode = MIREVO.GPResult.S_OK;
                }
            }
            catch (System.Exception ex)
            {
                drResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                drResult.ErrorMessage = "GetTPILKey(...) :- " + ex.ToString();
            }
            return drResult;
        }
        #endregion

        #region .: TPIL Info Validation - INTERFACES :.
        /// <summary>
        /// Returns whether specified printer supports Color or Not.
        /// </summary>
        /// <param name="strUniqueName"></param>
        /// <param name="bIsColorSupported"></param>
        /// <returns></returns>
        public static MIREVO.GPResult IsPrinterColorSupported(string strUniqueName, out bool bIsColorSupported)
        {
            // Loads the full printer entry through GetPrinterInfo using a temporary PrinterInfo
            // and reports only its color flag; any failure, including a missing entry, leaves the
            // output false.
            MIREVO.GPResult drResult = new MIREVO.GPResult();
            bIsColorSupported = false;
            try
            {
                if (String.IsNullOrEmpty(strUniqueName))
                {
                    drResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                    drResult.ErrorMessage = "Invalid Printer Unique Name.";
                    return drResult;
                }
                PrinterInfo newPrinter = new PrinterInfo();
                newPrinter.strPUN = strUniqueName;
                if (!MIREVO.GPResult.FAILED(drResult = TPILRW.GetPrinterInfo(newPrinter)))
                {
                    bIsColorSupported = newPrinter.bColorCapability;
                    drResult.ErrorCode = MIREVO.GPResult.S_OK;
                }
            }
            catch (System.Exception ex)
            {
                drResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                drResult.ErrorMessage = "IsPrinterColorSupported(...) :- " + ex.ToString();
            }
            return drResult;
        }
        /// <summary>
        /// Returns whether specified printer supports Duplex or Not.
        /// </summary>
        /// <param name="strUniqueName"></param>
        /// <param name="bIsDuplexSupported"></param>
        /// <returns></returns>
        public static MIREVO.GPResult IsPrinterDuplexSupported(string strUniqueName, out bool bIsDuplexSupported)
        {
            // Same pattern as IsPrinterColorSupported, reporting the stored duplex flag instead;
            // any failure leaves the output false.
            MIREVO.GPResult drResult = new MIREVO.GPResult();
            bIsDuplexSupported = false;
            try
            {
                if (String.IsNullOrEmpty(strUniqueName))
                {
                    drResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                    drResult.ErrorMessage = "Invalid Printer Unique Name.";
                    return drResult;
                }
                PrinterInfo newPrinter = new PrinterInfo();
                newPrinter.strPUN = strUniqueName;
                if (!MIREVO.GPResult.FAILED(drResult = TPILRW.GetPrinterInfo(newPrinter)))
                {
                    bIsDuplexSupported = newPrinter.bDuplexCapability;
                    drResult.ErrorCode = MIREVO.GPResult.S_OK;
                }
            }
            catch (System.Exception ex)
            {
                drResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                drResult.ErrorMessage = "IsPrinterDuplexSupported(...) :- " + ex.ToString();
            }
            return drResult;
        }
        #endregion
    }
    #endregion
}
