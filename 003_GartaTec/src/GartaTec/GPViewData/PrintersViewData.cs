/*
 * Holds the printer-management page's working copy of the printer data. That copy is a printer
 * list sorted by formatted name using a case-insensitive compare, plus the default printer's PUN.
 * Init is reached through the lazily created single instance; it clones PrinterData from
 * ConfigDataRW and sorts it, and bound controls then edit the clone through the properties.
 * Refresh rebuilds the list from configuration while keeping dirty entries' capability edits, and
 * UpdateTargetPrinter adopts a default PUN changed in configuration. OnOk writes the list, the
 * default PUN and its dirty flag back. Flush drops the clone, and ReLoad clones and sorts it
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaTec.GPData;
using MIREVO;
using GartaTec.Properties;

namespace GartaTec.GPViewData
{
    /// <summary>
    /// GeneralViewData.Init also initializes this instance, so it may already be initialized when
    /// the printer page calls Init.
    /// </summary>
    public class PrintersViewData : ViewData, System.ComponentModel.INotifyPropertyChanged
    {
        private static PrintersViewData printersViewData = null;
        /// <summary>
        /// Creates the instance on first read and keeps returning that same object until
        /// ReleaseInstance clears the field.
        /// </summary>
        public static PrintersViewData GetInstance
        {
            get
            {
                if (printersViewData == null)
                {
                    printersViewData = new PrintersViewData();
                }
                return printersViewData;
            }
        }
        /// <summary>
        /// Clears only this static field; a GeneralViewData that already holds the old instance in
        /// m_PrinterViewData keeps using it.
        /// </summary>
        public static void ReleaseInstance()
        {
            printersViewData = null;
        }
        /// <summary>
        /// Set only after Init has cloned and sorted; later Init calls return S_OK without
        /// reloading.
        /// </summary>
        private bool m_bIsInitialized = false;
        private GartaTec.GPData.ConfigDataRW m_ConfigDataRW;
        /// <summary>
        /// Working copy; null after Flush, and every list and PUN property dereferences it.
        /// </summary>
        private GartaTec.GPData.PRINTERDATA m_PrinterData;
        private PrintersViewData()
        {
        }
        
        #region Public Member Variables

        /// <summary>
        /// Replaces the whole working copy with no validation, no sort and no notification.
        /// </summary>
        public GartaTec.GPData.PRINTERDATA PrinterData
        {
            get
            {
                return m_PrinterData;
            }
            set
            {
                m_PrinterData = value;
            }
        }
        /// <summary>
        /// The getter returns the live list, which Refresh and SortPrintersList modify in place;
        /// the setter stores the given reference and notifies.
        /// </summary>
        public List<PrinterInfoExt> PrinterList
        {
            get
            {
                return m_PrinterData.PrinterInfoList;
            }
            set
            {
                m_PrinterData.PrinterInfoList = value;
                OnPropertyChanged("PrinterList");
            }
        }
        /// <summary>
        /// Only a PUN found in PrinterList is accepted; any other value is logged and the previous
        /// default stays. It raises no PropertyChanged and leaves DefaultPrnDirtyFlag alone.
        /// </summary>
        public string DefaultPrinterUniqueName
        {
            get
            {
                return m_PrinterData.strDefaultPUN;
            }
            set
            {
                bool bFoundPUN = false;
                for (int index = 0; index < PrinterList.Count; index++)
                {
                    if (value == PrinterList[index].strPUN)
                    {
                        bFoundPUN = true;
                        m_PrinterData.strDefaultPUN = value;
                        break;
                    }
                }
                if (!bFoundPUN)
                {
                    GPResult.LogError("Failed to set '" + value + "' as Default PUN, which is invalid.");
                }
            }
        }
        /// <summary>
        /// The caption of the page-cost column on the old printers tab.
        /// </summary>
        public string PageCostText
        {
            get { return GPStringResource.IDS_PRINTERPAGECOST; }
        }

        /// <summary>
        /// The getter returns the name of the entry whose PUN matches the default, or an empty
        /// string when none matches. The setter stores the PUN of the first entry with exactly that
        /// name; an unknown name changes nothing and logs nothing.
        /// </summary>
        public string DefaultPrinterName
        {
            get
            {
                string printerName = string.Empty;
                for (int index = 0; index < PrinterList.Count; index++)
                {
                    if (m_PrinterData.strDefaultPUN == PrinterList[index].strPUN)
                    {
                        printerName = PrinterList[index].PrinterName;
                        break;
                    }
                }
                return printerName;
            }
            set
            {
                for (int index = 0; index < PrinterList.Count; index++)
                {
                    if (value == PrinterList[index].PrinterName)
                    {
                        m_PrinterData.strDefaultPUN = PrinterList[index].strPUN;
                        break;
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Holds configuration's default PUN as it was at Init or at the last change
        /// UpdateTargetPrinter accepted, so later calls can tell whether configuration has moved
        /// on.
        /// </summary>
        private string m_strPrevCoreTargetPUN = string.Empty;
        public override GPResult Init(GartaTec.GPData.ConfigDataRW ConfigDataRW)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (true == m_bIsInitialized)
                {
                    gpResult.ErrorCode = GPResult.S_OK;
                    return gpResult;
                }
                m_ConfigDataRW = ConfigDataRW;
                GPConfigData gpConfigData = null;
                if (GPResult.FAILED(gpResult = m_ConfigDataRW.Get(ref gpConfigData)))
                {
                    return gpResult;
                }

                // Taken from configuration before cloning, so the comparison base is
                // configuration's own value and not the page's copy.
                m_strPrevCoreTargetPUN = gpConfigData.PrinterData.strDefaultPUN;
                m_PrinterData = (GartaTec.GPData.PRINTERDATA)gpConfigData.PrinterData.Clone();

                // Sorting the clone makes the displayed order independent of the order in
                // configuration.
                SortPrintersList();

                m_bIsInitialized = true;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Init(..) " + exp.ToString();
            }

            return gpResult;
        }

        public override int GetID()
        {
            return (int)ConfigDialog.PrinterManagement;
        }

        /// <summary>
        /// Replaces the contents of configuration's list with the page's entries in their sorted
        /// order, and stores the page's default PUN and DefaultPrnDirtyFlag.
        /// </summary>
        public override GPResult OnOk()
        {
            GPResult gpResult = new GPResult();
            try
            {
                GPConfigData gpConfigData = null;
                if (GPResult.FAILED(gpResult = m_ConfigDataRW.Get(ref gpConfigData)))
                {
                    return gpResult;
                }
                gpConfigData.PrinterData.DefaultPrnDirtyFlag = m_PrinterData.DefaultPrnDirtyFlag;
                gpConfigData.PrinterData.PrinterInfoList.Clear();
                gpConfigData.PrinterData.PrinterInfoList.AddRange(PrinterList);
                gpConfigData.PrinterData.strDefaultPUN = DefaultPrinterUniqueName;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "OnOk() :- " + exp.ToString();
            }
            return gpResult;
        }
        /// <summary>
        /// Returns S_FALSE and leaves the page's choice alone when configuration's default PUN
        /// equals the last one seen. Otherwise it passes the new PUN to DefaultPrinterUniqueName,
        /// which takes it only if that printer is in PrinterList, and records the PUN as seen in
        /// either case.
        /// </summary>
        public GPResult UpdateTargetPrinter()
        {
            GPResult result = new GPResult();
            try
            {
                GPConfigData cfgData = null;
                if (GPResult.FAILED(result = m_ConfigDataRW.Get(ref cfgData)))
                {
                    return result;
                }
                if (m_strPrevCoreTargetPUN == cfgData.PrinterData.strDefaultPUN)
                {
                    result.ErrorCode = GPResult.S_FALSE;
                    return result;
                }
                DefaultPrinterUniqueName = cfgData.PrinterData.strDefaultPUN;
                m_strPrevCoreTargetPUN = cfgData.PrinterData.strDefaultPUN;
                result.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "UpdateTargetPrinter() :- " + exp.ToString();
            }
            return result;
        }
        /// <summary>
        /// Rebuilds the list from configuration while keeping local edits. Each entry whose
        /// bDirtyFlag is set passes its ColorCapable, DuplexCapable and byMask to the fresh entry
        /// with the same PUN. Old entries with no match in configuration disappear.
        /// </summary>
        public override GPResult Refresh(bool bRefreshFromCore)
        {
            GPResult gpResult = new GPResult();
            bool bFoundDefPUN = false;
            try
            {
                GPConfigData gpConfigData = null;

                if (GPResult.FAILED(gpResult = m_ConfigDataRW.Get(ref gpConfigData)))
                {
                    return gpResult;
                }

                // This snapshot is taken before the live list is cleared; without it the dirty
                // entries would be lost by the Clear below.
                List<PrinterInfoExt> oldPrinterInfoList = new List<PrinterInfoExt>();
                oldPrinterInfoList.AddRange(PrinterList);

                string oldPUN = DefaultPrinterUniqueName;

                PrinterList.Clear();
                // Copies of config's entries, so the capability values copied below stay out of
                // config until OK.
                PrinterList.AddRange(((GartaTec.GPData.PRINTERDATA)gpConfigData.PrinterData.Clone()).PrinterInfoList);

                for (int i = 0; i < oldPrinterInfoList.Count; ++i)
                {
                    if (true == oldPrinterInfoList[i].bDirtyFlag)
                    {
                         // Every fresh entry with a matching PUN receives the values, because the
                         // loop does not stop at the first match.
                         for( int j = 0; j < PrinterList.Count; ++j)
                         {
                             if (oldPrinterInfoList[i].strPUN == PrinterList[j].strPUN)
                             {
                                 PrinterList[j].ColorCapable = oldPrinterInfoList[i].ColorCapable;
                                 PrinterList[j].DuplexCapable = oldPrinterInfoList[i].DuplexCapable;
                                 // The edit is still unsaved, so OK has to find it marked.
                                 PrinterList[j].byMask = oldPrinterInfoList[i].byMask;
                                 PrinterList[j].bDirtyFlag = true;
                             }
                         }
                    }
                }
                // Fresh entries arrive in configuration's order, so they are sorted again before
                // display.
                SortPrintersList();

                // Checks whether the default PUN held before the rebuild still names a printer in
                // the new list.
                for (int i = 0; i < PrinterList.Count; ++i)
                {
                    if (oldPUN == PrinterList[i].strPUN)
                    {
                        bFoundDefPUN = true;
                        break;
                    }
                }

                // If the earlier default printer is gone, configuration's default is taken
                // instead, and the setter accepts it only when that PUN is in the new list.
                if (!bFoundDefPUN)
                {
                    DefaultPrinterUniqueName = gpConfigData.PrinterData.strDefaultPUN;
                    // Reset the dirty flag back to false in order to prevent cancel operation from reset back the old default PUN.
                    m_PrinterData.DefaultPrnDirtyFlag = false;
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Refresh() :- " + exp.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Drops the working copy; PrinterList and the PUN properties need ReLoad before further
        /// use.
        /// </summary>
        public override GPResult Flush()
        {
            GPResult gpResult = new GPResult();
            try
            {
                m_PrinterData = null;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "PrinterViewData_Flush(...) :- " + exp.ToString();
            }
            return gpResult;
        }


        /// <summary>
        /// Discards unsaved edits, then clones and sorts configuration's printer data;
        /// m_strPrevCoreTargetPUN keeps its value.
        /// </summary>
        public override GPResult ReLoad()
        {
            GPResult gpResult = new GPResult();
            try
            {
                GPConfigData gpConfigData = null;
                if (GPResult.FAILED(gpResult = m_ConfigDataRW.Get(ref gpConfigData)))
                {
                    return gpResult;
                }
                m_PrinterData = (GartaTec.GPData.PRINTERDATA)gpConfigData.PrinterData.Clone();
                SortPrintersList();
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "PrinterViewData_ReLoad(...) :- " + exp.ToString();
            }
            return gpResult;
        }

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(String strPropertyName)
        {
            if (null != this.PropertyChanged)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(strPropertyName));
            }
        }
        #endregion

        /// <summary>
        /// Reads the default PUN before the reorder and assigns it afterwards. The setter looks the
        /// PUN up in the sorted list, so a PUN that is absent gets logged and strDefaultPUN stays
        /// unchanged.
        /// </summary>
        public GPResult SortPrintersList()
        {
            GPResult result = new GPResult();
            try
            {
                string strDefaultPUN = DefaultPrinterUniqueName;
                // sortedList starts as a copy, and SortPrinters clears and refills it. Because it
                // is a separate list, clearing PrinterList below does not empty it.
                List<PrinterInfoExt> sortedList = new List<PrinterInfoExt>(PrinterList);
                if (!GPResult.FAILED(result = SortPrinters(PrinterList, ref sortedList)))
                {
                    PrinterList.Clear();
                    PrinterList.AddRange(sortedList);
                    DefaultPrinterUniqueName = strDefaultPUN;
                }
            }
            catch (Exception error)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "SortAndSetDefaultPrinterIndex " + error.ToString();
            }

            return result;
        }

        /// <summary>
        /// Runs an insertion sort in place on unsortedList, since tmpPrinterList is the same list,
        /// and also copies the result into sortedList. For each i it finds the first earlier j
        /// whose entry compares greater, then moves entry i there. Example: [B, A, C]: at i=1, B
        /// &gt; A, so A moves to 0, giving [A, B, C]. At i=2, neither A nor B is greater than C, so
        /// j reaches i and nothing moves. Equal names never stop the scan, so their order is kept.
        /// </summary>
        private GPResult SortPrinters(List<PrinterInfoExt> unsortedList, ref List<PrinterInfoExt> sortedList)
        {
            GPResult result = new GPResult();
            try
            {
                // A null sortedList returns E_INVALIDARG before either list is touched.
                if (null == sortedList)
                {
                    result.ErrorCode = GPResult.E_INVALIDARG;
                    result.ErrorMessage = "Invalid Parameter - sortedList.";
                    return result;
                }
                sortedList.Clear();

                List<PrinterInfoExt> tmpPrinterList = unsortedList;

                int nLast = tmpPrinterList.Count;
                for (int i = 0; i < nLast; i++)
                {
                    int j = 0;
                    for (; j < i; j++)
                    {
                        if (0 < ComparePrinterInfo(tmpPrinterList[j], tmpPrinterList[i]))
                            break;
                    }
                    if (j != i)
                    {
                        PrinterInfoExt pInfo = tmpPrinterList[i];
                        tmpPrinterList.RemoveAt(i);
                        tmpPrinterList.Insert(j, pInfo);
                    }
                }
                for (int i = 0; i < tmpPrinterList.Count; i++)
                {
                    sortedList.Add(tmpPrinterList[i]);
                }
                result.ErrorCode = GPResult.S_OK;
            }
            catch (Exception error)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "SortPrinters(...):- " + error.ToString();
            }
            return result;
        }
             
        /// <summary>
        /// Both names pass through ConfigApp.FormatPrinterName before the case-insensitive
        /// lstrcmpiW compare. The ref parameters are this method's own copies, so the callers'
        /// PrinterName values are not changed.
        /// </summary>
        private int ComparePrinterName(String strLHSPrinterName, String strRHSPrinterName)
        {
            ConfigApp.FormatPrinterName(ref strLHSPrinterName);
            ConfigApp.FormatPrinterName(ref strRHSPrinterName);
            return NativeMethods.lstrcmpiW(strLHSPrinterName, strRHSPrinterName) ;
        }
        /// <summary>
        /// An exception during the compare is recorded only in the local result and yields 0, so
        /// SortPrinters treats the pair as equal and leaves the entry where it is.
        /// </summary>
        private int ComparePrinterInfo(PrinterInfoExt PrinterInfo1, PrinterInfoExt PrinterInfo2)
        {
            GPResult result = new GPResult();
            int nResult = 0;
            try
            {
                nResult = ComparePrinterName(PrinterInfo1.PrinterName, PrinterInfo2.PrinterName);
                
            }
            catch (Exception error)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "ComparePrinterInfo " + error.ToString();
            }
            return nResult;
        }
    }
}
