using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.IO.Ports;
using System.Security.Principal;
using System.Xml.Serialization;

namespace SolviTec
{
    /// <summary>
    /// ZalviDor Target Printer Information Library (TPIL).
    /// This TPIL read/Write the Printer Information from the Registry.
    /// </summary>
    public sealed class TPILRW
    {
        /// <summary>
        /// Stores the Interop struct for Target printer information.
        /// 1) Please attention that Interop structure in both managed and Nativ code should match.
        /// 2) Wchar_t data type in C++ gets mapped to "char" data type in managed code.
        /// 3) For char data type we should explicitly mention the Charset attribute as 
        ///    it uses CharSet.Ansi value.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode)]
        private struct INTEROP_TARGETPRINTERINFO
        {
            /// <summary>
            /// Printer's GUID.
            /// This GUID is the GUID of the printer that is installed on the machine.
            /// </summary>
            public System.Guid PrinterGUID;

            /// <summary>
            /// This is a unsigned integer. The last four bits represents the Color/Monochrome
            /// label. If this bit is set for a LaserJet printer then we know that
            /// the printer supports Color. Otherwise no. 
            /// 
            /// This is for Hewlett-Packards LaserJet printers.
            /// Other printers labelling system may differ.
            /// </summary>
            public uint unLabel;

            /// <summary>
            /// Boolean to store whether the Color capabilities are overridden or not.
            /// </summary>
            [MarshalAs(UnmanagedType.I1)]
            public bool bColorOverride;

            /// <summary>
            /// Boolean to store whether the Duplex capabilities are overridden or not.
            /// </summary>
            [MarshalAs(UnmanagedType.I1)]
            public bool bDuplexOverride;

            /// <summary>
            /// Boolean to store whether the Printer represents a file printer or not.
            /// </summary>
            [MarshalAs(UnmanagedType.I1)]
            public bool bFilePrinter;

            /// <summary>
            /// Overridden print cost's if any.
            /// </summary>
            public INTEROP_PRINTCOST PrintCost;

            /// <summary>
            /// A mask value used for selecting a specific printer capability.
            /// 
            /// The following predefined values can be used. Users can also use their own value if a
            /// capability one is not available.
            /// MIREVO.USE_COLORINFO			e.g. use this value for identifing override of capabilities, like color.
            /// MIREVO.USE_DUPLEXINFO		e.g. use this value for identifing override of capabilities, like duplex.
            /// MIREVO.USE_COST				e.g. use this value for identifing the override of the cost information.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)]
            public byte byMask;
        }

        /// <summary>
        /// Hard-Code constant Registry Key name for TPIL.
        /// This reg key's value (binary) contains information of all target printers installed on the machine.
        /// </summary>
        private const string TPIL_REG_KEY_NAME = @"TPIL";

        /// <summary>
        /// Version of the TPIL.
        /// </summary>
        private const ushort usTPILVersion = 2;

        #region TPIL Private Member functions

        //Prohibit user from creating instances of this object.
        /// <summary>
        /// Prevents a default instance of the TPILRW class from being created.
        /// </summary>
		private TPILRW() {}
        #endregion

        #region TPIL Public Member functions

        /// <summary>
        /// Returns the information about a particular target printer.
        /// MIREVO.GPResult returned is useful in identifying whether the system failed to get printer information
        /// because it failed to get customer specific info (i.e. printer not found in the target printer list)
        /// </summary>
        /// <param name="PrinterTargetInfo">Target Printer info class object</param>
        /// <returns>Status Code of the operation</returns>
        public static MIREVO.GPResult GetPrinterInfo(PrinterInfo PrinterTargetInfo)
        {
            MIREVO.GPResult objLocalResult = new MIREVO.GPResult();
            IntPtr pData = System.IntPtr.Zero;

            #region Get printer information from registry
            try
            {
                if (string.IsNullOrEmpty(PrinterTargetInfo.strPUN))
                {
                    objLocalResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                    objLocalResult.ErrorMessage = "Invalid Parameter - PrinterTargetInfo.strPUN.";
                }
                else
                {
                    string strUserSID = string.Empty;
                    if (!MIREVO.GPResult.FAILED(objLocalResult = SysInfo.GetProcessUserSID(out strUserSID)))
                    {
                        // The key lives under HKLM but is split per user by the process user's
                        // SID, so two accounts on one machine never read each other's printer
                        // data.
                        string strRegKeyName = @"Software\ZalviDor\Azara\Users\" + strUserSID + "\\" + TPIL_REG_KEY_NAME;

                        // Opened with QueryValues only; this handle can read values but any
                        // SetValue on it would fail, which is why the setters go through
                        // GetTPILKey instead.
                        using (RegistryKey TPILKey = Registry.LocalMachine.OpenSubKey(strRegKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.QueryValues))
                        {
                            if (TPILKey == null)
                            {
                                objLocalResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                                objLocalResult.ErrorMessage = "Unable to open " + strRegKeyName + " Key.";
                            }
                            else
                            {
                                string strPrinterName = string.Empty;
                                // Values are stored under the mangled name, not the raw unique
                                // name, so lookups must apply the same mangling as SetPrinterInfo
                                // or they will miss the entry.
                                if (!MIREVO.GPResult.FAILED(objLocalResult = TPILRW.GetRegMangledUniqueName(PrinterTargetInfo.strPUN, out strPrinterName)))
                                {
                                    /* Read the value of the printer. This value returns a byte array containing the target printer info */
                                    object ob = TPILKey.GetValue(strPrinterName, null);
                                    if (null == ob)
                                    {
                                        objLocalResult.ErrorCode = MIREVO.GPResult.E_ELEMENTNOTFOUND;
                                        objLocalResult.ErrorMessage = "Printer Details entry in Registry missing for " + PrinterTargetInfo.strPUN;
                                    }
                                    else
                                    {
                                        // The cast throws if the value is not binary; the catch
                                        // below then reports E_EXCEPTION rather than E_FAIL.
                                        byte[] dataFromReg = (byte[])ob;
                                        // The blob must be exactly the packed size of the struct
                                        // (Pack = 1), so a value written with a different layout
                                        // is rejected instead of being read into the wrong fields.
                                        if (Marshal.SizeOf(typeof(INTEROP_TARGETPRINTERINFO)) != dataFromReg.Length)
                                        {
                                            objLocalResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                                            objLocalResult.ErrorMessage = "Invalid data in the registry - " + PrinterTargetInfo.strPUN;
                                        }
                                        else
                                        {
                                            /* Allocate necessary memory and set the data */
                                            pData = Marshal.AllocHGlobal(dataFromReg.Length);
                                            Marshal.Copy(dataFromReg, 0, pData, dataFromReg.Length);
                                        }
                                    }
                                }
                            }
                        }

                        // pData is non-zero only when every check above passed, so this also
                        // serves as the success test; when it is zero, objLocalResult already
                        // holds the failure from whichever step stopped.
                        if (System.IntPtr.Zero != pData)
                        {
                            /* Copy information to the user's object */
                            INTEROP_TARGETPRINTERINFO TargetInfo = (INTEROP_TARGETPRINTERINFO)Marshal.PtrToStructure(pData, typeof(INTEROP_TARGETPRINTERINFO));
                            // The stored override flags are returned as the capabilities
                            // themselves; the registry value is the only source for them here.
                            PrinterTargetInfo.bColorCapability = TargetInfo.bColorOverride;
                            PrinterTargetInfo.bDuplexCapability = TargetInfo.bDuplexOverride;
                            PrinterTargetInfo.bFilePrinter = TargetInfo.bFilePrinter;
                            PrinterTargetInfo.ColorId = TargetInfo.unLabel;
                            PrinterTargetInfo.dColorInkCost = TargetInfo.PrintCost.ColorInkCost;
                            PrinterTargetInfo.dBWInkCost = TargetInfo.PrintCost.BWInkCost;
                            PrinterTargetInfo.dSheetCost = TargetInfo.PrintCost.SheetCost;
                            PrinterTargetInfo.PrinterGUID = TargetInfo.PrinterGUID;
                            PrinterTargetInfo.byMask = TargetInfo.byMask;
                            // S_OK is set only after every field is copied, so a fault during the
                            // copy leaves the exception code instead.
                            objLocalResult.ErrorCode = MIREVO.GPResult.S_OK;
                        }
                    }
                }
            }
            catch (Exception EX)
            {
                objLocalResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                objLocalResult.ErrorMessage = "GetPrinterInfo(.1.) :- " + EX.ToString();
            }
            finally
            {
                try
                {
                    /* Clear off the marshaled structures as the caller might not do it.  */
                    if (System.IntPtr.Zero != pData)
                    {
                        // Freed in finally so the unmanaged buffer is released even when
                        // PtrToStructure or the copy throws.
                        Marshal.FreeHGlobal(pData);
                        pData = System.IntPtr.Zero;
                    }
                }
                catch (Exception EX)
                {
                    // A failure while freeing overwrites whatever result was set before, including
                    // S_OK.
                    objLocalResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                    objLocalResult.ErrorMessage = "GetPrinterInfo(.2.) :- " + EX.ToString();
                }
            }
            #endregion

            return objLocalResult;
        }

        /// <summary>
        /// Sets information about a particular target printer.
        /// </summary>
        /// <param name="PrinterInfo">Target Printer info class object</param>
        /// <returns>Status Code of the operation</returns>
        public static MIREVO.GPResult SetPrinterInfo(PrinterInfo PrinterInfo)
        {
            MIREVO.GPResult objLocalResult = new MIREVO.GPResult();
            RegistryKey TPILKey = null;

            #region Set Printer Details
            try
            {
                // GetTPILKey opens the key with FullControl because this path writes; it returns
                // E_FAIL when the key does not exist and never creates it.
                if (!MIREVO.GPResult.FAILED(objLocalResult = GetTPILKey(out TPILKey)))
                {
                    string strPrinterName = string.Empty;
                    // Uses the same mangling as GetPrinterInfo so the written value can be found
                    // again by the reader.
                    if (!MIREVO.GPResult.FAILED(objLocalResult = TPILRW.GetRegMangledUniqueName(PrinterInfo.strPUN, out strPrinterName)))
                    {
                        /* Create the structure and set the values */
                        INTEROP_TARGETPRINTERINFO TargetInfo = new INTEROP_TARGETPRINTERINFO();
                        TargetInfo.bColorOverride = PrinterInfo.bColorCapability;
                        TargetInfo.bDuplexOverride = PrinterInfo.bDuplexCapability;
                        TargetInfo.bFilePrinter = PrinterInfo.bFilePrinter;
                        TargetInfo.unLabel = PrinterInfo.ColorId;
                        TargetInfo.PrintCost.BWInkCost = PrinterInfo.dBWInkCost;
                        TargetInfo.PrintCost.ColorInkCost = PrinterInfo.dColorInkCost;
                        TargetInfo.PrintCost.SheetCost = PrinterInfo.dSheetCost;
                        TargetInfo.PrinterGUID = PrinterInfo.PrinterGUID;
                        TargetInfo.byMask = PrinterInfo.byMask;

                        byte[] byArrData = null;
                        if (!MIREVO.GPResult.FAILED(objLocalResult = GPMarshalHelper.StructureToByteArray(TargetInfo, out byArrData)))
                        {
                            /* Set the information in the registry */
                            TPILKey.SetValue(strPrinterName, byArrData, RegistryValueKind.Binary);
                            objLocalResult.ErrorCode = MIREVO.GPResult.S_OK;
                        }
                    }
                }
            }
            catch (Exception EX)
            {
                objLocalResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                objLocalResult.ErrorMessage = "SetPrinterInfo() :- " + EX.ToString();
            }
            finally
            {
                try
                {
                    // GetTPILKey may have set the key before failing, so it is closed whenever it
                    // is non-null, not only on success.
                    if (null != TPILKey)
                    {
                        TPILKey.Close();
                    }
                }
                catch (Exception EX)
                {
                    // A close failure only replaces the message; the error code from the main path
                    // is kept.
                    objLocalResult.ErrorMessage = "SetPrinterInfo() finally :- " + EX.ToString();
                }
            }
            #endregion

            return objLocalResult;
        }

        /// <summary>
        /// Returns the default printer information.
        /// This information is the one used to configure a new printer when the user adds it.
        /// </summary>
        /// <param name="DefPrinterInfo">Default printer info class object</param>
        /// <returns>Status Code of the operation</returns>
		public static MIREVO.GPResult GetDefaultPrinterInfo(DefaultPrinterInfo DefPrinterInfo)
        {
            MIREVO.GPResult objLocalResult = new MIREVO.GPResult();

            try
            {
                INTEROP_TPILDEFAULTS TPILDefaults = new INTEROP_TPILDEFAULTS();
                // Defaults must pass the size and version checks in GetDefaultInfo before any
                // field is used.
                if (!MIREVO.GPResult.FAILED(objLocalResult = GetDefaultInfo(ref TPILDefaults)))
                {
                    DefPrinterInfo.DefBWInkCost = TPILDefaults.DefForNewPrinter.DefPrintCost.BWInkCost;
                    DefPrinterInfo.DefColorInkCost = TPILDefaults.DefForNewPrinter.DefPrintCost.ColorInkCost;
                    DefPrinterInfo.DefSheetCost = TPILDefaults.DefForNewPrinter.DefPrintCost.SheetCost;
                    /* In current integration support the color identifier for PCL printers */
                    DefPrinterInfo.DefColorId = TPILDefaults.DefForNewPrinter.DefLabel;
                    objLocalResult.ErrorCode = MIREVO.GPResult.S_OK;
                }
            }
            catch (Exception EX)
            {
                objLocalResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                objLocalResult.ErrorMessage = "GetDefaultTPILInfo() :- " + EX.ToString();
            }

            return objLocalResult;
        }

        /// <summary>
        /// This is an internal function used for getting default TPIL informations.
        /// </summary>
        private static MIREVO.GPResult GetDefaultInfo(ref INTEROP_TPILDEFAULTS TPILDefaults)
        {
            MIREVO.GPResult objLocalResult = new MIREVO.GPResult();
            IntPtr pData = System.IntPtr.Zero;

            try
            {
                string strUserSID = string.Empty;
                if (!MIREVO.GPResult.FAILED(objLocalResult = SysInfo.GetProcessUserSID(out strUserSID)))
                {
                    // Same per-user key as the printer entries; the defaults sit in the key's
                    // unnamed default value rather than in a named value.
                    string strRegKeyName = @"Software\ZalviDor\Azara\Users\" + strUserSID + "\\" + TPIL_REG_KEY_NAME;

                    using (RegistryKey TPILKey = Registry.LocalMachine.OpenSubKey(strRegKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.QueryValues))
                    {
                        if (TPILKey == null)
                        {
                            objLocalResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                            objLocalResult.ErrorMessage = "TPIL Key " + strRegKeyName + "is missing.";
                        }
                        else
                        {
                            /* Read the value of the TPILPrinter key's default. This value contains 
                             * defaults information of TPIL */
                            object ob = TPILKey.GetValue(string.Empty, null);
                            if (null == ob)
                            {
                                objLocalResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                                objLocalResult.ErrorMessage = "Invalid Object - objTargetPrinterInfo.";
                            }
                            else
                            {
                                byte[] dataFromReg = (byte[])ob;
                                // A size mismatch is checked before the version, so a blob of
                                // another layout never reaches PtrToStructure.
                                if (Marshal.SizeOf(typeof(INTEROP_TPILDEFAULTS)) != dataFromReg.Length)
                                {
                                    objLocalResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                                    objLocalResult.ErrorMessage = "Invalid TPIL default data.";
                                }
                                else
                                {
                                    /* Allocate necessary memory and set the data */
                                    pData = Marshal.AllocHGlobal(dataFromReg.Length);
                                    if (System.IntPtr.Zero == pData)
                                    {
                                        objLocalResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                                        objLocalResult.ErrorMessage = "Failed to allocate memory - pData.";
                                    }
                                    else
                                    {
                                        Marshal.Copy(dataFromReg, 0, pData, dataFromReg.Length);
                                    }
                                }
                            }
                        }
                    }

                    if (System.IntPtr.Zero != pData)
                    {
                        /* Copy information to the user's object */
                        TPILDefaults = (INTEROP_TPILDEFAULTS)Marshal.PtrToStructure(pData, typeof(INTEROP_TPILDEFAULTS));
                        // A matching size alone is not enough: the stored Version must equal
                        // usTPILVersion (2), otherwise the data is treated as invalid and every
                        // caller fails.
                        if (usTPILVersion != TPILDefaults.Version)
                        {
                            objLocalResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                            objLocalResult.ErrorMessage = "Version not matching";
                        }
                        else
                        {
                            // On a version mismatch TPILDefaults has still been overwritten with
                            // the stored data, even though the result is E_FAIL.
                            objLocalResult.ErrorCode = MIREVO.GPResult.S_OK;
                        }
                    }
                }
            }
            catch (Exception EX)
            {
                objLocalResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                objLocalResult.ErrorMessage = "GetDefaultTPILInfo(.1.) :- " + EX.ToString();
            }
            finally
            {
                try
                {
                    /* Clear off the marshaled structures as the caller might not do it.  */
                    if (System.IntPtr.Zero != pData)
                    {
                        Marshal.FreeHGlobal(pData);
                        pData = System.IntPtr.Zero;
                    }
                }
                catch (Exception EX)
                {
                    objLocalResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                    objLocalResult.ErrorMessage = "GetDefaultTPILInfo(.2.) :- " + EX.ToString();
                }
            }

            return objLocalResult;
        }

        /// <summary>
        /// This is an internal function used for setting default TPIL informations.
        /// </summary>
        private static MIREVO.GPResult SetDefaultInfo(INTEROP_TPILDEFAULTS TPILDefaults)
        {
            MIREVO.GPResult objLocalResult = new MIREVO.GPResult();
            RegistryKey TPILKey = null;

            try
            {
                if (!MIREVO.GPResult.FAILED(objLocalResult = GetTPILKey(out TPILKey)))
                {
                    byte[] byArrData = null;
                    if (!MIREVO.GPResult.FAILED(objLocalResult = GPMarshalHelper.StructureToByteArray(TPILDefaults, out byArrData)))
                    {
                        /* Write into the key */
                        TPILKey.SetValue(string.Empty, byArrData, RegistryValueKind.Binary);
                        objLocalResult.ErrorCode = MIREVO.GPResult.S_OK;
                    }
                }
            }
            catch (Exception EX)
            {
                objLocalResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                objLocalResult.ErrorMessage = "SetTPILDefaultInfo(.1.) :- " + EX.ToString();
            }
            finally
            {
                try
                {
                    if (null != TPILKey)
                    {
                        TPILKey.Close();
                    }
                }
                catch (Exception EX)
                {
                    objLocalResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                    objLocalResult.ErrorMessage = "SetTPILDefaultInfo(.2.) :- " + EX.ToString();
                }
            }

            return objLocalResult;
        }

        /// <summary>
        /// Sets the default printer information.
        /// This information is the one used to configure a new printer when the user adds it.
        /// </summary>
        /// <returns>Status Code of the operation</returns>
        public static MIREVO.GPResult SetDefaultPrinterInfo(DefaultPrinterInfo DefaultForNewPrinters)
        {
            MIREVO.GPResult objLocalResult = new MIREVO.GPResult();
            try
            {
                // Reads the stored defaults first so that the fields not set here, such as version
                // and currency, are written back unchanged; if the read fails nothing is written.
                INTEROP_TPILDEFAULTS TPILDefaults = new INTEROP_TPILDEFAULTS();
                if (!MIREVO.GPResult.FAILED(objLocalResult = GetDefaultInfo(ref TPILDefaults)))
                {
                    TPILDefaults.DefForNewPrinter.DefPrintCost.BWInkCost = DefaultForNewPrinters.DefBWInkCost;
                    TPILDefaults.DefForNewPrinter.DefPrintCost.ColorInkCost = DefaultForNewPrinters.DefColorInkCost;
                    TPILDefaults.DefForNewPrinter.DefPrintCost.SheetCost = DefaultForNewPrinters.DefSheetCost;
                    TPILDefaults.DefForNewPrinter.DefLabel = DefaultForNewPrinters.DefColorId;
                    if (!MIREVO.GPResult.FAILED(objLocalResult = SetDefaultInfo(TPILDefaults)))
                    {
                        objLocalResult.ErrorCode = MIREVO.GPResult.S_OK;
                    }
                }
            }
            catch (Exception EX)
            {
                objLocalResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                objLocalResult.ErrorMessage = "SetDefaultForNewPrinters(...) :- " + EX.ToString();
            }

            return objLocalResult;
        }

        /// <summary>
        /// Given a Printer's Unique Name, returns a mangled name that can be used in the registry. The first two characters
        /// of the mangled name tell whether the third and fourth characters are lower case ('0') or not ('1').
        /// </summary>
        private static MIREVO.GPResult GetRegMangledUniqueName(string strUniqueName, out string strMangledName)
        {
            MIREVO.GPResult objLocalResult = new MIREVO.GPResult();
            strMangledName = string.Empty;

            try
            {
                // Requires at least four characters: a shorter name throws an index exception,
                // reported as E_EXCEPTION. A null name also ends there.
                char[] charArray = strUniqueName.ToCharArray();
                // The first two characters are replaced, not prefixed, so the mangled name keeps
                // the original length. Example: "abCd" becomes "01Cd" because 'C' is not lower
                // case and 'd' is.
                charArray[0] = Char.IsLower(charArray[2]) ? '0' : '1';
                charArray[1] = Char.IsLower(charArray[3]) ? '0' : '1';
                strMangledName = new string(charArray);
                objLocalResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (Exception EX)
            {
                objLocalResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                objLocalResult.ErrorMessage = "GetRegMangledUniqueName(...) :- " + EX.ToString();
            }

            return objLocalResult;
        }

        /// <summary>
        /// Gets the currency information
        /// </summary>
        /// <param name="strCurrenyID">Currency id</param>
        /// <param name="strCurrencySymbol">Currency Symbol</param>
        /// <returns>Returns the status of the operation</returns>
        public static MIREVO.GPResult GetCurrency(out string strCurrenyID, out string strCurrencySymbol)
        {
            MIREVO.GPResult objLocalResult = new MIREVO.GPResult();
            strCurrenyID = string.Empty;
            strCurrencySymbol = string.Empty;

            try
            {
                INTEROP_TPILDEFAULTS TPILDefaults = new INTEROP_TPILDEFAULTS();
                // Currency is only returned when the stored defaults pass the size and version
                // checks; otherwise both outputs stay empty.
                if (!MIREVO.GPResult.FAILED(objLocalResult = GetDefaultInfo(ref TPILDefaults)))
                {
                    strCurrenyID = TPILDefaults.CurrencyID;
                    strCurrencySymbol = TPILDefaults.CurrencySymbol;
                    objLocalResult.ErrorCode = MIREVO.GPResult.S_OK;
                }


            }
            catch (Exception EX)
            {
                objLocalResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                objLocalResult.ErrorMessage = "GetCurrency(...) :- " + EX.ToString();
            }

            return objLocalResult;
        }

        /// <summary>
        /// sets the currency information to the management layer 
        /// </summary>
        /// <returns>status of the operetion</returns>
        public static MIREVO.GPResult SetCurrency(string strCurrencyID, string strCurrencySymbol)
        {
            MIREVO.GPResult objLocalResult = new MIREVO.GPResult();

            try
            {
                INTEROP_TPILDEFAULTS TPILDefaults = new INTEROP_TPILDEFAULTS();
                // Read-modify-write: the cost defaults and version are preserved by reading the
                // whole struct before replacing only the two currency fields.
                if (!MIREVO.GPResult.FAILED(objLocalResult = GetDefaultInfo(ref TPILDefaults)))
                {
                    TPILDefaults.CurrencyID = strCurrencyID;
                    TPILDefaults.CurrencySymbol = strCurrencySymbol;
                    objLocalResult = SetDefaultInfo(TPILDefaults);
                }
            }
            catch (Exception EX)
            {
                objLocalResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                objLocalResult.ErrorMessage = "SetCurrency(...) :- " + EX.ToString();
            }

            return objLocalResult;
        }

        /// <summary>
        /// Opens and returns the TPIL registry key.  
        /// </summary>
        private static MIREVO.GPResult GetTPILKey(out RegistryKey TPILRegKey)
        {
            MIREVO.GPResult objLocalResult = new MIREVO.GPResult();
            TPILRegKey = null;

            try
            {
                string strUserSID = string.Empty;
                if (!MIREVO.GPResult.FAILED(objLocalResult = SysInfo.GetProcessUserSID(out strUserSID)))
                {
                    string strRegKeyName = @"Software\ZalviDor\Azara\Users\" + strUserSID + "\\" + TPIL_REG_KEY_NAME;
                    // FullControl is requested because callers write through this handle; the
                    // caller owns the returned key and must close it.
                    TPILRegKey = Registry.LocalMachine.OpenSubKey(strRegKeyName, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.FullControl);
                    if (TPILRegKey == null)
                    {
                        objLocalResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                        objLocalResult.ErrorMessage = "Error while opening TPIL Key - " + strRegKeyName;
                    }
                    else
                    {
                        objLocalResult.ErrorCode = MIREVO.GPResult.S_OK;
                    }
                }
            }
            catch (Exception EX)
            {
                objLocalResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                objLocalResult.ErrorMessage = "GetTPILKey(...) :- " + EX.ToString();
            }

            return objLocalResult;
        }

        /// <summary>
        /// Determines whether a printer supports color. In the current version of TPIL, this routine gives the value for HP Printers only.
        /// This is because HP is currently labelling printers for color or monochrome.
        /// </summary>
        /// <param name="strUniqueName">Printer's unique name</param>
        /// <param name="bIsColorSupported">returns the out value</param>
        /// <returns>returns the status of the operation</returns>
        public static MIREVO.GPResult IsPrinterColorSupported(string strUniqueName, out bool bIsColorSupported)
        {
            MIREVO.GPResult objLocalResult = new MIREVO.GPResult();
            bIsColorSupported = false;

            try
            {
                if (string.IsNullOrEmpty(strUniqueName))
                {
                    objLocalResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                    objLocalResult.ErrorMessage = "Invalid Printer Unique Name.";
                }
                else
                {
                    // Builds a temporary PrinterInfo just to reuse GetPrinterInfo, so a missing
                    // registry entry yields E_ELEMENTNOTFOUND and leaves the output false.
                    PrinterInfo PrinterTargetInfo = new PrinterInfo { strPUN = strUniqueName };
                    if (!MIREVO.GPResult.FAILED(objLocalResult = GetPrinterInfo(PrinterTargetInfo)))
                    {
                        bIsColorSupported = PrinterTargetInfo.bColorCapability;
                        objLocalResult.ErrorCode = MIREVO.GPResult.S_OK;
                    }
                }

            }
            catch (Exception EX)
            {
                objLocalResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                objLocalResult.ErrorMessage = "IsPrinterColorSupported(...) :- " + EX.ToString();
            }

            return objLocalResult;
        }

        /// <summary>
        /// Determines whether a printer supports duplex
        /// </summary>
        /// <param name="strUniqueName">printer's unique name</param>
        /// <param name="bIsDuplexSupported">returns a boolean value</param>
        /// <returns>returns the status of operation</returns>
        public static MIREVO.GPResult IsPrinterDuplexSupported(string strUniqueName, out bool bIsDuplexSupported)
        {
            MIREVO.GPResult objLocalResult = new MIREVO.GPResult();
            bIsDuplexSupported = false;
            try
            {
                if (string.IsNullOrEmpty(strUniqueName))
                {
                    objLocalResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                    objLocalResult.ErrorMessage = "Invalid Printer Unique Name.";
                }
                else
                {
                    // Same pattern as the colour check; the output stays false on any failure.
                    PrinterInfo PrinterTargetInfo = new PrinterInfo { strPUN = strUniqueName };
                    if (!MIREVO.GPResult.FAILED(objLocalResult = GetPrinterInfo(PrinterTargetInfo)))
                    {
                        bIsDuplexSupported = PrinterTargetInfo.bDuplexCapability;
                        objLocalResult.ErrorCode = MIREVO.GPResult.S_OK;
                    }
                }
            }
            catch (Exception EX)
            {
                objLocalResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                objLocalResult.ErrorMessage = "IsPrinterDuplexSupported(...) :- " + EX.ToString();
            }

            return objLocalResult;
        }
        #endregion
    }
}
