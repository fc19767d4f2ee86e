/////////////////////////////////////////////////////////////////////////////
//
// Description: This class is a representation of General View for the
// GartaTec application. Its responsible to show the general view UI to the user.
// This class is inherited from Settings View.
////////////////////////////////////////////////////////////////////////////
using System;
using System.Windows.Forms;
using MIREVO;
using GartaTec.GPViewController;
using GartaTec.GPViewData;
using GartaTec.Properties;
using GartaTec.GPData;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GartaTec.GPView
{
    /// <summary>
    /// This class is an interactive class responsible for GUI view of General Settings.
    /// </summary>
    public class GeneralView : SettingsView
    {
        /// <summary>
        /// Member variables for the printer table and the target printer list.
        /// </summary>
        private System.Windows.Forms.BindingSource m_BindingSourceDGVPrinters = new System.Windows.Forms.BindingSource();
        /// <summary>
        /// Feeds the default-printer combo box. Its DataSource is the view data's own PrinterList,
        /// not the sorted grid copy, so combo box item indexes match PrinterList indexes;
        /// GetAndSetDefaultPrinterIndex, OncbDefaultPrinter_DrawItem and
        /// OncbDefaultPrinterItem_Hover all rely on that match.
        /// </summary>
        private System.Windows.Forms.BindingSource m_BindingSourceForTargetPrinter = new System.Windows.Forms.BindingSource();
        /// <summary>
        /// Holds a name-sorted copy of the printer list that backs the printer table. Grid row N
        /// shows entry N of this list, so the grid handlers can index it with a row index to mark a
        /// printer dirty. The same printer can sit at a different position in PrinterList.
        /// </summary>
        private List<PrinterInfoExt> m_PrintersGridList = new List<PrinterInfoExt>();
        
        ///< Member variable for maintaining the Row Index which was earlier when the user left the DataGridViewCell, so the rows are not highlighted in the printer table when the user leaves the selection in the grid
        private int iRowIndex = -1;
       
        ///< Member variable to store the small segoeui font which is used in the drawitem function of the "Target Printer Combobox" to draw each item
        private Font m_smallFont = new Font("Segoe UI Semibold", 9, FontStyle.Regular);

        /// <summary>
        /// Member variables for Redeem display and Currency symbol
        /// </summary>
        private System.Windows.Forms.BindingSource m_BindingSourceCBCurrency = new System.Windows.Forms.BindingSource();

        /// <summary>
        /// Constant for the row height of the Printer display Table
        /// </summary>
        private const int ROWHEIGHT_FOR_PRINTERTABLE = 25;
        /// <summary>
        /// Constant for the number of rows to display Printer display Table
        /// </summary>
        private const int NUMBER_OF_ROWS_TOBEDISPLAYED = 5;        
        /// <summary>
        /// Constant for the printer grid table width
        /// </summary>
        private const int PRINTERGRIDWIDTH = 545;

       
        /// <summary>
        /// Constructor for the GeneralView class to create the UI for
        /// General Settings view tab page.
        /// </summary>
        private GeneralView()
        {
            MIREVO.GPResult gpcResult = new MIREVO.GPResult();
            try
            {
                // Builds the printer table, default-printer combo box and their labels through
                // PrinterInitializeComponent before the remaining controls, so every control
                // exists before Init binds any data. An exception here is caught and kept only in
                // the local result.
                InitializeComponent();
                // Pen for the one-pixel border that OnbtnAdvanced_Paint draws around the Advanced
                // button while the mouse is over it.
                m_AdvancedBorderPen = new Pen(Color.FromArgb(143, 143, 143));
                gpcResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpcResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = "CGeneralView() :- " + ex.ToString();
            }
            finally
            {
            }
        }

        /// <summary>
        /// To activate the View
        /// This will be called when user click on the Tab for activation.
        /// </summary>
        /// <returns></returns>
        public override GPResult Activate()
        {
            MIREVO.GPResult gpcResult = new MIREVO.GPResult();
            try
            {
                // The flag is raised around base.Activate so that control changes made during
                // activation do not reach the change handlers, which mark settings dirty only
                // while the flag is false.
                m_bUpdatingUIData = true;
                base.Activate();
                m_bUpdatingUIData = false;
                // PrinterActivate reports S_OK unless it throws. The result is set to S_OK only
                // when PrinterActivate succeeds.
                if (!GPResult.FAILED(PrinterActivate()))
                {
                    gpcResult.ErrorCode = MIREVO.GPResult.S_OK;
                }
            }
            catch (System.Exception ex)
            {
                gpcResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = "Activate() failed " + ex.ToString();
            }
            finally
            {
            }
            return gpcResult;
        }

        /// <summary>
        /// To Deactivate the View for,
        /// This will be called before deactivate.
        /// </summary>
        /// <returns></returns>
        public override GPResult DeActivate()
        {
            MIREVO.GPResult gpcResult = new MIREVO.GPResult();
            try
            {
                base.DeActivate();
                gpcResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpcResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = "DeActivate() failed " + ex.ToString();
            }
            finally
            {
            }
            return gpcResult;
        }

        /// <summary>
        ///  One can do One-time Initialization of the attributes in Init()
        /// </summary>
        /// <param name="ViewData">One View Data Object is been sent by Control to View Object</param>
        /// <param name="Escape">Window Escape Object is passed by Control</param>
        /// <returns></returns>
        public override GPResult Init(ViewData ViewData, IEscape Escape)
        {
            MIREVO.GPResult gpcResult = new MIREVO.GPResult();
            try
            {
                // A repeated Init call returns at once. The flag is set only at the end of a fully
                // successful pass, so a pass that fails part way leaves the flag false and the
                // next call runs every step again.
                if (m_bIsInitialized)
                {
                    gpcResult.ErrorCode = GPResult.S_OK;
                }
                else if (!GPResult.FAILED(gpcResult = base.Init(ViewData, Escape)) == true)
                {
                    // The cast fails for any ViewData that is not a GeneralViewData. The
                    // InvalidCastException ends in the catch block as E_EXCEPTION.
                    m_GeneralViewData = (GeneralViewData)ViewData;
                    // Printer data comes from the PrintersViewData singleton and not from the
                    // ViewData argument. PrinterInit then stores the same instance again.
                    m_PrinterViewData = PrintersViewData.GetInstance;
                    if (m_PrinterViewData == null)
                    {
                        gpcResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                        gpcResult.ErrorMessage = "Unable to create printer view data.";
                    }
                    else
                    {
                        // Printer controls are bound before the arrow images are loaded and
                        // BindData runs. When PrinterInit fails, those later steps are skipped.
                        if (!GPResult.FAILED(PrinterInit(m_PrinterViewData, Escape)) == true)
                        {
                            // The arrow images are manifest resources of the running executable's
                            // assembly. If a resource name is not found, the stream is null and
                            // Image.FromStream throws, which takes the catch path.
                            System.Reflection.Assembly windowsFormsAssembly = System.Reflection.Assembly.LoadFrom(System.Windows.Forms.Application.ExecutablePath);
                            System.IO.Stream imageStreamArrowUp = windowsFormsAssembly.GetManifestResourceStream("GartaTec.Resource.Images.arrow-up.png");
                            m_imgArrowUp = Image.FromStream(imageStreamArrowUp);

                            System.IO.Stream imageStreamArrowDown = windowsFormsAssembly.GetManifestResourceStream("GartaTec.Resource.Images.arrow-down.png");
                            m_imgArrowDown = Image.FromStream(imageStreamArrowDown);
                            // The Advanced section starts closed: down arrow and hidden panel.
                            // This matches m_bAdvancedState, which starts false, so the first
                            // click in OnbtnAdvanced_Click opens it.
                            m_btnAdvanced.Image = m_imgArrowDown;
                            m_panelAdvanced.Visible = false;
                            // Only a successful BindData marks the view initialized and sets S_OK.
                            // Otherwise the BindData result is returned as it is.
                            if (!GPResult.FAILED(gpcResult = BindData()))
                            {
                                m_bIsInitialized = true;
                                gpcResult.ErrorCode = MIREVO.GPResult.S_OK;
                            }
                        }
                    }                                              
                }
            }
            catch (System.Exception ex)
            {
                gpcResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = "Init() :- " + ex.ToString();
            }
            return gpcResult;
        }

        /// <summary>
        /// One can be Save data to Registry or remote config database here.
        /// OnOk() is called when the Application is closed.
        /// </summary>
        /// <returns></returns>
        public override GPResult OnOk()
        {
            MIREVO.GPResult gpcResult = new MIREVO.GPResult();
            try
            {
                // General settings are saved first. The printer settings are saved only if that
                // save succeeds, and the printer result becomes the returned result.
                if (!GPResult.FAILED(gpcResult = m_GeneralViewData.OnOk()))
                {
                    // The FAILED check has no effect here. Only the assignment matters, so the
                    // caller receives whatever PrinterOnOk returned.
                    GPResult.FAILED(gpcResult = PrinterOnOk());
                }                                                             
            }
            catch (System.Exception ex)
            {
                gpcResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = " OnOk():- " + ex.ToString();
            }
            return gpcResult;
        }

        /// <summary>
        /// This method will should for Refresh the desire data.
        /// Note:- If not not interested in refresh the data from Core(s)
        /// then remove the function call from here.
        /// </summary>
        /// <param name="bRefreshFromCore">On Lunch, bRefreshFromCore is FALSE, else flag is sent as TRUE.</param>
        /// <returns></returns>
        public override GPResult OnRefresh(bool bRefreshFromCore)
        {
            GPResult gpcResult = new GPResult();
            try
            {
                // The flag stays raised for the whole refresh, and the finally block clears it
                // even after an exception. Without it, the CheckedChanged and SelectedIndexChanged
                // events raised by rebinding would set dirty flags for values the user never
                // changed.
                m_bUpdatingUIData = true;

                // General data is refreshed before the printer data. If it fails, the printer part
                // is not refreshed and its result is returned.
                if (!GPResult.FAILED(gpcResult = m_GeneralViewData.Refresh(bRefreshFromCore)))
                {
                    // ResetBindings(true) tells every control bound to this source to read both
                    // the item list and the current values again.
                    m_BindingSourceCBCurrency.ResetBindings(true);
                    // Called with the same bRefreshFromCore value. When it is false,
                    // PrinterOnRefresh changes nothing and only reports S_OK.
                    if (!GPResult.FAILED(gpcResult = PrinterOnRefresh(bRefreshFromCore)))
                    {
                        gpcResult.ErrorCode = MIREVO.GPResult.S_OK;
                    }
                }
            }
            catch (Exception ex)
            {
                gpcResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = "OnRefresh() :- " + ex.ToString();
            }
            finally
            {
                // Always cleared, so a refresh that throws does not leave the view ignoring user
                // changes.
                m_bUpdatingUIData = false;
            }
            return gpcResult;
        }

        /// <summary>
        /// This method will be should be called when the application  is closed.
        /// Here the UI objects and the GeneralViewData object will be cleared.
        /// </summary>
        /// <returns></returns>
        public override GPResult Flush()
        {
            GPResult gpcResult = new GPResult();
            try
            {
                // Raised so that handlers fired while controls lose their data do not set dirty
                // flags on settings data that is being cleared.
                m_bUpdatingUIData = true;

                // The settings object is detached before the view data is flushed. The change
                // handlers dereference GPSettingsData and expect it to be set.
                m_GeneralViewData.GPSettingsData = null;
                // A failed general flush keeps its error code but gets a fixed message, and
                // PrinterFlush is then skipped. Otherwise the printer part is flushed and its
                // result decides the outcome.
                if (GPResult.FAILED(gpcResult = m_GeneralViewData.Flush()))
                {
                    gpcResult.ErrorMessage = "GeneralView_Flush(...):- failed.";
                }
                else if (!GPResult.FAILED(gpcResult = PrinterFlush()))
                {
                    gpcResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch(Exception ex)
            {
                gpcResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = "GeneralView_Flush(...):- " + ex.ToString();
            }
            finally
            {
                m_bUpdatingUIData = false;
            }
            return gpcResult;
        }

        /// <summary>
        /// This method is used to ReLoad the data from core.
        /// This will be called when the user have chosen with Reset option from File Menu.
        /// Here the UI objects and the GeneralViewData object will bebeen cleared and reloaded with Product default values.
        /// </summary>
        /// <returns></returns>
        public override GPResult ReLoad()
        {
            GPResult gpcResult = new GPResult();
            try
            {
                m_bUpdatingUIData = true;

                // Reset to defaults runs in the same order as refresh: general data, then
                // printers. A failure in the first step skips the second.
                if (!GPResult.FAILED(gpcResult = m_GeneralViewData.ReLoad()))
                {
                    // PrinterReLoad rebinds the printer table and combo box through
                    // PrinterBindData after the printer data is reloaded.
                    if (!GPResult.FAILED(gpcResult = PrinterReLoad()))
                    {
                        gpcResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch(Exception ex)
            {
                gpcResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = "GeneralView_ReLoad(...):- " + ex.ToString();
            }
            finally
            {
                m_bUpdatingUIData = false;
            }
            return gpcResult;
        }

        /// <summary>
        /// Check the user entries and validate it.
        /// </summary>
        /// <returns></returns>
        public override GPResult OnValidate()
        {
            // No checks of its own; validation is left entirely to SettingsView.
            return base.OnValidate();
        }


        /// <summary>
        /// BindData() is a method to bind the UI Object with the Data Attribute.
        /// </summary>
        /// <returns></returns>
        public GPResult BindData()
        {
            GPResult gpcResult = new GPResult();
            try
            {
                // BindData both adds bindings and assigns the values directly. Each assignment
                // raises a change event, and this flag keeps those events from setting dirty
                // flags.
                m_bUpdatingUIData = true;
                //Display Welcome Screen Combobox
                m_cbDisplayWelcomeScreen.BeginUpdate();
                // The option list must be in place before SelectedIndex is bound or assigned,
                // otherwise the index would point into an empty list.
                m_cbDisplayWelcomeScreen.DataSource = m_GeneralViewData.DisplayWelcomeScreenOptionList;
                // OnPropertyChanged writes the selection back to WelcomeScreenIndex as soon as it
                // changes, not only when the combo box is validated. WinForms allows a single
                // binding per control property, so these Add calls suit one call per set of
                // controls.
                m_cbDisplayWelcomeScreen.DataBindings.Add("SelectedIndex", m_GeneralViewData, "WelcomeScreenIndex", false, DataSourceUpdateMode.OnPropertyChanged);
                // The direct assignment makes the control show the stored value at once, without
                // waiting for the binding to push it.
                m_cbDisplayWelcomeScreen.SelectedIndex = m_GeneralViewData.WelcomeScreenIndex;
                m_cbDisplayWelcomeScreen.EndUpdate();

                //Default BW printing
                m_chkbDefaultBWPrinting.DataBindings.Add("Checked", m_GeneralViewData, "DefaultBWPrinting", false, DataSourceUpdateMode.OnPropertyChanged);
                // The checked state comes from DefaultBWPrinting, while the next binding takes the
                // enabled state from a separate DefaultBWPrintingState property.
                m_chkbDefaultBWPrinting.Checked = m_GeneralViewData.DefaultBWPrinting;
                // When DefaultBWPrintingState turns the check box off, the check box raises no
                // mouse events of its own. OnGeneralView_MouseMove then shows its tooltip from the
                // parent.
                m_chkbDefaultBWPrinting.DataBindings.Add("Enabled", m_GeneralViewData, "DefaultBWPrintingState", false, DataSourceUpdateMode.OnPropertyChanged);
                //Close Preview on Job Complete
                m_chkbClosePreviewonJobComplete.DataBindings.Add("Checked", m_GeneralViewData, "WaitOnPrintJob", false, DataSourceUpdateMode.OnPropertyChanged);
                m_chkbClosePreviewonJobComplete.Checked = m_GeneralViewData.WaitOnPrintJob;

                //Hardware Acceleration
                m_chkbEnableHardwareAcceleration.DataBindings.Add("Checked", m_GeneralViewData, "HardwareAcceleration", false, DataSourceUpdateMode.OnPropertyChanged);
                m_chkbEnableHardwareAcceleration.Checked = m_GeneralViewData.HardwareAcceleration;

                // Optional savings
                m_chkbOptionalSavings.DataBindings.Add("Checked", m_GeneralViewData, "OptionalSaving", false, DataSourceUpdateMode.OnPropertyChanged);
                m_chkbOptionalSavings.Checked = m_GeneralViewData.OptionalSaving;
                                
                gpcResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpcResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = "BindData() :- " + ex.ToString();
            }
            finally
            {
                m_bUpdatingUIData = false;
            }
            return gpcResult;
        }

        /// <summary>
        /// Return the Unique ID for the View
        /// </summary>
        /// <returns></returns>
        public override ushort GetID()
        {
            // A fixed number that identifies this view among the settings views.
            return 102;
        }

        /// <summary>
        /// Returns the Tab Name
        /// </summary>
        /// <returns></returns>
        public override string GetViewName()
        {
            // Same text as the static GetTabName, so the tab caption can be read without an
            // instance.
            return GetTabName();
        }

        /// <summary>
        /// Returns the Tab Name
        /// </summary>
        /// <returns></returns>
        public static string GetTabName()
        {
            return GPStringResource.IDS_GENERAL_TAB_TEXT;
        }

        /// <summary>
        /// Flag to identify whether the Tab should be displayed or not.
        /// </summary>
        /// <returns></returns>       
        public override bool GetDisplayTab()
        {
            // The General tab is shown in every case.
            return true;
        }


        /// <summary>
        /// This method will be called when user clicks on Reset to Defaults button for 
        /// Error and warning settings which is used to set the Error and Warning messages which are Hidden by the user for which the user needs to see it again.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnbtnResetToDefaults_Click(object sender, EventArgs e)
        {
            GPResult gpcResult = new GPResult();
            try
            {
               
                // The reset runs only after the user answers Yes; No leaves every setting as it
                // is.
                DialogResult result = (DialogResult)MessageBox.Show(GPStringResource.IDS_RESETALLWARNINGS_TODEFAULT_MSG,
                                                                    GPStringResource.IDS_APPLICATION_TITLE_TEXT,
                                                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    // On failure the handler returns early with a fixed message. The result is
                    // local and is neither shown nor logged.
                    if (GPResult.FAILED(gpcResult = ResetErrorAndWarnings()))
                    {
                        gpcResult.ErrorMessage = "ResetErrorAndWarnings failed";
                        return;
                    }
                }
                gpcResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpcResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = ex.ToString();
            }
        }

        /// <summary>
        /// Set present Errors and Warning messages to the default.
        /// </summary>
        /// <returns></returns>
        public GPResult ResetErrorAndWarnings()
        {
            GPResult gpcResult = new GPResult();
            try
            {
                // The reset itself is done by the view data. This method only relays the result
                // and replaces the message on failure.
                if (GPResult.FAILED(gpcResult = m_GeneralViewData.ResetErrorAndWarnings()))
                {
                    gpcResult.ErrorMessage = "m_GeneralViewData.ResetErrorAndWarnings() failed";
                }
                else
                {
                    gpcResult.ErrorCode = MIREVO.GPResult.S_OK;
                }
            }
            catch (System.Exception ex)
            {
                gpcResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = "ResetErrorAndWarnings() " + ex.ToString();
            }
            return gpcResult;
        }

        /// <summary>
        /// Use the OnMainWndActivate() to keep the UI object status in sink
        /// with Current UI object(s). The objects(s) may be changed by the user
        /// when he is present on other views.
        /// This will be called when the Config UI is brought to focus.
        /// </summary>
        /// <returns></returns>
        public override GPResult OnMainWndActivate()
        {
            GPResult gpcResult = new GPResult();
            try
            {
                // Only the printer part needs syncing when the main window is activated, since
                // printers may have been added or removed while the window was in the background.
                if (!GPResult.FAILED(PrinterOnMainWndActivate()))
                {
                    gpcResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (System.Exception ex)
            {
                gpcResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = "OnMainWndActivate() :- " + ex.ToString();
            }
            return gpcResult;
        }
        /// <summary>
        /// This will be called when the selected index of "Status when Kiosk is idle" combobox is Changed.
        /// </summary>
        private void OncbDisplayWelcomeScreen_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selection changes made while the flag is raised come from binding or refresh code,
            // not from the user, so they do not mark the setting dirty.
            if( !m_bUpdatingUIData )
                m_GeneralViewData.GPSettingsData.DisplayWelcomeScreenDirtyFlag = true;
            return;
        }

        /// <summary>
        /// This will be called when the state of Default BW Printing Checkbox is Changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnchkbDefaultBWPrinting_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_bUpdatingUIData)
                m_GeneralViewData.GPSettingsData.DefaultBWPrintingDirtyFlag = true;
            return;
        }
        
        /// <summary>
        /// This will be called when the state of Close Preview on Job Complete Checkbox is Changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnchkbClosePreviewonJobComplete_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_bUpdatingUIData)
                m_GeneralViewData.GPSettingsData.WaitOnPrintJobDirtyFlag = true;
            return;
        }

        /// <summary>
        /// This will be called when the state of Hardware Accelerator Checkbox is Changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnchkbEnableHardwareAcceleration_CheckedChanged(object sender, EventArgs e)
        {
             if (!m_bUpdatingUIData)
                m_GeneralViewData.GPSettingsData.HardwareAccelerationDirtyFlag = true;
            return;
        }

        /// <summary>
        /// This will be called when the state of OptionalSaving Checkbox is Changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnchkbOptionalSavings_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_bUpdatingUIData)
                m_GeneralViewData.GPSettingsData.OptionalSavingDirtyFlag = true;
            return;
        }

        /// <summary>
        /// Shows the tooltip of the Default BW Printing Checkbox when the mouse moves over it while it is disabled.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnGeneralView_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // A disabled control gets no mouse events, so its tooltip cannot appear by itself.
                // The view's own MouseMove is used instead, and it does anything only while the
                // check box is disabled.
                if (!m_chkbDefaultBWPrinting.Enabled)
                {
                    // GetChildAtPoint returns only direct children of the view. This works because
                    // the check box is added straight to the view and not to a panel.
                    Control childControl = this.GetChildAtPoint(e.Location);
                    if (childControl != null)
                    {
                        // IsShown stops the tooltip from being shown again on every mouse move
                        // while the pointer stays over the check box.
                        if (childControl == m_chkbDefaultBWPrinting && !IsShown)
                        {
                            m_toolTipChkbDefaultBW.Show(GPStringResource.IDS_BWPRINTING_TOOLTIP_TEXT, m_chkbDefaultBWPrinting, m_chkbDefaultBWPrinting.Width / 2, m_chkbDefaultBWPrinting.Height);
                            IsShown = true;
                        }
                    }
                    else
                    {
                        // The tooltip is hidden only when the pointer is over no child at all.
                        // Moving from the check box straight onto another control keeps it open.
                        m_toolTipChkbDefaultBW.Hide(m_chkbDefaultBWPrinting);
                        IsShown = false;
                    }
                }
            }
            catch (System.Exception ex)
            {
                GPResult.LogException("OnGeneralView_MouseMove(...) :- " + ex.ToString());
            }
        }

        private void OncbDefaultPrinter_SelectionChangeCommitted(object sender, EventArgs e)
        {
            try
            {
                // No ValueMember is set, so SelectedValue is the bound PrinterInfoExt itself. The
                // cast gives null when nothing is selected.
                PrinterInfoExt printerInfo = (PrinterInfoExt)m_cbDefaultPrinter.SelectedValue;
                if (printerInfo != null)
                {
                    // SelectionChangeCommitted fires only for selections the user makes, not for
                    // SelectedIndex assignments in code. So only a user's choice rewrites the
                    // stored default printer name.
                    m_PrinterViewData.PrinterData.strDefaultPUN = printerInfo.strPUN;
                }
            }
            catch (System.Exception ex)
            {
                GPResult.LogException("OncbDefaultPrinter_SelectionChangeCommitted(...)" + ex.ToString());
            }
        }

        private void m_cbDefaultPrinter_MouseWheel(object sender, MouseEventArgs e)
        {
            // Scrolling the wheel changes the selection under the tooltip. The tooltip is hidden,
            // and RemoveAll clears the text SetToolTip attached, so a stale name is not shown
            // again.
            m_DefPrinterToolTip.Hide(m_cbDefaultPrinter);
            // Clears the text attached by SetToolTip so that it does not reappear by itself.
            m_DefPrinterToolTip.RemoveAll();
        }
        
        private void m_dgPrinters_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            GPResult gpcResult = new GPResult();
            try
            {
                // The sender test keeps the cast below from failing if the handler is ever
                // attached to another control.
                if (sender is System.Windows.Forms.DataGridView)
                {
                    if (!m_bUpdatingUIData)
                    {
                        // The row is marked dirty through the sorted grid list, since grid row N
                        // is entry N of that list. Rows changed while the flag is raised are left
                        // clean.
                        m_PrintersGridList[(sender as System.Windows.Forms.DataGridView).CurrentCell.RowIndex].bDirtyFlag = true;
                    }
                    // Check box edits are committed at once. The bound property then changes on
                    // the click itself, not when the cell loses focus, and CellValueChanged fires
                    // right away.
                    if (m_dgPrinters.CurrentCell is DataGridViewCheckBoxCell)
                    {
                        m_dgPrinters.CommitEdit(DataGridViewDataErrorContexts.Commit);
                    }
                }
                gpcResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpcResult.ErrorCode = GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = "m_dgPrinters_CurrentCellDirtyStateChanged():- " + ex.ToString();
            }
        }

        private void OndgPrinters_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Errors are logged only for cells that hold a value. Handling this event at all stops
            // DataGridView from showing its default error dialog.
            if (m_dgPrinters[e.ColumnIndex, e.RowIndex].Value != null)
            {
                MIREVO.GPResult.LogException("OndgPrinters_DataError() :-\r\n" +
                                        "Row Index = " + e.RowIndex +
                                        "\r\nCol Index = " + e.ColumnIndex +
                                        "\r\nContext:- " + e.Context.ToString() +
                                        "\r\nException:- " + e.Exception.ToString());
            }
        }

        private void OncbDefaultPrinter_DropDownClosed(object sender, EventArgs e)
        {
            try
            {
                // A closed drop-down or the focus leaving the box also hides the name tooltip.
                // DropDownClosed, MouseLeave and LostFocus share the same two calls.
                m_DefPrinterToolTip.Hide(m_cbDefaultPrinter);
                m_DefPrinterToolTip.RemoveAll();
            }
            catch (System.Exception ex)
            {
                GPResult.LogException("OncbDefaultPrinter_DropDownClosed(...):- " + ex.ToString());
            }
        }

        private void OncbDefaultPrinter_MouseLeave(object sender, EventArgs e)
        {
            try
            {
                m_DefPrinterToolTip.Hide(m_cbDefaultPrinter);
                m_DefPrinterToolTip.RemoveAll();
            }
            catch (System.Exception ex)
            {
                GPResult.LogException("OncbDefaultPrinter_MouseLeave(...) :- " + ex.ToString());
            }
        }

        private void OncbDefaultPrinter_LostFocus(object sender, EventArgs e)
        {
            try
            {
                m_DefPrinterToolTip.Hide(m_cbDefaultPrinter);
                m_DefPrinterToolTip.RemoveAll();
            }
            catch (System.Exception ex)
            {
                GPResult.LogException("OncbDefaultPrinter_LostFocus :- " + ex.ToString());
            }
        }

        private void OncbDefaultPrinter_MouseHover(object sender, EventArgs e)
        {
            try
            {
                // While the list is open, item tooltips come from OncbDefaultPrinterItem_Hover
                // instead, so this handler does nothing.
                if (!m_cbDefaultPrinter.DroppedDown)
                {
                    Graphics g = this.CreateGraphics();
                    // With nothing selected the cast gives null and reading PrinterName throws.
                    // The catch block logs that and no tooltip is shown.
                    string str = (m_cbDefaultPrinter.SelectedItem as PrinterInfoExt).PrinterName;
                    ConfigApp.FormatPrinterName(ref str);
                    // The name is measured in the combo box font after formatting, so the width is
                    // that of the text as it is shown.
                    float itemTextLength = g.MeasureString(str, m_cbDefaultPrinter.Font).Width;
                    // The cursor is changed from screen coordinates to view coordinates to match
                    // the combo box Bounds, which are relative to the view.
                    Point positionToBeDisplayed = this.PointToClient(new Point(Cursor.Position.X, Cursor.Position.Y));

                    // A tooltip appears only for names wider than ScaleX(175) pixels. Shorter
                    // names are cleared in the else branch.
                    if (itemTextLength > GPViewController.ViewController.ScaleX(175))
                    {
                        // Only the horizontal position is tested. A hover whose cursor X lies
                        // outside the box's left and right edges clears the tooltip.
                        if (m_cbDefaultPrinter.Bounds.Left <= positionToBeDisplayed.X && m_cbDefaultPrinter.Bounds.Right >= positionToBeDisplayed.X)
                        {
                            Point p = new Point(Cursor.Position.X + (int)GPViewController.ViewController.ScaleX(11), Cursor.Position.Y + (int)GPViewController.ViewController.ScaleY(17));

                            //To Fix The Issue Generated By Right Click In DropDown 
                            //The Below Four Lines Of Code Help To Hide The Tooltip For Selected List Item In Opened DropDown
                            m_DefPrinterToolTip.Hide(m_cbDefaultPrinter);
                            // SetToolTip attaches the full name to the box, and Show displays it
                            // at once instead of waiting for the tooltip's own delay.
                            m_DefPrinterToolTip.SetToolTip(m_cbDefaultPrinter, str);
                            m_DefPrinterToolTip.Show(str, m_cbDefaultPrinter);
                        }
                        else
                        {
                            // Hide plus RemoveAll is the same clearing used by the wheel, leave,
                            // focus and drop-down-closed handlers.
                            m_DefPrinterToolTip.Hide(m_cbDefaultPrinter);
                            m_DefPrinterToolTip.RemoveAll();
                        }
                    }
                    else
                    {
                        m_DefPrinterToolTip.Hide(m_cbDefaultPrinter);
                        m_DefPrinterToolTip.RemoveAll();
                    }
                }
            }
            catch (System.Exception ex)
            {
                GPResult.LogException("OncbDefaultPrinter_MouseHover(...) :- " + ex.ToString());
            }
        }

        private void OncbDefaultPrinter_SelectedValueChanged(object sender, EventArgs e)
        {
            MIREVO.GPResult gpcResult = new MIREVO.GPResult();
            try
            {
                // SelectedIndex assignments made in code while the flag is raised do not mark the
                // default printer dirty. PrinterOnMainWndActivate calls
                // GetAndSetDefaultPrinterIndex without raising the flag, so an index change there
                // does mark it.
                if (!m_bUpdatingUIData)
                {
                    m_PrinterViewData.PrinterData.DefaultPrnDirtyFlag = true;
                }
                gpcResult.ErrorCode = GPResult.S_OK;
            }
            catch( System.Exception ex )
            {
                gpcResult.ErrorCode = GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = ex.ToString();
            }

        }

        /// <summary>
        /// One-time Initialization.
        /// </summary>
        /// <param name="ViewData"></param>
        /// <param name="Escape"></param>
        /// <returns></returns>
        public GPResult PrinterInit(ViewData ViewData, IEscape Escape)
        {
            MIREVO.GPResult gpcResult = new MIREVO.GPResult();
            try
            {
                // A second call returns S_OK without rebinding. The flag is set only after
                // PrinterBindData succeeds.
                if (m_bPrinterIsInitialized)
                {
                    gpcResult.ErrorCode = GPResult.S_OK;
                }
                else
                {
                    m_PrinterViewData = (PrintersViewData)ViewData;

                    // Reads the decimal separator of the current thread's culture, for example ","
                    // under a culture that writes 1,5.
                    m_strCultureDecimalSeparator = System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                    System.Reflection.Assembly windowsFormsAssembly;
                    // Both images are read from the running executable's manifest resources. A
                    // missing resource leaves its image null, since each stream is checked before
                    // use.
                    windowsFormsAssembly = System.Reflection.Assembly.LoadFrom(System.Windows.Forms.Application.ExecutablePath);
                    // The B/W image is what OncbDefaultPrinter_DrawItem draws beside printers that
                    // are not color capable.
                    System.IO.Stream imageStreamNone = windowsFormsAssembly.GetManifestResourceStream("GartaTec.Resource.Images.blackWhite_label.png");
                    if (imageStreamNone != null)
                        m_ImgBW = Image.FromStream(imageStreamNone);

                    imageStreamNone = windowsFormsAssembly.GetManifestResourceStream("GartaTec.Resource.Images.FilePrinter.png");
                    if (imageStreamNone != null)
                        m_ImgFilePrinter = System.Drawing.Image.FromStream(imageStreamNone);

                    // Double buffering is turned on only after the grid and combo box are bound.
                    if (!GPResult.FAILED(gpcResult = PrinterBindData(m_PrinterViewData)))
                    {
                        //Enable Double Buffering for smooth transition.
                        this.DoubleBuffered = true;
                        m_bPrinterIsInitialized = true;
                    }
                }
                gpcResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpcResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = "Init(...) :- " + ex.ToString();
            }
            return (gpcResult);
        }

        /// <summary>
        /// Set the size of the printer table based on the number of printers available in the system.
        /// </summary>
        /// <returns></returns>
        private GPResult SetPrinterDataGridSize()
        {
            GPResult gpcResult = new GPResult();
            try
            {
                // The table is five rows high plus the header. With ScaleY(25) at 25 and the
                // 40-pixel header set in PrinterInitializeComponent, that is 5*25+40 = 165 pixels,
                // whatever the number of printers; more printers scroll.
                m_dgPrinters.Height = NUMBER_OF_ROWS_TOBEDISPLAYED * (int)GPViewController.ViewController.ScaleY(ROWHEIGHT_FOR_PRINTERTABLE) + m_dgPrinters.ColumnHeadersHeight;
                // Finds the grid's own vertical scroll bar among its child controls. First()
                // throws when there is none, which ends in the catch block.
                VScrollBar scrollBar = m_dgPrinters.Controls.OfType<VScrollBar>().First();
                if (scrollBar != null && scrollBar.Visible)
                {
                    // When the scroll bar shows, the grid is made wider by the system scroll bar
                    // width, so the three columns (303+121+121 = 545 unscaled) keep their full
                    // width beside it.
                    m_dgPrinters.Width = (int)(GPViewController.ViewController.ScaleX((int)SystemInformation.VerticalScrollBarWidth) + GPViewController.ViewController.ScaleX(PRINTERGRIDWIDTH));
                }
                else
                {
                    m_dgPrinters.Width = (int)GPViewController.ViewController.ScaleX(PRINTERGRIDWIDTH);
                }

                // The border panel is two scaled pixels larger in each direction. The grid sits at
                // (1,1) inside it, so a one-pixel frame shows on every side.
                m_panelBorderPrintersTable.Height = m_dgPrinters.Height + (int)GPViewController.ViewController.ScaleY(2);
                m_panelBorderPrintersTable.Width = m_dgPrinters.Width + (int)GPViewController.ViewController.ScaleX(2);

                gpcResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpcResult.ErrorCode = GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = ex.ToString();
            }
            return gpcResult;
        }


        /// <summary>
        /// PrinterBindData() is a method to bind the UI Object with the Data Attribute. 
        /// </summary>
        /// <param name="m_PrinterViewData"> PrintersViewData Local Object which is refreshed with object from Core(s).</param>        
        /// <returns> Return GPResult with TRUE on success.</returns>
        private GPResult PrinterBindData(PrintersViewData m_PrinterViewData)
        {
            MIREVO.GPResult gpcResult = new MIREVO.GPResult();
            try
            {
                m_bPrinterUpdatingUIData = true;

                // The grid list is filled and sorted only when empty. A rebind after PrinterReLoad
                // keeps the current entries; PrinterFlush empties the list and
                // PrinterOnRefresh(true) refills it.
                if (m_PrintersGridList.Count == 0)
                {
                    m_PrintersGridList.AddRange(m_PrinterViewData.PrinterList);
                    //Below Code Is Used To Sort The List.
                    m_PrintersGridList.Sort(new PrintCompare());
                }
                // The grid shows the sorted copy through a binding source, so ResetBindings on
                // that source can later redraw it after the list is refilled in place.
                m_BindingSourceDGVPrinters.DataSource = m_PrintersGridList;
                // Mono drops generated columns on every re-bind and makes them again only while
                // AutoGenerateColumns is set (.NET keeps them).
                if (0 == m_dgPrinters.Columns.Count) m_dgPrinters.AutoGenerateColumns = true;
                // Binding generates the columns that ColumnAlignment and
                // BindingColumnsWithProperty then address by index 0 to 3. Both steps throw if
                // fewer columns exist.
                m_dgPrinters.DataSource = m_BindingSourceDGVPrinters;

                // Column Alignment Can Be Set 
                if (!GPResult.FAILED(gpcResult = ColumnAlignment()))
                {
                    // The size is set after the columns exist and the rows are bound, because it
                    // depends on the header height and on whether the vertical scroll bar shows.
                    if (!GPResult.FAILED(gpcResult = SetPrinterDataGridSize()))
                    {
                        // Headers and property names are set only after sizing. If any step before
                        // fails, the combo box is not bound.
                        if (!GPResult.FAILED(gpcResult = BindingColumnsWithProperty()))
                        {
                            // Default Printer Combo box
                            m_cbDefaultPrinter.BeginUpdate();
                            // The combo box uses the unsorted PrinterList, not m_PrintersGridList,
                            // so its item order can differ from the table.
                            m_BindingSourceForTargetPrinter.DataSource = m_PrinterViewData.PrinterList;
                            m_cbDefaultPrinter.DataSource = m_BindingSourceForTargetPrinter;
                            // The default printer is selected only after the combo box has its
                            // items, since the index is looked up in the same PrinterList.
                            if (!GPResult.FAILED(gpcResult = GetAndSetDefaultPrinterIndex()))
                            {
                                // EndUpdate runs only on success. After a failed lookup the box
                                // stays inside BeginUpdate and does not redraw.
                                m_cbDefaultPrinter.EndUpdate();
                                gpcResult.ErrorCode = MIREVO.GPResult.S_OK;
                            }
                        }
                    }                    
                }
            }
            catch (Exception ex)
            {
                gpcResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = "BindData(...) :- " + ex.ToString();
            }
            finally
            {
                m_bPrinterUpdatingUIData = false;
            }
            return (gpcResult);
        }

        /// <summary>
        /// The Printer part is Activated when the view is activated.
        /// </summary>
        /// <returns></returns>
        public GPResult PrinterActivate()
        {
            MIREVO.GPResult gpcResult = new MIREVO.GPResult();

            try
            {
                // The flag keeps SelectedValueChanged and the grid handlers from marking data
                // dirty while the printer part is refreshed. The call passes false, and with false
                // PrinterOnRefresh skips its reload branch and only reports S_OK.
                m_bUpdatingUIData = true;
                
                //Rebind the combobox to make the printer highlighted.
                GPResult.FAILED(gpcResult = PrinterOnRefresh(false));

                gpcResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpcResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = "Activate() failed " + ex.ToString();
            }
            finally
            {
                m_bUpdatingUIData = false;
            }
            return gpcResult;
        }

        /// <summary>
        /// Save the data to Core(s) or server.
        /// </summary>
        /// <returns></returns>
        public GPResult PrinterOnOk()
        {
            GPResult gpcResult = new GPResult();
            try
            {
                // The result of the view data's OnOk is returned as it is. The catch block
                // replaces it only when that call throws.
                gpcResult = m_PrinterViewData.OnOk();
            }
            catch (System.Exception ex)
            {
                gpcResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = "OnOk() :- " + ex.ToString();
            }
            return gpcResult;
        }


        /// <summary>
        /// OnMainWndActivate() is been call on Activate to keep the UI to be in the current state of Objects.
        /// Updates the Printers combo box every time the Config UI comes to view
        /// </summary>
        /// <returns></returns>
        public GPResult PrinterOnMainWndActivate()
        {
            GPResult gpcResult = new GPResult();
            try
            {
                // The target printer list is updated through the singleton and not through
                // m_PrinterViewData. GetAndSetDefaultPrinterIndex reads that same instance after
                // Init stored it.
                if (!GPResult.FAILED(gpcResult = GartaTec.GPViewData.PrintersViewData.GetInstance.UpdateTargetPrinter()))
                {                                       
                    // Selects the current default printer again in the possibly changed list. If
                    // it is no longer in the list, the index becomes -1 and the combo box shows no
                    // selection.
                    GPResult.FAILED(gpcResult = GetAndSetDefaultPrinterIndex());
                }                
            }
            catch (System.Exception ex)
            {
                gpcResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = "PrinterOnMainWndActivate() :- " + ex.ToString();
            }
            return gpcResult;
        }

        /// <summary>
        /// Refresh the Object with the information from core.
        /// </summary>
        /// <param name="bRefreshFromCore">TRUE/FALSE to refresh the data from the core.</param>
        /// <returns></returns>
        public GPResult PrinterOnRefresh(bool bRefreshFromCore)
        {
            GPResult gpcResult = new GPResult();
            try
            {
                m_bPrinterUpdatingUIData = true;

                // Only a refresh from core reloads anything. With false the method changes nothing
                // and returns S_OK.
                if (bRefreshFromCore)
                {
                    // Any failed refresh is reported as E_FAIL, whatever code Refresh returned,
                    // and the grid keeps its old rows.
                    if (GPResult.FAILED(gpcResult = m_PrinterViewData.Refresh(bRefreshFromCore)))
                    {
                        gpcResult.ErrorCode = GPResult.E_FAIL;
                        return gpcResult;
                    }

                    // The grid list is refilled in place, not replaced, because the grid's binding
                    // source points at this very List object.
                    m_PrintersGridList.Clear();                    
                    m_PrintersGridList.AddRange(m_PrinterViewData.PrinterList);
                    // Sorted again because a fresh PrinterList may arrive in a different order.
                    // Grid row indexes must follow the sorted order.
                    m_PrintersGridList.Sort(new PrintCompare());

                    // ResetBindings(true) makes the grid read the refilled list again, including
                    // the number of rows.
                    m_BindingSourceDGVPrinters.ResetBindings(true);

                    // Resized after rebinding because the printer count decides whether the
                    // vertical scroll bar shows, and so the grid width.
                    if (GPResult.FAILED(gpcResult = SetPrinterDataGridSize()))
                    {
                        gpcResult.ErrorMessage = "SetPrinterDataGridSize() failed.";
                        return gpcResult;
                    }

                    // The combo box source already points at PrinterList, so a reset is enough to
                    // show the refreshed printers.
                    m_BindingSourceForTargetPrinter.ResetBindings(true);
                    // The selection is restored after the reset because the reset can leave the
                    // box with no valid index.
                    if(GPResult.FAILED(gpcResult = GetAndSetDefaultPrinterIndex()))
                    {
                        return gpcResult;
                    }                    
                }
                gpcResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpcResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = "OnRefresh() :- " + ex.ToString();
            }
            finally
            {
                m_bPrinterUpdatingUIData = false;
            }
            return gpcResult;
        }

        /// <summary>
        /// Clear the data.
        /// </summary>
        /// <returns></returns>
        public GPResult PrinterFlush()
        {
            GPResult gpcResult = new GPResult();
            try
            {
                m_bPrinterUpdatingUIData = true;

                // The printer settings object is detached before the view data is flushed, in the
                // same way Flush detaches GPSettingsData.
                m_PrinterViewData.PrinterData = null;
                // Clears only explicit data bindings on the combo box. Its DataSource stays set to
                // the target printer binding source.
                m_cbDefaultPrinter.DataBindings.Clear();
                m_PrintersGridList.Clear();
                // The grid list is emptied before the grid is unbound, so the next PrinterBindData
                // refills it from PrinterList.
                m_dgPrinters.DataSource = null;

                // A failed flush keeps its code and gets a fixed message. Success replaces the
                // code with S_OK.
                if (GPResult.FAILED(gpcResult = m_PrinterViewData.Flush()))
                {
                    gpcResult.ErrorMessage = "PrintersView_Flush(...):- failed";
                }
                else
                {
                    gpcResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (System.Exception ex)
            {
                gpcResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = "PrintersView_Flush(...):-" + ex.ToString();
            }
            finally
            {
                m_bPrinterUpdatingUIData = false;
            }
            return gpcResult;
        }

        /// <summary>
        /// Reload the data from the core.
        /// </summary>
        /// <returns></returns>
        public GPResult PrinterReLoad()
        {
            MIREVO.GPResult gpcResult = new MIREVO.GPResult();
            try
            {
                m_bPrinterUpdatingUIData = true;

                // PrinterBindData runs only after a successful reload, so the controls are never
                // rebound to data that failed to load.
                if (GPResult.FAILED(gpcResult = m_PrinterViewData.ReLoad()))
                {
                    gpcResult.ErrorMessage = "PrintersView_ReLoad(...):- failed.";
                }
                else if (!GPResult.FAILED(gpcResult = PrinterBindData(m_PrinterViewData)))
                {
                    gpcResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (System.Exception ex)
            {
                gpcResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = "PrintersView_ReLoad(...):-" + ex.ToString();
            }
            finally
            {
                m_bPrinterUpdatingUIData = false;
            }
            return gpcResult;
        }

        /// <summary>
        /// GetAndSetDefaultPrinterIndex() is a method to set the default Target printer Index based on the data from core.
        /// </summary>
        /// <returns> Return GPResult with TRUE on success.</returns>        
        private GPResult GetAndSetDefaultPrinterIndex()
        {
            GPResult gpcResult = new GPResult();

            int index = -1;
            try
            {
                // Linear search by unique printer name. Duplicate names select the first match,
                // and an empty list leaves the index at -1.
                for (int i = 0; i < m_PrinterViewData.PrinterList.Count; i++)
                {
                    // The string == operator compares values, not references. A null default name
                    // matches only an entry whose name is null too.
                    if (m_PrinterViewData.DefaultPrinterUniqueName == m_PrinterViewData.PrinterList[i].strPUN)
                    {
                        index = i;
                        break;
                    }
                }

                // Example: PrinterList holds A, B and C and the default name is B's, so the index
                // is 1. With no match, -1 clears the selection.
                m_cbDefaultPrinter.SelectedIndex = index;

                gpcResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpcResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = "GetAndSetDefaultPrinterIndex " + ex.ToString();
            }
            return (gpcResult);
        }


        /// <summary>
        /// Align the core items when binding
        /// </summary>
        /// <returns>Return GPResult with TRUE on success</returns>
        private GPResult ColumnAlignment()
        {

            GPResult gpcResult = new GPResult();
            try
            {
                // 303+121+121 = 545 unscaled pixels, the same as PRINTERGRIDWIDTH, so the three
                // visible columns fill the grid width that SetPrinterDataGridSize sets.
                m_dgPrinters.Columns[0].Width = (int)GPViewController.ViewController.ScaleX(303);
                m_dgPrinters.Columns[1].Width = (int)GPViewController.ViewController.ScaleX(121);
                m_dgPrinters.Columns[2].Width = (int)GPViewController.ViewController.ScaleX(121);
                // Only the name column is aligned left. The check box columns keep the centered
                // alignment of their default style.
                m_dgPrinters.Columns[0].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;

                gpcResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpcResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = "BindData(...) :- " + ex.ToString();
            }
            return (gpcResult);
        }

        private void OndgPrinters_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {

            GPResult gpcResult = new GPResult();
            try
            {
                // Values changed by binding or refresh code while the flag is raised return early,
                // so they neither mark the row dirty nor set mask bits.
                if (m_bUpdatingUIData)
                {
                    gpcResult.ErrorCode = GPResult.S_OK;
                    return;
                }
                // Mono changes a check box cell without raising CurrentCellDirtyStateChanged,
                // which marks the row on .NET.
                m_PrintersGridList[e.RowIndex].bDirtyFlag = true;
                // The column is taken from CurrentCell and not from e.ColumnIndex. Column 2 holds
                // duplex and column 1 color, in the order BindingColumnsWithProperty sets.
                if (2 == m_dgPrinters.CurrentCell.ColumnIndex)
                {
                    m_PrintersGridList[e.RowIndex].SetDuplexMaskBit(true);
                }
                else if (1 == m_dgPrinters.CurrentCell.ColumnIndex)
                {
                    // The color column sets the color mask bit. Invalidate redraws the combo box
                    // items, whose B/W icon is chosen from bColorCapability in
                    // OncbDefaultPrinter_DrawItem.
                    m_PrintersGridList[e.RowIndex].SetColorMaskBit(true);

                    //To Handle The B/W Icon In Drop Down.
                    m_cbDefaultPrinter.Invalidate();
                }
                gpcResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpcResult.ErrorCode = GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = "OndgPrinters_CellValueChanged():- " + ex.ToString();
            }
        }


        private MIREVO.GPResult BindingColumnsWithProperty()
        {
            GPResult gpcResult = new GPResult();
            try
            {
                // Columns are addressed by generated position, so this code expects at least four
                // generated columns. Fewer columns throw and BindData reports E_EXCEPTION.
                m_dgPrinters.Columns[0].HeaderText = GPStringResource.IDS_PRINTER_HEADERTEXT;
                m_dgPrinters.Columns[0].DataPropertyName = "FormattedPrinterName";
                m_dgPrinters.Columns[0].DisplayIndex = 0;
                // A read-only name column keeps the check boxes from looking focused when a
                // printer name is clicked.
                m_dgPrinters.Columns[0].ReadOnly = true; // So the checkboxes do not look focused when a printer name is clicked in the table
                

                //Used to handle the Color column in the Printer Table.
                //Any Special Characters Will Affect The Size Of The Column. 
                //Since Window Resource File Does Not Allow Direct Input Of Special Characters,
                //We Will Have To Handle The Column Width Accordingly.
                m_dgPrinters.Columns[1].DefaultCellStyle.BackColor = m_dgPrinters.Columns[0].DefaultCellStyle.BackColor;
                // Column 1 is bound to ColorCapable and column 2 to DuplexCapable.
                // OndgPrinters_CellValueChanged relies on these positions.
                m_dgPrinters.Columns[1].HeaderText = GPStringResource.IDS_COLOR_HEADER_TEXT;
                m_dgPrinters.Columns[1].DataPropertyName = "ColorCapable";
                m_dgPrinters.Columns[1].DisplayIndex = 1;

                m_dgPrinters.Columns[2].HeaderText = GPStringResource.IDS_DUPLEX_HEADERTEXT;
                m_dgPrinters.Columns[2].DataPropertyName = "DuplexCapable";
                m_dgPrinters.Columns[2].DisplayIndex = 2;

                // The fourth generated column stays bound but hidden from view.
                m_dgPrinters.Columns[3].Visible = false;

                // Generation is turned off once the columns are set up. Later rebinds keep these
                // headers and mappings instead of making new columns.
                m_dgPrinters.AutoGenerateColumns = false;
                gpcResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpcResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = "BindData(...) :- " + ex.ToString();
            }
            return (gpcResult);
        }

        /// <summary>
        /// Paint event which is used to increase the row of the printer table to n pixels.
        /// </summary>
        /// <param name="sender">dgPrinters</param>
        /// <param name="e">DataGridViewCellPaintingEventArgs</param>
        private void dgPrinters_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            GPResult gpcResult = new GPResult();
            Rectangle newRect = e.CellBounds;
            Rectangle rectangle = new Rectangle(newRect.X + (int)GPViewController.ViewController.ScaleX(6), e.CellBounds.Y - (int)GPViewController.ViewController.ScaleY(1), e.CellBounds.Width - (int)GPViewController.ViewController.ScaleX(5), e.CellBounds.Height);
            try
            {
                // Row index -1 is the header row, which keeps the header height from
                // PrinterInitializeComponent.
                if (e.RowIndex != -1)
                {
                   // Each data row is set to the scaled row height while it paints, so rows keep
                   // the height SetPrinterDataGridSize assumes in its five-row calculation.
                   m_dgPrinters.Rows[e.RowIndex].Height = (int)GPViewController.ViewController.ScaleY(ROWHEIGHT_FOR_PRINTERTABLE);
                }

            }
            catch (System.Exception ex)
            {
                gpcResult.ErrorCode = GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = "dgPrinters_CellPainting(...) :- " + ex.ToString();
            }
        }

        private void OndgPrinters_KeyDown(object sender, KeyEventArgs e)
        {
            GPResult gpcResult = new GPResult();
            try
            {
                // The sender is the grid itself. With no current cell, reading CurrentCell throws
                // and the catch block handles it.
                DataGridView cell = (sender as DataGridView);
                int columnIndex = cell.CurrentCell.ColumnIndex;
                int rowIndex = cell.CurrentCell.RowIndex;

                // Both tests come down to rowIndex being zero or more.
                if (rowIndex != -1 && -1 < rowIndex)
                {
                    Rectangle BoundinRectangle = m_dgPrinters.GetColumnDisplayRectangle(columnIndex, true);
                    Rectangle BoundingRectangleForCurrentRow = m_dgPrinters.GetRowDisplayRectangle(rowIndex, true);
                    // The redraw area grows by two pixels on each side. Example: a 121 by 25 cell
                    // at x 303 with its row at y 40 gives a rectangle at (301, 38) sized 125 by
                    // 29.
                    BoundinRectangle.X -= 2;
                    BoundinRectangle.Y = BoundingRectangleForCurrentRow.Y - 2;
                    BoundinRectangle.Height = m_dgPrinters.Rows[rowIndex].Cells[columnIndex].Size.Height + 4;
                    BoundinRectangle.Width = m_dgPrinters.Rows[rowIndex].Cells[columnIndex].Size.Width + 4;
                    // Passing true also redraws child controls inside the area, so the old cell's
                    // focus look is cleared when the keyboard moves the current cell.
                    m_dgPrinters.Invalidate(BoundinRectangle, true);
                    // Resets the field that stores the row index from when the user last left a
                    // grid cell.
                    iRowIndex = -1; 
                }
                gpcResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpcResult.ErrorCode = GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = " m_dgPrinters_KeyDown():- " + ex.ToString();
            }

        }

        /// <summary>
        /// This function is used to draw the items based on the index passed by the system
        /// This will be overridden
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OncbDefaultPrinter_DrawItem(object sender, DrawItemEventArgs e)
        {
            GPResult gpcResult = new GPResult();

            try
            {
                // Form.ActiveForm is null while no form of this application is active.
                Form ActiveForm = System.Windows.Forms.Form.ActiveForm;

                //If combobox is droped down we should show all the items irrespective of whether the form is active or not
                //In some scenarios combobox droppeddown event is getting fired after the lostfocus event of itself. Hence taking this into account
                if (ActiveForm != null || ((e.State & DrawItemState.ComboBoxEdit) != 0))
                {
                    // Index -1 is the box with no selected item, and nothing is drawn for it.
                    // Other indexes read PrinterList directly, which matches the combo box's data
                    // source.
                    if (e.Index >= 0)
                    {
                        PrinterInfoExt currentItem = m_PrinterViewData.PrinterList[e.Index];
                        string itemText = currentItem.PrinterName;
                        ConfigApp.FormatPrinterName(ref itemText);
                        Graphics g = e.Graphics;
                        // Item height is measured in the small font and used to center both the
                        // icon and the text vertically within the item bounds.
                        float itemTextHeight = g.MeasureString(itemText, m_smallFont).Height;

                        Brush backgroundBrush = new SolidBrush(Color.FromArgb(255, 240, 240, 240));
                        // The full item is painted first. The left strip, the selection color and
                        // the edit area gradient are painted over it in that order.
                        g.FillRectangle(backgroundBrush, e.Bounds);

                        //Draw the Border to the Left  hand side of the ComboBox with the B/W icon
                        Brush colorBrush = new SolidBrush(Color.FromArgb(255, 229, 229, 229));
                        // A strip ScaleX(25) pixels wide on the left side holds the B/W icon. The
                        // printer name starts just right of it, at ScaleX(28).
                        Rectangle colorRect = new Rectangle(e.Bounds.Left, e.Bounds.Top, (int)GPViewController.ViewController.ScaleX(25), e.Bounds.Height);
                        g.FillRectangle(colorBrush, colorRect);

                        Pen linePen = new Pen(Color.White);
                        Pen darkLinePen = new Pen(Color.FromArgb(210, 209, 209));
                        // Two vertical lines follow the strip's right edge: a white one at
                        // Right+1, then a darker one moved one pixel left.
                        Point pt1 = new Point(colorRect.Right + 1, colorRect.Top);
                        Point pt2 = new Point(colorRect.Right + 1, colorRect.Bottom);
                        g.DrawLine(linePen, pt1, pt2);

                        pt1.X -= 1;
                        pt2.X -= 1;
                        g.DrawLine(darkLinePen, pt1, pt2);

                        Color textColor = Color.Black;
                        // ShowAlways lets the name tooltips appear even when the form holding the
                        // combo box is not the active window.
                        m_DefPrinterToolTip.ShowAlways = true;
                        // A selected item gets a fill inset by one pixel on every side and white
                        // text.
                        if ((e.State & DrawItemState.Selected) != 0)
                        {
                            // selected item -- must draw these item manually
                            textColor = Color.White;
                            Brush GradientCol = new SolidBrush(Color.FromArgb(52, 160, 243));
                            Rectangle rect = new Rectangle(e.Bounds.Left + 1, e.Bounds.Top + 1, e.Bounds.Width - 2, e.Bounds.Height - 2);
                            g.FillRectangle(GradientCol, rect);
                        }

                        // The closed box's edit area gets a vertical gradient over the whole item
                        // and black text again, even when it draws the selected item.
                        if ((e.State & DrawItemState.ComboBoxEdit) != 0)
                        {
                            textColor = Color.Black;
                            LinearGradientBrush linearBrush =
                                   new LinearGradientBrush(e.Bounds, Color.FromArgb(240, 240, 240),
                                   Color.FromArgb(209, 209, 209), LinearGradientMode.Vertical);
                            g.FillRectangle(linearBrush, e.Bounds);
                        }

                        //Based On Capability Of Fetching B/W Icon
                        if (!currentItem.bColorCapability)
                        {
                            // The B/W icon is drawn only for printers whose bColorCapability is
                            // false, at ScaleX(5) from the left and with the same vertical offset
                            // as the text.
                            g.DrawImage(m_ImgBW, (float)(e.Bounds.Left + (int)GPViewController.ViewController.ScaleX(5)), e.Bounds.Top + (e.Bounds.Height - itemTextHeight) / 2f, (float)(int)GPViewController.ViewController.ScaleX(15), (float)(int)GPViewController.ViewController.ScaleY(16));
                        }

                        // Drawing Item Text
                        RectangleF drawBounds = new RectangleF(e.Bounds.Left + GPViewController.ViewController.ScaleX(28), e.Bounds.Top + (e.Bounds.Height - itemTextHeight) / 2f, GPViewController.ViewController.ScaleX(250), itemTextHeight);
                        // Text wider than the ScaleX(250) area ends in an ellipsis.
                        // OncbDefaultPrinterItem_Hover uses the same 250 threshold to show the
                        // full name.
                        StringFormat stringFormat = new StringFormat();
                        stringFormat.Trimming = StringTrimming.EllipsisCharacter;
                        g.DrawString(itemText, m_smallFont, new SolidBrush(textColor), drawBounds, stringFormat);
                        stringFormat.Alignment = StringAlignment.Center;
                        stringFormat.LineAlignment = StringAlignment.Center;

                        //if no drop down just hide the hover tool tip 
                        if (!m_cbDefaultPrinter.DroppedDown)
                        {
                            // While the list is closed no item is hovered, so the item tooltip is
                            // hidden and its text cleared on each redraw.
                            m_DefPrinterToolTipForHoveredItem.Hide(this);
                            m_DefPrinterToolTipForHoveredItem.RemoveAll();
                        }
                    }
                }            
            }
            catch (System.Exception ex)
            {
                gpcResult.ErrorCode = GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = "OncbDefaultPrinter_DrawItem():- " + ex.ToString();
            }
        }
        private void OncbDefaultPrinterItem_Hover(object sender, HoverEventArgs e)
        {
            GPResult gpcResult = new GPResult();
            try
            {
                Graphics g = this.CreateGraphics();
                // HoveredIndex is used as an index into PrinterList, in the same order as the
                // combo box items.
                string str = m_PrinterViewData.PrinterList[e.HoveredIndex].PrinterName;
                ConfigApp.FormatPrinterName(ref str);
                // The name is measured in the small font that DrawItem uses, so the width here
                // equals the drawn text width.
                float itemTextLength = g.MeasureString(str, m_smallFont).Width;
                Point topRightPosition;

                // The tooltip appears only for names wider than the ScaleX(250) area that DrawItem
                // gives the text, so only names cut with an ellipsis get one.
                if (itemTextLength > GPViewController.ViewController.ScaleX(250))
                {
                    // The tooltip is placed by subtracting the cursor size from the cursor
                    // position, then changing to view coordinates, and shown relative to the combo
                    // box.
                    topRightPosition = (Point)this.PointToClient(new Point((Cursor.Position.X - this.Cursor.Size.Width), Cursor.Position.Y - this.Cursor.Size.Height));
                    m_DefPrinterToolTipForHoveredItem.Show(str, m_cbDefaultPrinter, topRightPosition);
                }
                else
                {
                    m_DefPrinterToolTipForHoveredItem.Hide(m_cbDefaultPrinter);
                    m_DefPrinterToolTipForHoveredItem.RemoveAll();
                }
            }
            catch (System.Exception ex)
            {
                gpcResult.ErrorCode = GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = "OncbDefaultPrinterItem_Hover():- " + ex.ToString();
            }
        }

        /// <summary>
        /// Used to initialize the Printer Toolstrip for Dynamic layout
        /// </summary>
        private void PrinterInitializeComponent()
        {
            Font smallFont = new Font("Segoe UI", 9, FontStyle.Regular);
            Font largeFont = new Font("Segoe UI", 12, FontStyle.Regular);
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            this.m_dgPrinters = new System.Windows.Forms.DataGridView();
            this.m_lblPrinters = new System.Windows.Forms.Label();
            this.m_cbDefaultPrinter = new MetroComboBox();
            this.m_lblDefaultPrinter = new System.Windows.Forms.Label();
            this.m_DefPrinterToolTip = new System.Windows.Forms.ToolTip();
            m_DefPrinterToolTipForHoveredItem = new System.Windows.Forms.ToolTip();
            m_panelBorderPrintersTable = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.m_dgPrinters)).BeginInit();
            this.SuspendLayout();
            // 
            // m_dgPrinters
            // 
            this.m_dgPrinters.AllowUserToAddRows = false;
            this.m_dgPrinters.AllowUserToDeleteRows = false;
            this.m_dgPrinters.AllowUserToResizeColumns = false;
            this.m_dgPrinters.AllowUserToResizeRows = false;                       
            this.m_dgPrinters.BackgroundColor = System.Drawing.SystemColors.Window;                        
            this.m_dgPrinters.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_dgPrinters.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.m_dgPrinters.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;            
            dataGridViewCellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle.Font = smallFont;
            dataGridViewCellStyle.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle.SelectionBackColor = System.Drawing.SystemColors.GradientActiveCaption;
            dataGridViewCellStyle.SelectionForeColor = Color.White;
            dataGridViewCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.m_dgPrinters.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle;
            this.m_dgPrinters.ColumnHeadersHeight = (int)GPViewController.ViewController.ScaleY(40);
            this.m_dgPrinters.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.m_dgPrinters.EnableHeadersVisualStyles = false;
            this.m_dgPrinters.Location = new System.Drawing.Point((int)GPViewController.ViewController.ScaleX(1), (int)GPViewController.ViewController.ScaleY(1));
            this.m_dgPrinters.MultiSelect = false;
            this.m_dgPrinters.Name = "m_dgPrinters";
            this.m_dgPrinters.RowHeadersVisible = false;
            this.m_dgPrinters.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.m_dgPrinters.RowTemplate.Height = ROWHEIGHT_FOR_PRINTERTABLE;
            this.m_dgPrinters.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.m_dgPrinters.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.RowHeaderSelect;
            this.m_dgPrinters.ShowEditingIcon = false;            
            this.m_dgPrinters.TabIndex = 3;
            this.m_dgPrinters.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dgPrinters_CellPainting);
            this.m_dgPrinters.CurrentCellDirtyStateChanged += new System.EventHandler(this.m_dgPrinters_CurrentCellDirtyStateChanged);
            this.m_dgPrinters.DataError += new DataGridViewDataErrorEventHandler(this.OndgPrinters_DataError);
            this.m_dgPrinters.KeyDown += new KeyEventHandler(this.OndgPrinters_KeyDown);
            // 
            // m_lblPrinters
            // 
            this.m_lblPrinters.Font = largeFont;
            this.m_lblPrinters.Location = new System.Drawing.Point(26, 98);
            this.m_lblPrinters.Name = "m_lblPrinters";
            this.m_lblPrinters.Size = new System.Drawing.Size(83, 21);
            this.m_lblPrinters.TabIndex = 2;
            this.m_lblPrinters.Text = GPStringResource.IDS_LABEL_PRINTERS_TEXT;
            // 
            // m_cbDefaultPrinter
            // 
            this.m_cbDefaultPrinter.DrawMode = DrawMode.OwnerDrawFixed;
            this.m_cbDefaultPrinter.IntegralHeight = false;
            this.m_cbDefaultPrinter.ItemHeight = 35; // Height is increased by adding a space between the items. Hence this workaround is added
            this.m_cbDefaultPrinter.Location = new System.Drawing.Point(30, 42);
            this.m_cbDefaultPrinter.Name = "m_cbDefaultPrinter";
            this.m_cbDefaultPrinter.Size = new System.Drawing.Size(297, 35);
            this.m_cbDefaultPrinter.TabIndex = 1;
            this.m_cbDefaultPrinter.SelectionChangeCommitted += new System.EventHandler(this.OncbDefaultPrinter_SelectionChangeCommitted);
            this.m_cbDefaultPrinter.MouseWheel += new MouseEventHandler(this.m_cbDefaultPrinter_MouseWheel);
            this.m_cbDefaultPrinter.Hover += new HoverEventHandler(this.OncbDefaultPrinterItem_Hover);
            this.m_cbDefaultPrinter.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.OncbDefaultPrinter_DrawItem);
            this.m_cbDefaultPrinter.DropDownClosed += new System.EventHandler(this.OncbDefaultPrinter_DropDownClosed);
            this.m_dgPrinters.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.OndgPrinters_CellValueChanged);
            this.m_dgPrinters.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OndgPrinters_KeyDown);
            this.m_cbDefaultPrinter.SelectedValueChanged += new System.EventHandler(this.OncbDefaultPrinter_SelectedValueChanged);
            this.m_cbDefaultPrinter.LostFocus += new System.EventHandler(this.OncbDefaultPrinter_LostFocus);
            this.m_cbDefaultPrinter.MouseLeave += new System.EventHandler(this.OncbDefaultPrinter_MouseLeave);
            this.m_cbDefaultPrinter.MouseHover += new System.EventHandler(this.OncbDefaultPrinter_MouseHover);
            // 
            // m_lblDefaultPrinter
            // 
            this.m_lblDefaultPrinter.Font = largeFont;
            this.m_lblDefaultPrinter.Location = new System.Drawing.Point(26, 15);
            this.m_lblDefaultPrinter.Name = "m_lblDefaultPrinter";
            this.m_lblDefaultPrinter.Size = new System.Drawing.Size();
            this.m_lblDefaultPrinter.TabIndex = 0;
            this.m_lblDefaultPrinter.Text = GPStringResource.IDS_LABEL_TARGETPRINTERS_TEXT;
            this.m_lblDefaultPrinter.AutoSize = true;
            // 
            // m_panelBorderPrintersTable
            //

            m_panelBorderPrintersTable.Font = smallFont;
            m_panelBorderPrintersTable.BackColor = Color.Silver;
            m_panelBorderPrintersTable.Location = new System.Drawing.Point(31, 123);
            m_panelBorderPrintersTable.Name = "panel1";
            m_panelBorderPrintersTable.Size = new System.Drawing.Size(240, 127);
            m_panelBorderPrintersTable.TabIndex = 9;

            m_panelBorderPrintersTable.Controls.Add(this.m_dgPrinters);

            // 
            // GeneralView
            // 
            this.Controls.Add(this.m_lblPrinters);
            this.Controls.Add(this.m_cbDefaultPrinter);
            this.Controls.Add(this.m_lblDefaultPrinter);
            this.Controls.Add(this.m_panelBorderPrintersTable);
            
            this.Visible = true;
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Creates the controls of the General view.
        /// </summary>
        private void InitializeComponent()
        {
            Font smallFont = new Font("Segoe UI", 9, FontStyle.Regular);
            Font largeFont = new Font("Segoe UI", 12, FontStyle.Regular);
            this.components = new System.ComponentModel.Container();
            PrinterInitializeComponent();
            this.m_lblWelcomeScreen = new System.Windows.Forms.Label();
            this.m_cbDisplayWelcomeScreen = new MetroComboBox();
            this.m_chkbDefaultBWPrinting = new System.Windows.Forms.CheckBox();
            this.m_chkbClosePreviewonJobComplete = new System.Windows.Forms.CheckBox();
            this.m_chkbEnableHardwareAcceleration = new System.Windows.Forms.CheckBox();
            this.m_lblDefaultJobType = new System.Windows.Forms.Label();
            this.m_toolTipChkbDefaultBW = new System.Windows.Forms.ToolTip(this.components);
            this.m_btnAdvanced = new System.Windows.Forms.Button();
            this.m_panelAdvanced = new System.Windows.Forms.Panel();
            this.m_chkbOptionalSavings = new System.Windows.Forms.CheckBox();
            this.m_btnResetToDefaults = new MetroButton();
            this.m_panelAdvanced.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_lblWelcomeScreen
            // 
            this.m_lblWelcomeScreen.AutoSize = true;
            this.m_lblWelcomeScreen.Font = largeFont;
            this.m_lblWelcomeScreen.Location = new System.Drawing.Point(417, 306);
            this.m_lblWelcomeScreen.Name = "m_lblGPDefaultPrinter";
            this.m_lblWelcomeScreen.Size = new System.Drawing.Size(126, 21);
            this.m_lblWelcomeScreen.TabIndex = 14;
            this.m_lblWelcomeScreen.Text = GPStringResource.IDS_LABEL_WELCOMESCREEN_TEXT;
            // 
            // m_cbDisplayWelcomeScreen
            // 
            this.m_cbDisplayWelcomeScreen.Font = smallFont;
            this.m_cbDisplayWelcomeScreen.Location = new System.Drawing.Point(421, 335);
            this.m_cbDisplayWelcomeScreen.Name = "m_cbDisplayWelcomeScreen";
            this.m_cbDisplayWelcomeScreen.Size = new System.Drawing.Size(175, 24);
            this.m_cbDisplayWelcomeScreen.TabIndex = 4;
            this.m_cbDisplayWelcomeScreen.SelectedIndexChanged += new System.EventHandler(this.OncbDisplayWelcomeScreen_SelectedIndexChanged);
            this.m_cbDisplayWelcomeScreen.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.DisplayWelcomeScreen_DrawItem);
            // 
            // m_chkbDefaultBWPrinting
            // 
            this.m_chkbDefaultBWPrinting.AutoSize = true;
            this.m_chkbDefaultBWPrinting.Font = smallFont;
            this.m_chkbDefaultBWPrinting.Location = new System.Drawing.Point(30, 337);
            this.m_chkbDefaultBWPrinting.Name = "m_chkbDefaultBWPrinting";
            this.m_chkbDefaultBWPrinting.Size = new System.Drawing.Size(15, 14);
            this.m_chkbDefaultBWPrinting.TabIndex = 3;
            this.m_chkbDefaultBWPrinting.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.m_chkbDefaultBWPrinting.UseVisualStyleBackColor = true;
            this.m_chkbDefaultBWPrinting.Text = GPStringResource.IDS_CHECKBOX_DEFAULTTOBW_TEXT;
            this.m_chkbDefaultBWPrinting.CheckedChanged += new System.EventHandler(this.OnchkbDefaultBWPrinting_CheckedChanged);
            // 
            // m_chkbClosePreviewonJobComplete
            // 
            this.m_chkbClosePreviewonJobComplete.AutoSize = true;
            this.m_chkbClosePreviewonJobComplete.Font = smallFont;
            this.m_chkbClosePreviewonJobComplete.Location = new System.Drawing.Point(21, 64);
            this.m_chkbClosePreviewonJobComplete.Name = "m_chkbClosePreviewonJobComplete";
            this.m_chkbClosePreviewonJobComplete.Size = new System.Drawing.Size(15, 14);
            this.m_chkbClosePreviewonJobComplete.TabIndex = 2;
            this.m_chkbClosePreviewonJobComplete.UseVisualStyleBackColor = true;
            this.m_chkbClosePreviewonJobComplete.Text = GPStringResource.IDS_CHECKBOX_CLOSEPREVIEW_ONJOBCOMPLETE_TEXT;
            this.m_chkbClosePreviewonJobComplete.CheckedChanged += new System.EventHandler(this.OnchkbClosePreviewonJobComplete_CheckedChanged);
            // 
            // m_chkbEnableHardwareAcceleration
            // 
            this.m_chkbEnableHardwareAcceleration.AutoSize = true;
            this.m_chkbEnableHardwareAcceleration.Font = smallFont;
            this.m_chkbEnableHardwareAcceleration.Location = new System.Drawing.Point(21, 12);
            this.m_chkbEnableHardwareAcceleration.Name = "m_chkbEnableHardwareAcceleration";
            this.m_chkbEnableHardwareAcceleration.Size = new System.Drawing.Size(15, 14);
            this.m_chkbEnableHardwareAcceleration.TabIndex = 0;
            this.m_chkbEnableHardwareAcceleration.UseVisualStyleBackColor = true;
            this.m_chkbEnableHardwareAcceleration.Text = GPStringResource.IDS_CHECKBOX_DISABLE_HARDWAREACCELERATION_TEXT;
            this.m_chkbEnableHardwareAcceleration.CheckedChanged += new System.EventHandler(this.OnchkbEnableHardwareAcceleration_CheckedChanged);
            // 
            // m_lblDefaultJobType
            // 
            this.m_lblDefaultJobType.AutoSize = true;
            this.m_lblDefaultJobType.Font = largeFont;
            this.m_lblDefaultJobType.Location = new System.Drawing.Point(26, 306);
            this.m_lblDefaultJobType.Name = "m_lblDefaultJobType";
            this.m_lblDefaultJobType.Size = new System.Drawing.Size(0, 21);
            this.m_lblDefaultJobType.TabIndex = 7;
            this.m_lblDefaultJobType.Text = GPStringResource.IDS_LABEL_DEFAULTTOJOBTYPE_TEXT;
            // 
            // m_btnAdvanced
            // 
            this.m_btnAdvanced.BackColor = System.Drawing.SystemColors.Control;
            this.m_btnAdvanced.Cursor = System.Windows.Forms.Cursors.Hand;
            this.m_btnAdvanced.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.m_btnAdvanced.FlatAppearance.BorderSize = 0;
            this.m_btnAdvanced.FlatAppearance.MouseDownBackColor = System.Drawing.SystemColors.Control;
            this.m_btnAdvanced.FlatAppearance.MouseOverBackColor = System.Drawing.SystemColors.Control;
            this.m_btnAdvanced.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_btnAdvanced.Font = largeFont;
            this.m_btnAdvanced.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_btnAdvanced.Location = new System.Drawing.Point(30, 373);
            this.m_btnAdvanced.Name = "m_btnAdvanced";
            this.m_btnAdvanced.Size = new System.Drawing.Size(566, 35);
            this.m_btnAdvanced.TabIndex = 6;
            this.m_btnAdvanced.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_btnAdvanced.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            this.m_btnAdvanced.UseVisualStyleBackColor = false;
            this.m_btnAdvanced.Text = GPStringResource.IDS_BUTTON_ADVANCED_TEXT;
            this.m_btnAdvanced.Click += new System.EventHandler(this.OnbtnAdvanced_Click);
            this.m_btnAdvanced.Paint += new System.Windows.Forms.PaintEventHandler(this.OnbtnAdvanced_Paint);
            this.m_btnAdvanced.MouseEnter += new System.EventHandler(this.OnbtnAdvanced_MouseEnter);
            this.m_btnAdvanced.MouseLeave += new System.EventHandler(this.OnbtnAdvanced_MouseLeave);
            // 
            // m_panelAdvanced
            // 
            this.m_panelAdvanced.BackColor = System.Drawing.SystemColors.Control;
            this.m_panelAdvanced.Controls.Add(this.m_chkbOptionalSavings);
            this.m_panelAdvanced.Controls.Add(this.m_btnResetToDefaults);
            this.m_panelAdvanced.Controls.Add(this.m_chkbEnableHardwareAcceleration);
            this.m_panelAdvanced.Controls.Add(this.m_chkbClosePreviewonJobComplete);
            this.m_panelAdvanced.Location = new System.Drawing.Point(30, 408);
            this.m_panelAdvanced.Name = "m_panelAdvanced";
            this.m_panelAdvanced.Size = new System.Drawing.Size(566, 128);
            this.m_panelAdvanced.TabIndex = 7;
            this.m_panelAdvanced.Visible = false;
            // 
            // m_chkbOptionalSavings
            // 
            this.m_chkbOptionalSavings.AutoSize = true;
            this.m_chkbOptionalSavings.Font = smallFont;
            this.m_chkbOptionalSavings.Location = new System.Drawing.Point(21, 38);
            this.m_chkbOptionalSavings.Name = "m_chkbOptionalSavings";
            this.m_chkbOptionalSavings.Size = new System.Drawing.Size(15, 14);
            this.m_chkbOptionalSavings.TabIndex = 1;
            this.m_chkbOptionalSavings.UseVisualStyleBackColor = true;
            this.m_chkbOptionalSavings.Text = GPStringResource.IDS_COUNTCANCELLED_PRINTJOBS_ASPAGESSAVED;
            this.m_chkbOptionalSavings.CheckedChanged += new System.EventHandler(this.OnchkbOptionalSavings_CheckedChanged);
            // 
            // m_btnResetToDefaults
            // 
            this.m_btnResetToDefaults.Location = new System.Drawing.Point(21, 93);
            this.m_btnResetToDefaults.Name = "m_btnResetToDefaults";
            this.m_btnResetToDefaults.Size = new System.Drawing.Size(236, 23);
            this.m_btnResetToDefaults.TabIndex = 3;
            this.m_btnResetToDefaults.UseVisualStyleBackColor = true;
            this.m_btnResetToDefaults.Text = GPStringResource.IDS_BUTTON_RESETTODEFAULTS_TEXT;
            this.m_btnResetToDefaults.Click += new System.EventHandler(this.OnbtnResetToDefaults_Click);
            // 
            // GeneralView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.m_panelAdvanced);
            this.Controls.Add(this.m_btnAdvanced);
            this.Controls.Add(this.m_lblDefaultJobType);
            this.Controls.Add(this.m_chkbDefaultBWPrinting);
            this.Controls.Add(this.m_cbDisplayWelcomeScreen);
            this.Controls.Add(this.m_lblWelcomeScreen);
            this.Location = new System.Drawing.Point(-10, 0);
            this.Name = "CGeneralView";
            this.Size = new System.Drawing.Size(650, 506);
            this.Visible = true;
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnGeneralView_MouseMove);
            this.m_panelAdvanced.ResumeLayout(false);
            this.m_panelAdvanced.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_dgPrinters)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        protected override void Dispose(bool disposing)
        {
            // The components container owns the tooltip created with it in InitializeComponent, so
            // disposing the container disposes that tooltip too.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Advanced

        private void OnbtnAdvanced_Click(object sender, EventArgs e)
        {
            GPResult gpcResult = new GPResult();
            try
            {
                // Each click flips m_bAdvancedState, swaps the arrow image and shows or hides the
                // panel. Init starts them all in the closed state.
                if (!m_bAdvancedState)
                {
                    m_btnAdvanced.Image = m_imgArrowUp;
                    m_bAdvancedState = true;
                    m_panelAdvanced.Visible = true;
                }
                else
                {
                    m_btnAdvanced.Image = m_imgArrowDown;
                    m_bAdvancedState = false;
                    m_panelAdvanced.Visible = false;

                }

                gpcResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpcResult.ErrorCode = GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = "btnShowLastActivity_MouseEnter() :- " + ex.ToString();
            }
        }

        private void OnbtnAdvanced_Paint(object sender, PaintEventArgs e)
        {
            GPResult gpcResult = new GPResult();
            try
            {
               
                base.OnPaint(e);

                // The hover border is drawn only while MouseEnter has set the flag. It is one
                // scaled pixel inside the button's right and bottom edges, so all four sides stay
                // visible.
                if (m_bIsMouseEnter)
                {
                    e.Graphics.DrawRectangle(m_AdvancedBorderPen, 0, 0,
                                                        m_btnAdvanced.Width - (int)GPViewController.ViewController.ScaleX(1),
                                                        m_btnAdvanced.Height - (int)GPViewController.ViewController.ScaleY(1));
                }
            }
            catch (Exception ex)
            {
                gpcResult.ErrorCode = GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = "OnbtnAdvanced_Paint() :- " + ex.ToString();
            }
        }

        private void OnbtnAdvanced_MouseEnter(object sender, EventArgs e)
        {
           
            GPResult gpcResult = new GPResult();
            try
            {
                // Only stores the state. The border appears the next time OnbtnAdvanced_Paint
                // runs.
                m_bIsMouseEnter = true;                
            }
            catch (Exception ex)
            {
                gpcResult.ErrorCode = GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = "OnbtnAdvanced_MouseEnter() :" + ex.ToString();
            }
        }

        private void OnbtnAdvanced_MouseLeave(object sender, EventArgs e)
        {
            GPResult gpcResult = new GPResult();
            try
            {
                // Cleared on leave, so a later paint of the button draws no border.
                m_bIsMouseEnter = false;
            }
            catch (Exception ex)
            {
                gpcResult.ErrorCode = GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = "OnbtnAdvanced_MouseLeave() :" + ex.ToString();
            }
        }
        #endregion

        #region Members

        private System.Windows.Forms.Label m_lblWelcomeScreen;
        private System.Windows.Forms.CheckBox m_chkbDefaultBWPrinting;        
        private System.Windows.Forms.CheckBox m_chkbClosePreviewonJobComplete;
        private System.Windows.Forms.CheckBox m_chkbEnableHardwareAcceleration;
        private System.Windows.Forms.Label m_lblDefaultJobType;
        private System.Windows.Forms.ToolTip m_toolTipChkbDefaultBW;
        private System.Windows.Forms.Button m_btnAdvanced;
        private System.Drawing.Image m_imgArrowUp;
        private System.Drawing.Image m_imgArrowDown;
        private System.Windows.Forms.Panel m_panelAdvanced;
        private MetroButton m_btnResetToDefaults;
        private System.Windows.Forms.CheckBox m_chkbOptionalSavings;
        private MetroComboBox m_cbDisplayWelcomeScreen;        
        private GeneralViewData m_GeneralViewData;
        /// <summary>
        /// The one shared instance returned by GetInstance. ReleaseInstance sets it back to null.
        /// </summary>
        private static GeneralView generalView = null;
        private bool m_bAdvancedState;
        /// <summary>
        /// Shared by the general and printer handlers: while true, they leave dirty flags and mask
        /// bits untouched.
        /// </summary>
        private bool m_bUpdatingUIData = false;
        /// <summary>
        /// Records whether the disabled-check-box tooltip is on screen, so OnGeneralView_MouseMove
        /// shows it once and hides it once.
        /// </summary>
        private bool IsShown = false;
        /// <summary>
        /// Set only by a fully successful Init; a later Init call then returns S_OK without binding
        /// again.
        /// </summary>
        private bool m_bIsInitialized = false;
        private bool m_bIsMouseEnter = false;
        private Pen m_AdvancedBorderPen;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Set by PrinterInit after PrinterBindData succeeds, so later PrinterInit calls skip
        /// binding.
        /// </summary>
        private bool m_bPrinterIsInitialized = false;
        /// <summary>
        /// The printer view data, taken from the PrintersViewData singleton in Init and
        /// PrinterInit.
        /// </summary>
        private PrintersViewData m_PrinterViewData;
        private bool m_bPrinterUpdatingUIData = false;

        private string m_strCultureDecimalSeparator;
         /// <summary>
        /// Members variables for Target printer, Printer List and Error and warning tool strip
        /// </summary>
        private Image m_ImgBW;
        private Image m_ImgFilePrinter;
        private System.Windows.Forms.Label m_lblDefaultPrinter;
        private System.Windows.Forms.Label m_lblPrinters;
        private System.Windows.Forms.DataGridView m_dgPrinters;
        /// <summary>
        /// Owner-drawn combo box for the default printer. Its drawing, tooltips and selection
        /// handlers all read the same PrinterList.
        /// </summary>
        private MetroComboBox m_cbDefaultPrinter;
        /// <summary>
        /// Tooltip for the closed combo box's selected name. Each clearing handler both hides it
        /// and removes its attached text.
        /// </summary>
        private System.Windows.Forms.ToolTip m_DefPrinterToolTip;
        /// <summary>
        /// Tooltip for hovered items in the open drop-down. DrawItem clears it when the list is
        /// closed.
        /// </summary>
        private System.Windows.Forms.ToolTip m_DefPrinterToolTipForHoveredItem;
        /// <summary>
        /// Gray frame panel that holds the printer grid. SetPrinterDataGridSize keeps it two pixels
        /// larger than the grid.
        /// </summary>
        private System.Windows.Forms.Panel m_panelBorderPrintersTable;

        #endregion

        #region Public Methods
        /// <summary>
        /// Used to get the instance of this class whenever its needed, if not available create one
        /// Exposed due to the fact that the Zoom function need an instance of this to reinitilizecomponents
        /// </summary>
        public static GeneralView GetInstance
        {
            get
            {
                // Created on first use. The constructor is private, so this is the only way to get
                // an instance. After ReleaseInstance, the next call builds a new view.
                if (generalView == null)
                {
                    generalView = new GeneralView();
                }
                return generalView;
            }
        }

        /// <summary>
        /// To release the object for the Garbage collector
        /// </summary>
        public static void ReleaseInstance()
        {
            // Drops the reference only. The old view is neither disposed nor flushed here.
            generalView = null;
        }

        /// <summary>
        /// DisplayWelcomeScreen Cb DrawItem event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void DisplayWelcomeScreen_DrawItem(object sender, DrawItemEventArgs e)
        {
            GPResult gpcResult = new GPResult();
            try
            {
                // The list index comes from the event. When the box has no item to draw, e.Index
                // is -1 and the indexer throws; the catch block handles that.
                string tempStringArray = m_GeneralViewData.DisplayWelcomeScreenOptionList[e.Index].ToString();
                // Drawing is passed to MetroComboBox.GetInstance along with the box's enabled
                // state, so a disabled box can be drawn differently.
                GPResult.FAILED(gpcResult = MetroComboBox.GetInstance.DrawComboBoxItem(e, tempStringArray, m_cbDisplayWelcomeScreen.Enabled));
            }
            catch (System.Exception ex)
            {
                gpcResult.ErrorCode = GPResult.E_EXCEPTION;
                gpcResult.ErrorMessage = "DisplayWelcomeScreen_DrawItem() : " + ex.ToString();
            }
        }
        private class PrintCompare : IComparer<PrinterInfoExt>
        {
            /// <summary>
            /// Orders printers by display name with the current culture's rules, so the table order
            /// can differ from one culture to another.
            /// </summary>
            public int Compare(PrinterInfoExt Info1, PrinterInfoExt Info2)
            {
                // String.Compare puts a null name before any non-null name and treats two nulls as
                // equal, so a printer with no name sorts first instead of throwing.
                return
                    String.Compare(Info1.PrinterName, Info2.PrinterName,
                     StringComparison.CurrentCulture);
            }
        }
        #endregion

    }
}
