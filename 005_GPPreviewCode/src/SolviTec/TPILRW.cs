/*
 * Reads and writes printer records and shared printer defaults, kept as binary values under a
 * per-user TPIL key in HKEY_LOCAL_MACHINE. The key path is built from the SID of the process user.
 * Each printer's record sits under a name derived by GetRegMangledUniqueName, while the defaults
 * (version, currency and new-printer values) sit in the key's unnamed default value. Reads check
 * the blob length against the interop struct size, copy the bytes to unmanaged memory and convert
 * them with Marshal.PtrToStructure; writes serialize a struct and store it as binary. Public
 * methods catch exceptions and report them through the returned GPResult as E_EXCEPTION.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using Microsoft.Win32;
using MIREVO;

namespace SolviTec
{
    public sealed class TPILRW
    {
        private const string TPIL_REG_KEY_NAME = "TPIL";
        /// <summary>
        /// GetDefaultInfo rejects a defaults blob whose Version field differs from this value. That
        /// makes every defaults getter and setter here fail with E_FAIL.
        /// </summary>
        private const ushort usTPILVersion = 2;
        #region [=========================== PUBLIC METHODS ==========================]
        /// <summary>
        /// The private constructor means the class is used only through its static methods.
        /// </summary>
        private TPILRW() { }
        //+++
        public static GPResult GetPrinterInfo(PrinterInfo PrinterTargetInfo)
        {
            // Fills PrinterTargetInfo from the record stored for its unique name. Its fields are
            // assigned only after the blob has been read, size-checked and converted, so an
            // earlier failure leaves them as they were.
            GPResult gpr = new GPResult();
            IntPtr pData = IntPtr.Zero;
            try
            {
                if (string.IsNullOrEmpty(PrinterTargetInfo.strPUN))
                {
                    gpr.ErrorCode = GPResult.E_FAIL;
                    gpr.ErrorMessage = "Invalid Parameter - PrinterTargetInfo.strPUN.";
                    // A goto out of the try still runs the finally block, and a goto out of the
                    // using block disposes the key. So every early exit frees pData and closes the
                    // registry key.
                    goto FuncExit;
                }

                string strUserSID = string.Empty;
                if (GPResult.FAILED(gpr = SysInfo.GetProcessUserSID(out strUserSID)))
                {
                    goto FuncExit;
                }

                string strKeyName = string.Format(@"Software\ZalviDor\Azara\Users\{0}\TPIL", strUserSID);
                // QueryValues rights are enough for GetValue. If the key or the SID subkey does
                // not exist, OpenSubKey returns null rather than throwing.
                using (RegistryKey TPILRegKey = Registry.LocalMachine.OpenSubKey(strKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.QueryValues))
                {
                    if (null == TPILRegKey)
                    {
                        gpr.ErrorCode = GPResult.E_FAIL;
                        gpr.ErrorMessage = "Unable to open " + strKeyName + " Key.";
                        goto FuncExit;
                    }

                    string strMUN = string.Empty;
                    // Records are stored under the mangled form of the name, not under strPUN
                    // itself.
                    if (GPResult.FAILED(gpr = GetRegMangledUniqueName(PrinterTargetInfo.strPUN, out strMUN)))
                    {
                        goto FuncExit;
                    }

                    Object objTargetPrinterInfo = TPILRegKey.GetValue(strMUN, null);
                    if (null == objTargetPrinterInfo)
                    {
                        gpr.ErrorCode = GPResult.E_ELEMENTNOTFOUND;
                        gpr.ErrorMessage = "Printer Details entry in Registry missing for " + PrinterTargetInfo.strPUN;
                        goto FuncExit;
                    }

                    // A value of a non-binary registry type makes this cast throw, which the catch
                    // turns into E_EXCEPTION.
                    byte[] byteArr = (byte[])objTargetPrinterInfo;
                    // The blob must match the packed struct size exactly. Otherwise PtrToStructure
                    // could read past the buffer or accept bytes written with another layout.
                    if (Marshal.SizeOf(typeof(INTEROP_TARGETPRINTERINFO)) != byteArr.Length)
                    {
                        gpr.ErrorCode = GPResult.E_FAIL;
                        gpr.ErrorMessage = "Invalid data in the registry - " + PrinterTargetInfo.strPUN;
                        goto FuncExit;
                    }

                    // PtrToStructure needs an unmanaged pointer, so the bytes are copied into an
                    // HGlobal buffer, which the finally block frees.
                    pData = Marshal.AllocHGlobal(byteArr.Length);
                    Marshal.Copy(byteArr, 0, pData, byteArr.Length);
                } //using( TPILRegKey = Registry.LocalMachine...

                INTEROP_TARGETPRINTERINFO stTargetPrinterInfo = (INTEROP_TARGETPRINTERINFO)Marshal.PtrToStructure(pData, typeof(INTEROP_TARGETPRINTERINFO));
                // Stored names differ from PrinterInfo names: the override flags fill the
                // capability flags, and unLabel fills ColorId.
                PrinterTargetInfo.bColorCapability = stTargetPrinterInfo.bColorOverride;
                PrinterTargetInfo.bDuplexCapability = stTargetPrinterInfo.bDuplexOverride;
                PrinterTargetInfo.bFilePrinter = stTargetPrinterInfo.bFilePrinter;
                PrinterTargetInfo.ColorId = stTargetPrinterInfo.unLabel;
                PrinterTargetInfo.dColorInkCost = stTargetPrinterInfo.PrintCost.ColorInkCost;
                PrinterTargetInfo.dBWInkCost = stTargetPrinterInfo.PrintCost.BWInkCost;
                PrinterTargetInfo.dSheetCost = stTargetPrinterInfo.PrintCost.SheetCost;
                PrinterTargetInfo.PrinterGUID = stTargetPrinterInfo.PrinterGUID;
                PrinterTargetInfo.byMask = stTargetPrinterInfo.byMask;
                gpr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "GetPrinterInfo(.1.) :- " + ex.ToString();
            }
            finally
            {
                try
                {
                    if (IntPtr.Zero != pData)
                    {
                        Marshal.FreeHGlobal(pData);
                        pData = IntPtr.Zero;
                    }
                }
                catch (Exception ex)
                {
                    // A failure to free the buffer overrides the result, even a success.
                    gpr.ErrorCode = GPResult.E_EXCEPTION;
                    gpr.ErrorMessage = "GetPrinterInfo(.2.) :- " + ex.ToString();
                }
            }   //try
        FuncExit:
            return gpr;
        } //GetPrinterInfo

        //+++
        public static GPResult SetPrinterInfo(PrinterInfo PrinterInfo)
        {
            // Writes the record for PrinterInfo.strPUN under its mangled name, replacing any
            // existing record for that printer. The old value is not read first, so every stored
            // field comes from PrinterInfo.
            GPResult gpr = new GPResult();
            RegistryKey TPILDefaultKey = null;
            try
            {
                // GetTPILKey opens the key with FullControl, which SetValue needs, and hands the
                // open key to this method; the finally block closes it.
                if (GPResult.FAILED(gpr = GetTPILKey(out TPILDefaultKey)))
                {
                    goto FuncExit;
                }

                string strMangledName = string.Empty;
                // A null name, or one shorter than four characters, makes the mangling return
                // E_EXCEPTION, so nothing is written.
                if (GPResult.FAILED(gpr = GetRegMangledUniqueName(PrinterInfo.strPUN, out strMangledName)))
                {
                    goto FuncExit;
                }

                //Copy the fields over to INTEROP structure for proper alignment
                INTEROP_TARGETPRINTERINFO stTargetPrinterInfo = new INTEROP_TARGETPRINTERINFO();
                stTargetPrinterInfo.bColorOverride = PrinterInfo.bColorCapability;
                stTargetPrinterInfo.bDuplexOverride = PrinterInfo.bDuplexCapability;
                stTargetPrinterInfo.bFilePrinter = PrinterInfo.bFilePrinter;
                // ColorId is cast to uint for storage, and GetPrinterInfo reads unLabel back into
                // ColorId.
                stTargetPrinterInfo.unLabel = (uint)PrinterInfo.ColorId;
                stTargetPrinterInfo.PrintCost.BWInkCost = PrinterInfo.dBWInkCost;
                stTargetPrinterInfo.PrintCost.ColorInkCost = PrinterInfo.dColorInkCost;
                stTargetPrinterInfo.PrintCost.SheetCost = PrinterInfo.dSheetCost;
                stTargetPrinterInfo.PrinterGUID = PrinterInfo.PrinterGUID;
                stTargetPrinterInfo.byMask = PrinterInfo.byMask;

                byte[] pData = null;
                if (GPResult.FAILED(gpr = GPMarshalHelper.StructureToByteArray(stTargetPrinterInfo, out pData)))
                {
                    goto FuncExit;
                }

                // Storing the exact struct bytes as binary is what lets GetPrinterInfo's size
                // check pass when the record is read back.
                TPILDefaultKey.SetValue(strMangledName, pData, RegistryValueKind.Binary);
                gpr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "SetPrinterInfo() :- " + ex.ToString();
            }
            finally
            {
                try
                {
                    if (null != TPILDefaultKey)
                    {
                        TPILDefaultKey.Close();
                    }
                }
                catch (Exception ex)
                {
                    // A failure to close the key replaces only the message; the error code from
                    // the main path stays as it was.
                    gpr.ErrorMessage = "SetPrinterInfo() finally :- " + ex.ToString();
                }
            }   //try
        FuncExit:
            return gpr;
        } //SetPrinterInfo

        //+++
        public static GPResult GetDefaultPrinterInfo(DefaultPrinterInfo DefPrinterInfo)
        {
            // Copies the three new-printer costs and the label from the stored defaults into
            // DefPrinterInfo. If the defaults are missing, mis-sized or of another version,
            // DefPrinterInfo is untouched and the failing GPResult is returned.
            GPResult gpr = new GPResult();
            try
            {
                INTEROP_TPILDEFAULTS TPILDefaults = new INTEROP_TPILDEFAULTS();   //Garbage in, garbage out
                if (!GPResult.FAILED(gpr = GetDefaultInfo(ref TPILDefaults)))
                {
                    DefPrinterInfo.DefBWInkCost = TPILDefaults.DefForNewPrinter.DefPrintCost.BWInkCost;
                    DefPrinterInfo.DefColorInkCost = TPILDefaults.DefForNewPrinter.DefPrintCost.ColorInkCost;
                    DefPrinterInfo.DefSheetCost = TPILDefaults.DefForNewPrinter.DefPrintCost.SheetCost;
                    DefPrinterInfo.DefColorId = TPILDefaults.DefForNewPrinter.DefLabel;
                    gpr.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "GetDefaultTPILInfo() :- " + ex.ToString();
            }
            return gpr;
        } //GetDefaultPrinterInfo

        //+++
        private static GPResult GetDefaultInfo(ref INTEROP_TPILDEFAULTS TPILDefaults)
        {
            // Loads the defaults blob from the key's unnamed value into TPILDefaults. It uses the
            // same read, size-check, copy and convert steps as GetPrinterInfo, then adds a version
            // check.
            GPResult gpr = new GPResult();
            IntPtr pData = IntPtr.Zero;
            try
            {
                string strUserSID = string.Empty;
                if (GPResult.FAILED(gpr = SysInfo.GetProcessUserSID(out strUserSID)))
                {
                    goto FuncExit;
                }

                string strKeyName = string.Format(@"Software\ZalviDor\Azara\Users\{0}\TPIL", strUserSID);
                using (RegistryKey TPILRegKey = Registry.LocalMachine.OpenSubKey(strKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.QueryValues))
                {
                    if (null == TPILRegKey)
                    {
                        gpr.ErrorCode = GPResult.E_FAIL;
                        gpr.ErrorMessage = "TPIL Key " + strKeyName + "is missing.";
                        goto FuncExit;
                    }

                    //Default Key contains TPIL Defaults
                    Object objTPILDefaults = TPILRegKey.GetValue(string.Empty, null);
                    if (null == objTPILDefaults)
                    {
                        gpr.ErrorCode = GPResult.E_FAIL;
                        gpr.ErrorMessage = "Invalid Object - objTargetPrinterInfo.";
                        goto FuncExit;
                    }

                    byte[] byteArr = (byte[])objTPILDefaults;
                    if (Marshal.SizeOf(typeof(INTEROP_TPILDEFAULTS)) != byteArr.Length)
                    {
                        gpr.ErrorCode = GPResult.E_FAIL;
                        gpr.ErrorMessage = "Invalid TPIL default data.";
                        goto FuncExit;
                    }
                    pData = Marshal.AllocHGlobal(byteArr.Length);
                    if (IntPtr.Zero == pData)
                    {
                        gpr.ErrorCode = GPResult.E_FAIL;
                        gpr.ErrorMessage = "Failed to allocate memory - pData.";
                        goto FuncExit;
                    }
                    Marshal.Copy(byteArr, 0, pData, byteArr.Length);
                } //using( RegistryKey TPILRegKey )

                // TPILDefaults is overwritten before the version check. On a mismatch, the
                // caller's struct already holds the rejected data, so callers use it only after
                // testing FAILED.
                TPILDefaults = (INTEROP_TPILDEFAULTS)Marshal.PtrToStructure(pData, typeof(INTEROP_TPILDEFAULTS));
                // A blob of another version returns E_FAIL even when its size matched.
                if (usTPILVersion != TPILDefaults.Version)
                {
                    gpr.ErrorCode = GPResult.E_FAIL;
                    gpr.ErrorMessage = "Version not matching";
                    goto FuncExit;
                }
                gpr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "GetDefaultTPILInfo(.1.) :- " + ex.ToString();
            }
            finally
            {
                try
                {
                    if (IntPtr.Zero != pData)
                    {
                        Marshal.FreeHGlobal(pData);
                        pData = IntPtr.Zero;
                    }
                }
                catch (Exception ex)
                {
                    gpr.ErrorCode = GPResult.E_EXCEPTION;
                    gpr.ErrorMessage = "GetDefaultTPILInfo(.2.) :- " + ex.ToString();
                }
            }   //try
        FuncExit:
            return gpr;
        } //GetDefaultInfo

        //+++
        private static GPResult SetDefaultInfo(INTEROP_TPILDEFAULTS TPILDefaults)
        {
            // Replaces the whole stored defaults struct at once. Both callers first fill the
            // struct with GetDefaultInfo, so fields they do not change are written back with their
            // stored values.
            GPResult gpr = new GPResult();
            RegistryKey TPILRegKey = null;
            try
            {
                if (GPResult.FAILED(gpr = GetTPILKey(out TPILRegKey)))
                {
                    goto FuncExit;
                }

                byte[] pData = null;
                if (GPResult.FAILED(gpr = GPMarshalHelper.StructureToByteArray(TPILDefaults, out pData)))
                {
                    goto FuncExit;
                }

                TPILRegKey.SetValue(string.Empty, pData, RegistryValueKind.Binary);
                gpr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "SetTPILDefaultInfo(.1.) :- " + ex.ToString();
            }
            finally
            {
                try
                {
                    if (null != TPILRegKey)
                    {
                        TPILRegKey.Close();
                    }
                }
                catch (Exception ex)
                {
                    gpr.ErrorCode = GPResult.E_EXCEPTION;
                    gpr.ErrorMessage = "SetTPILDefaultInfo(.2.) :- " + ex.ToString();
                }
            }
        FuncExit:
            return gpr;
        } //SetDefaultInfo

        //+++
        public static GPResult SetDefaultPrinterInfo(DefaultPrinterInfo DefaultForNewPrinters)
        {
            // Changes only the new-printer costs and label in the stored defaults; Version and the
            // currency strings are written back exactly as read. If reading the defaults fails,
            // nothing is written and that failure is returned.
            GPResult gpr = new GPResult();
            try
            {
                INTEROP_TPILDEFAULTS TPILDefaults = new INTEROP_TPILDEFAULTS();   //Garbage in, garbage out
                if (!GPResult.FAILED(gpr = GetDefaultInfo(ref TPILDefaults)))
                {
                    TPILDefaults.DefForNewPrinter.DefPrintCost.BWInkCost = DefaultForNewPrinters.DefBWInkCost;
                    TPILDefaults.DefForNewPrinter.DefPrintCost.ColorInkCost = DefaultForNewPrinters.DefColorInkCost;
                    TPILDefaults.DefForNewPrinter.DefPrintCost.SheetCost = DefaultForNewPrinters.DefSheetCost;
                    TPILDefaults.DefForNewPrinter.DefLabel = DefaultForNewPrinters.DefColorId;
                    if (!GPResult.FAILED(gpr = SetDefaultInfo(TPILDefaults)))
                    {
                        gpr.ErrorCode = GPResult.S_OK;
                    }
                }

            }
            catch (Exception ex)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "SetDefaultForNewPrinters(...) :- " + ex.ToString();
            }
            return gpr;
        } //SetDefaultPrinterInfo

        //+++
        private static GPResult GetRegMangledUniqueName(string strUniqueName, out string strMangledName)
        {
            // Replaces the first two characters with '0' or '1' flags: '0' if the character at
            // index 2 (or 3) is lowercase, '1' otherwise. The rest of the name is kept. For
            // example, "abCd-1" gives '1' for 'C' and '0' for 'd', producing "10Cd-1". Names that
            // differ only in their first two characters therefore map to the same value name. A
            // null name, or one shorter than four characters, throws inside the try and returns
            // E_EXCEPTION.
            GPResult gpr = new GPResult();
            strMangledName = string.Empty;
            try
            {
                char[] strTemp = strUniqueName.ToCharArray();
                strTemp[0] = Char.IsLower(strTemp[2]) ? '0' : '1';
                strTemp[1] = Char.IsLower(strTemp[3]) ? '0' : '1';
                strMangledName = new string(strTemp);
                gpr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "GetRegMangledUniqueName(...) :- " + ex.ToString();
            }
            return gpr;
        } //GetRegMangledUniqueName

        //+++
        public static GPResult GetCurrency(out string strCurrenyID, out string strCurrencySymbol)
        {
            // Both outputs start empty and stay empty unless the defaults blob reads and passes
            // its size and version checks.
            GPResult gpr = new GPResult();
            strCurrenyID = string.Empty;
            strCurrencySymbol = string.Empty;
            try
            {
                INTEROP_TPILDEFAULTS TPILDefaults = new INTEROP_TPILDEFAULTS();   //Garbage in, garbage out
                if (GPResult.FAILED(gpr = GetDefaultInfo(ref TPILDefaults)))
                {
                    goto FuncExit;
                }

                strCurrenyID = TPILDefaults.CurrencyID;
                strCurrencySymbol = TPILDefaults.CurrencySymbol;
                gpr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "GetCurrency(...) :- " + ex.ToString();
            }
        FuncExit:
            return gpr;
        } //GetCurrency

        //+++
        public static GPResult SetCurrency(string strCurrencyID, string strCurrencySymbol)
        {
            // Changes only the currency strings in the stored defaults, keeping every other field
            // as read. gpr carries the result of SetDefaultInfo back to the caller.
            GPResult gpr = new GPResult();
            try
            {
                INTEROP_TPILDEFAULTS TPILDefaults = new INTEROP_TPILDEFAULTS();   //Garbage in, garbage out
                if (!GPResult.FAILED(gpr = GetDefaultInfo(ref TPILDefaults)))
                {
                    TPILDefaults.CurrencyID = strCurrencyID;
                    TPILDefaults.CurrencySymbol = strCurrencySymbol;

                    GPResult.FAILED(gpr = SetDefaultInfo(TPILDefaults));
                }
            }

            
            catch (Exception ex)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "SetCurrency(...) :- " + ex.ToString();
            }
            return gpr;
        } //SetCurrency

        //+++
        private static GPResult GetTPILKey(out RegistryKey TPILRegKey)
        {
            // Opens the TPIL key for writing and returns it still open. The caller owns it and
            // must Close it, as SetPrinterInfo and SetDefaultInfo do in their finally blocks. On
            // any failure TPILRegKey is null. Without FullControl rights on the HKLM key,
            // OpenSubKey throws, and that surfaces here as E_EXCEPTION.
            GPResult gpr = new GPResult();
            TPILRegKey = null;
            try
            {
                string strUserSID = string.Empty;
                if (GPResult.FAILED(gpr = SysInfo.GetProcessUserSID(out strUserSID)))
                {
                    goto FuncExit;
                }

                string strKeyName = string.Format(@"Software\ZalviDor\Azara\Users\{0}\TPIL", strUserSID);
                TPILRegKey = Registry.LocalMachine.OpenSubKey(strKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);
                if (null == TPILRegKey)
                {
                    gpr.ErrorCode = GPResult.E_FAIL;
                    gpr.ErrorMessage = "Error while opening TPIL Key - " + strKeyName;
                    goto FuncExit;
                }
                gpr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "GetTPILKey(...) :- " + ex.ToString();
            }
        FuncExit:
            return gpr;
        } //GetTPILKey

        //+++
        public static GPResult IsPrinterColorSupported(string strUniqueName, out bool bIsColorSupported)
        {
            // Reads the printer's stored record through GetPrinterInfo and reports its color flag.
            // bIsColorSupported stays false on every failure, so only the GPResult tells "no
            // color" apart from "no record".
            GPResult gpr = new GPResult();
            bIsColorSupported = false;
            try
            {
                if (string.IsNullOrEmpty(strUniqueName))
                {
                    gpr.ErrorCode = GPResult.E_FAIL;
                    gpr.ErrorMessage = "Invalid Printer Unique Name.";
                    goto FuncExit;
                }

                PrinterInfo PrinterInfo = new PrinterInfo();
                PrinterInfo.strPUN = strUniqueName;
                if (GPResult.FAILED(gpr = TPILRW.GetPrinterInfo(PrinterInfo)))
                {
                    goto FuncExit;
                }

                bIsColorSupported = PrinterInfo.bColorCapability;
                gpr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "IsPrinterColorSupported(...) :- " + ex.ToString();
            }
        FuncExit:
            return gpr;
        } //IsPrinterColorSupported

        //+++
        public static GPResult IsPrinterDuplexSupported(string strUniqueName, out bool bIsDuplexSupported)
        {
            // Same steps as IsPrinterColorSupported, but returns the duplex flag.
            GPResult gpr = new GPResult();
            bIsDuplexSupported = false;
            try
            {
                if (string.IsNullOrEmpty(strUniqueName))
                {
                    gpr.ErrorCode = GPResult.E_FAIL;
                    gpr.ErrorMessage = "Invalid Printer Unique Name.";
                    goto FuncExit;
                }

                PrinterInfo PrinterInfo = new PrinterInfo();
                PrinterInfo.strPUN = strUniqueName;
                if (GPResult.FAILED(gpr = TPILRW.GetPrinterInfo(PrinterInfo)))
                {
                    goto FuncExit;
                }

                bIsDuplexSupported = PrinterInfo.bDuplexCapability;
                gpr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "IsPrinterDuplexSupported(...) :- " + ex.ToString();
            }
        FuncExit:
            return gpr;
        } //IsPrinterDuplexSupported
        #endregion
        #region [========================== INTEROP STRUCTURES ==========================]
        /// <summary>
        /// Pack = 1 removes padding, so the blob is these fields laid end to end in this order.
        /// Each bool is marshalled as a single byte (I1) instead of the default four-byte BOOL.
        /// Reordering, retyping or adding a field changes Marshal.SizeOf, and existing records then
        /// fail GetPrinterInfo's size check.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        struct INTEROP_TARGETPRINTERINFO
        {
            /// <summary>
            /// Guid takes 16 bytes and unLabel 4, so the three flags sit at byte offsets 20, 21 and
            /// 22.
            /// </summary>
            public Guid PrinterGUID;
            public uint unLabel;
            [MarshalAs(UnmanagedType.I1)]
            public bool bColorOverride;
            [MarshalAs(UnmanagedType.I1)]
            public bool bDuplexOverride;
            [MarshalAs(UnmanagedType.I1)]
            public bool bFilePrinter;
            /// <summary>
            /// The nested cost struct's own size and packing also count toward the blob length.
            /// </summary>
            public INTEROP_PRINTCOST PrintCost;
            [MarshalAs(UnmanagedType.U1)]
            public byte byMask;
        };

        #endregion
    } //TPILRW

} 
