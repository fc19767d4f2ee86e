/*
 * Keeps print settings for one selected printer at a time and lets the user edit them in the
 * driver's own properties dialog, starting from a GPDevmode held in a shared property bag. Init
 * must come first: it stores the bag and creates the per-printer DEVMODE cache, and
 * SetPrinterInfo, Show and the lookup properties check its flag. SetPrinterInfo picks the printer
 * and its color and duplex modes, and restores any DEVMODE cached for it. Show fetches the
 * driver's DEVMODE if none is held, overwrites its basic fields from the GPDevmode through
 * MergeGPDevMode2TPDevMode, opens the dialog and caches the confirmed result under the printer's
 * unique name. The finalizer frees the cached buffers.
 */
using System;
using SafeNativeMethods = MSAPI.SafeNativeMethods;
using System.Collections.Generic;

using MIREVO;
using SolviTec;

using System.Runtime.InteropServices;
using System.Printing;

using PrintTicket = System.Printing.PrintTicket;

namespace GPPreviewCode
{
    class GPPrinterProperties
    {
        /// <summary>
        /// Set only by a successful Init. Until then SetPrinterInfo and Show return E_FAIL, and the
        /// lookup properties return null or an empty name.
        /// </summary>
        bool _bInitFlag = false;

        /// <summary>
        /// Unique name of the current printer and the key into _dictDevModes. It starts empty, so
        /// nothing resolves until SetPrinterInfo sets it.
        /// </summary>
        string _strPrinterUniqueName = string.Empty;
        /// <summary>
        /// Chosen by SetPrinterInfo from the printer's color mode state and written to dmColor by
        /// the merge, whatever the GPDevmode says.
        /// </summary>
        MIREVO.GPDevmode.EColorMode _eColorMode = GPDevmode.EColorMode.eColor;

        /// <summary>
        /// DEVMODE buffer in use for the current printer and the dialog's input. It is null until
        /// Show fetches one from the driver, or it is the cached buffer restored by SetPrinterInfo.
        /// </summary>
        MIREVO.GPIntPtr _gpPtrUserDEVMODE = null;

        /// <summary>
        /// Supplied by Init; the merge reads the GPDevmode from it under the "GP DEVMODE PROPERTY"
        /// key.
        /// </summary>
        Dictionary<string, object> _propertyBag = null;

        /// <summary>
        /// Set by SetPrinterInfo. The merge maps long edge to vertical duplex, short edge to
        /// horizontal duplex, and anything else to simplex.
        /// </summary>
        EDuplexMode _eDuplexMode;

        /// <summary>
        /// DEVMODE buffers confirmed in the dialog, keyed by printer unique name, so switching back
        /// to a printer restores its settings. Init creates it and the finalizer frees its entries.
        /// </summary>
        Dictionary<string, GPIntPtr> _dictDevModes = null;

        /// <summary>
        /// Fetched from the property bag on the first merge and reused afterwards. A null bag entry
        /// leaves it null, so the lookup is tried again on the next merge.
        /// </summary>
        GPDevmode _gpDevmode = null;

        /// <summary>
        /// Releases every cached DEVMODE buffer. The Free result is ignored and any exception is
        /// swallowed, because an exception escaping a finalizer would end the process.
        /// </summary>
        ~GPPrinterProperties()
        {
            try
            {
                if (_dictDevModes != null)
                {
                    foreach (KeyValuePair<string, MIREVO.GPIntPtr> de in _dictDevModes)
                    {
                        if (de.Value != null)
                        {
                            GPResult.FAILED(de.Value.Free());
                        }
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Writes the GPDevmode's basic print settings into the driver DEVMODE at gpPtrDevMode,
        /// then hands the changed buffer back to the driver. It returns E_FAIL when the bag holds
        /// no GPDevmode. It returns S_FALSE, leaving the buffer untouched, when the pointer is null
        /// or the GPDevmode belongs to another printer. Any thrown error, including a missing bag
        /// key, gives E_EXCEPTION. S_OK is set only after the printer name resolves and
        /// DocumentProperties is called.
        /// </summary>
        GPResult MergeGPDevMode2TPDevMode(MIREVO.GPIntPtr gpPtrDevMode)
        {
            GPResult result = new GPResult();
            try
            {
                //UPD get GPDevmode object from property bag as reference for merging the values for target device driver
                //UPD merge the values into the target Device DevMode before presenting it to the user in the preference dialog
                if (null == _gpDevmode)
                {
                    // The indexer throws when the key is absent, which the catch turns into
                    // E_EXCEPTION; the as-cast yields null for a value of another type.
                    _gpDevmode = _propertyBag["GP DEVMODE PROPERTY"] as MIREVO.GPDevmode;
                    if (null == _gpDevmode)
                    {
                        result.ErrorCode = GPResult.E_FAIL;
                        result.ErrorMessage = "Invalid ELMERIA DEVMODE in the Property Bag";
                        goto SKIP;
                    }
                }

                if (null == gpPtrDevMode)
                {
                    result.ErrorCode = GPResult.S_FALSE;
                    goto SKIP;
                }

                // Settings are merged only when the GPDevmode was made for the current printer, so
                // another printer's media or bin numbers never land in this driver's DEVMODE.
                if (_gpDevmode.Devmode.PrintSettings.strPrnUniqueName != this._strPrinterUniqueName)
                {
                    result.ErrorCode = GPResult.S_FALSE;
                    goto SKIP;
                }

                // Only the fixed DEVMODE struct is read out of the unmanaged buffer. Any bytes
                // past it in the driver-sized buffer are not touched when the struct is written
                // back.
                SafeNativeMethods.DEVMODE devMode = (SafeNativeMethods.DEVMODE)Marshal.PtrToStructure(gpPtrDevMode.Ptr, typeof(SafeNativeMethods.DEVMODE));
                // The field mask is rebuilt from scratch so that only the fields set below are
                // flagged as valid. The orientation step then assigns the first flag rather than
                // ORing it in.
                devMode.dmFields = 0;
                //UPD update orientation
                if (GPDevmode.EOrientation.ePortrait == _gpDevmode.Devmode.PrintSettings.BasicSettings.eOrientation)
                {
                    devMode.dmOrientation = (short)SafeNativeMethods.DEVMODE.DMORIENT.DMORIENT_PORTRAIT;
                }
                else
                {
                    devMode.dmOrientation = (short)SafeNativeMethods.DEVMODE.DMORIENT.DMORIENT_LANDSCAPE;
                }
                devMode.dmFields = (uint)SafeNativeMethods.DEVMODE.DM.DM_ORIENTATION;

                //UPD paper size
                devMode.dmPaperSize = (short)_gpDevmode.Devmode.PrintSettings.BasicSettings.usMediaSize;
                devMode.dmFields |= (uint)SafeNativeMethods.DEVMODE.DM.DM_PAPERSIZE;

                //UPD paper width
                devMode.dmPaperWidth = (short)_gpDevmode.Devmode.PrintSettings.BasicSettings.usMediaWidth;
                devMode.dmFields |= (uint)SafeNativeMethods.DEVMODE.DM.DM_PAPERWIDTH;

                //UPD paper length
                devMode.dmPaperLength = (short)_gpDevmode.Devmode.PrintSettings.BasicSettings.usMediaLength;
                devMode.dmFields |= (uint)SafeNativeMethods.DEVMODE.DM.DM_PAPERLENGTH;

                //UPD form name
                devMode.dmFormName = _gpDevmode.Devmode.PrintSettings.BasicSettings.strMediaSize;
                devMode.dmFields |= (uint)SafeNativeMethods.DEVMODE.DM.DM_FORMNAME;

                //UPD media type
                if (0 != _gpDevmode.Devmode.PrintSettings.BasicSettings.usMediaType)
                {
                    // Reached only for a nonzero media type. Zero leaves dmMediaType as the driver
                    // had it and leaves DM_MEDIATYPE unflagged.
                    devMode.dmMediaType = (short)_gpDevmode.Devmode.PrintSettings.BasicSettings.usMediaType;
                    devMode.dmFields |= (uint)SafeNativeMethods.DEVMODE.DM.DM_MEDIATYPE;
                }

                //UPD collate
                if ((MIREVO.GPDevmode.ECollate.eCollated == _gpDevmode.Devmode.PrintSettings.BasicSettings.eCollate) ||
                    (MIREVO.GPDevmode.ECollate.eForceCollated == _gpDevmode.Devmode.PrintSettings.BasicSettings.eCollate))
                {
                    // Collated and force-collated both turn collation on; every other value turns
                    // it off.
                    devMode.dmCollate = (short)SafeNativeMethods.DEVMODE.DMCOLLATE.DMCOLLATE_TRUE;
                }
                else
                {
                    devMode.dmCollate = (short)SafeNativeMethods.DEVMODE.DMCOLLATE.DMCOLLATE_FALSE;
                }
                devMode.dmFields |= (uint)SafeNativeMethods.DEVMODE.DM.DM_COLLATE;

                //UPD copies
                devMode.dmCopies = (short)_gpDevmode.Devmode.PrintSettings.BasicSettings.usCopies;
                devMode.dmFields |= (uint)SafeNativeMethods.DEVMODE.DM.DM_COPIES;

                //UPD print quality(XDPI and YDPI)
                short gpUnvResMode = (short)(_gpDevmode.Devmode.PrintSettings.BasicSettings.lPrintQuality - 90000);// gpUnvResMode
                // lPrintQuality minus 90000 selects the case. For example, 90003 gives 3, which
                // falls in 1..4 and is negated to -3, while 90000 gives 0 and 90010 gives 10,
                // which both stay as they are.
                if ((4 >= gpUnvResMode) && (0 < gpUnvResMode))
                {
                    gpUnvResMode = (short)(gpUnvResMode * -1);
                }

                // A negative value is written unchanged, because negative dmPrintQuality values
                // are DEVMODE quality levels rather than a resolution. Zero or a positive value
                // uses the X DPI instead: 90003 yields -3, and 90010 yields usXDPI.
                if (0 > gpUnvResMode)
                {
                    //UPD uni-res
                    devMode.dmPrintQuality = (short)(gpUnvResMode);
                }
                else
                {
                    devMode.dmPrintQuality = (short)(_gpDevmode.Devmode.PrintSettings.BasicSettings.usXDPI);
                }
                devMode.dmFields |= (uint)SafeNativeMethods.DEVMODE.DM.DM_PRINTQUALITY;

                // Only a positive value also sets the Y resolution: 90010 writes both usXDPI and
                // usYDPI, while 90000 (zero) writes usXDPI alone.
                if (0 < gpUnvResMode)
                {
                    //UPD dual-res
                    devMode.dmYResolution = (short)(_gpDevmode.Devmode.PrintSettings.BasicSettings.usYDPI);
                    devMode.dmFields |= (uint)SafeNativeMethods.DEVMODE.DM.DM_YRESOLUTION;
                }

                //UPD bin
                devMode.dmDefaultSource = (short)_gpDevmode.Devmode.PrintSettings.BasicSettings.usInputBin;
                devMode.dmFields |= (uint)SafeNativeMethods.DEVMODE.DM.DM_DEFAULTSOURCE;

                // Color and duplex come from the fields set by SetPrinterInfo, not from the
                // GPDevmode.
                if (GPDevmode.EColorMode.eColor == this._eColorMode)
                {
                    devMode.dmColor = (short)SafeNativeMethods.DEVMODE.DMCOLOR.DMCOLOR_COLOR;
                }
                else
                {
                    devMode.dmColor = (short)SafeNativeMethods.DEVMODE.DMCOLOR.DMCOLOR_MONOCHROME;
                }
                devMode.dmFields |= (uint)SafeNativeMethods.DEVMODE.DM.DM_COLOR;

                if (EDuplexMode.eDuplexMode_LongEdge == this._eDuplexMode)
                {
                    devMode.dmDuplex = (short)SafeNativeMethods.DEVMODE.DMDUPLEX.DMDUP_VERTICAL;
                }
                else if (EDuplexMode.eDuplexMode_ShortEdge == this._eDuplexMode)
                {
                    devMode.dmDuplex = (short)SafeNativeMethods.DEVMODE.DMDUPLEX.DMDUP_HORIZONTAL;
                }
                else
                {
                    devMode.dmDuplex = (short)SafeNativeMethods.DEVMODE.DMDUPLEX.DMDUP_SIMPLEX;
                }
                devMode.dmFields |= (uint)SafeNativeMethods.DEVMODE.DM.DM_DUPLEX;

                //UPD get back the DEVMODE changes
                Marshal.StructureToPtr(devMode, gpPtrDevMode.Ptr, true);

                // The struct is written back first so the driver sees the merged fields, and the
                // same buffer is then passed as both input and output with DM_UPDATE. If the
                // unique name does not resolve, the buffer still holds the merged values but the
                // result is not set to S_OK.
                string strNewPUN = this._strPrinterUniqueName;
                string strPrinterName = string.Empty;
                if (!GPResult.FAILED(GPPrinterCapReader.GetPrinterNameFromUniqueName(strNewPUN, out strPrinterName)))
                {
                    NativeMethods.DocumentProperties((IntPtr)0, IntPtr.Zero, strPrinterName, gpPtrDevMode.Ptr, gpPtrDevMode.Ptr, SafeNativeMethods.DEVMODE.DM_UPDATE);
                    result.ErrorCode = GPResult.S_OK;
                }
            // Every early exit jumps here with its result code already set.
            SKIP:

                ;
            }
            catch (Exception e)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "MergeGPDevMode2TPDevMode(...) :- " + e.ToString();
            }

            return result;
        }
        public string PrinterUniqueName
        {
            get
            {
                return this._strPrinterUniqueName;
            }
        }

        public EDuplexMode PrinterDuplexMode
        {
            get
            {
                return this._eDuplexMode;
            }
        }

        public GPDevmode.EColorMode PrinterColorMode
        {
            get
            {
                return this._eColorMode;
            }
        }

        /// <summary>
        /// Resolves the printer name and its PrintQueue anew on each read. It returns null when the
        /// object is not initialized or the name does not resolve.
        /// </summary>
        public PrintQueue PrinterQueue
        {
            get
            {
                PrintQueue tpQueue = null;
                if (_bInitFlag)
                {
                    string strPrinterName = string.Empty;
                    if (!GPResult.FAILED(GPPrinterCapReader.GetPrinterNameFromUniqueName(_strPrinterUniqueName, out strPrinterName)))
                    {
                        GPResult.FAILED(GPPrintHelperCommon.GetPrintQueueFromPrinterName(strPrinterName, out tpQueue));
                    }
                }

                return tpQueue;
            }
        }

        /// <summary>
        /// Empty when the object is not initialized; otherwise it returns whatever the name lookup
        /// yields for the current unique name.
        /// </summary>
        public string PrinterFullName
        {
            get
            {
                string strPrinterName = string.Empty;
                if (_bInitFlag)
                {
                    GPResult.FAILED(GPPrinterCapReader.GetPrinterNameFromUniqueName(_strPrinterUniqueName, out strPrinterName));
                }

                return strPrinterName;
            }
        }


        /// <summary>
        /// When no DEVMODE is held, each read builds a fresh one from the driver's current
        /// settings, without caching it and without the GPDevmode merge. When one is held, it
        /// returns a new GPIntPtr filled by Copy, so the held instance itself is not handed out. It
        /// returns null when not initialized or when any step fails.
        /// </summary>
        public MIREVO.GPIntPtr UserDevMode
        {
            get
            {
                MIREVO.GPIntPtr gpPtr = null;

                if (_bInitFlag)
                {
                    if (null == _gpPtrUserDEVMODE)
                    {
                        string strPrinterName = string.Empty;
                        if (!GPResult.FAILED(GPPrinterCapReader.GetPrinterNameFromUniqueName(_strPrinterUniqueName, out strPrinterName)))
                        {
                            // Mode 0 asks DocumentProperties only for the size of the driver's
                            // DEVMODE buffer.
                            int nBufSize = NativeMethods.DocumentProperties((IntPtr)0, IntPtr.Zero, strPrinterName, IntPtr.Zero, IntPtr.Zero, 0);
                            if (0 < nBufSize)
                            {
                                MIREVO.GPIntPtr gpTemp = new GPIntPtr();
                                if (!GPResult.FAILED(gpTemp.Alloc((UInt32)nBufSize)))
                                {
                                    // DM_COPY fills the new buffer, and Detach passes it to the
                                    // caller only when that call returns a positive value.
                                    nBufSize = NativeMethods.DocumentProperties((IntPtr)0, IntPtr.Zero, strPrinterName, gpTemp.Ptr, IntPtr.Zero, SafeNativeMethods.DEVMODE.DM_COPY);
                                    if (0 < nBufSize)
                                    {
                                        gpPtr = gpTemp.Detach();
                                    }
                                }
                            }

                        }
                    }
                    else
                    {
                        gpPtr = new GPIntPtr();
                        GPResult.FAILED(gpPtr.Copy(_gpPtrUserDEVMODE, true));
                    }
                }

                return gpPtr;
            }
        }

        /// <summary>
        /// Whether the user chose settings for this printer in the properties dialog.
        /// </summary>
        public bool HasUserDevMode
        {
            // Short-circuiting on _bInitFlag keeps the cache from being read before Init creates
            // it. True only once Show has stored a confirmed DEVMODE under this printer's name.
            get { return _bInitFlag && (null != _strPrinterUniqueName) && _dictDevModes.ContainsKey(_strPrinterUniqueName); }
        }

        /// <summary>
        /// Stores the bag and starts an empty DEVMODE cache, and must run before SetPrinterInfo and
        /// Show. A null bag gives E_INVALIDARG and leaves the object uninitialized; each later
        /// successful call replaces the cache with an empty one.
        /// </summary>
        public GPResult Init(Dictionary<string, object> propertyBag)
        {
            GPResult result = new GPResult();
            try
            {
                if (null == propertyBag)
                {
                    result.ErrorCode = GPResult.E_INVALIDARG;
                    result.ErrorMessage = "Invalid Property Bag object.";
                    goto SKIP;
                }

                this._propertyBag = propertyBag;

                _dictDevModes = new Dictionary<string, GPIntPtr>(); //cache for store DEVMODEs
                this._bInitFlag = true;
                result.ErrorCode = GPResult.S_OK;
            SKIP:
                ;
            }
            catch (Exception e)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "Init(...) :- " + e.ToString();
            }
            return result;
        }

        /// <summary>
        /// Switches to another printer. The name check runs before the init check, so an empty name
        /// reports E_INVALIDARG even before Init, and a null gpPrinterInfo throws and gives
        /// E_EXCEPTION. Reselecting the current printer returns S_FALSE and changes nothing, not
        /// even color or duplex.
        /// </summary>
        public GPResult SetPrinterInfo(GPPrinterInfo gpPrinterInfo)
        {
            GPResult result = new GPResult();
            try
            {
                if (null == gpPrinterInfo.strPrinterUniqueName || string.Empty == gpPrinterInfo.strPrinterUniqueName)
                {
                    result.ErrorCode = GPResult.E_INVALIDARG;
                    result.ErrorMessage = "Invalid Printer Unique Name.";
                    goto SKIP;
                }

                if (!_bInitFlag)
                {
                    result.ErrorCode = GPResult.E_FAIL;
                    result.ErrorMessage = "Class object not initialized.";
                    goto SKIP;
                }

                if (this._strPrinterUniqueName == gpPrinterInfo.strPrinterUniqueName)
                {
                    result.ErrorCode = GPResult.S_FALSE;
                    goto SKIP;
                }

                // Duplex and color are taken before the cache lookup, so both the cached and the
                // fresh path pick them up.
                this._eDuplexMode = gpPrinterInfo.eDuplexMode;

                // Only eColorModeState_GPColor means color; ReadOnly, GPBlackAndWhite and every
                // other state select grayscale.
                if (EColorModeState.eColorModeState_GPColor == gpPrinterInfo.eColorModeState)
                {
                    this._eColorMode = GPDevmode.EColorMode.eColor;
                }
                else
                {
                    this._eColorMode = GPDevmode.EColorMode.eGrayScale;
                }

                // A printer confirmed earlier in Show gets its cached buffer back with S_FALSE,
                // and that buffer is still the one held in the cache.
                if (_dictDevModes.ContainsKey(gpPrinterInfo.strPrinterUniqueName))
                {
                    _strPrinterUniqueName = gpPrinterInfo.strPrinterUniqueName;
                    _gpPtrUserDEVMODE = _dictDevModes[gpPrinterInfo.strPrinterUniqueName];
                    result.ErrorCode = GPResult.S_FALSE; //already cached state
                    goto SKIP;
                }

                // Clearing the held DEVMODE makes the next Show fetch the driver's current
                // settings and merge the GPDevmode into them.
                this._gpPtrUserDEVMODE = null;
                this._strPrinterUniqueName = gpPrinterInfo.strPrinterUniqueName;
                result.ErrorCode = GPResult.S_OK;

            SKIP:
                ;
            }
            catch (Exception e)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "SetPrinterInfo(...) :- " + e.ToString();
            }
            return result;
        }

        /// <summary>
        /// Opens the driver's properties dialog for the current printer, owned by iWin32ParentWnd;
        /// a null window throws at Handle and gives E_EXCEPTION. Cancel still returns S_OK and
        /// leaves the cache as it was. A failed name lookup or allocation returns that call's
        /// result.
        /// </summary>
        public GPResult Show(System.Windows.Forms.IWin32Window iWin32ParentWnd)
        {
            GPResult result = new GPResult();
            try
            {
                if (!_bInitFlag)
                {
                    result.ErrorCode = GPResult.E_FAIL;
                    result.ErrorMessage = "Class object not initialized.";
                    goto SKIP;
                }

                string strPrinterName = string.Empty;
                if (!GPResult.FAILED(result = GPPrinterCapReader.GetPrinterNameFromUniqueName(_strPrinterUniqueName, out strPrinterName)))
                {
                    // Mode 0 returns the buffer size the driver needs; zero or less is treated as
                    // no DEVMODE to work with.
                    int nBufSize = NativeMethods.DocumentProperties((IntPtr)0, IntPtr.Zero, strPrinterName, IntPtr.Zero, IntPtr.Zero, 0);
                    if (nBufSize <= 0)
                    {
                        result.ErrorCode = GPResult.E_FAIL;
                        result.ErrorMessage = "Invalid Target Printer DEVMODE Size.";
                        goto SKIP;
                    }

                    MIREVO.GPIntPtr gpPtrDevMode = new GPIntPtr();
                    if (!GPResult.FAILED(result = gpPtrDevMode.Alloc((UInt32)nBufSize)))
                    {
                        int nResult = 0;
                        // First Show for this printer: the driver's current settings are copied
                        // in, and the buffer becomes the held DEVMODE. It is then merged with the
                        // GPDevmode, so the dialog opens showing the property-bag values.
                        if (null == _gpPtrUserDEVMODE)
                        {
                            nResult = NativeMethods.DocumentProperties((IntPtr)0, IntPtr.Zero, strPrinterName, gpPtrDevMode.Ptr, IntPtr.Zero, SafeNativeMethods.DEVMODE.DM_COPY);
                            if (nResult <= 0)
                            {
                                result.ErrorCode = GPResult.E_FAIL;
                                result.ErrorMessage = "Invalid Target Printer DEVMODE.";
                                goto SKIP;
                            }
                            _gpPtrUserDEVMODE = gpPtrDevMode.Detach();//UPD from now on _gpPtrUserDEVMODE refers to the target printer driver
                            //UPD synch up the target DEVMODE to ELMERIA Devmode
                            if (GPResult.FAILED(result = MergeGPDevMode2TPDevMode(_gpPtrUserDEVMODE)))
                            {
                                goto SKIP;
                            }
                            // Detach handed the first buffer to _gpPtrUserDEVMODE, so a second
                            // buffer of the same size is allocated to receive the dialog's output.
                            if (GPResult.FAILED(result = gpPtrDevMode.Alloc((UInt32)nBufSize)))
                            {
                                goto SKIP;
                            }
                        }

                        // The held DEVMODE is the dialog's input and gpPtrDevMode receives the
                        // edited settings. With DM_PROMPT the call returns 1 (IDOK) only when the
                        // user confirms.
                        nResult = NativeMethods.DocumentProperties(iWin32ParentWnd.Handle, IntPtr.Zero, strPrinterName, gpPtrDevMode.Ptr, _gpPtrUserDEVMODE.Ptr, (SafeNativeMethods.DEVMODE.DM_UPDATE | SafeNativeMethods.DEVMODE.DM_PROMPT));

                        // On confirmation the property-bag values are written over the dialog's
                        // output once more. That buffer then becomes the held DEVMODE and is
                        // stored under the printer's unique name, adding or overwriting the cache
                        // entry.
                        if (1 == nResult)
                        {
                            //UPD synch up the ELMERIA Devmode with the target DEVMODE
                            //UPD from now on, a new gpPtrDevMode contains the preview driver DEVMODE
                            if (GPResult.FAILED(result = MergeGPDevMode2TPDevMode(gpPtrDevMode)))
                            {
                                goto SKIP;
                            }
                            //UPD ELMERIA DEVMODE might have changed - persist it!
                            _gpPtrUserDEVMODE = gpPtrDevMode.Detach();
                            if (!_dictDevModes.ContainsKey(this._strPrinterUniqueName))
                            {
                                _dictDevModes.Add(this._strPrinterUniqueName, _gpPtrUserDEVMODE);
                            }
                            else
                            {
                                _dictDevModes[this._strPrinterUniqueName] = _gpPtrUserDEVMODE;
                            }
                        }
                        // Reached both when the user confirms and when the dialog is cancelled.
                        result.ErrorCode = GPResult.S_OK;
                    }
                }

            SKIP:
                ;
            }
            catch (Exception e)
            {
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "Show(...) :- " + e.ToString();
            }
            return result;
        }


    }

}
