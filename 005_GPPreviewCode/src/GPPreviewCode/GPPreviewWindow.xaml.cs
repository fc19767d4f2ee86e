/*
 * Hosts the maximized WPF preview window that acts as controller for one print job. Process
 * creates the shared property bag, loads the configured presentation control and builds a filter
 * pipeline; ProcessExt then finds the spooled job's name and time and starts one STA background
 * thread per filter, either directly or after PreProcessExt receives the real argument over a
 * named pipe. From the loaded UI the user can print the selected pages or all pages through
 * PrintJob, save or mail a PDF written on a worker thread by SaveAsPDF, or open the help, report
 * and printer-property tools. Completion events from the print and PDF helpers, and a close by the
 * user, each send a job report built from page counts and printer capabilities. Methods pass
 * outcomes back as GPResult values, and event handlers publish them through App.GPReportError,
 * where each later assignment replaces the one before it.
 */
namespace GPPreviewCode
{
	using System;
	using System.IO;
	using System.IO.Pipes;
	using System.Linq;
	using System.Xml;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using System.Windows.Documents.Serialization;
	using System.Windows.Interop;
	using System.Windows.Threading;
	using System.Windows.Xps.Packaging;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Runtime.InteropServices;
	using System.Security.AccessControl;
	using System.Security.Principal;
	using System.Threading;
	using System.Globalization;
	using System.Text.RegularExpressions;
	using System.Web;
	using Microsoft.Win32;

	using SolviTec;
	using MIREVO;
	using System.Printing;

	/// <summary>
	/// Interaction logic for GPPreviewWindow.xaml
	/// </summary>
	public partial class GPPreviewWindow : Window, IGPController, IGPControllerExt, System.Windows.Forms.IWin32Window
	{
		/// <summary>
		/// Command ID given to the About item that OnGPPreviewWindow_Loaded inserts into the system
		/// menu; WndProc compares the WM_SYSCOMMAND wParam against this value.
		/// </summary>
		private const int	_nAboutSysMenuID				= 1001;
		private const int	_nRegisterMenuID				= 1002;
		/// <summary>
		/// Set in ProcessExt to "&lt;spooler job name&gt;(&lt;job id&gt;)", for example
		/// "Report.docx(12)". It becomes the document name in every report and the base of the PDF
		/// file name; while it is empty, OnPDFButton_Click uses the timestamped temporary name
		/// instead.
		/// </summary>
		private string		_strJobDocumentName				= string.Empty;
		/// <summary>
		/// Starts as the UTC time at construction and is replaced in ProcessExt by the spooler's
		/// submission time when the job is found. Every SendGPReport call receives this value.
		/// </summary>
		private DateTime	_dtJobSubmittedTime				= DateTime.UtcNow;
		private GPUICommunicator	_gpUICommunicator		= null;
		private GPXPSDocumentData	_gpXPSDocument			= null;
		/// <summary>
		/// Created in Process before anything else uses it and shared with the filters, the print
		/// helpers and the PDF helper. The keys this window reads or writes are "GP DEVMODE
		/// PROPERTY", "GPPBDUPLEX", "GPPBPRINTALL" and "GPPBCOPIES".
		/// </summary>
		private Dictionary<String, Object> _propertyBag		= null;
		/// <summary>
		/// Filter entries in pipeline order: the source, then each configured action filter, then
		/// the sink. StartPipeline starts one thread per entry, and SetPPInputSyncEvent goes
		/// through the communicator of entry 0.
		/// </summary>
		private List<GPFilterData>	_filtersList			= null;
		/// <summary>
		/// Holds every queue that links two pipeline stages, so the queues stay referenced while
		/// the source and filter threads that read and write them are running.
		/// </summary>
		private List<IGPCustomQ>	_customQList			= null;
		/// <summary>
		/// UI elements gathered from every filter that supplies some; the sink step passes the
		/// whole list to the presentation in one call.
		/// </summary>
		private List<GPUIElement>	_filterControls			= null;
		private IGPPresentation		_igpPresentation		= null;
		private GPFilterXMLReader	_gpFilterXMLReader		= null;
		/// <summary>
		/// Indexed like _filtersList; entry i runs StartOperation for _filtersList[i].
		/// </summary>
		private Thread[]			_filterThreads			= null;
		/// <summary>
		/// Obtained from the presentation in CreatePreviewUI; its Save, Mail and Cancel buttons are
		/// wired to this window.
		/// </summary>
		private IGPPDFProgressDialog _igpPDFDialog			= null;
		/// <summary>
		/// Replaced by a new helper on each call of the three-argument SaveAsPDF, so
		/// CancelPDF_Click always reaches the helper that was created last.
		/// </summary>
		private GPPDFHelper			_gpPDFHelper			= null;		
		/// <summary>
		/// Set by CancelPDF_Click and cleared at the start of each new save. The PDF worker checks
		/// it before moving the file, and the completion handler checks it before showing or
		/// reporting anything.
		/// </summary>
		private bool				_bPDFCreationCancelled  = false;
		/// <summary>
		/// Stays true for a close started by the user, which makes the Closing handler prompt,
		/// report and kill the process. PrintJob clears it just before it closes the window itself,
		/// so that close passes straight through.
		/// </summary>
		private bool				_bWindowClosedByUser	= true;
		/// <summary>
		/// Path of the PDF currently in progress. It starts as the timestamped temporary name and
		/// is switched to the final name when the worker moves the file; mailing and deletion both
		/// use whatever path it holds at that moment.
		/// </summary>
		private string				_strTempPDFFilePath		= string.Empty;
		/// <summary>
		/// Lock for the three-argument SaveAsPDF, so a second save waits until the first one has
		/// released its helper.
		/// </summary>
		private readonly object		_LockPDFCreation		= new object();
		/// <summary>
		/// Created in ProcessExt. PrintJob and PrinterProperties_Click both return E_FAIL while it
		/// is still null.
		/// </summary>
		private GPPrinterProperties _gpPrinterProperties	= null;
		/// <summary>
		/// This field and the next are set by SetApplicationInfo and copied into each
		/// TARGETPRINTERJOBINFO that gets reported.
		/// </summary>
		private string				_strApplicationName		= string.Empty;
		private string				_strApplicationDesc		= string.Empty;

		/// <summary>
		/// FUNCTION   : GPPreviewWindow
		/// DESCRIPTION: *Constructor*
		/// </summary>
		public GPPreviewWindow()
			{
				InitializeComponent();
				
				// Loaded sets the window state, focus and system menu. ContentRendered runs after
				// the first render, when the presentation and the sink can be told that rendering
				// is done.
				this.Loaded += new RoutedEventHandler(OnGPPreviewWindow_Loaded);
				this.ContentRendered += new EventHandler(this.GPPreviewWindow_ContentRendered);
			}
		/// <summary>
		/// FUNCTION    :   OnGPPreviewWindow_Loaded
		/// DESCRIPTION :   Event handler for Window#Loaded Event
		/// INPUTS      :   sender  - standard .NET event handler.
		///                 e       - standard .NET event handler.
		/// </summary>
		private void OnGPPreviewWindow_Loaded(object sender, RoutedEventArgs e)
			{
				// The result of this handler stays local and is not published to
				// App.GPReportError.
				GPResult gpr = new GPResult();

				try
				{
					//Display a maximized window
					this.WindowState = WindowState.Maximized;

					//Really do a SetForegroundWindow by hooking up the 2 threads
					int procId;
					// Joining the input queue of the foreground window's thread to this thread
					// lets SetForegroundWindow bring this process forward even when another
					// process currently owns the foreground. The join is undone right after focus
					// has been set.
					UInt32 foreId = (UInt32)NativeMethods.GetWindowThreadProcessId(new HandleRef(this, NativeMethods.GetForegroundWindow()), out procId);
					UInt32 currId = NativeMethods.GetCurrentThreadId();
					NativeMethods.AttachThreadInput(foreId, currId, true);
					// The handle used is the process's main window handle, not this window's own
					// Handle property.
					IntPtr ptr = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
					// Up to three attempts are made; the result of the last attempt is not
					// checked.
					if(NativeMethods.SetForegroundWindow(ptr) == false)
						{
							if(NativeMethods.SetForegroundWindow(ptr) == false)
								{
									NativeMethods.SetForegroundWindow(ptr);
								}
						}
					// Focus is set while the two input queues are still joined; after the detach
					// below, the threads have separate input again.
					NativeMethods.SetFocus(ptr);
					NativeMethods.AttachThreadInput(foreId, currId, false);

					//HwndSource
					HwndSource hwndSource;
					// This window's HwndSource is needed for two things: switching to software
					// rendering and adding the WndProc hook. Without it the handler records E_FAIL
					// and sets up neither.
					hwndSource = HwndSource.FromHwnd(Handle);
					if(null == hwndSource)
						{
							gpr.ErrorCode = GPResult.E_FAIL;
							gpr.ErrorMessage = "Invalid HWND Source.";
						}
					else
						{
							GPConfigXMLReader gpConfig = null;
							// When the configuration cannot be read, rendering mode and system
							// menu are left as they are.
							if(false == GPResult.FAILED(gpr = GPConfigXMLReader.CreateInstance(out gpConfig)))
								{
									// The render mode is set on this window's CompositionTarget
									// only, as configured in the XML.
									if(gpConfig.IsHWAccelerationDisabled == true)
										hwndSource.CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
									// Get a handle to a copy of this window's system (window) menu.
									IntPtr hSysMenu = NativeMethods.GetSystemMenu(Handle, false);
									// GetSystemMenu is called with false, which returns the
									// window's current system menu so that items inserted here
									// appear in it.
									if(hSysMenu == IntPtr.Zero)
										{
											gpr.ErrorCode = GPResult.E_FAIL;
											gpr.ErrorMessage = "GetSystemMenu(...) failed.";
										}
									else
										{
											//Add a Separator
											if(false == NativeMethods.InsertMenu(hSysMenu, 5, 0x00000C00, 0, string.Empty))
												{
													gpr.ErrorCode = GPResult.E_FAIL;
													gpr.ErrorMessage = "InsertMenu(.-.) failed.";
												}
											//Add the About menu item
											else if(false == NativeMethods.InsertMenu(hSysMenu, 6, 
																						(uint)MenuFlags.MF_BYPOSITION | 
																						(uint)MenuFlags.MF_STRING, 
																						(uint)_nAboutSysMenuID, 
																						GPPreviewCode.Properties.GPStringResource.IDS_ABOUT))
												{
													gpr.ErrorCode = GPResult.E_FAIL;
													gpr.ErrorMessage = "InsertMenu(.About.) failed.";
												}
											else
												{
													//Add event handler
													hwndSource.AddHook(new HwndSourceHook(WndProc));
													// Reached only when both insertions succeed, just
													// after the hook that routes WM_SYSCOMMAND messages
													// to WndProc has been added; after any earlier
													// failure the About item does nothing.
													gpr.ErrorCode = GPResult.S_OK;
												}
										}
								}
						}
				}
				catch(Exception ex)
				{	
					gpr.ErrorCode = GPResult.E_EXCEPTION;
					gpr.ErrorMessage = "OnGPPreviewWindow_Loaded(...) :- " + ex.ToString();
				}
			}
		/// <summary>
		/// FUNCTION    :   OnGPPreviewWindowClosing
		/// DESCRIPTION :   Event handler for Window#Closing Event
		/// INPUTS      :   sender  - standard .NET event handler.
		///                 e       - standard .NET event handler.
		/// </summary>
		private void OnGPPreviewWindowClosing(object sender, CancelEventArgs e)
			{
				// Starts as S_OK so that a close not started by the user publishes a success
				// result.
				GPResult gpr = new GPResult(string.Empty, GPResult.S_OK);
				try
					{
						// A close started by PrintJob has already cleared this flag, so it neither
						// prompts nor kills the process and lets printing go on.
						if(_bWindowClosedByUser == true)
							{
								RegistryKey subKey = null;
								bool closeApp = false;
								try
									{
										// The key is opened writable and is null when it does not
										// exist yet; in that case the prompt is shown because
										// intValue stays 0.
										subKey = Registry.CurrentUser.OpenSubKey("Software\\ZalviDor", true);
										int intValue = 0;
										if(null != subKey)
											intValue = (int)subKey.GetValue("SuppressClosePreview", (int)0);
										if(intValue == 0)
											{
												// A Yes/No box with a "don't show again" check box.
												// When the user answers yes with the check box
												// visible and ticked, SuppressClosePreview is set to
												// 1 and later closes skip the prompt.
												GPMessageBox objMessageBox = new GPMessageBox(GPPreviewCode.Properties.GPStringResource.IDS_CLOSEAPP_DIALOG_TEXT, GPPreviewCode.Properties.GPStringResource.IDS_CLOSEAPP_DIALOG_CAPTION, GPMessageBoxButton.YesNo, true, GPMessageBoxImage.Question);
												objMessageBox.Owner = this;
												objMessageBox.ShowDialog();
												// Any answer other than OK cancels the close, so the
												// window stays open and closeApp stays false.
												if(objMessageBox.IsOK)
													{
														if(objMessageBox.gridCheckBox.Visibility == Visibility.Visible)
															{
																// The key is created only at this point, for a
																// first-time user who ticks the check box.
																if(subKey == null)
																	subKey = Registry.CurrentUser.CreateSubKey("Software\\ZalviDor", RegistryKeyPermissionCheck.ReadWriteSubTree);
																if(objMessageBox.chkShowBox.IsChecked == true)
																	subKey.SetValue("SuppressClosePreview", 1, RegistryValueKind.DWord);
															}
														closeApp = true;
													}
												else
													e.Cancel = true;
											}
										else
											closeApp = true;
									}
								finally
									{
										// The key is released in every case, including when the
										// message box throws.
										if(subKey != null)
											subKey.Dispose();
									}
								//
								GPResult.FAILED(gpr = DeleteTempPDFFile());
								// The temporary PDF is removed before this test, so even a
								// cancelled close deletes it.
								if(closeApp == true)
									{
										// The interrupted job is reported before the process is
										// killed outright; Kill ends the process without a normal
										// application shutdown, so the report has to be sent here.
										App.GPReportError = ReportUserInterruptedJobDetails();
										System.Diagnostics.Process.GetCurrentProcess().Dispose();
										System.Diagnostics.Process.GetCurrentProcess().Kill();
									}
							}
					}
				catch(Exception ex)
					{	
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "OnGPPreviewWindowClosing(...) :-" + ex.ToString();
					}
				finally
					{
						// Runs on every path, so the value published is gpr, which holds the
						// DeleteTempPDFFile result or the exception, and not the report result set
						// just above.
						App.GPReportError = gpr;
					}
			}
		/// <summary>
		/// FUNCTION    :   DeleteTempPDFFile
		/// DESCRIPTION :   Function to delete the Temp PDF File.
		/// INPUTS      :   None.		
		/// </summary>
		private GPResult DeleteTempPDFFile()
			{
				//NOTE: No logging statements in this function as App#ReportError should NOT be potentially overwritten in the Caller.
				GPResult gpr = new GPResult();

				try
					{
						try
							{
								// File.Exists returns false for an empty or missing path, so
								// before any PDF has been started this method does nothing.
								if(File.Exists(_strTempPDFFilePath))
									File.Delete(_strTempPDFFilePath);
							}
						catch(Exception ex)
							{
								gpr.ErrorCode = GPResult.E_FAIL;
								gpr.ErrorMessage = "Temporary PDF File could not be deleted - " + _strTempPDFFilePath + ex.ToString();
							}
						gpr.ErrorCode = GPResult.S_OK;
					}
				catch(Exception ex)
					{	
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = ex.ToString();
					}
				return gpr;
			}
		/// <summary>
		/// FUNCTION    :   ReportUserInterruptedJobDetails
		/// DESCRIPTION :   Function to send User Interrupted GP job Details for Reporting.
		/// INPUTS      :   None.		
		/// </summary>
		internal GPResult ReportUserInterruptedJobDetails()
			{
				// Ends as S_FALSE when nothing is reported: optional saving is off, the document
				// has no pages, or no target printer is known.
				GPResult gpr = new GPResult();

				try
					{
						GPConfigXMLReader gpConfigReader = null;
						if(false == GPResult.FAILED(gpr = GPConfigXMLReader.CreateInstance(out gpConfigReader)))
							{
								// Both skip cases below end here without reading DEVMODE data or
								// sending anything.
								if(false == gpConfigReader.IsOptionalSaving)
									{
										gpr.ErrorCode = GPResult.S_FALSE;
									}
								else if(0 >= _gpXPSDocument.TotalNumberOfPages)
									{
										// A document with zero pages leaves nothing to count as
										// saved, so nothing is reported.
										gpr.ErrorCode = GPResult.S_FALSE;
									}
								else
									{
										// Defaults that are reported when the DEVMODE data is
										// missing parts: one copy, simplex, no collation,
										// monochrome, 1-up, paper size code 1.
										string strTargetPrinterUniqueName = string.Empty;
										UInt32 nTargetPrinterCopies = 1;

										//Set Default Values
										TARGETPRINTERJOBINFO jobInfo;
										jobInfo.strApplicationDesc = _strApplicationDesc;
										jobInfo.strApplicationName = _strApplicationName;

										jobInfo.PrinterJobInfo.bColorJob = false;
										jobInfo.PrinterJobInfo.bDuplex = false;
										jobInfo.PrinterJobInfo.unNUp = 1;
										jobInfo.PrinterJobInfo.unPaperSize = 1;
										jobInfo.PrinterJobInfo.bCollate = false;
										jobInfo.unColorSidesPrinted = 0;
										jobInfo.unBWSidesPrinted = 0;
										jobInfo.unColorSidesSaved = 0;
										jobInfo.undwBWSidesSaved = 0;
										jobInfo.PrinterJobInfo.unCopies = 1;

										bool bColorJob = false;
										try
											{
												// The dictionary indexer throws when the key is
												// absent. The empty catch below swallows that,
												// strTargetPrinterUniqueName stays empty, and the
												// method returns S_FALSE.
												GPDevmode gpDevmodeData = _propertyBag["GP DEVMODE PROPERTY"] as GPDevmode;
												if(gpDevmodeData != null)
													{
														// A copy count of 0 is reported as 1.
														nTargetPrinterCopies = gpDevmodeData.Devmode.PrintSettings.BasicSettings.usCopies;
														if(0 >= nTargetPrinterCopies)
															nTargetPrinterCopies = 1;
														// Collation is reported only for the collated and
														// force-collated settings.
														jobInfo.PrinterJobInfo.unCopies = nTargetPrinterCopies;
														//
														if(gpDevmodeData.Devmode.PrintSettings.BasicSettings.eCollate == GPDevmode.ECollate.eCollated ||
															gpDevmodeData.Devmode.PrintSettings.BasicSettings.eCollate == GPDevmode.ECollate.eForceCollated)
															jobInfo.PrinterJobInfo.bCollate = true;
														//
														if(GPResult.FAILED(gpr = GPPrinterCapReader.IsPrinterColorSupported(gpDevmodeData.Devmode.PrintSettings.strPrnUniqueName, out bColorJob)))
															{
																// A failed capability read is only logged; bColorJob
																// then keeps its false default and the job is
																// reported as monochrome.
																GPResult.LogError("Failed to Read target printer's Capability.");
															}
														jobInfo.PrinterJobInfo.bColorJob = bColorJob;
														//
														bool bTargetPrinterSupportsDuplex = false;
														// When the configured preview color state is
														// eNoColorSupport, the job counts as monochrome even
														// on a color-capable printer.
														if(bColorJob == true && gpConfigReader.PreviewColorState == EPreviewColorState.eNoColorSupport)
															{
																jobInfo.PrinterJobInfo.bColorJob = false;
															}
														else
															{
																jobInfo.PrinterJobInfo.bColorJob = bColorJob;
															}
														// Duplex is reported only when three things hold:
														// the DEVMODE asks for automatic duplex, it asks for
														// it only where the printer supports it, and the
														// capability read says the printer does.
														if(GPResult.FAILED(gpr = GPPrinterCapReader.IsPrinterDuplexSupported(gpDevmodeData.Devmode.PrintSettings.strPrnUniqueName, out bTargetPrinterSupportsDuplex)))
															{
																GPResult.LogError("Failed to Read target printer's Capability.");
															}
														if(gpDevmodeData.Devmode.Features.Duplex.eDuplexState == GPDevmode.EDuplexState.eDuplexAuto && gpDevmodeData.Devmode.Features.Duplex.bIfPrnSupports == true)
															{
																if(bTargetPrinterSupportsDuplex == true)
																	jobInfo.PrinterJobInfo.bDuplex = true;
															}
														// The N-up enum value and the media size code are
														// reported as they are.
														jobInfo.PrinterJobInfo.unNUp = (uint)gpDevmodeData.Devmode.Features.NUp.eNUp;
														jobInfo.PrinterJobInfo.unPaperSize = gpDevmodeData.Devmode.PrintSettings.BasicSettings.usMediaSize;
														//
														strTargetPrinterUniqueName = gpDevmodeData.Devmode.PrintSettings.strPrnUniqueName;
													}
											}//End try.
										catch(Exception) {}
										// An empty printer name, whether from missing DEVMODE data
										// or from the swallowed exception, means no report is
										// sent.
										if(string.IsNullOrEmpty(strTargetPrinterUniqueName))
											{
												gpr.ErrorCode = GPResult.S_FALSE;//No Target Printer is set.
											}
										else
											{
												// Nothing was printed, so every page counts as saved
												// in one color class. For example, a 10-page color
												// job reports 10 color sides saved and 0
												// black-and-white sides.
												if(jobInfo.PrinterJobInfo.bColorJob == true)
													{
														jobInfo.unColorSidesSaved = _gpXPSDocument.TotalNumberOfPages; //ALL pages will be spooled as WC pages as no print is done.
													}
												else
													{
														jobInfo.undwBWSidesSaved = _gpXPSDocument.TotalNumberOfPages; //ALL pages will be spooled as BW pages as no print is done.
													}
												jobInfo.strDocumentName = _strJobDocumentName;
												jobInfo.PrinterJobInfo.strPrnUniqueName = strTargetPrinterUniqueName;
												// Reported as eGPJob, with the spooler's submission
												// time, or the construction time when no job info
												// was found.
												gpr = GPReport.SendGPReport(jobInfo, EJobType.eGPJob, _dtJobSubmittedTime);
											}
									}
							}
					}
				catch(Exception ex)
					{	
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "ReportUserInterruptedJobDetails(...) :- " + ex.ToString();
					}
				return gpr;
			}
		#region Preview
		/// <summary>
		/// FUNCTION    :   CreatePreviewUI
		/// DESCRIPTION :   Function to create Preview UI.
		/// INPUTS      :   None.
		///                 
		/// </summary>
		private GPResult CreatePreviewUI()
			{
				// Loads the presentation control named in the filter XML and wires its buttons to
				// this window. Process calls it before the XPS document and the pipeline are
				// created, because both of them need _igpPresentation.
				GPResult gpr = new GPResult();
				
				try
					{
						string strAssembly = string.Empty;
						string strUIControl = string.Empty;
						// The filter XML supplies an assembly path and a full type name for the UI
						// control.
						if(false == GPResult.FAILED(gpr = _gpFilterXMLReader.GetUIFrameworkDetails(out strAssembly, out strUIControl)))
							{
								// LoadFile loads the assembly by path. CreateInstance returns null
								// for an unknown type, and the "as" cast also gives null when the
								// type does not implement IGPPresentation; both cases end in
								// E_FAIL.
								System.Reflection.Assembly assembly = System.Reflection.Assembly.LoadFile(strAssembly);
								_igpPresentation = assembly.CreateInstance(strUIControl) as IGPPresentation;
								if(null == _igpPresentation)
									{
										gpr.ErrorCode = GPResult.E_FAIL;
										gpr.ErrorMessage = "Invalid IGPPresentation interface";
									}
								else
									{
										UserControl gpUIControl = null;
										// The user control is created with the UI communicator and
										// then placed in MainUIGrid. Each button of the
										// presentation is wired to its handler only after the
										// control was obtained.
										if(false == GPResult.FAILED(gpr = _igpPresentation.GetMainUserControl(_gpUICommunicator, out gpUIControl)))
											{
												MainUIGrid.Children.Add(gpUIControl);
												_igpPresentation.PrintButton.Click += new RoutedEventHandler(PrintButton_Click);
												_igpPresentation.HelpComboBox.SelectionChanged += new SelectionChangedEventHandler(HelpComboBox_SelectionChanged);
												_igpPresentation.SaveAsPDF.Click += new RoutedEventHandler(OnPDFButton_Click);
												_igpPresentation.ShowReport.Click += new RoutedEventHandler(ShowReport_Click);
												_igpPresentation.PrinterProperties.Click += new RoutedEventHandler(PrinterProperties_Click);
												_igpPresentation.PrintAll.Click += new RoutedEventHandler(PrintAll_Click);												
												//
												if(false == GPResult.FAILED(gpr = _igpPresentation.GetPDFProgressDialog(out _igpPDFDialog)))
													{
														_igpPDFDialog.SavePDF.Click += new RoutedEventHandler(SavePDF_Click);
														_igpPDFDialog.MailPDF.Click += new RoutedEventHandler(MailPDF_Click);
														_igpPDFDialog.CancelPDF.Click += new RoutedEventHandler(CancelPDF_Click);
													}
											}
									}
							}
					}
				catch(Exception ex)
					{	
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "CreatePreviewUI(...) :- " + ex.ToString();
					}
				return gpr;
			}
		private void HelpComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
			{
				GPResult gpr = new GPResult(string.Empty, GPResult.S_OK);

				try
					{
						ComboBox objCombo = sender as ComboBox;
						if(objCombo != null)
							{
								// Index 0 opens help, 1 the welcome screen, 2 the About view. The
								// selection is then reset to -1 so that picking the same item
								// again raises the event; the SelectionChanged event raised by
								// that reset matches no case.
								switch (objCombo.SelectedIndex)
									{
										case 0 :
													if(GPResult.FAILED(gpr = HelpItem()))
														break;
													break;
										case 1 :
													if(GPResult.FAILED(gpr = WelcomeScreen()))
														break;
													break;
										case 2 :
													GPResult.FAILED(gpr = AboutItem());
													break;
									}
								//Reset Selection. Must for handling the next operation
								objCombo.SelectedIndex = -1;
							}
					}
				catch(Exception ex)
					{	
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "HelpComboBox_SelectionChanged(...) :- " + ex.ToString();
					}
			}
		/// <summary>
		/// Formats the help URL resource through GPInfo and opens the result with the shell, so the
		/// registered handler for that URL opens it.
		/// </summary>
		private static GPResult HelpItem()
			{							
				GPResult gpr = new GPResult();
				try
					{
						string strHelpURL = string.Empty;

						//Get Help URL.
	                    string helpURL = GPPreviewCode.Properties.GPStringResource.IDS_HELP_URL_OBREFEN;
						if(false == GPResult.FAILED(gpr = GPInfo.GetFormattedGPURL(helpURL, out strHelpURL)))
							{
								System.Diagnostics.Process.Start(strHelpURL);
							}
					}
				catch(Exception ex)
					{	
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "menuItemHelp_Click(...) :- " + ex.Message;
					}
				return gpr;
			}
		/// <summary>
		/// Delegates to SDLGCommunicator and publishes its result through App.GPReportError.
		/// </summary>
		private static GPResult WelcomeScreen()
			{
                GPResult gpr = new GPResult();
				try 
					{			
                        gpr = SDLGCommunicator.InvokeWelcomeScreen();
					}//try
				catch(Exception ex)
					{	
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "WelcomeScreen(...) :- " + ex.ToString();
					}
				finally
					{
						App.GPReportError = gpr;
					}
                return gpr;
			}
		/// <summary>
		/// The launch result is only passed to GPResult.FAILED, so this method returns S_OK unless
		/// it throws itself.
		/// </summary>
		private static GPResult AboutItem()
			{
				GPResult gpr = new GPResult(string.Empty, GPResult.S_OK);
				try 
					{			
						GPResult.FAILED(LaunchCAWithAboutTab());
					}//try
				catch(Exception ex)
					{	
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "AboutItem_Click(...) :- " + ex.ToString();
					}
				finally
					{
						App.GPReportError = gpr;
					}
				return gpr;
			}
		/// <summary>
		/// Looks for the configuration executable in the folder of the executing assembly and
		/// starts it with a fixed argument. When it is missing, or when starting it throws, the
		/// problem is only logged and the default GPResult is returned.
		/// </summary>
		private static GPResult LaunchCAWithAboutTab()
			{
				GPResult gpr = new GPResult();
				try
					{
						string strConfigAppPath = string.Format(CultureInfo.InvariantCulture,
                                                @"{0}\{1}", 
                                                System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),
                                                "gpcnfg01.exe");
						// GetFullPath normalizes the combined path before the existence check.
						strConfigAppPath = System.IO.Path.GetFullPath(strConfigAppPath);
						if(true == System.IO.File.Exists(strConfigAppPath))
							{
								System.Diagnostics.Process.Start(strConfigAppPath, "@101");
                                gpr.ErrorCode = GPResult.S_OK;
                            }
						else
							{
							    GPResult.LogError("Config Application is missing in install path. - " + strConfigAppPath);
							};
                    }
				catch(Exception ex)
					{
						GPResult.LogException("LaunchCAWithAboutTab() : " + ex.ToString());
					};
				return gpr;
			}
		/// <summary>
		/// FUNCTION    :   ShowReport_Click
		/// DESCRIPTION :   Event handler for the Show Report button Click Event
		/// INPUTS      :   sender  - standard .NET event handler.
		///                 e       - standard .NET event handler.
		/// </summary>
		private void ShowReport_Click(object sender, RoutedEventArgs e)
			{
				// The report executable is found through SysInfo.ResolvePath; an empty result is
				// recorded as E_FAIL instead of being started.
				GPResult gpr = new GPResult();
				try
					{
						string strReportAppPath = SysInfo.ResolvePath("gprpdg01.exe");
						if(string.IsNullOrEmpty(strReportAppPath))
							{
								gpr.ErrorCode = GPResult.E_FAIL;
								gpr.ErrorMessage = "Report Application missing.";
							}
						else
							{
								System.Diagnostics.Process.Start(strReportAppPath);
								gpr.ErrorCode = GPResult.S_OK;
							}
					}
				catch(Exception ex)
					{	
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "ShowReport_Click(...) :- " + ex.ToString();
					}
				finally
					{
						App.GPReportError = gpr;
					}
			}
		/// <summary>
		/// FUNCTION    :   PrinterProperties_Click
		/// DESCRIPTION :   Event handler for the Printer Properties button Click Event
		/// INPUTS      :   sender  - standard .NET event handler.
		///                 e       - standard .NET event handler.
		/// </summary>
		private void PrinterProperties_Click(object sender, RoutedEventArgs e)
			{
				// Checks that the selected target printer is still known before opening the
				// properties dialog owned by this window.
				GPResult gpr = new GPResult();
				try
					{
						if(_gpPrinterProperties == null)
							{
								gpr.ErrorCode = GPResult.E_FAIL;
								gpr.ErrorMessage = "Invalid Printer Properties.";
							}
						else
							{
								SolviTec.PrinterInfo gpProvider = new SolviTec.PrinterInfo();
								gpProvider.strPUN = _igpPresentation.SelectedTargetPrinterInfo.strPrinterUniqueName;
								// Failures other than E_ELEMENTNOTFOUND are published as they are.
								// For a printer missing from the database, the selection is
								// cleared and the user is told; that case counts as S_OK because
								// it has been handled.
								if(GPResult.FAILED(gpr = TPILRW.GetPrinterInfo(gpProvider)))
									{
										if(gpr.ErrorCode == GPResult.E_ELEMENTNOTFOUND)
											{
												_igpPresentation.SetTargetPrinter(null);
												MessageBox.Show(this, GPPreviewCode.Properties.GPStringResource.IDS_ERR_SELECTED_TARGET_MSG1, GPPreviewCode.Properties.GPStringResource.IDS_GPPREVIEW);
												gpr.ErrorCode = GPResult.S_OK;
											}
									}
								else if(false == GPResult.FAILED(gpr = _gpPrinterProperties.SetPrinterInfo(_igpPresentation.SelectedTargetPrinterInfo)))
									{
										gpr = _gpPrinterProperties.Show(this);
									}
							}
					}
				catch(Exception ex)
					{	
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "PrinterProperties_Click(...) :- " + ex.ToString();
					}
				finally
					{
						App.GPReportError = gpr;
					}
			}
		/// <summary>
		/// FUNCTION    :   PrintButton_Click
		/// DESCRIPTION :   Event handler for Window#Click Event
		/// INPUTS      :   sender  - standard .NET event handler.
		///                 e       - standard .NET event handler.
		/// </summary>
    		private void PrintButton_Click(object sender, RoutedEventArgs e)
    			{
    				// Prints only the selected pages (bIsPrintAll is false) on the presentation's
    				// current target printer.
    				GPResult gpr = new GPResult();
    				try
    					{
						gpr = PrintJob(_gpXPSDocument.XPSDocument, _igpPresentation.SelectedTargetPrinterInfo, false, false);
    					}
    				catch(Exception ex)
    					{	
    						gpr.ErrorCode = GPResult.E_EXCEPTION;
    						gpr.ErrorMessage = "PrintButton_Click(...) :- " + ex.ToString();
    					}
    				finally
    					{
    						// E_ELEMENTNOTFOUND means PrintJob found no printer and left the
    						// window open, so nothing is published and the application keeps
    						// running. Any other result is published, and a success shuts the
    						// application down.
    						if(GPResult.E_ELEMENTNOTFOUND != gpr.ErrorCode)
    							{
    								App.GPReportError = gpr;
    								if(GPResult.SUCCEEDED(gpr))
    									{
    										Application.Current.Shutdown();
    									}
    							}
    					}
    			}

    		/// <summary>
    		/// FUNCTION    :   PrintAllButton_Click
    		/// DESCRIPTION :   Event handler for Window#Click Event
    		/// INPUTS      :   sender  - standard .NET event handler.
    		///                 e       - standard .NET event handler.
    		/// </summary>
    		private void PrintAll_Click(object sender, RoutedEventArgs e)
    			{
    				// Same flow as PrintButton_Click, but passes bIsPrintAll = true, which makes
    				// PrintJob use the default print filter for the whole document.
    				GPResult gpr = new GPResult();
    				try
    					{
						gpr = PrintJob(_gpXPSDocument.XPSDocument, _igpPresentation.SelectedTargetPrinterInfo, true, false);
    					}
    				catch(Exception ex)
    					{	
    						gpr.ErrorCode = GPResult.E_EXCEPTION;
    						gpr.ErrorMessage = "PrintAll_Click(...) :- " + ex.ToString();
    					}
    				finally
    					{
    						if(GPResult.E_ELEMENTNOTFOUND != gpr.ErrorCode)
    							{
    								App.GPReportError = gpr;
    								if(GPResult.SUCCEEDED(gpr))
    									{
    										Application.Current.Shutdown();
    									}
    							}
    					}
    			}

		/// <summary>
		/// FUNCTION    :   CreateFilterPipeline
		/// DESCRIPTION :   Function to create the Filter Pipeline.
		/// INPUTS      :   None.		
		/// </summary>
		private GPResult CreateFilterPipeline()
			{
				// Builds the chain source → configured action filters → sink, linked by GPCustomQ
				// queues. Each stage writes to a new queue, and the next stage reads from it. With
				// two action filters A and B the links are source→Q1→A→Q2→B→Q3→sink, giving three
				// queues and four filter entries.
				GPResult gpr = new GPResult();

				try
					{
						//First Create the Filters & they will be stored in a List.
						_filtersList = new List<GPFilterData>();
						//Collate all UI Elements.
						_filterControls = new List<GPUIElement>();
						//Custom Q List.
						_customQList = new List<IGPCustomQ>();
						//
						IGPQueueReader igpReader = null;
						IGPQueueWriter igpWriter = null;

						// The first queue takes the source filter's output. Its reader is kept in
						// igpReader as the input of whatever stage comes next.
						GPCustomQ customQ = new GPCustomQ();
						//CustomQ - 2: Holding a reference to it in order to call CloseHandle when Source+Filter threads are done.
						if(!(GPResult.FAILED(customQ.Create())))
							{
								_customQList.Add(customQ);
								igpReader = customQ.QueueReader;
								igpWriter = customQ.QueueWriter;
								//
								GPFilterData objFilterData= new GPFilterData();
								GPPipelineCommunicator gpPipelineCommunicator = new GPPipelineCommunicator();
								// The source communicator gets no reader and no configuration
								// node, because the source has no upstream stage.
								if(false == GPResult.FAILED(gpr = gpPipelineCommunicator.Init(this, _gpUICommunicator, null, igpWriter, null)))
									{
										objFilterData.igpPipelineCommunicator = gpPipelineCommunicator;
										GPPipelineSource sourceFilter = new GPPipelineSource();
										objFilterData.igpFilter = sourceFilter;
										//
										if(false == GPResult.FAILED(gpr = objFilterData.igpFilter.InititalizeFilter(gpPipelineCommunicator)))
											{
												List<GPUIElement> uiElements = null;
												// A successful call that returns a null list is
												// E_FAIL. E_NOTIMPL means the filter has no UI and
												// becomes S_FALSE so the build goes on. Any other
												// failure jumps to _STOP without adding the source.
												if(GPResult.SUCCEEDED(gpr = objFilterData.igpFilter.PopulateUIElements(out uiElements)))
													{
														if(null == uiElements)
															{
																gpr.ErrorCode = GPResult.E_FAIL;
																gpr.ErrorMessage = "Invalid UI Element List";
																goto _STOP;
															}
														//Collate all UI Elements.
														_filterControls.AddRange(uiElements);
													}
												else
													{
														if(GPResult.E_NOTIMPL != gpr.ErrorCode)
															goto _STOP;
														gpr.ErrorCode = GPResult.S_FALSE;
													}
												//Set UI Interface Filter.
												if(false == GPResult.FAILED(gpr = sourceFilter.SetUIInterface(_igpPresentation)))//So Req :- immediately used to disable the UI En/Dis, when a temp Pg is set.
													{
														//
														_filtersList.Add(objFilterData);
														// Rewinds the reader's cursor so the loop below
														// visits each configured action filter from the
														// first one.
														_gpFilterXMLReader.ResetActionFilters();
														string strAssembly = string.Empty;
														string strClassType = string.Empty;
														// Any failure inside the loop breaks out with a
														// failed gpr, and the sink is then not created.
														while(_gpFilterXMLReader.NextActionFilter() == true)
															{
																objFilterData.Empty();
																strAssembly = string.Empty;
																strClassType = string.Empty;
																if(GPResult.FAILED(gpr = _gpFilterXMLReader.GetActionFilterDetails(
																	out strAssembly,
																	out strClassType)))
																	{
																		break;
																	}
																// Each action filter is loaded by assembly path and
																// type name; a type that is missing or does not
																// implement IGPPipelineFilter ends the loop with
																// E_FAIL.
																System.Reflection.Assembly assembly = System.Reflection.Assembly.LoadFile(strAssembly);
																objFilterData.igpFilter = assembly.CreateInstance(strClassType) as IGPPipelineFilter;
																if(null == objFilterData.igpFilter)
																	{
																		gpr.ErrorCode = GPResult.E_FAIL;
																		gpr.ErrorMessage = "Filter class type is not available";
																		break;
																	}
																//
																XmlNode nodeConfigData = null;
																// The configuration node from the filter XML is
																// later given to this filter's communicator.
																if(GPResult.FAILED(gpr = _gpFilterXMLReader.GetActionFilterDependency(out nodeConfigData)))
																	{
																		break;
																	}
																// A new queue per action filter. Its writer is this
																// filter's output, while igpReader still holds the
																// previous queue's reader as the input.
																customQ = null;
																customQ = new GPCustomQ();
																//CustomQ - 2 (3): Holding a reference to it in order to call CloseHandle when Source+Filter threads are done.
																if(GPResult.FAILED(customQ.Create()))
																	{
																		break;
																	}
																_customQList.Add(customQ);
																igpWriter = customQ.QueueWriter;

																gpPipelineCommunicator = null;
																gpPipelineCommunicator = new GPPipelineCommunicator();
																if(GPResult.FAILED(gpr = gpPipelineCommunicator.Init(this, _gpUICommunicator, igpReader, igpWriter, nodeConfigData)))
																	{
																		break;
																	}
																// After Init has used the old reader, igpReader
																// moves on to this filter's queue for the next
																// stage.
																igpReader = customQ.QueueReader;
																objFilterData.igpPipelineCommunicator = gpPipelineCommunicator;
																
																if(GPResult.FAILED(gpr = objFilterData.igpFilter.InititalizeFilter(gpPipelineCommunicator)))
																	{
																		break;
																	}
																// UI elements are handled as for the source: null
																// list fails, E_NOTIMPL is turned into S_FALSE,
																// other failures stop the loop.
																uiElements = null;//Reset existing reference
																if(GPResult.SUCCEEDED(gpr = objFilterData.igpFilter.PopulateUIElements(out uiElements)))
																	{
																		if(null == uiElements)
																			{
																				gpr.ErrorCode = GPResult.E_FAIL;
																				gpr.ErrorMessage = "Invalid UI Element List";
																				break;
																			}
																		//Collate all UI Elements.
																		_filterControls.AddRange(uiElements);
																	}
																else
																	{
																		if(GPResult.E_NOTIMPL != gpr.ErrorCode)
																			break;
																		gpr.ErrorCode = GPResult.S_FALSE;
																	}
																// The filter is added only after it has been
																// initialized and its UI is known.
																_filtersList.Add(objFilterData);
															}//for
														//
														if(false == GPResult.FAILED(gpr))
															{
																// The sink reads the last queue and gets no writer,
																// because nothing comes after it.
																objFilterData.Empty();
																//CustomQ - 2 (4)
																gpPipelineCommunicator = null;
																//CustomQ - 2 (5)
																gpPipelineCommunicator = new GPPipelineCommunicator();
																if(false == GPResult.FAILED(gpr = gpPipelineCommunicator.Init(this, _gpUICommunicator, igpReader, null, null)))
																	{
																		objFilterData.igpPipelineCommunicator = gpPipelineCommunicator;
																		// The sink is the last filter added, so its position
																		// in _filtersList is after every action filter.
																		GPPipelineSink sinkFilter = new GPPipelineSink();
																		objFilterData.igpFilter = sinkFilter;
																		if(false == GPResult.FAILED(gpr = objFilterData.igpFilter.InititalizeFilter(gpPipelineCommunicator)))
																			{
																				uiElements = null;//Reset existing reference
																				if(GPResult.SUCCEEDED(gpr = objFilterData.igpFilter.PopulateUIElements(out uiElements)))
																					{
																						if(null == uiElements)
																							{
																								gpr.ErrorCode = GPResult.E_FAIL;
																								gpr.ErrorMessage = "Invalid UI Element List";
																								goto _STOP;
																							}
																						//Collate all UI Elements.
																						_filterControls.AddRange(uiElements);
																					}
																				else
																					{
																						if(GPResult.E_NOTIMPL != gpr.ErrorCode)
																							goto _STOP;
																						gpr.ErrorCode = GPResult.S_FALSE;
																					}
																				// The sink gets the UI interface, and then every
																				// collected filter control goes to the presentation
																				// in one AddFilterCustomControls call; S_OK is set
																				// only when both succeed.
																				_filtersList.Add(objFilterData);
																				if(false == GPResult.FAILED(gpr = sinkFilter.SetUIInterface(_igpPresentation)))
																					{
																						if(false == GPResult.FAILED(gpr = _igpPresentation.AddFilterCustomControls(_filterControls)))
																							{
																								gpr.ErrorCode = GPResult.S_OK;
																							}
																					}
																			}//Initialize
																	}//Communicator
															}//GPResult
													}//SetUIInterface
											}//Initialize
									}//Communicator
							}//CustomQ
					}//try
				catch(Exception ex)
					{	
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "CreateFilterPipeline(...) :- " + ex.ToString();
					}
			// Reached after a normal finish, after a goto from a UI-element check, and after an
			// exception; gpr holds the last result in each case.
			_STOP:
				return gpr;
			}
		/// <summary>
		/// FUNCTION    :   StartPipeline
		/// DESCRIPTION :   Function to start the data flow in the pipeline.
		/// INPUTS      :   None.		
		/// </summary>
		private GPResult StartPipeline()
			{
				// Must run after CreateFilterPipeline, because it sizes the thread array from
				// _filtersList. An empty list starts no threads and returns S_OK.
				GPResult gpr = new GPResult();

				try
					{
						_filterThreads = new Thread[_filtersList.Count];

						for(int i = 0; i < _filtersList.Count; i++)
							{
								// Each thread is named after its filter, runs as an STA background
								// thread so it does not keep the process alive, and receives its
								// GPFilterData entry as the start parameter.
								_filterThreads[i] = new Thread(new ParameterizedThreadStart(StartOperation));
								_filterThreads[i].Name = _filtersList[i].igpFilter.ToString();
								_filterThreads[i].IsBackground = true;
								_filterThreads[i].SetApartmentState(ApartmentState.STA);
								_filterThreads[i].Start(_filtersList[i]);
							}
						gpr.ErrorCode = GPResult.S_OK;
					}
				catch(Exception ex)
					{	
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "StartPipeline(...) :- " + ex.ToString();
					}
				return gpr;
			}
		#endregion Preview
		#region SaveAsPDF
		/// <summary>
		/// FUNCTION   : CancelPDF_Click
		/// DESCRIPTION: Button Click Event Handler for PDF Cancel button.
		/// INPUT      :
		/// RETURN     :
		/// </summary>		
		private void CancelPDF_Click(object sender, RoutedEventArgs e)
			{
				// The order matters: the dialog closes, the temporary file is deleted, the cancel
				// flag is raised, and only then is the helper cancelled. When the worker returns
				// it sees the flag and skips moving the file.
				GPResult gpr = new GPResult();
				
				try
					{
						//Close the PDF Dialog.
						GPResult.FAILED(gpr = _igpPDFDialog.CloseDialog());
						//Any Helper Thread will check this and ensure NO add'l zombie file is created.
						GPResult.FAILED(gpr = DeleteTempPDFFile());
						// Without a helper, no save has been started, so the result is E_FAIL and
						// the flag stays unchanged.
						if(null == _gpPDFHelper)
							{
								gpr.ErrorCode = GPResult.E_FAIL;
								gpr.ErrorMessage = "Invalid PDF Helper";
							}
						else
							{
								_bPDFCreationCancelled = true;
								gpr = _gpPDFHelper.Cancel();
							}
					}
				catch(Exception ex)
					{	
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "CancelPDF_Click(...) :- " + ex.ToString();
					}
				finally
					{
						App.GPReportError = gpr;
					}
			}
		/// <summary>
		/// FUNCTION   : OnPDFButton_Click
		/// DESCRIPTION: Button Click Event Handler for Save As PDF button.
		/// INPUT      :
		/// RETURN     :
		/// </summary>
		private void OnPDFButton_Click(object sender, RoutedEventArgs e)
			{
				// Chooses the temporary and final PDF paths, starts SaveAsPDF on a worker thread,
				// and then shows the modal progress dialog.
				GPResult gpr = new GPResult();
				
				try
					{
						// The folder lies under the temporary path. CreateDirectory does nothing
						// when it already exists.
						string strGPPdfFolderPath = SysInfo.GetTempPathSH() + @"ZalviDor\PDF";
						Directory.CreateDirectory(strGPPdfFolderPath);
						// A timestamp name with ten-thousandths of a second: at 14:05:09.1234567
						// it is "GPPDF-1405091234.pdf".
						string strFileName = string.Format(CultureInfo.InvariantCulture,
															"{0}{1:HHmmssffff}{2}",
															"GPPDF-",
															DateTime.Now,
															".pdf");
						//Try to create a similar named PDF File.
						string strDocumentName = _strJobDocumentName;
						// The final name is built from the job document name: the last dot-suffix
						// of up to five characters is removed, the rest is URL-decoded, unusable
						// characters are replaced, and ".pdf" is added.
						if(string.IsNullOrEmpty(strDocumentName) == false)
							{
								//Lookup for a LastIndex of ".", if exists assume .<ext> and Remove <ext>
								int nLastIndexOffset = strDocumentName.LastIndexOf('.');
								string strExtWithoutDot = string.Empty;
								if(-1 != nLastIndexOffset)
									{
										strExtWithoutDot = strDocumentName.Substring(nLastIndexOffset);
									}
								if((false == string.IsNullOrEmpty(strExtWithoutDot) && (5 >= strExtWithoutDot.Length)))
									{
										strDocumentName = strDocumentName.Remove(strDocumentName.Length - strExtWithoutDot.Length);
									}
								// UrlDecode turns "%20" and '+' into spaces before invalid
								// characters are replaced.
								strDocumentName = HttpUtility.UrlDecode(strDocumentName);
								//
								ReplaceInvalidPathCharacters(ref strDocumentName, '_');//Replace UI invalid chars to "_"
								//Add .pdf
								strDocumentName += ".pdf";
							}
						else
							{
								// With no job name, the final name equals the temporary name, so
								// the worker does not move the file.
								strDocumentName = strFileName;
							}						
						//
						_strTempPDFFilePath = string.Format(CultureInfo.InvariantCulture,
															"{0}\\{1}",
															strGPPdfFolderPath,
															strFileName);
						// Only the final path is built with Path.Combine; the temporary path is
						// formatted by hand.
						string strPDFFilePath = System.IO.Path.Combine(strGPPdfFolderPath, strDocumentName);
						// Long paths are cut to MAX_PATH - 4 characters and ".pdf" is added, so
						// the result is exactly GPConstants.MAX_PATH characters long.
						if(GPConstants.MAX_PATH < _strTempPDFFilePath.Length)
							{
								_strTempPDFFilePath = _strTempPDFFilePath.Remove(GPConstants.MAX_PATH - 4);//Adding a ".PDF" for it to be probably a valid path.
								_strTempPDFFilePath += ".pdf";
							}
						// Clears a cancel left over from an earlier save, so a new save in the
						// same session can finish.
						_bPDFCreationCancelled = false; //For multiple XXX.pdf file creation.
						GPPrinterInfo gpPrinterInfo = _igpPresentation.SelectedTargetPrinterInfo;
						//
						var saveAsPDFThread = new Thread(() => 
																SaveAsPDF(	_gpXPSDocument.XPSDocument, 
																			strPDFFilePath, ref _strTempPDFFilePath, false));
						//																
						saveAsPDFThread.IsBackground = true;
						// The lambda passes the _strTempPDFFilePath field by ref, so the worker
						// switches it to the final path after the move. The thread starts before
						// the modal dialog, so writing goes on while ShowProgress blocks this
						// handler.
						saveAsPDFThread.SetApartmentState(ApartmentState.STA);
						saveAsPDFThread.Start();

						//Show the Modal Progress Dialog.
						if(false == GPResult.FAILED(gpr = _igpPDFDialog.ShowProgress(this)))
							{
								gpr.ErrorCode = GPResult.S_OK;
							}
					}
				catch(Exception ex)
					{	
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "SaveAsPDFButton_Click(...) :- " + ex.ToString();
					}
				finally
					{
						App.GPReportError = gpr;
					}
			}
		/// <summary>
		/// Runs on its own thread. It attaches the file that _strTempPDFFilePath names at that
		/// moment, opens the mail popup with a subject made of a resource text and the file name,
		/// and deletes that file once the popup returns.
		/// </summary>
		private void MailPDF()
			{
				GPResult gpr = new GPResult();
				
				try
					{
						GPMAPI gpMAPI = new GPMAPI();
						gpMAPI.AddAttachment(_strTempPDFFilePath);
						string strFileName = Path.GetFileName(_strTempPDFFilePath);
						gpMAPI.SendMailPopup(GPPreviewCode.Properties.GPStringResource.IDS_PDF_EMAILING + strFileName, string.Empty); 
						//Delete Temp PDF file
						GPResult.FAILED(gpr = DeleteTempPDFFile());
					}
				catch(Exception ex)
					{	
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "MailPDF(...) :- " + ex.ToString();
					}
			}
		/// <summary>
		/// FUNCTION    :   SaveAsPDF
		/// DESCRIPTION :   Function to Save As PDF.
		/// INPUTS      :   gpXPSDocument	- I	: 
		/// OUTPUT      :   None.
		/// RETURNS     :   GPResult
		/// NOTES       :   None
		/// </summary>
		internal GPResult SaveAsPDF(GPXPSPrintDocument gpXPSDocument, string strPDFFilePath, ref string strTempPDFFilePath, bool bIsPrintAll)
			{
				// Runs on the worker thread. It writes to the temporary path, and when the save
				// was not cancelled and the final path differs, it moves the file there and
				// updates the caller's path by ref.
				GPResult gpr = new GPResult();

				try
					{
						if(false == GPResult.FAILED(gpr = SaveAsPDF(gpXPSDocument, strTempPDFFilePath, bIsPrintAll)))
							{
								// After a cancel, the file stays at the temporary path, where
								// CancelPDF_Click has already tried to delete it.
								if(_bPDFCreationCancelled == true)
									{
										gpr.ErrorCode = GPResult.S_FALSE;
									}
								else if(strPDFFilePath != strTempPDFFilePath)
									{
										// For example, "...\PDF\GPPDF-1405091234.pdf" is moved to
										// "...\PDF\Report.pdf". File.Move throws when the target
										// already exists, which ends as E_EXCEPTION with the file
										// left under its temporary name.
										File.Move(strTempPDFFilePath, strPDFFilePath);
										strTempPDFFilePath = strPDFFilePath;
									}
							}
					}
				catch(Exception ex)
					{	
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "SaveAsPDF(.1.) :- " + ex.ToString();
					}
				return gpr;
			}
		/// <summary>
		/// FUNCTION    :   SaveAsPDF
		/// DESCRIPTION :   Function to Save As PDF.
		/// INPUTS      :   gpXPSDocument	- I	: 
		/// OUTPUT      :   None.
		/// RETURNS     :   GPResult
		/// NOTES       :   None
		/// </summary>
		internal GPResult SaveAsPDF(GPXPSPrintDocument gpXPSDocument, string strPDFFileName, bool bIsPrintAll)
			{
				// The whole save runs under _LockPDFCreation. It creates a fresh PDF helper, a
				// reader-writer over the document without a page selection, a communicator aimed
				// at the helper's print queue and a GPPDFPrintFilter, then prints the pages and
				// closes the helper with the page counts. Each step runs only when the one before
				// it succeeded.
				GPResult gpr = new GPResult();

				lock(_LockPDFCreation)
					{
						try
							{
								if(null == gpXPSDocument)
									{
										gpr.ErrorCode = GPResult.E_FAIL;
										gpr.ErrorMessage = "Invalid GP XPS document.";
										// The goto leaves the try and the lock, but the finally
										// below still runs first.
										goto _STOP;
									}
								_gpPDFHelper = new GPPDFHelper();
								// The completion handler is attached before Init, so it cannot
								// miss an event the helper raises later.
								_gpPDFHelper.SaveAsPDFCompleted += new GPPDFHelper.EventHandler(GPPDFHelper_SaveAsPDFCompleted);
								if(false == GPResult.FAILED(gpr = _gpPDFHelper.Init(strPDFFileName, _propertyBag, bIsPrintAll)))
									{
										GPPrintQueueReaderWriter gpReaderWriter = new GPPrintQueueReaderWriter();
										if(false == GPResult.FAILED(gpr = gpReaderWriter.Init(gpXPSDocument, null, _gpPDFHelper)))
											{
												GPPrintCommunicator gpCommunicator = new GPPrintCommunicator();
												if(false == GPResult.FAILED(gpr = gpCommunicator.Init(this, _gpPDFHelper.TargetPrintQueue, gpReaderWriter, gpReaderWriter)))
													{
														IGPPrintFilter gpPrintFilter = null;
														gpPrintFilter = new GPPDFPrintFilter();
														//Start Execution
														if(false == GPResult.FAILED(gpr = gpPrintFilter.StartPrinting(gpCommunicator)))
															{
																// Close gets the UI dispatcher along with the color
																// and black-and-white page counts from the print
																// filter.
																GPResult.FAILED(gpr = _gpPDFHelper.Close(this.UIDispatcher, gpPrintFilter.TotalColorPageCount, gpPrintFilter.TotalBWPageCount));
															}
													}
											}
									}
							}
						catch(Exception ex)
							{	
								gpr.ErrorCode = GPResult.E_EXCEPTION;
								gpr.ErrorMessage = "SaveAsPDF(...) :- " + ex.ToString();
							}
						finally
							{
								App.GPReportError = gpr;
								//Do not dispose external events as this is not the owner
								//A Local method invocation will dispose the event when Dispose is called.
								if(null != _gpPDFHelper)
									{
										// ForceCloseHandles runs after every save attempt, and its
										// result replaces the one published just above.
										App.GPReportError = _gpPDFHelper.ForceCloseHandles();
									}
							}
					}
				_STOP:
				return gpr;
			}
		/// <summary>
		/// FUNCTION    :   GPPDFHelper_SaveAsPDFCompleted
		/// DESCRIPTION :   Event handler for GPPDFHelper#SaveAsPDFCompleted Event
		/// INPUTS      :   sender - Standard .NET event handler parameter
		///                 e	   - Standard .NET event handler parameter
		/// </summary>
		private void GPPDFHelper_SaveAsPDFCompleted(object sender, WritingCompletedEventArgs e)
			{
				// The checks run in this order, and the first match ends the handler: a cancel, a
				// sender that is not a helper, no color pages at all, no color pages printed, and
				// a writer that reports itself cancelled. Only when none of them applies is the
				// completed dialog shown and an ePGPJob report sent.
				GPResult gpr = new GPResult();

				try
					{
						if(_bPDFCreationCancelled == true)
							{
								gpr.ErrorCode = GPResult.S_FALSE;
								goto _STOP;
							}
						//
						GPPDFHelper gpPDFHelper = sender as GPPDFHelper;
						if(null == gpPDFHelper)
							{
								gpr.ErrorCode = GPResult.E_INVALIDARG;
								gpr.ErrorMessage = "Invalid PDF Helper";
								goto _STOP;
							}
						// A job without color pages ends quietly with S_FALSE; the progress dialog
						// is neither closed nor told that the save completed.
						if(0 >= gpPDFHelper.TotalColorPageCount)
							{
								gpr.ErrorCode = GPResult.S_FALSE;
								goto _STOP;
							}
						// Color pages exist but none were printed: the user is told that the PDF
						// cannot be created, the dialog closes and the temporary file is deleted.
						if(0 >= gpPDFHelper.PrintedColorPageCount)
							{
								MessageBox.Show(GPPreviewCode.Properties.GPStringResource.IDS_PDF_CANNOTCREATE_DIALOG_TEXT, GPPreviewCode.Properties.GPStringResource.IDS_SAVE_PDF_CAPTION);
								GPResult.FAILED(gpr = _igpPDFDialog.CloseDialog());
								GPResult.FAILED(gpr = DeleteTempPDFFile());
								gpr.ErrorCode = GPResult.S_FALSE;
								goto _STOP;
							}
						if(e.Cancelled == true)
							{
								MessageBox.Show(GPPreviewCode.Properties.GPStringResource.IDS_PDF_FAILEDTOCREATE_DIALOG_TEXT + GPPreviewCode.Properties.GPStringResource.IDS_MESSAGEBOX_ERRORMSG1, GPPreviewCode.Properties.GPStringResource.IDS_SAVE_PDF_CAPTION);
								GPResult.FAILED(gpr = _igpPDFDialog.CloseDialog());
								GPResult.FAILED(gpr = DeleteTempPDFFile());
								gpr.ErrorCode = GPResult.S_FALSE;
								goto _STOP;
							}
						//Display Notification Window
						if(false == GPResult.FAILED(gpr = _igpPDFDialog.ShowCompleted(this)))
							{
								//Sending details to server.
								TARGETPRINTERJOBINFO jobInfo;
								jobInfo.strApplicationDesc = _strApplicationDesc;
								jobInfo.strApplicationName = _strApplicationName;
								jobInfo.PrinterJobInfo.bColorJob = gpPDFHelper.IsColorJob;
								jobInfo.PrinterJobInfo.bDuplex = gpPDFHelper.IsDuplexJob;
								jobInfo.PrinterJobInfo.unNUp = gpPDFHelper.JobNUp;
								jobInfo.PrinterJobInfo.unPaperSize = gpPDFHelper.JobPaperSize;
								jobInfo.unBWSidesPrinted = 0;
								jobInfo.unColorSidesPrinted = 0;
								jobInfo.unColorSidesSaved = 0;
								jobInfo.undwBWSidesSaved = 0;

								// Saved counts are totals minus printed counts. With 8 color pages
								// in total and 3 printed, 3 sides are reported as printed and 5 as
								// saved.
								jobInfo.unColorSidesPrinted = (uint)(gpPDFHelper.PrintedColorPageCount);
								jobInfo.unColorSidesSaved = (uint)((gpPDFHelper.TotalColorPageCount) 
																		- gpPDFHelper.PrintedColorPageCount);

								jobInfo.unBWSidesPrinted = (uint)(gpPDFHelper.PrintedBWPageCount);
								jobInfo.undwBWSidesSaved = (uint)((gpPDFHelper.TotalBWPageCount) 
																		- gpPDFHelper.PrintedBWPageCount);
																				
								jobInfo.PrinterJobInfo.unCopies = gpPDFHelper.Copies;
								jobInfo.PrinterJobInfo.bCollate = gpPDFHelper.Collate;
								jobInfo.strDocumentName = _strJobDocumentName;
								jobInfo.PrinterJobInfo.strPrnUniqueName = gpPDFHelper.TargetPrinterUniqueName;
								// Reported as ePGPJob, while PDF-free print jobs and interrupted
								// jobs use eGPJob.
								gpr = GPReport.SendGPReport(jobInfo, EJobType.ePGPJob, _dtJobSubmittedTime);
							}						
					}
				catch(Exception ex)
					{	
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "GPPDFHelper_SaveAsPDFCompleted(...) :- " + ex.ToString();
					}
				finally
					{
						App.GPReportError = gpr;
					}
			_STOP:
			return;
			}
		/// <summary>
		/// FUNCTION   : SavePDF_Click
		/// DESCRIPTION: Button Click Event Handler for Save PDF button.
		/// INPUT      :
		/// RETURN     :
		/// </summary>		
		private void SavePDF_Click(object sender, RoutedEventArgs e)
			{
				// Closes the progress dialog, asks for a target path, moves the finished PDF
				// there, and opens it when the dialog's open check box was ticked. The result is
				// not published.
				GPResult gpr = new GPResult();

				try
					{
						string strPDFFilePath = string.Empty;
						bool bOpenPDF = false;
						//Close the PDF Dialog.
						_igpPDFDialog.CloseDialog();
						GPResult result = gpr = SavePDF(out strPDFFilePath, out bOpenPDF);
						// A failure or S_FALSE (dialog cancelled or empty name) leaves the PDF at
						// its current path, where the Closing handler deletes it later.
						if(true == GPResult.FAILED(result))//No temp file to delete as the process cancelled itself 
							{
								goto _STOP;
							}
						if(GPResult.S_FALSE == gpr.ErrorCode)//No temp file to delete as the user cancelled
							{
								goto _STOP;
							}
						//Valid Move or no Move of file required.
						if(strPDFFilePath != _strTempPDFFilePath)
							{
								// _strTempPDFFilePath keeps the old path after this move, so the
								// later delete on close finds no file and the saved PDF stays
								// where it is.
								File.Move(_strTempPDFFilePath, strPDFFilePath);
							}
						//
						if(true == bOpenPDF)
							{
								if(GPResult.FAILED(gpr = OpenPDF(strPDFFilePath)))
									{
										goto _STOP;
									}
							}
						gpr.ErrorCode = GPResult.S_OK;
					}
				catch(Exception ex)
					{	
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "SavePDF_Click(...) :- " + ex.ToString();
					}
			_STOP:
				return;
			}
		/// <summary>
		/// FUNCTION   : SavePDF
		/// DESCRIPTION: Function to show PDF file and associate application and save PDF file.
		/// INPUT      :
		/// RETURN     :
		/// </summary>
		private GPResult SavePDF(out string strPDFFileName, out bool bOpen)
			{
				// Repeats the file dialog until the user picks a file that can be overwritten or
				// cancels. An IOException while deleting an existing target (for example, a file
				// that is still open) shows a message and asks again through recursion.
				GPResult gpr = new GPResult();
				strPDFFileName = string.Empty;
				bOpen = false;

				try
					{
						//We have to find out PDF file name as well as open or not open option.
						if(false == GPResult.FAILED(gpr = GetSavePDFFileName(false, out strPDFFileName, out bOpen)))
							{

								// An empty name is treated like a cancel.
								if(string.IsNullOrEmpty(strPDFFileName))
									{
										gpr.ErrorCode = GPResult.S_FALSE;
										goto _STOP;
									}
                                //We must have a valid PDF File Name here.
								if(File.Exists(strPDFFileName))
									{
										//Try to Delete
										try
											{
												// The save dialog has already confirmed overwriting,
												// so an existing file is deleted here without asking
												// again. Exceptions other than IOException go to the
												// outer catch.
												File.Delete(strPDFFileName);
											}
										catch(IOException)
											{
												MessageBox.Show(GPPreviewCode.Properties.GPStringResource.IDS_SAVE_PDF_FILE_ALREADYINUSE, GPPreviewCode.Properties.GPStringResource.IDS_GPPREVIEW);
												GPResult.FAILED(gpr = SavePDF(out strPDFFileName, out bOpen));
												goto _STOP;
											}
									}
								gpr.ErrorCode = GPResult.S_OK;
							}
					}
				catch(Exception ex)
					{	
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "SavePDF(...):- failed " + ex.ToString();
					}
			_STOP:
				return gpr;
			}
		/// <summary>
		/// FUNCTION   : GetPDFSaveFileName
		/// DESCRIPTION: Function to show UI for PDF File Name and Options.
		/// INPUT      :
		/// RETURN     :
		/// </summary>
		internal static GPResult GetSavePDFFileName(bool bShowInTaskBar, out string strPDFFileName, out bool bOpen)
			{
				// Shows the extended save dialog, starting in the folder saved in the registry or
				// in the user's documents folder, and stores the chosen folder for next time. On
				// cancel it returns S_FALSE with an empty name.
				GPResult gpr = new GPResult();
				strPDFFileName = string.Empty;
				bOpen = false;

				try
					{
						//Find out Saving PDF into which Path
						SaveFileDialog<GPExtendedSaveDailog> objSave = new SaveFileDialog<GPExtendedSaveDailog>(bShowInTaskBar);
						objSave.DefaultExt = ".pdf";
						objSave.AddExtension = true;
						objSave.ValidateNames = true;
						objSave.Filter = "Adobe PDF File (*.pdf) | *.pdf";
						objSave.Title = GPPreviewCode.Properties.GPStringResource.IDS_SAVE_PDF_CAPTION;
						// Show save file dialog box 
						Nullable<bool> bResult = false;
						string strEntryValue = string.Empty;
						//Try to Find out last used directory for saving
						using (RegistryKey subKey = Registry.CurrentUser.CreateSubKey("Software\\ZalviDor", RegistryKeyPermissionCheck.ReadWriteSubTree))
							{
								if ((subKey != null) && (subKey.GetValue("PDFFilePath") != null))
									{
										strEntryValue = subKey.GetValue("PDFFilePath").ToString();
									};
								if (string.IsNullOrEmpty(strEntryValue))
									{
										strEntryValue = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
									};
								objSave.InitialDirectory = strEntryValue;
								//
								objSave.OverwritePrompt = true;
								bResult = objSave.ShowDialog();
								if (bResult.Value)
									{
										strPDFFileName = objSave.FileName;
										subKey.SetValue("PDFFilePath", Path.GetDirectoryName(strPDFFileName));
									}
								else
									{
										gpr.ErrorCode = GPResult.S_FALSE;
										goto _STOP;
									}
							}
						//Find whether we need to show PDF or not
						string strExt = Path.GetExtension(strPDFFileName);
						// A name with another extension gets ".pdf" added instead of having its
						// extension replaced: "report.txt" becomes "report.txt.pdf".
						if (false == strExt.Equals(".pdf", StringComparison.OrdinalIgnoreCase))
							{
								strPDFFileName = strPDFFileName + ".pdf";
							}
						//
						if ((true == objSave.ChildWnd.m_chkbOpen.IsChecked) && (bResult.Value))
							{
								bOpen = true;
							}
						gpr.ErrorCode = GPResult.S_OK;
					_STOP:;
					}
				catch(Exception ex)
					{	
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "GetPDFSaveFileName(...):-" + ex.ToString();
					}
				return gpr;
			}

		/// <summary>
		/// FUNCTION   : MailPDF_Click
		/// DESCRIPTION: Button Click Event Handler for Mail PDF button.
		/// INPUT      :
		/// RETURN     :
		/// </summary>		
		private void MailPDF_Click(object sender, RoutedEventArgs e)
			{
				// Closes the progress dialog and runs MailPDF on a new STA thread. The thread is
				// not marked as background, so it keeps the process running until MailPDF returns,
				// unless the process is killed first.
				GPResult gpr = new GPResult();

				try
					{
						//Close the PDF Dialog.
						GPResult.FAILED(gpr = _igpPDFDialog.CloseDialog());
						//Trigger the Mail in background as Outlook does a MsgWaitForMultipleObjects. 
						//Note :
						//Please note that if Outlook is open, the call from MAPILogon will fail - as OutlookSupported = false.
						//However the Code below triggers MailPDF and if Outlook is open then an Outlook Dialog will be informing the User of the same.
						Thread mailPDFThread = new Thread(new ThreadStart(MailPDF));
						mailPDFThread.SetApartmentState(ApartmentState.STA);
						mailPDFThread.Start();
					}
				catch(Exception ex)
					{	
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "MailPDF_Click(...):-" + ex.ToString();
					}
			}
		/// <summary>
		/// FUNCTION   : OpenPDF
		/// DESCRIPTION: Opens the PDF file in Process.
		/// INPUT      :
		/// RETURN     :
		/// </summary>
		internal static GPResult OpenPDF(string strPDFFileName)
			{
				// Opens the PDF through its shell file association. A Win32Exception with this
				// particular error code tells the user that no PDF application was found; other
				// Win32Exception codes are swallowed. Both cases return S_OK.
				GPResult gpr = new GPResult();

				try
					{
						try
							{
								System.Diagnostics.Process.Start(strPDFFileName);
							}
						catch (System.ComponentModel.Win32Exception exNotRegistered)
							{
								if (exNotRegistered.ErrorCode == -2147467259)
									{
										MessageBox.Show(GPPreviewCode.Properties.GPStringResource.IDS_PDF_APP_NOT_FOUND, GPPreviewCode.Properties.GPStringResource.IDS_SAVE_PDF_CAPTION);
									}
							}
						gpr.ErrorCode = GPResult.S_OK;
					}
				catch(Exception ex)
					{
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "OpenPDF(...) failed" + ex.ToString();
					}
				return gpr;
			}
		#endregion SaveAsPDF
		/// <summary>
		/// FUNCTION   : ReplaceInvalidPathCharacters
		/// DESCRIPTION: Helper function to check for invalid path characters and replace them.
		/// INPUT      : strData - XXX file path string.
		///				 wcCharacterToReplace - Character to use for replacement 
		/// </summary>
		public static GPResult ReplaceInvalidPathCharacters(ref string strData, char wcCharacterToReplace)
			{
				// Replaces each character returned by Path.GetInvalidFileNameChars with the given
				// character, then replaces every character outside U+0000–U+007F with '_',
				// whatever the parameter is. With '-', "a/b:ç" becomes "a-b-_". A null input gives
				// E_FAIL and is left null.
				GPResult gpr = new GPResult();

				try
					{
						if(null == strData)
							{
								gpr.ErrorCode = GPResult.E_FAIL;
								gpr.ErrorMessage = "Invalid Parameter - strData.";
								goto _STOP;
							}
						//Replace invalid file name characters.
						char[] specialChars = Path.GetInvalidFileNameChars();
						foreach (char specialChar in specialChars)
							{
								strData = strData.Replace(specialChar, wcCharacterToReplace);
							}
						strData = Regex.Replace(strData, @"[^\u0000-\u007F]", @"_");
					_STOP:;
					}
				catch(Exception ex)
					{
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "ReplaceInvalidPathCharacters(...) failed." + ex.ToString();
					}
				return gpr;
			}
		/// <summary>
		/// FUNCTION   : PrintJob
		/// DESCRIPTION: Processes each print job using the supplied information for GP Job process and PGP Job process.
		/// INPUT      :gpXPSDocument	- I	: 
		///             gpPrinterInfo	- I	: Printer information.
		///             bIsPrintAll		- I	: Whether to print all pages or not..
		///             bIsPAGPJob      - I : Whether the Print Job is Mirror/PGP Job.
		/// RETURN     : GPResult.
		/// </summary>
		internal GPResult PrintJob(GPXPSPrintDocument gpXPSDocument, GPPrinterInfo gpPrinterInfo, bool bIsPrintAll, bool bIsPAGPJob)
			{
				// Checks the document, the printer properties and whether the target printer is
				// still known, then closes the window and prints. The steps are: store duplex and
				// print-all in the bag, set the printer info, create the print helper that fits
				// the OS version, wrap the document in a reader-writer with the UI's page
				// selection, pick a print filter, print, and close the helper with the page
				// counts.
				GPResult gpr = new GPResult();

				try
					{
						if(null == gpXPSDocument)
							{
								gpr.ErrorCode = GPResult.E_INVALIDARG;
								gpr.ErrorMessage = "Invalid GP XPS Document to Print";
							}
						else if(_gpPrinterProperties == null)
							{
								gpr.ErrorCode = GPResult.E_FAIL;
								gpr.ErrorMessage = "Invalid Printer Properties.";
							}
						else
							{
								SolviTec.PrinterInfo gpProvider = new SolviTec.PrinterInfo();
								gpProvider.strPUN = gpPrinterInfo.strPrinterUniqueName;
								//Not gpr.Success - to identify that we dont have the Printer with PUN in our DB.
								if(GPResult.FAILED(gpr = TPILRW.GetPrinterInfo(gpProvider)))
									{
										if(gpr.ErrorCode == GPResult.E_ELEMENTNOTFOUND)
											{
												//This will disable BasicOptions menu item.
												_igpPresentation.SetTargetPrinter(null);
												MessageBox.Show(this, GPPreviewCode.Properties.GPStringResource.IDS_ERR_SELECTED_TARGET_MSG1, GPPreviewCode.Properties.GPStringResource.IDS_GPPREVIEW);
											}
									}
								else
									{
										// The flag is cleared before Close, so the Closing handler
										// neither prompts nor kills the process while printing
										// goes on. The window closes first so the user cannot
										// change pages during printing.
										_bWindowClosedByUser = false;
										this.Close();//Close immediately, so that user cannot go back and forth and change the page which is being printed.
										//Add Required Props
										_propertyBag["GPPBDUPLEX"] = gpPrinterInfo.eDuplexMode;
										_propertyBag["GPPBPRINTALL"] = bIsPrintAll;
										//
										if(GPResult.FAILED(gpr = GPPipelineSource.SetPrinterDuplexInfo(gpPrinterInfo)))
											{
												gpr.ErrorCode = GPResult.S_FALSE;
											}
										//
										if(false == GPResult.FAILED(gpr = _gpPrinterProperties.SetPrinterInfo(gpPrinterInfo)))
											{
												IGPPrintHelper igpPrintHelper = null;
												// GPPrintHelperNative is used on Windows 7 and
												// later, and GPPrintHelper otherwise. Both raise
												// PrintingCompleted to the same handler and get the
												// same Init arguments.
												if(GPUtilityHelper.IsWin7AndAbove() == true)
													{
														igpPrintHelper = new GPPrintHelperNative();
														GPPrintHelperNative objPrintHelper = (GPPrintHelperNative)igpPrintHelper;
														objPrintHelper.PrintingCompleted += new GPPrintHelperNative.EventHandler(GPPrintHelper_PrintingCompleted);
														//
														if(GPResult.FAILED(gpr = objPrintHelper.Init(_gpPrinterProperties, _strJobDocumentName, _propertyBag, bIsPrintAll)))
															{
																goto _STOP1;
															}
													}
												else
													{
														igpPrintHelper = new GPPrintHelper();
														GPPrintHelper objPrintHelper = (GPPrintHelper)igpPrintHelper;
														objPrintHelper.PrintingCompleted += new GPPrintHelper.EventHandler(GPPrintHelper_PrintingCompleted);
														//
														if(GPResult.FAILED(gpr = objPrintHelper.Init(_gpPrinterProperties, _strJobDocumentName, _propertyBag, bIsPrintAll)))
															{
																goto _STOP1;
															}
													}
												//
												GPPrintQueueReaderWriter gpReaderWriter = new GPPrintQueueReaderWriter();
												// The page selection comes from the UI communicator.
												// The SaveAsPDF path passes null here.
												if(false == GPResult.FAILED(gpr = gpReaderWriter.Init(gpXPSDocument, _gpUICommunicator.PrintSelectedPages, igpPrintHelper)))
													{
														GPPrintCommunicator gpCommunicator = new GPPrintCommunicator();
														if(false == GPResult.FAILED(gpr = gpCommunicator.Init(this, igpPrintHelper.TargetPrintQueue, gpReaderWriter, gpReaderWriter)))
															{
																//GPPrintFilter/GPDefaultPrintFilter
																IGPPrintFilter gpPrintFilter = null;
																// Print-all always uses the default filter. For a
																// selection, a custom filter from the filter XML is
																// used, and S_FALSE (none configured) falls back to
																// the default filter.
																if(bIsPrintAll)
																	{
																		gpPrintFilter = new GPDefaultPrintFilter();
																	}
																else
																	{
																		//Check for Print Custom Filter
																		if(GPResult.FAILED(gpr = CreatePrintingFilter(out gpPrintFilter)))
																			{
																				goto _STOP1;
																			}
																		if(GPResult.S_FALSE == gpr.ErrorCode)
																			{
																				gpPrintFilter = new GPDefaultPrintFilter();
																			}
																	}
																//Start Execution
																if(false == GPResult.FAILED(gpr = gpPrintFilter.StartPrinting(gpCommunicator)))
																	{
																		// Close lives on each concrete type, so the helper
																		// is cast again by the same OS test that chose it.
																		if(GPUtilityHelper.IsWin7AndAbove() == true)
																			{
																				GPPrintHelperNative objPrintHelper = (GPPrintHelperNative)igpPrintHelper;
																				//Release Print Monitor
																				GPResult.FAILED(gpr = objPrintHelper.Close(gpPrintFilter.TotalColorPageCount, gpPrintFilter.TotalBWPageCount));
																			}
																		else
																			{
																				GPPrintHelper objPrintHelper = (GPPrintHelper)igpPrintHelper;
																				//Release Print Monitor
																				GPResult.FAILED(gpr = objPrintHelper.Close(gpPrintFilter.TotalColorPageCount, gpPrintFilter.TotalBWPageCount));
																			}
																	}
															}
													}
											}
									}
							}
					_STOP1:;
					}
				catch(Exception ex)
					{
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "PrintJob(...) :- " + ex.ToString();
					}
				return gpr;
			}
		/// <summary>
		/// FUNCTION    :   GPPrintHelper_PrintingCompleted
		/// DESCRIPTION :   Event handler for GPPrintHelper#PrintingCompleted Event
		/// INPUTS      :   sender - Standard .NET event handler parameter
		///                 e	   - Standard .NET event handler parameter
		/// </summary>
		private void GPPrintHelper_PrintingCompleted(object sender, WritingCompletedEventArgs e)
			{
				// Builds a eGPJob report from the helper's counts. The counts are first divided by
				// the copy count when needed, then any excess of printed pages over total pages is
				// shifted between the color and black-and-white classes, and finally the color
				// decision is applied.
				GPResult gpr = new GPResult();

				try
					{
						IGPPrintHelper igpPrintHelper = sender as IGPPrintHelper;
						if(null == igpPrintHelper)
							{
								gpr.ErrorCode = GPResult.E_INVALIDARG;
								gpr.ErrorMessage = "Invalid Print Helper";
							}
						else if(0 >= igpPrintHelper.TotalColorPageCount 
									&& 0 >= igpPrintHelper.TotalBWPageCount)
							{
								// A job with no color and no black-and-white pages is not
								// reported.
								gpr.ErrorCode = GPResult.S_FALSE;
							}
						else//Send to Report
							{
								//Sending details to server.
								TARGETPRINTERJOBINFO jobInfo;
								jobInfo.strApplicationDesc = _strApplicationDesc;
								jobInfo.strApplicationName = _strApplicationName;
								jobInfo.PrinterJobInfo.bDuplex = igpPrintHelper.IsDuplexJob;
								jobInfo.PrinterJobInfo.unNUp = igpPrintHelper.JobNUp;
								jobInfo.PrinterJobInfo.unPaperSize = igpPrintHelper.JobPaperSize;
								jobInfo.unBWSidesPrinted = 0;
								jobInfo.unColorSidesPrinted = 0;
								jobInfo.unColorSidesSaved = 0;
								jobInfo.undwBWSidesSaved = 0;
								//
								UInt32 nNumberOfCopies = igpPrintHelper.Copies;
								// A copy count in the bag can differ from the helper's. When the
								// bag says more than 1 and the helper says 1, the page counts
								// include every copy and are divided below.
								if(_propertyBag.ContainsKey("GPPBCOPIES") == true)
									{
										nNumberOfCopies = Convert.ToUInt32(_propertyBag["GPPBCOPIES"], CultureInfo.InvariantCulture);
									}
								Int32 nTotalNumOfColorPages = igpPrintHelper.TotalColorPageCount;
								Int32 nTotalNumOfBWPages = igpPrintHelper.TotalBWPageCount;
								Int32 nPrintedColorPages = igpPrintHelper.PrintedColorPageCount;
								Int32 nPrintedBWPages = igpPrintHelper.PrintedBWPageCount;
								if((1 < nNumberOfCopies) && (1 == igpPrintHelper.Copies))
									{
										// Integer division, for example with 3 copies: 9 color
										// pages in total become 3, and 6 printed become 2. A count
										// of 10 would become 3, because the remainder is dropped.
										nTotalNumOfColorPages = nTotalNumOfColorPages / (Int32)nNumberOfCopies;
										nTotalNumOfBWPages = nTotalNumOfBWPages / (Int32)nNumberOfCopies;
										nPrintedColorPages = nPrintedColorPages / (Int32)nNumberOfCopies;
										nPrintedBWPages = nPrintedBWPages / (Int32)nNumberOfCopies;
										jobInfo.PrinterJobInfo.unCopies = nNumberOfCopies;
									}
								else
									{
										jobInfo.PrinterJobInfo.unCopies = igpPrintHelper.Copies;
									}
								//Take care of Half printed Page
								Int32 nNumOfHalfPagesToAdjust = 0;
								Int32 nNumOfBWHalfPagesToAdjust = 0;
								// When more color pages were printed than counted, the excess is
								// moved from the black-and-white total. With 2 color pages in
								// total, 3 printed and 5 black-and-white pages, the color total
								// becomes 3 and the black-and-white total 4. The next branch does
								// the same for black-and-white.
								if (nPrintedColorPages > nTotalNumOfColorPages)
									{
										nNumOfHalfPagesToAdjust = nPrintedColorPages - nTotalNumOfColorPages;
										nTotalNumOfColorPages = nPrintedColorPages;
										nTotalNumOfBWPages = nTotalNumOfBWPages - nNumOfHalfPagesToAdjust;
									}
								else if (nPrintedBWPages > nTotalNumOfBWPages)
									{
										nNumOfBWHalfPagesToAdjust = nPrintedBWPages - nTotalNumOfBWPages;
										nTotalNumOfBWPages = nPrintedBWPages;
										nTotalNumOfColorPages = nTotalNumOfColorPages - nNumOfBWHalfPagesToAdjust;
									}
								jobInfo.unColorSidesPrinted = (uint)(nPrintedColorPages);
								jobInfo.unColorSidesSaved = (uint)((nTotalNumOfColorPages) 
																		- nPrintedColorPages);

								jobInfo.unBWSidesPrinted = (uint)(nPrintedBWPages);
								jobInfo.undwBWSidesSaved = (uint)((nTotalNumOfBWPages) 
																		- nPrintedBWPages);
								//Find out whether Target printer is supporting Color or not.
								bool bTargetPrinterSupportsColor = false;
								// A failed capability read is only logged and leaves the printer
								// counted as monochrome.
								if(GPResult.FAILED(gpr = GPPrinterCapReader.IsPrinterColorSupported(_gpPrinterProperties.PrinterUniqueName, out bTargetPrinterSupportsColor)))
									{
										GPResult.LogError("Failed to Read target printer's Capability.");
									}
								//
								GPConfigXMLReader gpConfigReader = null;
								if(false == GPResult.FAILED(gpr = GPConfigXMLReader.CreateInstance(out gpConfigReader)))
									{
										// The configured no-color preview state makes the job
										// monochrome on any printer.
										if(gpConfigReader.PreviewColorState == EPreviewColorState.eNoColorSupport)
											{
												jobInfo.PrinterJobInfo.bColorJob = false;
											}
										else
											{
												jobInfo.PrinterJobInfo.bColorJob = bTargetPrinterSupportsColor;
											}
										//Never Colored occurs if true == igpPrintHelper.IsColorJob 
										//but 0 == igpPrintHelper.TotalColorPageCount - i.e., 1 BW page (scaled form Letter to Ex.Leg)
										if (jobInfo.PrinterJobInfo.bColorJob == false)
											{
												// A monochrome job folds all color counts into
												// black-and-white. Color printed 2 and saved 1 with
												// black-and-white printed 4 and saved 0 becomes
												// black-and-white printed 6 and saved 1, with 0
												// color sides.
												jobInfo.undwBWSidesSaved += jobInfo.unColorSidesSaved;
												jobInfo.unBWSidesPrinted += jobInfo.unColorSidesPrinted;
												jobInfo.unColorSidesSaved = 0;
												jobInfo.unColorSidesPrinted = 0;
											}
										else if (jobInfo.undwBWSidesSaved > 0)
											{
												// For a color job, black-and-white sides that were
												// saved are counted as saved color sides instead;
												// black-and-white sides that were printed stay as
												// they are.
												jobInfo.unColorSidesSaved += jobInfo.undwBWSidesSaved;
												jobInfo.undwBWSidesSaved = 0;
											}
										//
										jobInfo.strDocumentName = _strJobDocumentName;
										jobInfo.PrinterJobInfo.bCollate = igpPrintHelper.Collate;
										jobInfo.PrinterJobInfo.strPrnUniqueName = _gpPrinterProperties.PrinterUniqueName;
										string strTargetPrinterUniqueName = string.Empty;
										EJobType eJobType = EJobType.eGPJob;
										gpr = GPReport.SendGPReport(jobInfo, eJobType, _dtJobSubmittedTime);
									}
							}
					}//try
				catch(Exception ex)
					{	
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "GPPrintHelper_PrintingCompleted(...) :- " + ex.ToString();
					}
				finally
					{
						App.GPReportError = gpr;
					}
			}
		/// <summary>
		/// FUNCTION   : CreatePrintingFilter
		/// DESCRIPTION: Creates a custom printing filter as defined in config XML file.
		/// INPUT      :
		/// RETURN     :
		/// </summary>
		private GPResult CreatePrintingFilter(out IGPPrintFilter igpPrintFilter)
			{
				// The filter stays null on every path that does not reach CreateInstance. The
				// S_FALSE from the XML reader (no printing filter configured) is passed back to
				// PrintJob, which then uses the default filter.
				GPResult gpr = new GPResult();
				igpPrintFilter = null;

				try
					{
						string strAssembly = string.Empty;
						string strClassType = string.Empty;
						GPResult result = gpr = _gpFilterXMLReader.GetPrintingFilterDetails(out strAssembly, out strClassType);
						if((true == GPResult.FAILED(result)) || (GPResult.S_FALSE == gpr.ErrorCode))
							{
								goto _STOP;
							}
						System.Reflection.Assembly assembly = System.Reflection.Assembly.LoadFile(strAssembly);
						igpPrintFilter = assembly.CreateInstance(strClassType) as IGPPrintFilter;
						//
						gpr.ErrorCode = GPResult.S_OK;
					_STOP:;
					}
				catch(Exception ex)
					{	
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "CreatePrintingFilter(...) :- " + ex.ToString();
					}
				return gpr;
			}
		/// <summary>
		/// FUNCTION   : SetApplicationInfo
		/// DESCRIPTION: To Set Event Basis Information.
		/// INPUT      :
		/// RETURN     :
		/// </summary>
		internal GPResult SetApplicationInfo(string strAppName, string strAppDesc)
			{
				// Stores the name and description that every later report copies into its job
				// info.
				GPResult gpr = new GPResult(string.Empty, GPResult.S_OK);
				try
					{
						_strApplicationName = strAppName;
						_strApplicationDesc = strAppDesc;
					}
				catch (Exception ex)
					{
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "SetApplicationInfo(...) :- " + ex.ToString();
					};
				return gpr;
			}
		
		/// <summary>
		/// FUNCTION    :   StartOperation
		/// DESCRIPTION :   Function to start the Process method on a IGPPipelineFilter.
		/// INPUTS      :   objData		- I : Instance of GPFilterData.
		/// </summary>
		private void StartOperation(object objData)
			{
				// Entry point of each pipeline thread. It hands the filter to the extended
				// interface of its communicator and publishes the result. A communicator without
				// IGPPipelineCommunicatorExt leaves a null reference, which ends as E_EXCEPTION.
				GPResult gpr = new GPResult();

				try
					{
						GPFilterData gpFilterData = (GPFilterData)objData;
						IGPPipelineCommunicatorExt igpPipelineCommExt = gpFilterData.igpPipelineCommunicator as IGPPipelineCommunicatorExt;
						GPResult.FAILED(gpr = igpPipelineCommExt.ProcessStartOperation(gpFilterData.igpFilter));
					}
				catch(Exception ex)
					{	
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "StartOperation(...) :- " + ex.ToString();
					}
				finally
					{
						App.GPReportError = gpr;
					}
			}
		/// <summary>
		/// FUNCTION   : SetPPInputSyncEvent
		/// DESCRIPTION: To Set PP InputSyncEvent.
		/// INPUT      :
		/// RETURN     :
		/// </summary>
		private GPResult SetPPInputSyncEvent()
			{
				// Entry 0 is the source, and its communicator is asked for the escape interface
				// registered under the sink's full type name. That interface then receives escape
				// code 72 with no data.
				GPResult gpr = new GPResult();
				try
					{
						IGPEscape igpSink = null;
						if(false == GPResult.FAILED(gpr = _filtersList[0].igpPipelineCommunicator.GetEscape("GPPreviewCode.GPPipelineSink", out igpSink)))
							{
								if(null == igpSink)
									{
										gpr.ErrorCode = GPResult.E_FAIL;
										gpr.ErrorMessage = "Sink Filter not initialized.";
									}
								else
									{
										gpr = igpSink.Escape(72, null);
									}
							}
					}
				catch (Exception ex)
					{
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "SetPPInputSyncEvent(...) :- " + ex.ToString();
					}
				return gpr;
			}
		/// <summary>
		/// FUNCTION    :   GPPreviewWindow_ContentRendered
		/// DESCRIPTION :   Event handler for Window#ContentRendered Event
		/// INPUTS      :   sender  - standard .NET event handler.
		///                 e       - standard .NET event handler.
		/// </summary>
		private void GPPreviewWindow_ContentRendered(object sender, EventArgs e)
			{
				// Without a presentation the callback is skipped and the sync escape is sent right
				// away. With one, the escape is sent only when the presentation's render callback
				// succeeds.
				GPResult gpr = new GPResult();
				try
					{
						if((null == _igpPresentation) || (false == GPResult.FAILED(gpr = _igpPresentation.WindowContentRenderedCallback(sender, e))))
							{
								GPResult.FAILED(gpr = SetPPInputSyncEvent());
							}
					}
				catch(Exception ex)
					{	
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "GPPreviewWindow_ContentRendered(...) :- " + ex.ToString();
					}
				finally
					{
						App.GPReportError = gpr;
					}
			}
		/// <summary>
		/// FUNCTION    :   Process
		/// DESCRIPTION :   Function called from Main to perform work.
		/// INPUTS      :   None
		/// </summary>
		public GPResult Process()
			{
				// Main setup path. It checks for printers, then creates in order the property bag,
				// the filter XML reader, the UI communicator, the presentation UI, the XPS
				// document data and the pipeline; each step runs only when the one before it
				// succeeded. At the end it dispatches on the first command-line argument.
				GPResult gpr = new GPResult();

				try
					{
						Dictionary<string, string> printers = null;
						if(false == GPResult.FAILED(gpr = GPPrinterCapReader.GetPrinters(false, out printers)))
							{
								// With no printers installed, the process is killed at once and
								// nothing is reported.
								if(0 == printers.Count)
									{
										System.Diagnostics.Process.GetCurrentProcess().Dispose();
										System.Diagnostics.Process.GetCurrentProcess().Kill();
									}
								_propertyBag = new Dictionary<string, object>();
								// An existing filter XML reader is reused, and a new one is
								// created only when the field is still null.
								if(_gpFilterXMLReader != null || false == GPResult.FAILED(gpr = GPFilterXMLReader.CreateInstance(out _gpFilterXMLReader)))
									{
										_gpUICommunicator = new GPUICommunicator();
										if(false == GPResult.FAILED(gpr = _gpUICommunicator.Init(this)))
											{
												if(false == GPResult.FAILED(gpr = CreatePreviewUI()))
													{
														_gpXPSDocument = new GPXPSDocumentData();
														if(false == GPResult.FAILED(gpr = _gpXPSDocument.Init(
																			_igpPresentation,
																			_gpUICommunicator,
																			this.UIDispatcher)))
															{
																if(false == GPResult.FAILED(gpr = CreateFilterPipeline()))
																	{
																		if(App.Arguments.Length > 0)
																			{
																				// A ':' as the second character marks a drive path
																				// such as "C:\...\Job12\x", which goes straight to
																				// ProcessExt. Any other first argument is treated as
																				// a pipe identifier. A one-character argument throws
																				// and ends as E_EXCEPTION.
																				if(':' == App.Arguments[0][1])
																					{
																						gpr = ProcessExt();
																					}
																				else
																					{
																						// BeginInvoke queues PreProcessExt on this window's
																						// dispatcher, so it runs after Process returns and
																						// the message loop has started, and its blocking
																						// pipe wait then runs on the UI thread.
																						this.Dispatcher.BeginInvoke(new PreProcessExtDel(PreProcessExt), App.Arguments[0]);
																						gpr.ErrorCode = GPResult.S_OK;
																					}
																			}
																		else
																			{
																				gpr.ErrorCode = GPResult.E_FAIL;
																				gpr.ErrorMessage = "Invalid Command Line Args.";
																			}
																	}
															}
													}
											}
									}
							}
					}
				catch(Exception ex)
					{
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "Process(...) :- " + ex.ToString();
					}
				return gpr;
			}
		private delegate void PreProcessExtDel(string strSID);
		/// <summary>
		/// FUNCTION    :   PreProcessExt
		/// DESCRIPTION :   Reduce transition / pass of data.
		/// INPUTS      :   None
		/// </summary>
		private void PreProcessExt(string strSID)
			{
				// Serves a single named-pipe exchange. It waits for one client, reads exactly
				// BUFSIZE bytes, replies with this process ID, waits until the client has read it,
				// then turns the bytes it received into the new first argument and runs
				// ProcessExt.
				GPResult gpr = new GPResult();

				try
					{
						string strPipeName = string.Empty;
						strPipeName = string.Format(CultureInfo.InvariantCulture, "{0}_Pipe", strSID);
						// The SDDL string holds a DACL with two access entries, one for the SY
						// alias and one for the current user's SID.
						string strSecurity = string.Format(CultureInfo.InvariantCulture, "D:(A;OICI;GA;;;SY)(A;OICI;GA;;;{0})", WindowsIdentity.GetCurrent().User.Value);
						PipeSecurity pipeSecurity = new PipeSecurity();
						pipeSecurity.SetSecurityDescriptorSddlForm(strSecurity, AccessControlSections.Access);
						// Protecting the DACL stops inherited entries from being added to these
						// two.
						pipeSecurity.SetAccessRuleProtection(true, false);
						
						const int BUFSIZE = 520;//Max UAC 512(256Uni) user may supply (considered)
						byte[] bufferIn = null;
						// One instance, byte mode, an input buffer of BUFSIZE bytes and an output
						// buffer of 4 bytes, the size of the reply.
						using (NamedPipeServerStream pipeServer = new NamedPipeServerStream(strPipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.None, BUFSIZE, 4, pipeSecurity))
							{
								// Wait for the client to connect.
								pipeServer.WaitForConnection();
								
								// Read user request from the client.
								if(true == pipeServer.CanRead)
									{
										bufferIn = new byte[BUFSIZE];
										int nBytesToReadClient = 0;
										// A single Read has to return the whole buffer, including
										// the client's terminating null character; any other count
										// fails with E_FAIL.
										nBytesToReadClient = pipeServer.Read(bufferIn, 0, bufferIn.Length);
										//Null character also gets transmitted.
										if(BUFSIZE != nBytesToReadClient)
											{
												gpr.ErrorCode = GPResult.E_FAIL;
												gpr.ErrorMessage = "Unable to read the Reader Pipe data.";
												goto _STOPPREPEXT;
											}
									}
								else
									{
										gpr.ErrorCode = GPResult.E_FAIL;
										gpr.ErrorMessage = "Unable to read the Reader Pipe.";
										goto _STOPPREPEXT;
									}
								//Write the PID to client
								if(true == pipeServer.CanWrite)
									{
										// The process ID is sent as the 4 bytes from BitConverter,
										// in machine byte order.
										uint dwPID = (uint)System.Diagnostics.Process.GetCurrentProcess().Id;
										//Convert uint to byte
										byte[] dwBuffer = BitConverter.GetBytes(dwPID);
										pipeServer.Write(dwBuffer, 0, dwBuffer.Length);
									}
								else
									{
										gpr.ErrorCode = GPResult.E_FAIL;
										gpr.ErrorMessage = "Unable to write in the Reader Pipe.";
										goto _STOPPREPEXT;
									}
												//
												pipeServer.WaitForPipeDrain();
											}//Named pipe - using
										string strConvertedData = string.Empty;
										// The conversion happens only after the pipe has been
										// disposed at the end of the using block; each goto above
										// leaves that block and skips it.
										if(false == GPResult.FAILED(gpr = GPMarshalHelper.ByteArrayToString(bufferIn, out strConvertedData)))
											{
												App.Arguments[0] = strConvertedData;
												gpr = ProcessExt();//Ext process
											}
							_STOPPREPEXT:;
					}
				catch (Exception ex)
					{
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "PreProcessExt(...) :- " + ex.ToString();
					}
				finally
					{
						App.GPReportError = gpr;
					}
			}
		/// <summary>
		/// FUNCTION    :   ProcessExt
		/// DESCRIPTION :   Function called from after validating the EXE Path param.
		/// INPUTS      :   None
		/// </summary>
		private GPResult ProcessExt()
			{
				// Creates the printer properties from the bag. It then takes the job ID from the
				// parent folder name of the argument path, reads the job's name and submission
				// time from the spooler, and starts the pipeline. If the job can no longer be
				// found, the process is killed instead.
				GPResult gpr = new GPResult();

				try
					{
						//First initialize the Printer Properties property.
						_gpPrinterProperties = new GPPrinterProperties();
						if(false == GPResult.FAILED(gpr = _gpPrinterProperties.Init(_propertyBag)))
							{
								//We may or may not receive a second arg
								//Validate and Transfer the Param to caller
								if(App.Arguments.Length > 0)
									{
										string strFilePath = App.Arguments[0];
										this.Visibility = Visibility.Visible;
										// For "C:\Spool\Job42\data.xps", the first cut gives
										// "C:\Spool\Job42" and the second gives "Job42". After
										// "Job" is removed, "42" is parsed as the job ID.
										int offset = strFilePath.LastIndexOf(@"\", StringComparison.OrdinalIgnoreCase);
										if(-1 != offset)
											{
												//Remove the last \
												strFilePath = strFilePath.Substring(0, offset);
												offset = strFilePath.LastIndexOf(@"\", StringComparison.OrdinalIgnoreCase);
												if(-1 != offset)
													{
														//Remove all before \
														strFilePath = strFilePath.Substring(offset + 1);
														//Check if Begins with Job.
														if(true == strFilePath.StartsWith("Job", StringComparison.OrdinalIgnoreCase))
															{
																strFilePath = strFilePath.Remove(0, "Job".Length);//Removal of Job
																int nJobID = 0;
																// NumberStyles.Any also accepts signs, whitespace
																// and group separators. When parsing fails or the ID
																// is 0, the lookup is skipped and the pipeline
																// starts with an empty document name.
																if(int.TryParse(strFilePath, NumberStyles.Any, CultureInfo.InvariantCulture, out nJobID))
																	{
																		//Now we have JobID - PREVIEW
																		if(0 != nJobID)
																			{
																				//Get Print Queue
																				string strPrinterName = string.Empty;
																				
																				// The printer name and its print queue must both be
																				// found before the job can be looked up; failing
																				// either lookup keeps the pipeline from starting.
																				if(false == GPResult.FAILED(gpr = GPPrintHelperCommon.GetZalviDorPrinterName(out strPrinterName)))
																					{
																						PrintQueue printQueue = null;
																						if(false == GPResult.FAILED(gpr = GPPrintHelperCommon.GetPrintQueueFromPrinterName(strPrinterName, out printQueue)))
																							{
																								try
																									{
																										// GetJob throws when the job no longer exists in the
																										// queue. That becomes E_CANCEL, which the finally
																										// turns into killing the process without a report.
																										PrintSystemJobInfo printerJobInfo = printQueue.GetJob(nJobID);
																										_strJobDocumentName = string.Format("{0}({1})", printerJobInfo.Name, printerJobInfo.JobIdentifier);
																										_dtJobSubmittedTime = printerJobInfo.TimeJobSubmitted;
																									}
																								catch(Exception ex)
																									{
																										gpr.ErrorCode = GPResult.E_CANCEL;
																										gpr.ErrorMessage = "ProcessExt - Job Info (Code) :- " + ex.ToString();
																									}
																							}
																					}
																			}
																	}
															}
													}
											}
									}
								// The pipeline starts only after the job lookup succeeded or was
								// skipped.
								if(false == GPResult.FAILED(gpr))
								{
								gpr = StartPipeline();
								}
							}
					}
				catch(Exception ex)
					{
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "ProcessExt(...) :- " + ex.ToString();
					}
				finally
					{
						//Report ONLY if required PID does NOT exist
						if(GPResult.E_CANCEL != gpr.ErrorCode)
							{
								// Every result except E_CANCEL is published; E_CANCEL kills the
								// process instead.
								App.GPReportError = gpr;
							}
						else
							{
								System.Diagnostics.Process.GetCurrentProcess().Dispose();
								System.Diagnostics.Process.GetCurrentProcess().Kill();
							}
					}
				return gpr;
			}
		/// <summary>
		/// FUNCTION    :   WndProc
		/// DESCRIPTION :   Generic functions for message handling.
		/// INPUTS      :   hwnd	- Standard .NET event handler parameter.
		///                 msg		- Standard .NET event handler parameter.
		///                 wParam	- Standard .NET event handler parameter.
		///                 lParam	- Standard .NET event handler parameter.
		///                 handled	- Standard .NET event handler parameter.
		/// </summary>
		private IntPtr WndProc(IntPtr hwnd, int nMsg, IntPtr wParam, IntPtr lParam, ref bool handled)
			{
				// handled is never set and the method returns zero, so WPF and the default window
				// procedure still see every message, including the About command that is handled
				// here.
				GPResult gpr = new GPResult(string.Empty, GPResult.S_OK);

				try
					{
						// Check if a System Command has occured
						if(nMsg == 0x0112)//WM_SYSCOMMAND
							{
								// Execute the appropriate code for the System Menu item that was chosen.
								int nMenuID = wParam.ToInt32();
								// Only the inserted About item is acted on; other system commands
								// fall through untouched.
								switch(nMenuID)
									{
										case _nAboutSysMenuID:
													GPResult.FAILED(gpr = AboutItem());
													break;
									}
							}
					}
				catch(Exception ex)
					{
						gpr.ErrorCode = GPResult.E_EXCEPTION;
						gpr.ErrorMessage = "WndProc(...) :- " + ex.ToString();
					}
				return IntPtr.Zero;
			}
		#region IGPController Members
		/// <summary>
		/// FUNCTION   : FiltersList
		/// DESCRIPTION: *Property*	Contains the list of pipeline filters.
		/// </summary>
		public List<GPFilterData> FiltersList
			{
				// Null until CreateFilterPipeline has run.
				get {return this._filtersList;}
			}
		/// <summary>
		/// FUNCTION   : PropertyBag
		/// DESCRIPTION: *Property*	An element that is used to transfer basic data from one filter to the other.
		/// </summary>
		public Dictionary<string, object> PropertyBag
			{
				// Null until Process has run.
				get {return this._propertyBag;}
			}
		/// <summary>
		/// FUNCTION   : UIDispatcher
		/// DESCRIPTION: *Property* To execute code on UI Thread via Invoke method.
		/// </summary>
		public Dispatcher UIDispatcher
			{
				// The window's own dispatcher; pipeline and helper threads use it to run work on
				// the UI thread.
				get {return this.Dispatcher;}
			}
		/// <summary>
		/// FUNCTION   : XPSDocument
		/// DESCRIPTION: *Property*	Representation of the XPS Document.
		/// </summary>
		public IGPXPSDocumentData XPSDocument
			{
				// Null until Process has created the document data after the presentation UI.
				get {return this._gpXPSDocument;}
			}
		/// <summary>
		/// FUNCTION   : IGPUICommunicator
		/// DESCRIPTION: *Property*	Representation of UI communicator between filters.
		/// </summary>
		public IGPUICommunicator IGPUICommunicator
			{
				get {return this._gpUICommunicator;}
			}
		/// <summary>
		/// FUNCTION   : Handle
		/// DESCRIPTION: *Property*	Represents the Handle of the WPF window.
		/// </summary>
		public IntPtr Handle
			{
				get 
					{
						// A new WindowInteropHelper is made on each read; before the window's HWND
						// exists, its Handle is IntPtr.Zero.
						return new WindowInteropHelper(this).Handle;
					}
			}
		#endregion IGPController Members
	}
}
