/*
 * Acts as the source stage of a print-preview pipeline. It takes a job folder and an event name
 * from the command line, opens a named pipe for a separate part reader, and reads a stream of
 * header-plus-payload notifications for the document sequence, the documents and the pages of an
 * XPS job. Each notification becomes a pipeline object whose print ticket is merged against the
 * queue's user ticket and the running document ticket, and is then sent to the queue writer. In PP
 * execute mode a second pipe on a background thread receives one preview parameter block and
 * applies copies, collate and application info on the UI dispatcher. Two manual-reset events order
 * these threads, and static helpers keep per-printer duplex choices in the current user's
 * registry.
 */
using System;
using System.Xml;
using System.IO.Pipes;
using System.Data.SqlTypes;
using System.Printing;
using System.Windows;
using System.Windows.Media;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Threading;
using Microsoft.Win32;
using System.Windows.Xps.Packaging;
using System.IO;
using System.Windows.Xps;

using MIREVO;
using SolviTec;

namespace GPPreviewCode
{
    partial class GPPipelineSource : IGPPipelineFilter, IGPEscape, IDisposable
    {
        #region Members

        // Parameter Event
        private ManualResetEvent _ParamSyncEvent = new ManualResetEvent(false);
        /// <summary>
        /// Like _ParamSyncEvent above, this is manual-reset and starts unsignaled, so once set it
        /// stays set. ProcessFDS sets it after the target printer is chosen, and
        /// ExecutePreviewParam waits on it. _ParamSyncEvent is set by ProcessParam or
        /// SetPPInputSyncEvent and is waited on by ProcessXPS in PP execute mode.
        /// </summary>
        private ManualResetEvent _hPipelineInit = new ManualResetEvent(false);
        
        // Preview Queue Write Interface
        private IGPQueueWriter _igpQueueWriter = null;
        /// <summary>
        /// Set by ShutdownFilter and polled by ProcessParam and the ProcessXPS read loop between
        /// reads. It does not wake a thread that is already blocked in WaitForConnection or Read.
        /// </summary>
        private bool _bShutdownFilter = false;

        /// <summary>
        /// Stored by InititalizeFilter. It supplies the property bag, the part factories, the queue
        /// writer, the UI dispatcher and escape lookup, so InititalizeFilter must run before
        /// StartOperation.
        /// </summary>
        private IGPPipelineCommunicator _igpPipelineCommunicator = null;  
        /// <summary>
        /// Stored by SetUIInterface. ProcessFDS uses it to set the target printer and to report
        /// that the pipeline has started.
        /// </summary>
        private IGPPresentation _igpPresentation = null;

        /// <summary>
        /// Taken from the communicator in InititalizeFilter. StartOperation refuses to run while it
        /// is null.
        /// </summary>
        private IGPXPSDocumentData _igpXPSDocumentData = null;

        /// <summary>
        /// Full path of the ticket file that ProcessFDS last read. It is copied into
        /// _strPrevFDPTURI so that a document naming the same file skips re-merging.
        /// </summary>
        private string _strFDSPTURI = string.Empty;
        /// <summary>
        /// Last document-level ticket path merged into _ptDocPrev. ProcessFD compares against it to
        /// decide whether a merge is needed.
        /// </summary>
        private string _strPrevFDPTURI = string.Empty;
        /// <summary>
        /// Last page-level ticket path merged into _ptPagePrev. ProcessFD resets it to the
        /// document's path at the start of each document.
        /// </summary>
        private string _strPrevFPPTURI = string.Empty;
        /// <summary>
        /// Job folder taken from the command line. StartOperation makes sure it always ends with
        /// '\', which GetPartFullPath depends on when it joins part URIs.
        /// </summary>
        private string _strExtractedFolder = string.Empty;

        /// <summary>
        /// Filled in by ProcessFDS from the resolved printer name. ProcessFD and ProcessFP use it
        /// for every later ticket merge, so those merges need ProcessFDS to have run first.
        /// </summary>
        private PrintQueue _pqZalviDor = null;                            // User provided selections based on its Print Ticket Features/Options
        /// <summary>
        /// Updated by ProcessFDS and by ProcessFD when a document brings a new ticket. Every
        /// document and page merge uses it as the base ticket.
        /// </summary>
        private PrintTicket _ptDocPrev = null;                              // Processed/Merged Document level Print Ticket
        private PrintTicket _ptPagePrev = null;                             // Processed/Merged Page level Print Ticket
        /// <summary>
        /// Looked up in ProcessFDS and then changed there: its color state can be lowered to
        /// black-and-white before it is passed to SetTargetPrinter.
        /// </summary>
        GPPrinterInfo _gpOriginalPrinterInfo = null;                        // Original Printer information - required for Color Mode

        #endregion

        #region Private Methods

        // Resolves a part URI against the extracted job folder and keeps it inside that folder
        private string GetPartFullPath(string strPartURI)
        {
            // Turns a part URI from a notification into a full path and throws unless that path
            // stays under the job folder. With folder C:\Jobs\A\ and URI Doc\1.fpage the result is
            // C:\Jobs\A\Doc\1.fpage, which passes. With URI ..\B\x the result is C:\Jobs\B\x,
            // which does not start with the base, so the method throws.
            string strBase = Path.GetFullPath(_strExtractedFolder);
            // Plain string joining, which works only because StartOperation has already ended the
            // folder with a separator. GetFullPath then resolves any . or .. segments before the
            // prefix test.
            string strFull = Path.GetFullPath(_strExtractedFolder + strPartURI);
            // GetFullPath keeps the folder's trailing separator, so a sibling folder such as
            // C:\Jobs\AB\ does not count as inside C:\Jobs\A\. The comparison ignores case, as
            // Windows paths do.
            if (false == strFull.StartsWith(strBase, StringComparison.OrdinalIgnoreCase))
            {
                // ProcessFDS, ProcessFD and ProcessFP catch this and return E_EXCEPTION.
                // ProcessXPS then ends its read loop as a failure.
                throw new UnauthorizedAccessException("Part path is outside the job folder.");
            }

            // The path that is returned has already been normalised, so callers open exactly the
            // path that passed the check.
            return strFull;
        }

        /// <summary>
        /// Adds the copy count under GPPBCOPIES, or replaces it if already there. ProcessFDS calls
        /// it with the devmode value, and ExecutePreviewParam may call it again later with the
        /// value sent by the caller. Any exception, such as a null communicator, comes back as
        /// E_EXCEPTION instead of being thrown.
        /// </summary>
        private GPResult SetCopiesInPropertyBag(uint unCopies)
        {
            GPResult gpResult = new GPResult(string.Empty, GPResult.S_OK);
        
            try
            {
                if (true == _igpPipelineCommunicator.PropertyBag.ContainsKey("GPPBCOPIES"))
                {
                    _igpPipelineCommunicator.PropertyBag["GPPBCOPIES"] = unCopies;
                }
                else
                {
                    _igpPipelineCommunicator.PropertyBag.Add("GPPBCOPIES", unCopies);
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetCopiesInPropertyBag(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Adds or replaces the collate flag under GPPBCOLLATE in the same way as
        /// SetCopiesInPropertyBag. Writers run in order, so the last one wins: ProcessFDS first,
        /// then ExecutePreviewParam.
        /// </summary>
        private GPResult SetCollateInPropertyBag(bool bCollate)
        {
            GPResult gpResult = new GPResult(string.Empty, GPResult.S_OK);

            try
            {
                if (true == _igpPipelineCommunicator.PropertyBag.ContainsKey("GPPBCOLLATE"))
                {
                    _igpPipelineCommunicator.PropertyBag["GPPBCOLLATE"] = bCollate;
                }
                else
                {
                    _igpPipelineCommunicator.PropertyBag.Add("GPPBCOLLATE", bCollate);
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetCollateInPropertyBag(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Stores a copy of the job ticket, pulls the private devmode out of the ticket's XML, and
        /// stores that devmode in the property bag. It also returns the devmode so ProcessFDS can
        /// read copies, collate, duplex, color and the printer's unique name from it.
        /// </summary>
        private GPResult SetDEVMODEToPropertyBag(PrintTicket printTicket, out GPDevmode gpDevmode)
        {
            GPResult gpResult = new GPResult();
            gpDevmode = null;

            try
            {
                // Clone stores a separate ticket, so later changes to printTicket or to the part's
                // ticket do not reach the copy kept under this key.
                _igpPipelineCommunicator.PropertyBag.Add("GP JOB PRINTTICKET", printTicket.Clone());

                // The ticket is serialised to XML and loaded into a DOM because GPPTReader reads
                // the devmode from the document form. The using block disposes the stream once
                // reading is done.
                using (MemoryStream ticketStream = printTicket.GetXmlStream())
                {
                    XmlDocument domTicket = new XmlDocument();
                    domTicket.Load(ticketStream);
                    GPPTReader gpPTReaderPrinter = new GPPTReader(domTicket);

                    // On failure the devmode is not stored. Callers must check the result before
                    // they touch gpDevmode, because it may be null.
                    gpResult = gpPTReaderPrinter.GetPrivateDEVMODE(out gpDevmode);
                    if (GPResult.FAILED(gpResult))
                    {
                        goto CleanupandExit;
                    }
                                        
                    // Only a successful read reaches this point, so the bag holds a devmode only
                    // when the job ticket held one.
                    _igpPipelineCommunicator.PropertyBag.Add("GP DEVMODE PROPERTY", gpDevmode);
                }

            CleanupandExit:
                ;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetDEVMODEToPropertyBag(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Thread entry started by StartOperation with the event name plus "P". For event Job7 the
        /// thread gets Job7P and serves the pipe Job7P_Pipe. It accepts one connection, reads one
        /// PAPREVIEWPARAM as raw bytes, answers with a 4-byte uint (0, or 1 after an exception) and
        /// then applies the parameters on the UI dispatcher. Outcomes are kept only in the local
        /// gpResult.
        /// </summary>
        private void ProcessParam(object objParamEventName)
        {
            GPResult gpResult = new GPResult();

            try
            {
                string strParamEventName = objParamEventName.ToString();

                string strParamPipeName = string.Empty;
                // The pipe name comes from the same argument as the thread name, so both sides
                // only need the event name to find each other.
                strParamPipeName = string.Format(CultureInfo.InvariantCulture, "{0}_Pipe", strParamEventName);
                                
                // Security descriptor from SDDL using Windows SDK's convertstringsdtodf.exe (http://www.microsoft.com/downloads/en/details.aspx?FamilyID=6d792888-9fcf-4894-a2f7-6a3aad8e6523)
                // System and this user - D:(A;OICI;GA;;;SY)(A;OICI;GA;;;<user SID>)
                // D: Specifies DACL
                // (Type describing policy; A - allow, D - deny)
                // (Integer flags to control various aspects of propagation; In this case OICI - object inherit and contianer inherit)
                // (Other than D_C_L; GA - generic all) 
                // (String of characters indicating the resource rights to set; null for generic access or object inheritance)
                // (String containing the globally unique identifier of the schema class of the objects that inherit this ACE; null since all this information is inherited from parent)
                // (Security identifiers; In this case SY - Local System and the SID of the user running the preview; sddl.h has all such info and is used by convertstringsdtodf.exe)

                string strSDDLString = string.Format(CultureInfo.InvariantCulture, "D:(A;OICI;GA;;;SY)(A;OICI;GA;;;{0})", System.Security.Principal.WindowsIdentity.GetCurrent().User.Value);
                // Builds the pipe's access control from the SDDL string above instead of
                // inheriting defaults, so only Local System and the current user can open the
                // pipe.
                PipeSecurity pipeSecurity = new PipeSecurity();
                // Only the access (DACL) section is applied; owner and audit sections are left
                // alone.
                pipeSecurity.SetSecurityDescriptorSddlForm(strSDDLString, System.Security.AccessControl.AccessControlSections.Access);
                // true blocks inheritance from the parent, and false drops any inherited rules
                // instead of copying them, so the two explicit entries are the whole DACL.
                pipeSecurity.SetAccessRuleProtection(true, false);

                // Create Param Pipe Server
                using (NamedPipeServerStream paramPipeServer = new NamedPipeServerStream(strParamPipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.None, Marshal.SizeOf(typeof(GPPreviewParam.PAPREVIEWPARAM)), 4, pipeSecurity))
                {
                    // The pipe above allows a single server instance. Its in-buffer fits one
                    // PAPREVIEWPARAM and its out-buffer fits the 4-byte reply. The event is set
                    // only once this server exists, so ProcessXPS waiting in PP execute mode
                    // cannot signal the part reader before the parameter pipe can accept a client.
                    if (false == _ParamSyncEvent.Set())
                    {
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        gpResult.ErrorMessage = "Failed to Set Preview Param Event.";
                        goto CleanupandExit;
                    }

                    // Wait for Param
                    bool bRead = false;
                    // Reply code sent to the client: 0 by default, set to 1 by the inner catch.
                    uint unReturn = 0;
                    try
                    {
                        // Blocks this background thread until a client connects. Setting
                        // _bShutdownFilter does not end this wait.
                        paramPipeServer.WaitForConnection();

                        if (false == paramPipeServer.CanRead)
                        {
                            gpResult.ErrorCode = GPResult.E_FAIL;
                            gpResult.ErrorMessage = "Unable to read Param Pipe.";

                            goto CleanupandExit;
                        }

                        // Sized to exactly one marshalled PAPREVIEWPARAM, matching the pipe's
                        // in-buffer size.
                        byte[] byData = new byte[Marshal.SizeOf(typeof(GPPreviewParam.PAPREVIEWPARAM))];

                        // Checked after connecting and before reading, so a shutdown that arrives
                        // during the wait is honoured here.
                        if (true == _bShutdownFilter)
                        {
                            gpResult.ErrorCode = GPResult.E_FAIL;
                            gpResult.ErrorMessage = "Pipe is requested for Shutdown.";

                            goto CleanupandExit;
                        }

                        // A count of zero or less means the client closed without sending
                        // anything.
                        int nSizeRead = paramPipeServer.Read(byData, 0, byData.Length);
                        if (0 >= nSizeRead)
                        {
                            gpResult.ErrorCode = GPResult.E_FAIL;
                            gpResult.ErrorMessage = "Unable to read the Preview Param Pipe data.";

                            goto CleanupandExit;
                        }

                        object dataObject = null;
                        // The helper's result becomes gpResult directly, so its error code and
                        // message are what this thread records.
                        if (GPResult.FAILED(gpResult = GPMarshalHelper.ByteArrayToStructure(byData, typeof(GPPreviewParam.PAPREVIEWPARAM), out dataObject)))
                        {
                            goto CleanupandExit;
                        }

                        if (null == dataObject)
                        {
                            gpResult.ErrorCode = GPResult.E_FAIL;
                            gpResult.ErrorMessage = "Unable to read Preview Param Pipe data.";

                            goto CleanupandExit;
                        }

                        // The reply is sent before the parameters are applied, so the client is
                        // released without waiting for the UI work. bRead records that the reply
                        // went out, so the finally block does not send a second one.
                        if (true == paramPipeServer.CanWrite)
                        {
                            byte[] byRead = BitConverter.GetBytes(unReturn);
                            paramPipeServer.Write(byRead, 0, byRead.Length);
                            paramPipeServer.WaitForPipeDrain();

                            bRead = true;
                        }

                        // Use UIDispatcher (instead of Dispatcher) to make call(s) into Preview UI
                        _igpPipelineCommunicator.UIDispatcher.Invoke(new ExecutePreviewParamDel(ExecutePreviewParam), (GPPreviewParam.PAPREVIEWPARAM)dataObject);
                        // Invoke above is synchronous: it returns only after ExecutePreviewParam,
                        // including its wait on _hPipelineInit, finishes on the UI thread. Its
                        // GPResult is discarded, so S_OK here only means the block was received
                        // and dispatched.
                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                    catch (Exception exPipeInit)
                    {
                        // After an exception the reply code becomes 1, and the finally block sends
                        // it if no reply has gone out yet.
                        unReturn = 1;
                        gpResult.ErrorCode = GPResult.E_EXCEPTION;
                        gpResult.ErrorMessage = "ProcessParam(.1.) :- " + exPipeInit.ToString();
                    }
                    finally
                    {
                        // This block also runs for the goto exits inside the try. On those paths
                        // unReturn is still 0, so the client receives 0; after an exception it
                        // receives 1.
                        if (false == bRead)
                        {
                            if (false == paramPipeServer.CanWrite)
                            {
                                gpResult.ErrorCode = GPResult.E_FAIL;
                                gpResult.ErrorMessage = "Unable to write in the Param Pipe.";
                            }
                            else
                            {
                                byte[] byRead = BitConverter.GetBytes(unReturn);
                                paramPipeServer.Write(byRead, 0, byRead.Length);
                                paramPipeServer.WaitForPipeDrain();
                            }
                        }
                    }
                }

            CleanupandExit:
                ;
            }
            catch (Exception ex)
            {
                // Reached when the pipe cannot be created or the reply write fails. The event is
                // still set so that ProcessXPS in PP execute mode is not left waiting on it
                // forever.
                if (false == _ParamSyncEvent.Set())
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Failed to Set Preview Param Event.";
                }
                else
                {
                    gpResult.ErrorCode = GPResult.E_EXCEPTION;
                    gpResult.ErrorMessage = "ProcessParam(.2.) :- " + ex.ToString();
                }
            }
        }

        /// <summary>
        /// Called from ShutdownFilter. It first sets _ParamSyncEvent so that a ProcessXPS waiting
        /// on it can go on. It then finds the sink filter's escape interface by type name and sends
        /// it escape 72 with no parameters. A failed Set is only logged; the result reports the
        /// escape lookup and call.
        /// </summary>
        private GPResult SetPPInputSyncEvent()
        {
            GPResult gpResult = new GPResult();

            try
            {
                if (false == _ParamSyncEvent.Set())
                {
                    GPResult.LogError("Failed to Set Preview Param Event.");
                }

                IGPEscape igpEscape = null;
                // Lookup success with no interface means the sink filter is not set up yet, and
                // that case is reported as E_FAIL.
                if (false == GPResult.FAILED(gpResult = _igpPipelineCommunicator.GetEscape("GPPreviewCode.GPPipelineSink", out igpEscape)))
                {
                    if (null == igpEscape)
                    {
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        gpResult.ErrorMessage = "Sink Filter not initialized.";
                    }
                    else
                    {
                        // The sink's own GPResult becomes this method's result.
                        gpResult = igpEscape.Escape(72, null);
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetPPInputSyncEvent(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Matches ShowWindow's signature so the call can be passed to a dispatcher and run on the
        /// thread that owns the owner window.
        /// </summary>
        private delegate void DelShowWindow(Window owner);
        /// <summary>
        /// Shows a modal message box with the selected-target message, owned by the given window.
        /// It must run on that window's UI thread.
        /// </summary>
        private void ShowWindow(Window owner)
        {
            MessageBox.Show(owner, Properties.GPStringResource.IDS_ERR_SELECTED_TARGET_MSG1, 
                Properties.GPStringResource.IDS_GPPREVIEW);
            return;
        }

        /// <summary>
        /// ProcessParam uses this to pass ExecutePreviewParam to UIDispatcher.Invoke.
        /// </summary>
        private delegate GPResult ExecutePreviewParamDel(GPPreviewParam.PAPREVIEWPARAM PAPreviewParam);
        
        // Execute sent PreviewParameters
        private GPResult ExecutePreviewParam(GPPreviewParam.PAPREVIEWPARAM PAPreviewParam)
        {
            // Runs on the UI thread through Invoke from ProcessParam. It first waits on
            // _hPipelineInit, which blocks the UI dispatcher until ProcessFDS has chosen the
            // target printer, and then overwrites the copies and collate that ProcessFDS stored.
            // That wait is what makes the caller's values win over the devmode's values.
            GPResult gpResult = new GPResult();

            try
            {
                // wait until the pipeline is ready
                _hPipelineInit.WaitOne();

                bool bCopiesPresent = false;
                // A copy count of zero means no override. Neither bag key is touched and the
                // devmode values from ProcessFDS stay in place.
                bCopiesPresent = 0 < PAPreviewParam.PreviewInvokeReqData.unCopies ? true : false;
                // Set Copies
                // Set Collate
                if ((!bCopiesPresent)
                    ||
                    ((!GPResult.FAILED(gpResult = SetCopiesInPropertyBag(PAPreviewParam.PreviewInvokeReqData.unCopies)))
                    &&
                    (!GPResult.FAILED(gpResult = SetCollateInPropertyBag(PAPreviewParam.PreviewInvokeReqData.bCollate)))))
                {
                    // The cast to the concrete communicator is needed to reach PreviewWindow. Any
                    // other implementation throws InvalidCastException, which is caught below.
                    GPPreviewWindow previewWin = ((GPPipelineCommunicator)_igpPipelineCommunicator).PreviewWindow;

                    // Set Application Info
                    if (!string.IsNullOrEmpty(PAPreviewParam.PreviewInvokeAppData.strAppName))
                    {
                        // Application info is set only when a name was sent. Success is normalised
                        // to S_OK, and a failure result is kept as returned.
                        if (!GPResult.FAILED(gpResult = previewWin.SetApplicationInfo(PAPreviewParam.PreviewInvokeAppData.strAppName,
                            PAPreviewParam.PreviewInvokeAppData.strAppDesc)))
                        {
                            gpResult.ErrorCode = GPResult.S_OK;
                        }
                    }
                    else
                    {
                        // An empty application name is not an error; the window's application info
                        // is simply left unchanged.
                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ExecutePreviewParam(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        // Process the data written by the Spooler
        // Also Handle Preview sent parameters by the Driver
        private GPResult ProcessXPS(string strXPSPREventName)
        {
            // Runs on the thread that called StartOperation and blocks it until the part stream
            // ends. It opens the global event, creates the inbound pipe, signals the part reader
            // to connect and then loops. Each message is a NOTIFYSTATE header followed by unSize
            // payload bytes, which is marshalled to the matching type and passed to ProcessPart.
            GPResult gpResult = new GPResult();
            EventWaitHandle XPSPREvent = null;

            try
            {
                // The event must already exist in the Global namespace. If it does not,
                // OpenExisting throws and the method returns E_EXCEPTION.
                XPSPREvent = EventWaitHandle.OpenExisting("Global\\" + strXPSPREventName);

                string strXPSPRPipeName = string.Empty;
                // For event name Job7 the pipe is Job7_Pipe, while ProcessParam serves Job7P_Pipe.
                strXPSPRPipeName = string.Format(CultureInfo.InvariantCulture, "{0}_Pipe", strXPSPREventName);

                // Security descriptor from SDDL using Windows SDK's convertstringsdtodf.exe (http://www.microsoft.com/downloads/en/details.aspx?FamilyID=6d792888-9fcf-4894-a2f7-6a3aad8e6523)
                // System and this user - D:(A;OICI;GA;;;SY)(A;OICI;GA;;;<user SID>)
                // D: Specifies DACL
                // (Type describing policy; A - allow, D - deny)
                // (Integer flags to control various aspects of propagation; In this case OICI - object inherit and contianer inherit)
                // (Other than D_C_L; GA - generic all) 
                // (String of characters indicating the resource rights to set; null for generic access or object inheritance)
                // (String containing the globally unique identifier of the schema class of the objects that inherit this ACE; null since all this information is inherited from parent)
                // (Security identifiers; In this case SY - Local System and the SID of the user running the preview; sddl.h has all such info and is used by convertstringsdtodf.exe)

                string strSDDLString = string.Format(CultureInfo.InvariantCulture, "D:(A;OICI;GA;;;SY)(A;OICI;GA;;;{0})", System.Security.Principal.WindowsIdentity.GetCurrent().User.Value);
                // Same DACL as the parameter pipe: Local System and the current user only, with
                // inherited rules removed.
                PipeSecurity pipeSecurity = new PipeSecurity();
                pipeSecurity.SetSecurityDescriptorSddlForm(strSDDLString, System.Security.AccessControl.AccessControlSections.Access);
                pipeSecurity.SetAccessRuleProtection(true, false);

                // Create XPS PR Pipe Server
                using (NamedPipeServerStream xpsPRPipeServer = new NamedPipeServerStream(strXPSPRPipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.None, Marshal.SizeOf(typeof(GPXPSPartReader.NOTIFYSTATE)) + Marshal.SizeOf(typeof(GPXPSPartReader.FPNOTIFY)), 0, pipeSecurity))
                {
                    // The pipe is in-only with a single instance. Its in-buffer fits one header
                    // plus the largest payload sized here (FPNOTIFY). In PP execute mode the wait
                    // below holds back the part reader until ProcessParam has created its pipe, or
                    // until shutdown sets the event.
                    if (true == App.IsPPExecuteMode)
                    {
                        _ParamSyncEvent.WaitOne();
                    }

                    // Set the XPSPREvent to call the XPSParReader App
                    if (false == XPSPREvent.Set())
                    {
                        // A failed Set leaves the part reader unsignaled, so the method gives up
                        // before waiting for a connection that would not come.
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        gpResult.ErrorMessage = "Failed to Set XPS Part Reader Event.";
                        goto CleanupandExit;
                    }

                    // Wait for XPSPR
                    xpsPRPipeServer.WaitForConnection();

                    // Reached after a client connects; the wait before it does not end on
                    // shutdown.
                    if (false == xpsPRPipeServer.CanRead)
                    {
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        gpResult.ErrorMessage = "Unable to read the XPS Part Reader Pipe.";

                        goto CleanupandExit;
                    }

                    // First read Notification State
                    byte[] NotifyState = new byte[Marshal.SizeOf(typeof(GPXPSPartReader.NOTIFYSTATE))];

                    // Bytes returned by the most recent Read, reused for headers and payloads.
                    int nSizeRead = 0;
                    // bFailed marks a loop exit that must report E_FAIL. It is left false for
                    // shutdown and for a null payload object.
                    bool bFailed = false;
                    // Turns true once a full message has been processed. After that, end of stream
                    // counts as a normal finish instead of an error.
                    bool bSuccess = false;

                    // Runs one header-plus-payload message per pass and leaves only through break.
                    while (true)
                    {
                        // Read Printing Requirement until break
                        if (true == _bShutdownFilter)
                        {
                            // Shutdown records E_FAIL with a message but leaves bFailed false. The
                            // check after the loop therefore does not treat it as a failure, and
                            // the code reaches the S_OK assignment, keeping the message.
                            bFailed = false;

                            gpResult.ErrorCode = GPResult.E_FAIL;
                            gpResult.ErrorMessage = "Pipe is requested for Shutdown.";

                            break;
                        }

                        // The header buffer is reused on every pass, and each read fills it with
                        // one NOTIFYSTATE.
                        nSizeRead = xpsPRPipeServer.Read(NotifyState, 0, NotifyState.Length);
                        if (0 >= nSizeRead)
                        {
                            // The client closing the pipe after at least one processed message is
                            // the normal end of the job.
                            if (true == bSuccess)
                            {
                                break;
                            }

                            // Failed, otherwise
                            bFailed = true;

                            gpResult.ErrorCode = GPResult.E_FAIL;
                            gpResult.ErrorMessage = "Unable to read the XPS Part Reader Pipe data.";

                            break;
                        }

                        object dataObject = null;

                        // A header that cannot be marshalled ends the loop as a failure with the
                        // helper's error text.
                        if (GPResult.FAILED(gpResult = GPMarshalHelper.ByteArrayToStructure(NotifyState, typeof(GPXPSPartReader.NOTIFYSTATE), out dataObject)))
                        {
                            bFailed = true;
                            break;
                        }

                        if (null == dataObject)
                        {
                            bFailed = true;

                            gpResult.ErrorCode = GPResult.E_FAIL;
                            gpResult.ErrorMessage = "Unable to read the XPS Part Reader Pipe data.";

                            break;
                        }

                        // These defaults are replaced at once by the cast below; the marshalled
                        // header decides everything that follows.
                        GPXPSPartReader.NOTIFYSTATE readNotifyState = new GPXPSPartReader.NOTIFYSTATE();
                        readNotifyState.eEvent = GPXPSPartReader.ENotifyEvent.eError;
                        readNotifyState.unSize = 0;

                        readNotifyState = (GPXPSPartReader.NOTIFYSTATE)dataObject;
                        Type typeAssumedType = null;
                        // Maps the event to the payload type that is marshalled next. The same
                        // mapping decides the cast in ProcessPart, so both switches must stay in
                        // step.
                        switch (readNotifyState.eEvent)
                        {
                            case GPXPSPartReader.ENotifyEvent.eFDS:
                                {
                                    typeAssumedType = typeof(GPXPSPartReader.FDSNOTIFY);
                                }
                                break;

                            case GPXPSPartReader.ENotifyEvent.eFD:
                                {
                                    typeAssumedType = typeof(GPXPSPartReader.FDNOTIFY);
                                }
                                break;

                            case GPXPSPartReader.ENotifyEvent.eFP:
                                {
                                    typeAssumedType = typeof(GPXPSPartReader.FPNOTIFY);
                                }
                                break;

                            case GPXPSPartReader.ENotifyEvent.eError:
                                {
                                    // An eError header ends the whole current process at once.
                                    // Nothing after this runs and no result is returned.
                                    System.Diagnostics.Process.GetCurrentProcess().Dispose();
                                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                                }
                                break;

                            default:
                                {
                                    // An unknown event value cannot be framed because its payload
                                    // size is unknown, so the loop stops.
                                    bFailed = true;

                                    gpResult.ErrorCode = GPResult.E_FAIL;
                                    gpResult.ErrorMessage = "Invalid Notify Data Type - Part Reader Pipe data.";

                                    break;
                                }
                        }

                        // Leaves the loop for the default case before typeAssumedType is used in
                        // SizeOf.
                        if (true == bFailed)
                        {
                            break;
                        }

                        // The size declared in the header must equal the marshalled size of the
                        // expected type. For an eFP header, unSize must equal
                        // Marshal.SizeOf(FPNOTIFY); otherwise the payload cannot be parsed and the
                        // loop stops.
                        if (Marshal.SizeOf(typeAssumedType) != readNotifyState.unSize)
                        {
                            bFailed = true;

                            gpResult.ErrorCode = GPResult.E_FAIL;
                            gpResult.ErrorMessage = "Invalid NotifyState size -XPS Part Reader Pipe data.";

                            break;
                        }

                        // Now read the actual data
                        byte[] abNotifyData = new byte[readNotifyState.unSize];
                        // Reads the payload that follows the header into a buffer of exactly
                        // unSize bytes.
                        nSizeRead = xpsPRPipeServer.Read(abNotifyData, 0, abNotifyData.Length);
                        if (0 >= nSizeRead)
                        {
                            bFailed = true;

                            gpResult.ErrorCode = GPResult.E_FAIL;
                            gpResult.ErrorMessage = "Unable to read the XPS Part Reader Pipe data.";

                            break;
                        }

                        object objData = null;
                        if (GPResult.FAILED(gpResult = GPMarshalHelper.ByteArrayToStructure(abNotifyData, typeAssumedType, out objData)))
                        {
                            bFailed = true;
                            break;
                        }

                        if (null == objData)
                        {
                            // Like shutdown, this leaves bFailed false. The loop ends, and after
                            // it the result is set to S_OK.
                            bFailed = false;

                            gpResult.ErrorCode = GPResult.E_FAIL;
                            gpResult.ErrorMessage = "Unable to read the XPS Part Reader Pipe data.";

                            break;
                        }
                        else
                        {
                            // Each part is fully processed and queued before the next header is
                            // read, so parts reach the queue writer in stream order.
                            if (GPResult.FAILED(gpResult = ProcessPart(readNotifyState.eEvent, objData)))
                            {
                                bFailed = true;
                                break;
                            }
                        }

                        // Set only after a full message succeeds, which changes how a later end of
                        // stream is judged.
                        bSuccess = true;
                    }

                    // Any failure exit keeps its own message, or gets a generic one if none was
                    // set, and is reported as E_FAIL.
                    if (true == bFailed)
                    {
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        gpResult.ErrorMessage = (string.IsNullOrEmpty(gpResult.ErrorMessage) ? "Operation failed in ProcessXPS." : gpResult.ErrorMessage);

                        goto CleanupandExit;
                    }
                
                    // Reached on a normal end of stream and on the exits that left bFailed false.
                    gpResult.ErrorCode = GPResult.S_OK;
                }


            CleanupandExit:
                ;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ProcessXPS(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        // Process Part
        // Send to ZalviDor Queue
        private GPResult ProcessPart(GPXPSPartReader.ENotifyEvent eEvent, object objNotifyData)
        {
            // Sends one decoded notification to the handler for its part type. The casts hold
            // because ProcessXPS marshals each payload with the type chosen from the same event
            // value.
            GPResult gpResult = new GPResult();

            try
            {
                // A null payload is rejected before any cast.
                if (null == objNotifyData)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid Notify Object Data.";

                    goto CleanupandExit;
                }

                // eError never reaches this point, because ProcessXPS ends the process on that
                // event.
                switch (eEvent)
                {
                    case GPXPSPartReader.ENotifyEvent.eFDS:
                        {
                            gpResult = ProcessFDS((GPXPSPartReader.FDSNOTIFY)objNotifyData);

                            break;
                        }

                    case GPXPSPartReader.ENotifyEvent.eFD:
                        {
                            gpResult = ProcessFD((GPXPSPartReader.FDNOTIFY)objNotifyData);

                            break;
                        }

                    case GPXPSPartReader.ENotifyEvent.eFP:
                        {
                            gpResult = ProcessFP((GPXPSPartReader.FPNOTIFY)objNotifyData);

                            break;
                        }

                    default:
                        {
                            gpResult.ErrorCode = GPResult.E_FAIL;
                            gpResult.ErrorMessage = "Invalid Notify Type.";

                            break;
                        }
                }

            CleanupandExit:
                ;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ProcessPart(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        // PrinterNameAndInfo Cache Helper
        public static GPResult GetPrintersWithDuplexInfoCache(out Dictionary<string, GPPrinterInfo> printersList)
        {
            // Gets all printers and, for each one whose duplex mode is not None, replaces the mode
            // with the value cached in the current user's registry, or NotDefined if nothing is
            // cached. GPPrinterInfo is a reference type, so the changes land on the dictionary's
            // own entries.
            GPResult gpResult = new GPResult();
            printersList = null;

            try
            {
                // Registry work happens only after the printer list is read; if the read fails,
                // its result is returned as is.
                if (false == GPResult.FAILED(gpResult = SolviTec.GPPrinterCapReader.GetPrinters(false, out printersList)))
                {
                    RegistryKey keyRead = null;

                    // The key is opened writable, and created if missing, so that this helper and
                    // SetPrinterDuplexInfo share one location.
                    using (keyRead = Registry.CurrentUser.OpenSubKey("Software\\ZalviDor", true))
                    {
                        if (null == keyRead)
                        {
                            keyRead = Registry.CurrentUser.CreateSubKey("Software\\ZalviDor", RegistryKeyPermissionCheck.ReadWriteSubTree);
                            if (null == keyRead)
                            {
                                gpResult.ErrorCode = GPResult.E_FAIL;
                                gpResult.ErrorMessage = "Failed to create HKCU\\Software\\ZalviDor key.";

                                goto CleanupandExit;
                            }
                        }

                        foreach (KeyValuePair<string, GPPrinterInfo> kvp in printersList)
                        {
                            // Printers whose mode is None keep it. Only the others take their mode
                            // from the cache.
                            if ((int)EDuplexMode.eDuplexMode_None != (int)kvp.Value.eDuplexMode)
                            {
                                GPPrinterInfo gpPrinterInfo = kvp.Value;
                                // Values are stored per printer unique name, and a missing value
                                // falls back to NotDefined.
                                gpPrinterInfo.eDuplexMode = (EDuplexMode)keyRead.GetValue(gpPrinterInfo.strPrinterUniqueName, EDuplexMode.eDuplexMode_NotDefined);
                            }
                        }
                    }

                    // Reached only when the printer list was read and the key could be opened or
                    // created.
                    gpResult.ErrorCode = GPResult.S_OK;
                }

            CleanupandExit:
                ;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetDuplexInfo(...) :- " + ex.ToString();
            }
            
            return gpResult;
        }

        /// <summary>
        /// Looks up one printer through the given delegate and settles its duplex mode. None stays
        /// None. Otherwise, a job ticket with duplex off forces None, and in any other case the
        /// cached registry value is used, or NotDefined if there is none. ProcessFDS passes
        /// GPPrinterCapReader.GetPrinterInfo here.
        /// </summary>
        public static GPResult GetPrinterDuplexInfoCache(GPDevmode.DUPLEXDEV DuplexDevPT, string strDefaultPrinterUniqueName, SolviTec.GPPrinterCapReader.GetPrinterInfoDel gpPrinterCapGetPrinterInfo, out GPPrinterInfo gpTargetPrinter)
        {
            GPResult gpResult = new GPResult();
            gpTargetPrinter = null;

            try
            {
                // A null delegate is rejected before any registry access.
                if (null == gpPrinterCapGetPrinterInfo)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid Parameter - gpPrinterCapGetPrinterInfo.";
                }
                else
                {
                    RegistryKey keyRead = null;
                    
                    // The key is made sure to exist before the lookup, the same way as in
                    // GetPrintersWithDuplexInfoCache.
                    using (keyRead = Registry.CurrentUser.OpenSubKey("Software\\ZalviDor", true))
                    {
                        if (null == keyRead)
                        {
                            keyRead = Registry.CurrentUser.CreateSubKey("Software\\ZalviDor", RegistryKeyPermissionCheck.ReadWriteSubTree);
                            if (null == keyRead)
                            {
                                gpResult.ErrorCode = GPResult.E_FAIL;
                                gpResult.ErrorMessage = "Failed to create HKCU\\Software\\ZalviDor key.";

                                goto CleanupandExit;
                            }
                        }

                        // If the lookup fails, gpTargetPrinter may stay null, and the method
                        // returns at once with the lookup's result.
                        if (GPResult.FAILED(gpResult = gpPrinterCapGetPrinterInfo(strDefaultPrinterUniqueName, out gpTargetPrinter)))
                        {
                            goto CleanupandExit;
                        }

                        // Example: a duplex-capable printer with the ticket's duplex state
                        // eDuplexOff ends as None. With duplex on, the printer gets whatever value
                        // was last saved by SetPrinterDuplexInfo.
                        if ((int)EDuplexMode.eDuplexMode_None != (int)gpTargetPrinter.eDuplexMode)
                        {
                            if (MIREVO.GPDevmode.EDuplexState.eDuplexOff == DuplexDevPT.eDuplexState)
                            {
                                gpTargetPrinter.eDuplexMode = EDuplexMode.eDuplexMode_None;
                            }
                            else
                            {
                                // The registry value name is the same printer unique name that
                                // SetPrinterDuplexInfo writes.
                                gpTargetPrinter.eDuplexMode = (EDuplexMode)keyRead.GetValue(strDefaultPrinterUniqueName, EDuplexMode.eDuplexMode_NotDefined);
                            }
                        }
                    }

                    gpResult.ErrorCode = GPResult.S_OK;
                }

            CleanupandExit:
                ;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetDuplexInfo(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Handles the first notification of a job. It resolves the print queue, builds the job
        /// ticket, stores the devmode, copies and collate, settles the target printer's duplex and
        /// color, and sets _hPipelineInit. Only then does it tell the presentation that printing
        /// started and queue the document sequence. Each step runs only if the one before it
        /// succeeded. If a step fails, _hPipelineInit stays unset here, and ExecutePreviewParam
        /// keeps waiting on it.
        /// </summary>
        private GPResult ProcessFDS(GPXPSPartReader.FDSNOTIFY FDSNotify)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Get Printer UniqueName
                string strZalviDorPrinterName = string.Empty;
                // The printer name and print queue are resolved once per job. The queue is kept in
                // a field because every later merge in ProcessFD and ProcessFP uses it.
                if (false == GPResult.FAILED(gpResult = GPPrintHelperCommon.GetZalviDorPrinterName(out strZalviDorPrinterName)))
                {
                    if (false == GPResult.FAILED(gpResult = GPPrintHelperCommon.GetPrintQueueFromPrinterName(strZalviDorPrinterName, out _pqZalviDor)))
                    {
                        // A new document sequence object is requested from the communicator for
                        // each ProcessFDS call.
                        IGPFixedDocumentSequence igpDS = _igpPipelineCommunicator.GetNewIGPFixedDocumentSequence();
                    
                        // Set PrintTicket
                        if (string.IsNullOrEmpty(FDSNotify.strPTURI))
                        {
                            // With no ticket part, the queue's user ticket becomes the job ticket,
                            // and _strFDSPTURI keeps its earlier value.
                            igpDS.PartPrintTicket = _pqZalviDor.UserPrintTicket;
                        }
                        else
                        {
                            // The ticket path goes through the job-folder check before the file is
                            // opened.
                            string strRoot = GetPartFullPath(FDSNotify.strPTURI);

                            // Read default printerticket
                            PrintTicket defPT = null;

                            // The file is opened for shared reading, and the stream is disposed
                            // once the ticket has been parsed from it.
                            using (FileStream stream = new FileStream(strRoot, FileMode.Open, FileAccess.Read, FileShare.Read))
                            {
                                defPT = new PrintTicket(stream);
                                // The path is recorded only after the ticket parsed without error.
                                _strFDSPTURI = strRoot;
                            }

                            // The part's ticket is merged over the user ticket at job scope, and
                            // the queue validates the result against what it supports.
                            System.Printing.ValidationResult validity = _pqZalviDor.MergeAndValidatePrintTicket(_pqZalviDor.UserPrintTicket, defPT, System.Printing.PrintTicketScope.JobScope);
                            igpDS.PartPrintTicket = validity.ValidatedPrintTicket;
                        }

                        // This ticket is the starting base for ProcessFD and ProcessFP merges.
                        _ptDocPrev = igpDS.PartPrintTicket;
                        // A document whose ticket path equals this one reuses _ptDocPrev without
                        // reading or merging again.
                        _strPrevFDPTURI = _strFDSPTURI;

                        // Get Devmode
                        GPDevmode gpDevmode = null;
                        // The devmode is taken from the final merged job ticket, so copies,
                        // collate, duplex and color below follow that ticket.
                        if (false == GPResult.FAILED(gpResult = SetDEVMODEToPropertyBag(igpDS.PartPrintTicket, out gpDevmode)))
                        {
                            // Set Copies in Property bag for future use
                            if (false == GPResult.FAILED(gpResult = SetCopiesInPropertyBag(gpDevmode.Devmode.PrintSettings.BasicSettings.usCopies)))
                            {
                                // Set Collate in Property bag for future use
                                bool bCollate = false;
                                // Both collated and force-collated count as collate. Any other
                                // value stores false.
                                if ((MIREVO.GPDevmode.ECollate.eCollated == gpDevmode.Devmode.PrintSettings.BasicSettings.eCollate)
                                    || (MIREVO.GPDevmode.ECollate.eForceCollated == gpDevmode.Devmode.PrintSettings.BasicSettings.eCollate))
                                {
                                    bCollate = true;
                                }

                                // The collate value is stored through the helper and then written
                                // again below with the same computed value.
                                if (false == GPResult.FAILED(gpResult = SetCollateInPropertyBag(bCollate)))
                                {
                                    // Use this collation letter for the duration of print job
                                    bool bCollation = false;
                                    // Same test as above, so bCollation always equals bCollate.
                                    if ((MIREVO.GPDevmode.ECollate.eCollated == gpDevmode.Devmode.PrintSettings.BasicSettings.eCollate)
                                        || (MIREVO.GPDevmode.ECollate.eForceCollated == gpDevmode.Devmode.PrintSettings.BasicSettings.eCollate))
                                    {
                                        bCollation = true;
                                    }
                                    else
                                    {
                                        bCollation = false;
                                    }

                                    // The same add-or-replace steps as SetCollateInPropertyBag,
                                    // done inline.
                                    if (_igpPipelineCommunicator.PropertyBag.ContainsKey("GPPBCOLLATE"))
                                    {
                                        _igpPipelineCommunicator.PropertyBag["GPPBCOLLATE"] = bCollation;
                                    }
                                    else
                                    {
                                        _igpPipelineCommunicator.PropertyBag.Add("GPPBCOLLATE", bCollation);
                                    }

                                    // The duplex mode is settled for the printer named in the
                                    // devmode, not for the queue resolved above. The result is
                                    // stored in _gpOriginalPrinterInfo.
                                    if (false == GPResult.FAILED(gpResult = GetPrinterDuplexInfoCache(gpDevmode.Devmode.Features.Duplex, gpDevmode.Devmode.PrintSettings.strPrnUniqueName, new SolviTec.GPPrinterCapReader.GetPrinterInfoDel(SolviTec.GPPrinterCapReader.GetPrinterInfo), out _gpOriginalPrinterInfo)))
                                    {
                                        // A color printer whose job asks for grayscale is marked
                                        // black-and-white before it is passed to the presentation.
                                        // Any other combination keeps the printer's own color
                                        // state.
                                        if ((MIREVO.EColorModeState.eColorModeState_GPColor == _gpOriginalPrinterInfo.eColorModeState) &&
                                            (MIREVO.GPDevmode.EColorMode.eGrayScale == gpDevmode.Devmode.PrintSettings.BasicSettings.eColorMode))
                                        {
                                            _gpOriginalPrinterInfo.eColorModeState = MIREVO.EColorModeState.eColorModeState_GPBlackAndWhite;
                                        }

                                        // The target printer is set before _hPipelineInit, so
                                        // ExecutePreviewParam runs only after the presentation
                                        // knows the printer.
                                        if (false == GPResult.FAILED(gpResult = _igpPresentation.SetTargetPrinter(_gpOriginalPrinterInfo)))
                                        {
                                            // Setting the event here releases the UI thread in
                                            // ExecutePreviewParam. Its copies and collate writes
                                            // then replace the values stored just above.
                                            if (false == _hPipelineInit.Set())
                                            {
                                                gpResult.ErrorCode = GPResult.E_FAIL;
                                                gpResult.ErrorMessage = "Failed to Set Pipeline Initialized Event.";
                                            }
                                            else if (false == GPResult.FAILED(gpResult = _igpPresentation.PrintPipelineStarted()))
                                            {
                                                // Send to IGPQueueWriter
                                                gpResult = _igpQueueWriter.SendFDS(igpDS);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ProcessFDS(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Handles a document notification. The document's ticket is either inherited from
        /// _ptDocPrev or made by merging its ticket part over _ptDocPrev. It then resets the
        /// page-level baseline to that ticket and queues the document. It needs ProcessFDS to have
        /// filled in the print queue and the base ticket.
        /// </summary>
        private GPResult ProcessFD(GPXPSPartReader.FDNOTIFY FDNotify)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // A new fixed-document object is requested from the communicator for each
                // notification.
                IGPFixedDocument igpD = _igpPipelineCommunicator.GetNewIGPFixedDocument();

                // Set PrintTicket
                if (string.IsNullOrEmpty(FDNotify.strPTURI))
                {
                    // With no ticket part, the document inherits the running document ticket
                    // unchanged.
                    igpD.PartPrintTicket = _ptDocPrev;
                }
                else
                {
                    // Example: two documents naming the same ticket file give the same path here,
                    // so the second one skips the read and merge below.
                    string strRoot = GetPartFullPath(FDNotify.strPTURI);

                    // Save time from reading and merging 
                    if (strRoot != _strPrevFDPTURI)
                    {
                        // Read default printerticket
                        PrintTicket defPT = null;
                        
                        // The file is parsed only when its path differs from the one last merged
                        // at document level.
                        using (FileStream stream = new FileStream(strRoot, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            defPT = new PrintTicket(stream);
                            _strPrevFDPTURI = strRoot;
                        }

                        // The merge base is the running _ptDocPrev, so each new document ticket is
                        // layered on the job ticket plus any earlier document merges.
                        System.Printing.ValidationResult validity = _pqZalviDor.MergeAndValidatePrintTicket(_ptDocPrev, defPT, System.Printing.PrintTicketScope.JobScope);
                        igpD.PartPrintTicket = validity.ValidatedPrintTicket;
                        // The merged ticket becomes the base for later documents and for this
                        // document's pages.
                        _ptDocPrev = igpD.PartPrintTicket;
                    }
                    else
                    {
                        // Use previously computed PT
                        igpD.PartPrintTicket = _ptDocPrev;
                    }
                }
                
                // Pages start from the document's ticket until one brings its own.
                _ptPagePrev = igpD.PartPrintTicket;
                // A page whose ticket path equals the document's ticket path then reuses
                // _ptPagePrev without merging.
                _strPrevFPPTURI = _strPrevFDPTURI;
                                
                // The document is queued after its ticket is final and before any of its pages are
                // processed.
                gpResult = _igpQueueWriter.SendFD(igpD);
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ProcessFD(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Handles a page notification. It decides the page ticket, resolves and reads the page's
        /// XAML, sets it on the page object, records the page path, gets the parsed page and runs
        /// IterateElements on it. The page is queued only if every step succeeds.
        /// </summary>
        private GPResult ProcessFP(GPXPSPartReader.FPNOTIFY FPNotify)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Set print ticket
                IGPFixedPage igpP = _igpPipelineCommunicator.GetNewIGPFixedPage();
                // With no ticket part, the page uses the last page-level ticket: the document's,
                // or the previous page's own merged ticket.
                if (string.IsNullOrEmpty(FPNotify.strPTURI))
                {
                    // Inherits whatever ProcessFD or an earlier page left in _ptPagePrev.
                    igpP.PartPrintTicket = _ptPagePrev;
                }
                else
                {
                    // Page ticket paths go through the same job-folder check as every other part
                    // path.
                    string strRoot = GetPartFullPath(FPNotify.strPTURI);

                    // Consecutive pages naming the same ticket file are merged only once.
                    if (strRoot != _strPrevFPPTURI)
                    {
                        // Read default printerticket
                        PrintTicket defPT = null;
                        
                        // The ticket file is read with shared access and closed once parsed.
                        using (FileStream stream = new FileStream(strRoot, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            defPT = new PrintTicket(stream);
                            _strPrevFPPTURI = strRoot;
                        }

                        // Page tickets are merged over the document ticket, not over the previous
                        // page's ticket, so earlier page settings do not carry into this page.
                        System.Printing.ValidationResult validity = _pqZalviDor.MergeAndValidatePrintTicket(_ptDocPrev, defPT, System.Printing.PrintTicketScope.JobScope);
                        igpP.PartPrintTicket = validity.ValidatedPrintTicket; 
                        // The merged ticket is kept for later pages that name the same file or no
                        // file.
                        _ptPagePrev = igpP.PartPrintTicket;
                    }
                    else
                    {
                        // Use previously computed PT - save time from reading and merging 
                        igpP.PartPrintTicket = _ptPagePrev;
                    }
                }

                // Set Fixed Page Root
                string strPageURI = GetPartFullPath(FPNotify.strPageURI);
                // Receives the page file's full text from the static ProcessFP overload.
                string strPageXAML = string.Empty;

                // The page path has already passed the job-folder check before the file is read.
                if (false == GPResult.FAILED(gpResult = ProcessFP(strPageURI, out strPageXAML)))
                {
                    // The raw XAML is handed over as text; the page object handles it from there.
                    if (false == GPResult.FAILED(gpResult = igpP.SetFixedPageXAML(strPageXAML)))
                    {
                        ((GPFixedPage)igpP).PagePath = strPageURI;
                        // We need this getter for creating the thumbnail
                        GPFPFixedPage gpFPPage = null;
                        // Requires igpP to also implement IGPFixedPageExt; the cast above likewise
                        // requires it to be a GPFixedPage. A failing cast throws and is reported
                        // as E_EXCEPTION.
                        if (false == GPResult.FAILED(gpResult = ((IGPFixedPageExt)igpP).GetGPFPFixedPage(out gpFPPage)))
                        {
                            // The page is queued only after IterateElements succeeds on the parsed
                            // page.
                            if (false == GPResult.FAILED(gpResult = IterateElements(gpFPPage)))
                            {
                                // Queues the page after its document, keeping stream order.
                                gpResult = _igpQueueWriter.SendFP(igpP);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ProcessFP(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Reads the whole page file as text. StreamReader picks the encoding from a byte-order
        /// mark and falls back to UTF-8. On any failure strPageXAML stays empty and the result is
        /// E_EXCEPTION.
        /// </summary>
        private static GPResult ProcessFP(string strPageURI, out string strPageXAML)
        {
            GPResult gpResult = new GPResult();
            strPageXAML = string.Empty;

            try
            {
                string strXAML = string.Empty;
                // The reader is disposed before the text is returned, so the file is not left
                // open.
                using (StreamReader xamlReader = new StreamReader(strPageURI))
                { 
                    strXAML = xamlReader.ReadToEnd(); 
                }

                // The out value is set only after the whole read succeeds.
                strPageXAML = strXAML;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ProcessFP(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Saves one printer's duplex mode as a DWORD under its unique name in the current user's
        /// registry key. GetPrintersWithDuplexInfoCache and GetPrinterDuplexInfoCache read that
        /// value back. Modes whose numeric value is below zero are not written, and the method
        /// still returns S_OK.
        /// </summary>
        public static GPResult SetPrinterDuplexInfo(GPPrinterInfo gpPrinterInfo)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Only modes with a numeric value of zero or more are saved.
                if (0 <= (int)gpPrinterInfo.eDuplexMode)
                {
                    RegistryKey keyRead = null;
                    
                    using (keyRead = Registry.CurrentUser.OpenSubKey("Software\\ZalviDor", true))
                    {
                        if (null == keyRead)
                        {
                            keyRead = Registry.CurrentUser.CreateSubKey("Software\\ZalviDor", RegistryKeyPermissionCheck.ReadWriteSubTree);
                            if (null == keyRead)
                            {
                                gpResult.ErrorCode = GPResult.E_FAIL;
                                gpResult.ErrorMessage = "Failed to create HKCU\\Software\\ZalviDor key.";

                                goto CleanupandExit;
                            }
                        }

                        // Writing again for the same printer replaces the earlier value.
                        keyRead.SetValue(gpPrinterInfo.strPrinterUniqueName, gpPrinterInfo.eDuplexMode, RegistryValueKind.DWord);
                    }
                }

                // Set both after a write and when the mode was skipped.
                gpResult.ErrorCode = GPResult.S_OK;

            CleanupandExit:
                ;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetPrinterDuplexInfo(...) :- " + ex.ToString();
            }

            return gpResult;
        }
        #endregion

        #region IGPPipelineFilter implementation

        /// <summary>
        /// Stores the presentation interface that ProcessFDS uses for SetTargetPrinter and
        /// PrintPipelineStarted. It must be called before StartOperation starts the part stream.
        /// </summary>
        public GPResult SetUIInterface(IGPPresentation gpPresentation)
        {
            GPResult gpResult = new GPResult();

            try
            {
                if (null == gpPresentation)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid GP Presentation interface";
                }

                // Replaces any earlier presentation interface.
                _igpPresentation = gpPresentation;
                
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetUIInterface(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Stores the communicator, takes its XPS document data through the extended interface, and
        /// requests the queue writer that ProcessFDS, ProcessFD and ProcessFP send parts to. A null
        /// communicator returns E_INVALIDARG and leaves every field unset.
        /// </summary>
        public GPResult InititalizeFilter(IGPPipelineCommunicator igpPipelineCommunicator)
        {
            GPResult gpResult = new GPResult();

            try
            {
                if (null == igpPipelineCommunicator)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid Filter Communicator interface";
                }
                else
                {
                    _igpPipelineCommunicator = igpPipelineCommunicator;
                    // The cast requires the communicator to implement IGPPipelineCommunicatorExt.
                    // If it does not, the method returns E_EXCEPTION before a writer is requested.
                    _igpXPSDocumentData = ((IGPPipelineCommunicatorExt)_igpPipelineCommunicator).XPSDocumentData;

                    // The writer request's result is this method's result, so a failure here
                    // leaves _igpQueueWriter as the request left it.
                    gpResult = _igpPipelineCommunicator.RequestWriter(out _igpQueueWriter);
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "InitializeFilter(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// This filter supplies no UI elements. It returns E_NOTIMPL with a null list.
        /// </summary>
        public GPResult PopulateUIElements(out List<GPUIElement> uiElementsList)
        {
            GPResult gpResult = new GPResult();
            uiElementsList = null;

            gpResult.ErrorCode = GPResult.E_NOTIMPL;

            return gpResult;
        }
        
        // Enough time has been spent in the pipeline by the spooler.
        // Shutdown this Filter because UI(Printer Selection/Print) needs to be handled
        public GPResult ShutdownFilter()
        {
            // Sets the shutdown flag polled by both pipe loops. If a communicator is present, it
            // also calls SetPPInputSyncEvent, which releases ProcessXPS's wait and sends the sink
            // filter its escape. Without a communicator, no job was started, and the method
            // reports S_OK at once.
            GPResult gpResult = new GPResult();

            try
            {
                // The flag is set first, so any loop that wakes up after this sees it on its next
                // check.
                _bShutdownFilter = true;

                // it is possible that no job was printed to the printer
                if(_igpPipelineCommunicator == null || !GPResult.FAILED(gpResult = SetPPInputSyncEvent()))
                {
                    // Reached either with no communicator or after SetPPInputSyncEvent succeeded.
                    // A failed escape result is returned unchanged.
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ShutdownFilter(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Entry point for a job. It splits the first command-line argument at its last backslash
        /// into the job folder and the event name. It then stores the folder for path resolution,
        /// starts ProcessParam on a background STA thread in PP execute mode, and runs ProcessXPS
        /// on this thread until the part stream ends.
        /// </summary>
        public GPResult StartOperation()
        {
            GPResult gpResult = new GPResult();

            try
            {
                // InititalizeFilter must have run first and supplied the XPS document data.
                if (null == _igpXPSDocumentData)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Invalid XPS Document Interface";
                }
                else
                {
                    // No arguments gives E_DISPLAYERROR with a user-facing message. The later
                    // argument errors use E_FAIL with the same message.
                    if (0 == App.Arguments.Length)
                    {
                        gpResult.ErrorCode = GPResult.E_DISPLAYERROR;
                        gpResult.DisplayErrorMessage = Properties.GPStringResource.IDS_MESSAGEBOX_UNABLETOPROCESS;
                        gpResult.ErrorMessage = "Invalid XPS Document - 0 arguments.";
                    }
                    else
                    {
                        // Path
                        string strPath = App.Arguments[0].Trim();

                        // The argument is trimmed first, so an argument of only spaces counts as
                        // empty.
                        if (string.IsNullOrEmpty(strPath))
                        {
                            gpResult.ErrorCode = GPResult.E_FAIL;
                            gpResult.DisplayErrorMessage = Properties.GPStringResource.IDS_MESSAGEBOX_UNABLETOPROCESS;
                            gpResult.ErrorMessage = "Invalid XPS Document - empty 0th argument.";
                        }
                        else
                        {
                            // Unique identifier
                            int nIndex = (strPath.LastIndexOf(@"\", StringComparison.OrdinalIgnoreCase));
                            // Example: C:\Jobs\A\Job7 splits into folder C:\Jobs\A\ and event name
                            // Job7. An argument with no backslash cannot be split and is rejected.
                            if (-1 == nIndex)
                            {
                                gpResult.ErrorCode = GPResult.E_FAIL;
                                gpResult.DisplayErrorMessage = Properties.GPStringResource.IDS_MESSAGEBOX_UNABLETOPROCESS;
                                gpResult.ErrorMessage = "Invalid XPS Document - Unique Name not present.";
                            }
                            else
                            {
                                // Both pipe names and the global event name are built from this
                                // last segment.
                                string strXPSPREventName = strPath.Substring(nIndex + 1);

                                // Directory end with '\'
                                _strExtractedFolder = strPath.Substring(0, nIndex);
                                // Substring stops before the last backslash, so the separator is
                                // put back here. GetPartFullPath relies on it for joining and for
                                // its prefix check.
                                if (false == _strExtractedFolder.EndsWith(@"\", StringComparison.OrdinalIgnoreCase))
                                {
                                    _strExtractedFolder += @"\";
                                }

                                // The folder must exist before any part path is resolved against
                                // it.
                                if (false == Directory.Exists(_strExtractedFolder))
                                {
                                    gpResult.ErrorCode = GPResult.E_FAIL;
                                    gpResult.DisplayErrorMessage = Properties.GPStringResource.IDS_MESSAGEBOX_UNABLETOPROCESS;
                                    gpResult.ErrorMessage = "Invalid XPS Document - Job directory does not exist.";
                                }
                                else
                                {
                                    // Add Extracted folder path to the PropertyBag
                                    _igpPipelineCommunicator.PropertyBag.Add("GPJOBEXTRACTEDFOLDER", _strExtractedFolder);

                                    // Provide this information for converting relative path to fully qualified path
                                    GPFPXamlParser.RootPath = _strExtractedFolder;

                                    // The parameter thread starts before ProcessXPS, so its pipe
                                    // and the _ParamSyncEvent signal can be ready while ProcessXPS
                                    // waits.
                                    if (true == App.IsPPExecuteMode)
                                    {
                                        // The thread is a background thread, so it does not keep
                                        // the process alive if it is still waiting for a
                                        // connection when the app exits.
                                        Thread thdParamEvent = new Thread(ProcessParam);
                                        thdParamEvent.IsBackground = true;
                                        // STA apartment, set before Start as the platform
                                        // requires.
                                        thdParamEvent.SetApartmentState(ApartmentState.STA);
                                        // The trailing P keeps this thread's pipe name apart from
                                        // the part-reader pipe built from the same event name.
                                        thdParamEvent.Start(strXPSPREventName + "P");
                                    }

                                    // Event and Pipe names are governed by strXPSPREventName
                                    gpResult = ProcessXPS(strXPSPREventName);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "StartOperation(...) :- " + ex.ToString();
            }

            return gpResult;
        }
    
        /// <summary>
        /// Page selection updates are not handled by this filter; it always returns E_NOTIMPL.
        /// </summary>
        public GPResult UpdatePagesUI(List<uint> selectedPagesList, EGPUpdateLocation eLocation)
        {
            GPResult gpResult = new GPResult();

            gpResult.ErrorCode = GPResult.E_NOTIMPL;

            return gpResult;
        }

        /// <summary>
        /// Element selection updates are not handled by this filter; it always returns E_NOTIMPL.
        /// </summary>
        public GPResult UpdateElementsUI(GPPageSelectedElements gpSelectedElements)
        {
            GPResult gpResult = new GPResult();

            gpResult.ErrorCode = GPResult.E_NOTIMPL;

            return gpResult;
        }

        /// <summary>
        /// This filter answers no escapes. The escape sent during shutdown goes to the sink filter
        /// through SetPPInputSyncEvent.
        /// </summary>
        public GPResult Escape(int nEscapeID, object[] objParameters)
        {
            GPResult gpResult = new GPResult();

            gpResult.ErrorCode = GPResult.E_NOTIMPL;

            return gpResult;
        }
        #endregion

        #region Implementing IDisposable

        /// <summary>
        /// Closes both synchronization events when called from Dispose. After that, any Set or
        /// WaitOne on them throws ObjectDisposedException, so the pipe threads must be finished
        /// first.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Closing frees the event handles; a thread still waiting on them is not released
                // by this call.
                _ParamSyncEvent.Close();
                _hPipelineInit.Close();
            }
        }

        /// <summary>
        /// Standard dispose pattern: it releases the events and then tells the garbage collector
        /// that finalization is not needed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
