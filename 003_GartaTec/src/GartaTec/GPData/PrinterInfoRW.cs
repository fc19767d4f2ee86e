/*
 * Loads the target printers and the default target printer into PrinterData and writes changes
 * back. Validate takes the name-to-PUN map from GPPrinterCapReader.GetPrinters, fills each entry
 * from its TPIL record, creating the record with AddPrinterInfo when it is missing, then reads the
 * default PUN from the user's registry key. Set writes only entries whose dirty flag is set, and
 * the default only when DefaultPrnDirtyFlag is set. Add, rename and update notifications rebuild
 * the list through Validate, while DeletePrinter removes entries from the list in memory only.
 */
using System;
using System.Collections.Generic;
using System.Security.AccessControl;
using Microsoft.Win32;
using MIREVO;
using SolviTec;

namespace GartaTec.GPData
{
    /// <summary>
    /// Reads and writes the printer part of the settings: the target printers listed in the TPDC
    /// file, each with its TPIL record (colour/duplex overrides, label, costs), and the default
    /// target printer (value XDefaultPrinter of the user's key).
    /// </summary>
    public class PrinterInfoRW
    {
        /// <summary>
        /// Validate reads this value under the user's key, and Set writes it there as a string.
        /// </summary>
        private const string DEFAULT_PRINTER_VALUE = "XDefaultPrinter";

        /// <summary>
        /// Fills the printer list and the default target printer from the TPDC file and the
        /// registry. A listed printer without a TPIL record gets one (see AddPrinter).
        /// </summary>
        public GPResult Validate(ref GPConfigData configData)
        {
            GPResult hr = new GPResult();
            try
            {
                Dictionary<string, string> printers;
                // If this fails, configData is left as it was, because nothing has been assigned
                // to it yet.
                if (GPResult.FAILED(hr = GPPrinterCapReader.GetPrinters(true, out printers)))
                {
                    return hr;
                }

                // Entries collect in a new list, which replaces PrinterData's list only after the
                // loop and the default lookup finish, so an exception midway leaves the old list
                // in place.
                List<PrinterInfoExt> printerInfoList = new List<PrinterInfoExt>();
                // Each key is used as the printer name and each value as its PUN.
                foreach (KeyValuePair<string, string> printer in printers)
                {
                    PrinterInfoExt printerInfo = new PrinterInfoExt();
                    printerInfo.strPUN = printer.Value;
                    printerInfo.strPrinterName = printer.Key;
                    GPResult hrPrinter = TPILRW.GetPrinterInfo(printerInfo);
                    // Only a missing record leads to creating one; any other error goes straight
                    // to the failure check below.
                    if (GPResult.E_ELEMENTNOTFOUND == hrPrinter.ErrorCode)
                    {
                        hrPrinter = AddPrinterInfo(printerInfo);
                    }
                    // A printer whose record can't be read or created is logged and left out, and
                    // the loop goes on with the rest, so one bad printer never fails the whole
                    // call.
                    if (GPResult.FAILED(hrPrinter))
                    {
                        GPResult.LogError(hrPrinter.ErrorMessage);
                        continue;
                    }
                    printerInfoList.Add(printerInfo);
                }

                string strDefaultPUN = string.Empty;
                // The key is opened for reading only; if it is missing, the default stays empty
                // and the fallback below picks one.
                using (RegistryKey userKey = GPRegHelper.GetAzaraUserSIDKey(ConfigApp.UserSID, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.QueryValues, false))
                {
                    if (null != userKey)
                    {
                        strDefaultPUN = (string)userKey.GetValue(DEFAULT_PRINTER_VALUE, string.Empty);
                    }
                }
                // With no stored (or no longer listed) default, the first printer is the target.
                if (!printerInfoList.Exists(p => p.strPUN == strDefaultPUN))
                {
                    // For example, a stored PUN B with listed printers A and C gives A, and an
                    // empty list gives an empty default.
                    strDefaultPUN = (0 < printerInfoList.Count) ? printerInfoList[0].strPUN : string.Empty;
                }

                configData.PrinterData.PrinterInfoList = printerInfoList;
                configData.PrinterData.strDefaultPUN = strDefaultPUN;
                // A freshly loaded default counts as unchanged, so Set won't write it back until
                // the flag is set again.
                configData.PrinterData.DefaultPrnDirtyFlag = false;
                hr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "PrinterInfoRW.Validate(...) :- " + e.ToString();
            }
            return hr;
        }

        /// <summary>
        /// Saves the TPIL record of each changed printer and the default target printer.
        /// </summary>
        public GPResult Set(ref GPConfigData configData)
        {
            // Starts as success so that a call with nothing dirty returns S_OK.
            GPResult hr = new GPResult(string.Empty, GPResult.S_OK);
            try
            {
                foreach (PrinterInfoExt printerInfo in configData.PrinterData.PrinterInfoList)
                {
                    if (printerInfo.bDirtyFlag)
                    {
                        // The first failed write returns at once: that entry and the ones after it
                        // keep their flags, and the default is not written.
                        if (GPResult.FAILED(hr = TPILRW.SetPrinterInfo(printerInfo)))
                        {
                            return hr;
                        }
                        // The flag is cleared only after a successful write, so a later Set tries
                        // again whatever failed.
                        printerInfo.bDirtyFlag = false;
                    }
                }

                if (configData.PrinterData.DefaultPrnDirtyFlag)
                {
                    using (RegistryKey userKey = GPRegHelper.GetAzaraUserSIDKey(ConfigApp.UserSID, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryRights.SetValue | RegistryRights.QueryValues, false))
                    {
                        if (null == userKey)
                        {
                            hr.ErrorCode = GPResult.E_ELEMENTNOTFOUND;
                            hr.ErrorMessage = "User key of " + ConfigApp.UserSID + " is missing.";
                            // DefaultPrnDirtyFlag stays set, so the next Set tries the write
                            // again.
                            return hr;
                        }
                        userKey.SetValue(DEFAULT_PRINTER_VALUE, configData.PrinterData.strDefaultPUN, RegistryValueKind.String);
                    }
                    configData.PrinterData.DefaultPrnDirtyFlag = false;
                }
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "PrinterInfoRW.Set(...) :- " + e.ToString();
            }
            return hr;
        }

        /// <summary>
        /// Reloads the printers, which the printer service may have changed.
        /// </summary>
        public GPResult OnActivate(ref GPConfigData configData)
        {
            // The list is replaced with freshly read entries, so unsaved edits and dirty flags in
            // PrinterData are lost.
            return Validate(ref configData);
        }

        public GPResult AddPrinter(INTEROP_PRINTERINFO printerNotifyData, GPConfigData configData)
        {
            return Validate(ref configData);
        }

        public GPResult RenamePrinter(INTEROP_PRINTERINFO printerNotifyData, GPConfigData configData)
        {
            return Validate(ref configData);
        }

        public GPResult UpdatePrinter(INTEROP_PRINTERINFO printerNotifyData, GPConfigData configData)
        {
            return Validate(ref configData);
        }

        public GPResult DeletePrinter(INTEROP_PRINTERINFO printerNotifyData, GPConfigData configData)
        {
            // Only the list in memory changes; no TPIL record or registry value is touched.
            configData.PrinterData.PrinterInfoList.RemoveAll(p => p.strPUN == printerNotifyData.strPUN);
            return new GPResult(string.Empty, GPResult.S_OK);
        }

        /// <summary>
        /// The TPIL record of a new printer: its capabilities from the TPDC file, no override,
        /// and the label and costs set for new printers.
        /// </summary>
        private static GPResult AddPrinterInfo(PrinterInfo printerInfo)
        {
            GPResult hr;
            GPTPDCReader tpdcReader;
            DefaultPrinterInfo defaultPrinterInfo = new DefaultPrinterInfo();
            // The || chain stops at the first failure and returns its result; any capabilities
            // already read stay in printerInfo.
            if (GPResult.FAILED(hr = GPTPDCReader.CreateInstance(out tpdcReader)) ||
                GPResult.FAILED(hr = tpdcReader.IsPrinterColorSupported(printerInfo.strPUN, out printerInfo.bColorCapability)) ||
                GPResult.FAILED(hr = tpdcReader.IsPrinterDuplexSupported(printerInfo.strPUN, out printerInfo.bDuplexCapability)) ||
                GPResult.FAILED(hr = TPILRW.GetDefaultPrinterInfo(defaultPrinterInfo)))
            {
                return hr;
            }
            printerInfo.ColorId = defaultPrinterInfo.DefColorId;
            printerInfo.dSheetCost = defaultPrinterInfo.DefSheetCost;
            printerInfo.dColorInkCost = defaultPrinterInfo.DefColorInkCost;
            printerInfo.dBWInkCost = defaultPrinterInfo.DefBWInkCost;
            printerInfo.PrinterGUID = Guid.NewGuid();
            printerInfo.byMask = 0;
            // The record is saved here, and the save's result is what Validate gets back; if the
            // save fails, the printer is left out of the list.
            return TPILRW.SetPrinterInfo(printerInfo);
        }
    }
}
