/*
 * Serves both as the process's mode dispatcher and as a borderless settings window with a list of
 * pages on the left and a page panel on the right. Process reads ConfigApp.AppMode and then does
 * one of three things: it runs install, upgrade, repair, uninstall, init or set work through
 * ConfigDataRW and GPDefaultPrinter; it listens for requests; or it shows the window. Pages are
 * built on demand into SettingsTabs by TabSelection and hosted one at a time in pn_Container.
 * Loops walk SettingsTabs by index to validate, save, refresh, activate and route escapes.
 * ConfigApp.AppMode is shared state: its eUI and eConfig flags decide whether a listener window
 * exists, whether the 20-second idle timer runs and whether RequestShutDown exits.
 * ConfigApp.ActiveViewID picks the page shown. Process must run before the form is shown, because
 * it creates the m_ConfigDataRW that the pages and message handlers use.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using MIREVO;
using GartaTec.GPData;
using GartaTec.GPView;
using GartaTec.GPViewData;
using GartaTec.Properties;

namespace GartaTec.GPViewController
{
    /// <summary>
    /// Implements IEscape so settings pages can route escape calls through Escape. Implements
    /// IEscCallback so the controller itself can be one of the escape handlers, under the id
    /// ViewControllerID.
    /// </summary>
    public class ViewController : Form, IEscape, IEscCallback
    {
        /// <summary>
        /// The value 102 has three roles: the view id of the general page in TabSelection, the page
        /// used when ConfigApp.ActiveViewID is 0, and the escape id that OnEscape answers by
        /// setting the default printer.
        /// </summary>
        public const int ESC_SET_GP_DEFAULT = 102;
        /// <summary>
        /// Escape handler id that GetEscapeHandler maps to this controller. Any other id is looked
        /// up among the created pages by their GetID.
        /// </summary>
        public const UInt16 ViewControllerID = 1001;

        /// <summary>
        /// Escape handler ids a view reports a result to.
        /// </summary>
        public static class EscapeResult
        {
            /// <summary>
            /// The licence view itself: GPLicenseManager has already told the service dialog,
            /// so nothing else acts on a removed licence.
            /// </summary>
            public const int RemoveLicense = LicenseView.ViewID;
        }

        /// <summary>
        /// Design size of the client area. ScaleX and ScaleY compare the client size recorded by
        /// the constructor with these values to scale hard-coded pixel offsets. Example: a recorded
        /// width of 1000 gives ScaleX(12) = 1000 * 12 / 800 = 15.
        /// </summary>
        private const Int32 WindowWidth = 800;
        private const Int32 WindowHeight = 598;
        /// <summary>
        /// Name of the page last placed into pn_Container by TabSelection. OnViewChange compares it
        /// with the clicked item's text and does nothing when they match.
        /// SetActiveViewAndForegroudWindow uses it to find the list entry to select.
        /// </summary>
        private string PreviousViewName;
        /// <summary>
        /// Adds the drop-shadow class style. The form has FormBorderStyle.None, so this shadow and
        /// the one-pixel line drawn in CViewController_Paint are its only frame.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ClassStyle |= CS_DROPSHADOW;
                return cp;
            }
        }

        #region View Controller

        #region Member variables
        /// <summary>
        /// Win32 class style bit that the CreateParams override ORs into ClassStyle.
        /// </summary>
        private const Int32 CS_DROPSHADOW = 0x00020000;

        /// <summary>
        /// Full-opacity close image, shown while the pointer is over the close button;
        /// m_ImageFadedClose is the half-alpha copy shown the rest of the time. SetImageAndLogo
        /// loads both on a pool thread, so they are null until it finishes.
        /// </summary>
        private Image m_ImageClose;
        private Image m_ImageFadedClose;

        /// <summary>
        /// Index of the list row under the pointer, or -1 when there is none. ListItemBtnEffect
        /// colours that row; MouseMove and MouseLeave keep the value current.
        /// </summary>
        private Int32 m_nHoverItem = -1;
        /// <summary>
        /// Index of the last selected row. ItemSelectionChanged sets it only when a row becomes
        /// selected, never on deselection, so the accent colour and underline stay on the chosen
        /// row.
        /// </summary>
        private Int32 m_npreviousIndex;

        /// <summary>
        /// Pointer offset inside the pressed title control, taken at MouseDown. MouseMove subtracts
        /// it so the window keeps that same spot under the pointer while dragging.
        /// </summary>
        private Point m_MouseLocation = new Point();//variable which stores mouse location
        private Boolean m_bDragWindow = false; //flag which allows OR restricts window dragging

        /// <summary>
        /// Hidden window that receives request messages. Process creates it only when eUI or
        /// eConfig is set. RequestShutDown disposes it before exit, or Dispose does.
        /// </summary>
        private ReqListnerWND m_ReqListenerWND;
        /// <summary>
        /// Page the user last switched to. Only OnViewChange and SaveUIChanges set it, so it stays
        /// null until a list click changes the page.
        /// </summary>
        private IView m_ActiveView;
        /// <summary>
        /// Gate for OnCopyData and OnPrinterNotification. Copy-data requests are refused until
        /// StartListeningRequest sets it, and again after StopListeningRequest clears it.
        /// </summary>
        private bool m_bStartRequestListening = false;
        /// <summary>
        /// Idle shutdown timer of 20000 ms. It runs only while eUI is clear, and each time it
        /// elapses the process leaves config mode and asks to shut down. No SynchronizingObject is
        /// set, so Elapsed is raised on a thread-pool thread.
        /// </summary>
        private System.Timers.Timer m_RequestWaitTimer;
        /// <summary>
        /// Configuration reader and writer created by Process. Init, the page data, the printer and
        /// welcome-screen handlers and ActivateUIThread all use it. ActivateUIThread returns early
        /// while it is null.
        /// </summary>
        private ConfigDataRW m_ConfigDataRW = null;
        /// <summary>
        /// Created by Process. OnInitMode uses it, and so does escape 102 through
        /// SetZalviDorAsDefaultPrinter.
        /// </summary>
        private GPDefaultPrinter m_GPAsDefaultPrinter = null;
        /// <summary>
        /// Starts signalled. SaveUIChanges claims it with a zero-timeout WaitOne followed by Reset
        /// around ConfigDataRW.Set. If the event is already unsignalled, the save gives up with
        /// S_FALSE instead of waiting.
        /// </summary>
        private ManualResetEvent m_LocalDataLockevent;
        /// <summary>
        /// Client size recorded by the constructor. These fields are static so the static ScaleX
        /// and ScaleY can read them. They stay 0 until a ViewController is built; until then ScaleX
        /// and ScaleY return 0 for any input, because 0 differs from the design size.
        /// </summary>
        private static Int32 m_nWidth;
        private static Int32 m_nHeight;

        /// <summary>
        /// Created in Init, so it stays null when Process skips Init for the system user.
        /// </summary>
        private ToolTip m_ToolTip;
        /// <summary>
        /// One slot per EGPViews value, indexed by (int)EGPViews. A slot's page and page data stay
        /// null until the matching Create method fills them. Every loop over the pages skips null
        /// slots.
        /// </summary>
        private TabsData[] SettingsTabs = new TabsData[System.Enum.GetNames(typeof(EGPViews)).Length];
        /// <summary>
        /// Holds no images. CustomizeListViewItems attaches it as SmallImageList with a 93 by 30
        /// size, which makes each list row 30 pixels tall.
        /// </summary>
        private System.Windows.Forms.ImageList m_imgl = new System.Windows.Forms.ImageList();

        #endregion

        #region Controls

        //Since this class is also used in derived classes for some reason container created
        // in the derived classes is not shown in the UI. So the this Container object must be
        //be refered from this base class.
        private System.ComponentModel.IContainer components;
        private ListView m_lvOptions;
        private ColumnHeader columnHeader1;
        private MetroButton m_btnCancel;
        private MetroButton m_btnOK;
        private Label m_TitlePanel;
        private Label m_lblSeparator;
        private Label m_lblSettings;
        private PictureBox m_pbZalvidorLogo;
        private Image m_ZalviDorImage;
        private Button m_btnClose;
        private Label m_lblHorizontalSeparator;
        private Panel pn_Container;
        private MetroButton m_btnApply;
        #endregion

        /// <summary>
        /// Order matters in the constructor. InitializeComponent must run before the client size is
        /// recorded, and the size must be recorded before SetLocationForButtons, because that
        /// method's ScaleX and ScaleY calls read it. Failures stay in the local result and nothing
        /// is thrown.
        /// </summary>
        public ViewController()
        {
            GPResult hr = new GPResult();
            try
            {  
                // Created signalled, so the first save finds the event free.
                m_LocalDataLockevent = new ManualResetEvent(true);
                InitializeComponent();
                m_nWidth = this.ClientSize.Width;
                m_nHeight = this.ClientSize.Height;

                m_lblSettings.Text = GPStringResource.IDS_LABEL_SETTINGS_TEXT;
                this.Text = GPStringResource.IDS_APPLICATION_TITLE_TEXT;
                m_btnOK.Text = GPStringResource.IDS_BUTTON_SAVEANDCLOSE_TEXT;
                m_btnCancel.Text = GPStringResource.IDS_BUTTON_CANCEL_TEXT;
                m_btnApply.Text = GPStringResource.IDS_BUTTON_APPLY_TEXT;

                // If layout fails, the method returns before the Shown and Load handlers are
                // hooked, and no page is ever built for this form.
                if (MIREVO.GPResult.FAILED(hr = SetLocationForButtons()))
                    return;

                // Load fills the list and shows the first page. Shown starts the one-tick timer
                // that calls ShowUI once the form is up.
                this.Shown += new EventHandler(CViewController_Shown);
                this.Load += new System.EventHandler(CViewController_Load);
                hr.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (Exception e)
            {
                hr.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                hr.ErrorMessage = "CViewController() :-" + e.Message;
            }
        }

        /// <summary>
        /// Lays the buttons out from the right edge: Apply first, then Cancel to its left, then OK
        /// to the left of Cancel, each 12 pixels apart and 12 pixels above the bottom. this.Right
        /// and this.Bottom are the form's edges in screen coordinates, which equal Width and Height
        /// while the form sits at (0, 0). Example with width 800, height 598 and 99 by 23 buttons:
        /// Apply x = 800 - 99 - 12 = 689, Cancel x = 689 - 99 - 12 = 578, OK x = 467, all at y =
        /// 598 - 23 - 12 = 563.
        /// </summary>
        MIREVO.GPResult SetLocationForButtons()
        {
            MIREVO.GPResult hr = new MIREVO.GPResult();

            try
            {
                // Two pixels narrower than the form, matching the title panel's origin at (1, 1),
                // so the one-pixel border from CViewController_Paint shows on both sides.
                m_TitlePanel.Width = this.Width - 2;
                m_btnClose.Location = new Point(this.Right - m_btnClose.Width - (int)ScaleX(2), (int)ScaleY(2));
                m_btnApply.Location = new Point(this.Right - m_btnApply.Width - (int)ScaleX(12), this.Bottom - m_btnApply.Height - 12);
                m_btnCancel.Location = new Point(m_btnApply.Left - m_btnCancel.Width - 12, this.Bottom - m_btnCancel.Height - 12);
                m_btnOK.Location = new Point(m_btnCancel.Left - m_btnOK.Width - 12, this.Bottom - m_btnOK.Height - 12);
                // Fills the space to the right of the vertical separator, one scaled pixel short
                // of the edge: 800 - 150 - 1 = 649 at design size.
                pn_Container.Width = this.Width - m_lblSeparator.Right - (int)ScaleX(1);
                hr.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (Exception e)
            {
                hr.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                hr.ErrorMessage = "SetLocationForButtons() :- " + e.Message;
            }
            return hr;
        }

        #region Events
        /// <summary>
        /// Runs on the first show. It fills the list, hooks the hover and owner-draw handlers, sets
        /// the row and column sizes, hooks selection changes and then shows the saved page. A
        /// failure at any step returns early and leaves the page panel empty.
        /// </summary>
        void CViewController_Load(object sender, EventArgs e)
        {
            MIREVO.GPResult hr = new MIREVO.GPResult();

            try
            {
                // The list is OwnerDraw, so rows render only through listView1_DrawItem, which is
                // hooked right after the entries are added.
                hr = AddViewNames();
                if (GPResult.FAILED(hr))
                    return;

                this.m_lvOptions.MouseMove += new MouseEventHandler(listView1_MouseMove);
                this.m_lvOptions.DrawItem += new DrawListViewItemEventHandler(listView1_DrawItem);                

                hr = CustomizeListViewItems();
                if (GPResult.FAILED(hr))
                    return;

                m_lvOptions.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(listView1_ItemSelectionChanged);
                GPResult.FAILED(hr = SetActiveViewAndForegroudWindow());               
            }
            catch (Exception ex)
            {
                hr.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                hr.ErrorMessage = "CViewController_Load() : " + ex.ToString();
            }
        }

        /// <summary>
        /// Attaches the empty image list only for its row height, and widens the single column to
        /// 120 scaled pixels inside the 126-pixel-wide list.
        /// </summary>
        private GPResult CustomizeListViewItems()
        {
            GPResult hr = new GPResult();

            try
            {              
                m_imgl.ImageSize = new Size(93, 30);
                m_lvOptions.SmallImageList = m_imgl;
                m_lvOptions.Columns[0].Width = (int)ScaleX(120);
                hr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "CustomizeListViewItems() : " + e.ToString();
            }

            return hr;
        }

        /// <summary>
        /// Shows the page that ConfigApp.ActiveViewID names, where 0 means the general page (102).
        /// It then marks that page's list entry as selected and brings the window to the front.
        /// Only a TabSelection failure or an exception is returned; a foreground failure is noted
        /// in the message, but the code is reset to S_OK. Load calls this, and so does OnShowUI
        /// after it may have changed ActiveViewID.
        /// </summary>
        public GPResult SetActiveViewAndForegroudWindow()
        {
            GPResult hr = new GPResult();
            try
            {
                UInt16 usActiveViewID = ConfigApp.ActiveViewID;
                if (usActiveViewID == 0)
                    usActiveViewID = ViewController.ESC_SET_GP_DEFAULT;

                hr = TabSelection(usActiveViewID);
                if (GPResult.FAILED(hr))
                    return hr;

                // PreviousViewName was just set by TabSelection; selecting its item raises
                // ItemSelectionChanged, which finds the name unchanged and returns. The licence
                // view has no item.
                ListViewItem li = m_lvOptions.FindItemWithText(PreviousViewName);
                if (null != li)
                    li.Selected = true;

                hr = SetForegroundConfigAppWindow();
                if (GPResult.FAILED(hr))
                    hr.ErrorMessage = "SetForegroundConfigAppWindow failed.";

                hr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "SetActiveViewAndForegroudWindow() :- " + ex.Message;
            }
            return hr;
        }

        /// <summary>
        /// Builds the page for a view id, activates it and puts it into pn_Container: 102 is the
        /// general page, AboutView.ViewID the about page and LicenseView.ViewID the licence page.
        /// Any other id gives E_FAIL. The Create methods clear the panel first, so one page is
        /// hosted afterwards. Slots of earlier pages keep their views, and the save, refresh and
        /// escape loops still reach them.
        /// </summary>
        private GPResult TabSelection(UInt16 usSelectedViewID)
        {
            GPResult hr = new GPResult();
            try
            {
                UInt16 usViewID = usSelectedViewID;
                switch (usViewID)
                {
                    case ESC_SET_GP_DEFAULT:
                        {
                            hr = CreateGeneralView();                           

                            if (GPResult.FAILED(hr))
                                return hr;
                            SettingsTabs[(int)EGPViews.eGeneralView].m_SettingsView.Activate();
                            pn_Container.Controls.Add((Control)SettingsTabs[(int)EGPViews.eGeneralView].m_SettingsView);
                            PreviousViewName = SettingsTabs[(int)EGPViews.eGeneralView].m_SettingsView.ViewName;
                        }
                        break;
                    case AboutView.ViewID:
                        {
                            hr = CreateAboutView();

                            if (GPResult.FAILED(hr))
                                return hr;
                            SettingsTabs[(int)EGPViews.eAboutView].m_SettingsView.Activate();
                            // The about page is hosted only here, after Init and Activate;
                            // CreateAboutView does not add it to the panel.
                            pn_Container.Controls.Add((Control)SettingsTabs[(int)EGPViews.eAboutView].m_SettingsView);
                            PreviousViewName = SettingsTabs[(int)EGPViews.eAboutView].m_SettingsView.ViewName;
                        }
                        break;
                    // The licence view, opened as "@103" (the report program does so when the
                    // licence has expired); it has no entry in the list.
                    case LicenseView.ViewID:
                        {
                            hr = CreateLicenseView();

                            if (GPResult.FAILED(hr))
                                return hr;
                            SettingsTabs[(int)EGPViews.eLicenseView].m_SettingsView.Activate();
                            pn_Container.Controls.Add((Control)SettingsTabs[(int)EGPViews.eLicenseView].m_SettingsView);
                            PreviousViewName = SettingsTabs[(int)EGPViews.eLicenseView].m_SettingsView.ViewName;
                        }
                        break;
                    default:
                        {
                            hr.ErrorCode = GPResult.E_FAIL;
                            hr.ErrorMessage = ConfigApp.ActiveViewID + " - Invalid View ID.";
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "SetActiveViewAndForegroudWindow() :- " + e.Message;
            }
            return hr;
        }

        /// <summary>
        /// Defers ShowUI with a one-millisecond WinForms timer. ShowUI therefore runs on the UI
        /// thread from the message loop after the Shown event has returned, not inside it.
        /// </summary>
        void CViewController_Shown(object sender, EventArgs e)
        {
            try
            {
                System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
                t.Interval = 1;
                t.Tick += new EventHandler(timer_Tick);
                t.Start();
            }
            catch (Exception ex)
            {
                GPResult.LogException("CViewController_Shown(...): " + ex.ToString());
            }
        }

        /// <summary>
        /// Calls ShowUI with the saved view id. On failure the method returns before stopping the
        /// timer, so the next tick tries again. On success it replaces the wait cursor that Process
        /// set with the arrow, then stops and disposes the timer.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {   
            try
            {
                if (GPResult.FAILED(ShowUI(ConfigApp.ActiveViewID)))
                    return;

                this.Cursor = Cursors.Arrow;                

                System.Windows.Forms.Timer t = sender as System.Windows.Forms.Timer;
                t.Stop();
                t.Dispose();

            }
            catch (Exception ex)
            {
                GPResult.LogException("timer_Tick(...): " + ex.ToString());
            }
        }
        #endregion

        /// <summary>
        /// Empties every page slot, double-buffers the option list, loads configuration through
        /// m_ConfigDataRW, queues image loading on a pool thread and creates the tooltip. It needs
        /// Process to have created m_ConfigDataRW first. A failing ConfigDataRW.Init returns before
        /// the images and the tooltip are set up.
        /// </summary>
        public GPResult Init()
        {
            GPResult hr = new GPResult();
            try
            {
                Int32 total = System.Enum.GetNames(typeof(EGPViews)).Length;
                for (Int32 i = 0; i < total; i++)
                {
                    SettingsTabs[i].m_SettingsView = null;
                    SettingsTabs[i].m_ViewData = null;
                }                

                // The list is owner-drawn and repainted row by row on hover; double buffering
                // keeps those partial repaints from flickering.
                SetDoubleBuffered(m_lvOptions);

                //Get Config Data from core                
                hr = m_ConfigDataRW.Init();
                if (GPResult.FAILED(hr))
                    return hr;

                //Set the images and logo in separate threads so that 
                //UI will not hang.
                System.Threading.ThreadPool.QueueUserWorkItem(
                                new System.Threading.WaitCallback(this.SetImageAndLogo));                

                //Tooltip
                m_ToolTip = new ToolTip();                

                hr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "Init(.1.) :-" + e.Message;
            }
            return hr;
        }

        /// <summary>
        /// Runs on a thread-pool thread. It loads the logo and close images from the executable's
        /// embedded resources and assigns them through Invoke whenever the control belongs to
        /// another thread, because WinForms controls may only be changed on the thread that created
        /// them. Any exception is logged and leaves the images not yet assigned unset.
        /// </summary>
        private void SetImageAndLogo(object objState)
        {
            GPResult hr = new GPResult();

            try
            {
                //Loading zalvidor and close button.
                System.Reflection.Assembly myAssembly = System.Reflection.Assembly.LoadFrom(Application.ExecutablePath);
                System.IO.Stream myStream;

                myStream = myAssembly.GetManifestResourceStream("GartaTec.Resource.Images.zalvidor_logo.png");
                // A missing logo resource leaves m_ZalviDorImage null and the picture box empty.
                if (myStream != null)
                {
                    m_ZalviDorImage = Image.FromStream(myStream);
                }
                if (m_pbZalvidorLogo.InvokeRequired)
                {
                    MethodInvoker DelAssignZalviDorLogo = new MethodInvoker(() =>
                    {
                        m_pbZalvidorLogo.Image = m_ZalviDorImage;
                    });

                    m_pbZalvidorLogo.Invoke(DelAssignZalviDorLogo);
                }
                else
                {
                    m_pbZalvidorLogo.Image = m_ZalviDorImage;
                }

                myStream = myAssembly.GetManifestResourceStream("GartaTec.Resource.Images.close_btn.png");
                m_ImageClose = Image.FromStream(myStream);

                // Half alpha: the close button shows this faded copy until the pointer enters it,
                // when OnbtnClose_MouseEnter swaps in the full image.
                float fOpacity = 0.5F;
                m_ImageFadedClose = SetImageOpacity(m_ImageClose, fOpacity);
                if (m_btnClose.InvokeRequired)
                {
                    MethodInvoker DelSetCloseBtnImage = new MethodInvoker(() =>
                    {
                        m_btnClose.Image = m_ImageFadedClose;
                    });

                    m_btnClose.Invoke(DelSetCloseBtnImage);
                }
                else
                {
                    m_btnClose.Image = m_ImageFadedClose;
                }

                hr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                MIREVO.GPResult.LogException("SetImageAndLogo(...): " + ex.ToString());
            }
        }

        /// <summary>
        /// Returns a new bitmap of the same size, with the image drawn through a colour matrix
        /// whose Matrix33 entry scales alpha. A new ColorMatrix is the identity, so colours stay
        /// the same and only transparency changes. Example: at 0.5, a pixel with alpha 255 is drawn
        /// at about 128 and one with alpha 100 at about 50. If drawing throws, the error is logged
        /// and the still-blank, fully transparent bitmap is returned.
        /// </summary>
        private Image SetImageOpacity(Image imgPic, float fOpacity)
        {
            Bitmap bmpPic = new Bitmap(imgPic.Width, imgPic.Height);
            try
            {
                Graphics gfxPic = Graphics.FromImage(bmpPic);
                // Create a color matrix object
                System.Drawing.Imaging.ColorMatrix cmxPic = new System.Drawing.Imaging.ColorMatrix();
                cmxPic.Matrix33 = fOpacity;

                // Create image attributes
                System.Drawing.Imaging.ImageAttributes iaPic = new System.Drawing.Imaging.ImageAttributes();

                // Set the color (opacity) of the image
                iaPic.SetColorMatrix(cmxPic, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);

                // Now draw the semi-transparent version
                gfxPic.DrawImage(imgPic, new Rectangle(0, 0, bmpPic.Width, bmpPic.Height), 0, 0, imgPic.Width, imgPic.Height, GraphicsUnit.Pixel, iaPic);

                // Dispose of the object
                gfxPic.Dispose();
                return bmpPic;
            }
            catch (Exception e)
            {
                MIREVO.GPResult.LogException("SetImageOpacity(...) failed:- " + e.ToString());
            }
            return bmpPic;
        }

        /// <summary>
        /// Entry point after construction. It creates the config and default-printer helpers, loads
        /// config unless running as the system user, and creates the listener window and idle timer
        /// when eUI or eConfig is set. It then dispatches on the mode. The switch compares the
        /// whole ConfigApp.AppMode value rather than single bits, and a value matching no case
        /// gives E_FAIL.
        /// </summary>
        public GPResult Process()
        {
            GPResult hr = new GPResult();
            
            try
            {
                // Created before Init, which reads the configuration through it.
                m_ConfigDataRW = new ConfigDataRW();
                m_GPAsDefaultPrinter = new GPDefaultPrinter();

                // We are not going to get Config Data in constructor because in
                // that case the data will not be initialized in System mode
                if (!ConfigApp.m_bIsRunningAsSystemUser)
                {
                    hr = Init();
                    if (GPResult.FAILED(hr))
                    {
                        hr.ErrorMessage = "ViewController::Init() failed";
                        return hr;
                    }
                }

                // Only the interactive and config-listening modes take requests, so only they get
                // the listener window and the idle timer. In every other mode m_RequestWaitTimer
                // stays null.
                if (0 != (ApplicationMode.eUI & ConfigApp.AppMode) ||
                    0 != (ApplicationMode.eConfig & ConfigApp.AppMode))
                {
                    if (m_ReqListenerWND == null)
                    {
                        // Reading this.Handle creates the form's window if it does not exist yet,
                        // so the listener gets a valid owner handle even before the form is shown.
                        if (GPResult.FAILED(hr = ReqListnerWND.Create(this.Handle, out m_ReqListenerWND)))
                        {
                            hr.ErrorMessage = "ReqListnerWND::Create(...) failed.";
                            return hr;
                        }

                        // In config-listening mode without UI, 20 seconds with no restart end the
                        // process through OnTimerTick. StartListeningRequest decides whether the
                        // timer runs.
                        m_RequestWaitTimer = new System.Timers.Timer(20000);
						m_RequestWaitTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.OnTimerTick);                        
                    }
                }

                switch (ConfigApp.AppMode)
                {
                    case ApplicationMode.eInit:
                        {                           
                            hr = OnInitMode();
                            if (GPResult.FAILED(hr))
                                return hr;
                        }
                        break;
                    case ApplicationMode.eInstall:
                        hr = OnInstall();
                        if (GPResult.FAILED(hr))
                        {
                            hr.ErrorMessage = "OnInstall() failed.";
                            return hr;
                        }
                        break;
                    case ApplicationMode.eUpgrade:
                        hr = OnUpgrade();
                        if (GPResult.FAILED(hr))
                        {
                            hr.ErrorMessage = "OnUpgrade() failed.";
                            return hr;
                        }
                        break;
                    case ApplicationMode.eRepair:
                        hr = OnRepair();
                        if (GPResult.FAILED(hr))
                        {
                            hr.ErrorMessage = "OnRepair() failed.";
                            return hr;
                        }
                        break;
                    case ApplicationMode.eUninstall:
                        hr = OnUninstall();
                        if (GPResult.FAILED(hr))
                        {
                            hr.ErrorMessage = "OnUninstall() failed.";
                            return hr;
                        }
                        break;
                    case ApplicationMode.eConfig:
                        hr = OnConfigMode();
                        if (GPResult.FAILED(hr))
                        {
                            hr.ErrorMessage = "OnConfigMode() failed.";
                            return hr;
                        }
                        break;
                    case ApplicationMode.eSet:
                        hr = OnSettingMode();
                        if (GPResult.FAILED(hr))
                        {
                            hr.ErrorMessage = "OnSettingMode() failed.";
                            return hr;
                        }
                        break;
                    // Showing the form raises Load, which builds the pages, and then Shown, whose
                    // timer calls ShowUI. The wait cursor lasts until timer_Tick puts back the
                    // arrow.
                    case ApplicationMode.eUI:
                        this.Cursor = Cursors.WaitCursor;
                        this.Show();
                        break;                  
                    default:
                        hr.ErrorCode = GPResult.E_FAIL;
                        hr.ErrorMessage = "Invalid mode";
                        break;
                }
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "Process() :- " + e.ToString();
            }
            return hr;
        }

        /// <summary>
        /// Opens the request gate and arms the idle timer only when eUI is clear, so a visible
        /// window never times out. ShowUI sets eUI before calling this, which is what keeps the
        /// timer off during interactive use.
        /// </summary>
        GPResult StartListeningRequest()
        {
            GPResult hr = new GPResult();
            try
            {
                if (0 != (ApplicationMode.eUI & ConfigApp.AppMode))
                    m_RequestWaitTimer.Enabled = false;
                else
                    m_RequestWaitTimer.Enabled = true;

                m_bStartRequestListening = true;

                hr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "StartListningRequest() - " + e.ToString();
            }
            return hr;
        }

        /// <summary>
        /// Closes the request gate and stops the idle timer. Later copy-data requests are refused
        /// until StartListeningRequest runs again.
        /// </summary>
        GPResult StopListeningRequest()
        {
            GPResult hr = new GPResult();
            try
            {
                m_bStartRequestListening = false;

                m_RequestWaitTimer.Enabled = false;

                hr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "StopListingRequest() - " + e.ToString();
            }
            return hr;
        }

        /// <summary>
        /// Idle timeout. It closes the request gate, clears eConfig and asks to shut down.
        /// RequestShutDown exits only if eUI is also clear; with the window open, the process stays
        /// alive and the timer is disabled.
        /// </summary>
        private void OnTimerTick(Object source, System.Timers.ElapsedEventArgs e)
        {
            GPResult hr = new GPResult();
            try
            {
                hr = StopListeningRequest();
                if (GPResult.FAILED(hr))
                {
                    hr.ErrorMessage = "StopListingRequest() failed.";
                    return;
                }

                // Check for UI is done in this function
                ConfigApp.AppMode &= ~ApplicationMode.eConfig;
                hr = RequestShutDown();
                if (GPResult.FAILED(hr))
                {
                    hr.ErrorMessage = "RequestShutDown() failed.";
                    return;
                }
            }
            catch (Exception ex)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "OnTimerTick() " + ex.ToString();
            }
        }

        /// <summary>
        /// Handles WM_CA_SHOWUI from another process. wParam must carry Signature_SHOWUI. The low
        /// 16 bits of lParam, when not 0, replace ConfigApp.ActiveViewID: lParam 0x10067 is cast to
        /// 0x0067 = 103, which becomes the page id, while lParam 0 keeps the saved page. The form
        /// is then shown and switched to that page.
        /// </summary>
        public GPResult OnShowUI(IntPtr wParam, IntPtr lParam)
        {
            GPResult hr = new GPResult();
            try
            {
                if (ConfigApp.Signature_SHOWUI != (int)wParam)
                {
                    hr.ErrorCode = GPResult.E_FAIL;
                    hr.ErrorMessage = "Invalid Signature.";
                    return hr;
                }

                if ((UInt16)(int)lParam > 0)
                    ConfigApp.ActiveViewID = (UInt16)(int)lParam;

                this.Show();
                hr = SetActiveViewAndForegroudWindow();
                if (GPResult.FAILED(hr))
                    return hr;

                hr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "ShowUI - " + e.ToString();
            }
            return hr;
        }

        /// <summary>
        /// Finds the service dialog window by its class name and a title that carries
        /// ConfigApp.UserSID, and posts it the data-change message with its signature. PostMessage
        /// does not wait for the dialog to handle it. The returned code is S_OK unless an exception
        /// occurs, even when the window is not found or the post fails; only ErrorMessage records
        /// those cases.
        /// </summary>
        public GPResult SendNotificationToServiceDLG()
        {
            GPResult hr = new GPResult();
            try
            {
                IntPtr hServiceDlgWND = IntPtr.Zero;
                hr = GetServiceDlgWNDHandle(out hServiceDlgWND);
                if (GPResult.SUCCEEDED(hr))
                {
                    if (!NativeMethods.PostMessage(hServiceDlgWND,
                                                   ConfigApp.WM_CA_DATA_CHANGE_NOTIFICATION,
                                                   (UIntPtr)ConfigApp.Signature_DATA_CHANGE_NOTIFICATION,
                                                   UIntPtr.Zero))
                    {
                        hr.ErrorCode = GPResult.E_FAIL;
                        hr.ErrorMessage = "ServiceDlg is not able to process data change notification.";
                    }
                }
                else
                {
                    hr.ErrorMessage =
                        "GetServiceDlgWNDHandle(...) failed.";
                }
                hr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "SendNotificationToServiceDLG(...) :- " + e.ToString();
            }
            return hr;
        }

        /// <summary>
        /// Handles settings saved by another process. After the signature check, a visible window
        /// first tells the user with a message box and shows the wait cursor. The config is then
        /// reloaded and every created page is flushed, reloaded and refreshed from core. Refresh
        /// must come before ResetView so the pages read the new data. The finally restores the
        /// default cursor on every path, the early returns included.
        /// </summary>
        public GPResult OnDataChangeNotification(IntPtr pSignature)
        {
            GPResult hr = new GPResult();
            try
            {
                if (ConfigApp.Signature_DATA_CHANGE_NOTIFICATION != (int)pSignature)
                {
                    hr.ErrorCode = GPResult.E_FAIL;
                    hr.ErrorMessage = "Invalid Signature.";
                    return hr;
                }

                if (this.Visible)
                {
                    MessageBox.Show(this,
                                    GPStringResource.IDS_SETTING_MODIFIED_MSG,
                                    GPStringResource.IDS_APPLICATION_TITLE_TEXT,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Asterisk);
                    this.Cursor = Cursors.WaitCursor;
                }

                hr = m_ConfigDataRW.Refresh();
                if (GPResult.FAILED(hr))
                {
                    hr.ErrorMessage = "ConfigDataRW::Refresh() failed.";
                    return hr;
                }

                if (this.Visible)
                {
                    hr = ResetView(true);
                    if (GPResult.FAILED(hr))
                    {
                        hr.ErrorMessage = "ResetView() failed.";
                        return hr;
                    }
                }
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "OnDataChangeNotification(...) " + e.ToString();
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }           

            return hr;
        }

        /// <summary>
        /// Runs Flush, then ReLoad, then OnRefresh on each created page. A failing Flush or ReLoad
        /// skips only that page; a failing OnRefresh stops the loop. Either way the result is S_OK,
        /// so callers see only exceptions. bRefreshFromCore is passed through:
        /// OnDataChangeNotification passes true, ApplyUIChanges passes false.
        /// </summary>
        private GPResult ResetView(bool bRefreshFromCore)
        {
            GPResult hr = new GPResult();
            try
            {
                Int32 total = System.Enum.GetNames(typeof(EGPViews)).Length;

                for (Int32 i = 0; i < total; i++)
                {
                    if (null == SettingsTabs[i].m_SettingsView)
                        continue;

                    hr = SettingsTabs[i].m_SettingsView.Flush();
                    if (GPResult.FAILED(hr))
                        continue;      

                    hr = SettingsTabs[i].m_SettingsView.ReLoad();
                    if (GPResult.FAILED(hr))
                        continue;

                    hr = SettingsTabs[i].m_SettingsView.OnRefresh(bRefreshFromCore);
                    if (GPResult.FAILED(hr))
                    {
                        break;
                    }
                }
                hr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "ViewController_RefreshView() -" + e.ToString();
            }
            return hr;
        }

        GPResult SetForegroundConfigAppWindow()
        {
            GPResult hr = new GPResult();
            try
            {
                string sCurrentUser = string.Empty;
                if (System.Diagnostics.Process.GetCurrentProcess().StartInfo.EnvironmentVariables.ContainsKey("userdomain"))
                {
                    sCurrentUser = System.Diagnostics.Process.GetCurrentProcess().
                        StartInfo.EnvironmentVariables["userdomain"];
                }
                if (System.Diagnostics.Process.GetCurrentProcess().StartInfo.EnvironmentVariables.ContainsKey("username"))
                {
                    sCurrentUser = sCurrentUser + "\\" +
                        System.Diagnostics.Process.GetCurrentProcess().StartInfo.EnvironmentVariables["username"];
                }

                System.Diagnostics.Process[] instances =
                    System.Diagnostics.Process.GetProcessesByName(System.Diagnostics.Process.GetCurrentProcess().ProcessName);

                foreach (System.Diagnostics.Process Currprocess in instances)
                {
                    string sOtherUser = string.Empty;

                    if (System.Diagnostics.Process.GetCurrentProcess().StartInfo.EnvironmentVariables.ContainsKey("userdomain"))
                    {
                        sOtherUser = System.Diagnostics.Process.GetCurrentProcess().
                            StartInfo.EnvironmentVariables["userdomain"];
                    }
                    if (System.Diagnostics.Process.GetCurrentProcess().StartInfo.EnvironmentVariables.ContainsKey("username"))
                    {
                        sOtherUser = sOtherUser + "\\" +
                        System.Diagnostics.Process.GetCurrentProcess().StartInfo.EnvironmentVariables["username"];
                    }

                    if (sCurrentUser != sOtherUser)
                        continue;

                    if (Currprocess.Id == System.Diagnostics.Process.GetCurrentProcess().Id)
                        continue;

                    Int32 currentProcessID = 0;
                    // The thread that owns the current foreground window. Attaching this thread's
                    // input to it lets SetForegroundWindow succeed even though this process is not
                    // in the foreground.
                    uint foregroundThreadID = (uint)NativeMethods.GetWindowThreadProcessId(new HandleRef(this, NativeMethods.GetForegroundWindow()), out currentProcessID);
                    uint thisThreadID = NativeMethods.GetCurrentThreadId();

                    NativeMethods.AttachThreadInput(foregroundThreadID, thisThreadID, true);
                    // Stops at the first call that succeeds, with three attempts at most.
                    if (!NativeMethods.SetForegroundWindow(this.Handle) && !NativeMethods.SetForegroundWindow(this.Handle))
                        NativeMethods.SetForegroundWindow(this.Handle);

                    //To give focus to main form              
                    NativeMethods.SetFocus(this.Handle);
                    // Detached only after SetFocus, so the two threads share input state just for
                    // these calls.
                    NativeMethods.AttachThreadInput(foregroundThreadID, thisThreadID, false);
                    break;
                }

                hr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = ex.ToString();
            }
            return hr;
        }

        /// <summary>
        /// Marks the UI as up with eUI, brings the window to the front and opens the request gate.
        /// A foreground failure is noted but not returned; a failure to start listening is
        /// returned.
        /// </summary>
        public GPResult ShowUI(UInt16 usSelectedViewID)
        {
            GPResult hr = new GPResult();

            try
            {
                if (usSelectedViewID == 0)
                    usSelectedViewID = ViewController.ESC_SET_GP_DEFAULT;

                // Set before StartListeningRequest below, which reads eUI to keep the idle timer
                // off.
                ConfigApp.AppMode |= ApplicationMode.eUI;
                hr = SetForegroundConfigAppWindow();
                if (GPResult.FAILED(hr))
                    hr.ErrorMessage = "SetForegroundConfigAppWindow failed.";

                hr = StartListeningRequest();
                if (GPResult.FAILED(hr))
                {
                    hr.ErrorMessage = "StartListningRequest() failed.";
                    return hr;
                }
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_FAIL;
                hr.ErrorMessage = "ShowUI " + e.ToString();
            }
            return hr;
        }

        #region Events

        /// <summary>
        /// Save and close. If SaveUIChanges did not fail, the window is hidden, eUI is cleared and
        /// shutdown is requested, which exits the process. A failed validation or save leaves the
        /// window open on the page that failed.
        /// </summary>
        void btnOK_Click(object sender, EventArgs e)
        {
            GPResult hr = new GPResult();
            try
            {
                hr = SaveUIChanges();
                if (GPResult.FAILED(hr))
                    return;

                this.Hide();
                // eUI must be cleared before RequestShutDown, which otherwise keeps the process
                // running.
                ConfigApp.AppMode &= ~ApplicationMode.eUI;
                hr = RequestShutDown();
                if (GPResult.FAILED(hr))
                {
                    hr.ErrorCode = GPResult.E_FAIL;
                    hr.ErrorMessage = "RequestShutDown() failed.";
                }

            }
            catch (Exception ex)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "btnOK_Click(...): " + ex.ToString();
            }
        }

        /// <summary>
        /// Closes without saving: OnCloseUI hides the window, clears eUI and exits, and no page's
        /// OnOk and no ConfigDataRW.Set runs.
        /// </summary>
        void btnCancel_Click(object sender, EventArgs e)
        {
            GPResult hr = new GPResult();
            try
            {
                GPResult.FAILED(hr = OnCloseUI());
            }
            catch (Exception ex)
            {
                hr.ErrorCode = GPResult.E_FAIL;
                hr.ErrorMessage = ex.ToString();
            }
        }

        /// <summary>
        /// Saves in stages. First every created page is validated; then every page's OnOk runs;
        /// then, while holding m_LocalDataLockevent, ConfigDataRW.Set writes the data and other
        /// windows are notified. The first page that fails OnValidate stops the save, and its
        /// failure is returned. pFlag records whether this call holds the event, so the finally
        /// releases it after any early return or exception that follows Reset, and never twice.
        /// </summary>
        private GPResult SaveUIChanges()
        {
            GPResult hr = new GPResult();
            bool pFlag = false;
            try
            {
                SettingsView di = null;
                Int32 total = System.Enum.GetNames(typeof(EGPViews)).Length;

                for (Int32 i = 0; i < total; i++)
                {
                    if (null == SettingsTabs[i].m_SettingsView)
                        continue;

                    hr = SettingsTabs[i].m_SettingsView.OnValidate();
                    if (GPResult.FAILED(hr))
                    {
                        di = SettingsTabs[i].m_SettingsView;
                        break;
                    }
                }

                // When the failing page is not the one shown, the code switches to it. It
                // deactivates the current page, selects the failing page's list entry and
                // activates it. Selecting the entry raises ItemSelectionChanged, so OnViewChange
                // runs TabSelection for that page before Activate is called here. While
                // m_ActiveView is null, nothing is switched.
                if (di != null)
                {
                    if (!di.Equals(m_ActiveView) && m_ActiveView != null)
                    {
                        if (GPResult.FAILED(m_ActiveView.DeActivate()))
                            return hr;

                        m_ActiveView = di;

                        foreach (ListViewItem li in m_lvOptions.Items)
                        {
                            if (li.Text == di.ViewName)
                            {
                                li.Selected = true;
                                break;
                            }
                        }

                        if (GPResult.FAILED(m_ActiveView.Activate()))
                            return hr;
                    }
                    return hr;
                }

                for (Int32 i = 0; i < total; i++)
                {
                    if (null == SettingsTabs[i].m_SettingsView)
                        continue;

                    // Each page's OnOk result overwrites hr, so the check below sees only the
                    // result of the last created page.
                    hr = SettingsTabs[i].m_SettingsView.OnOk();
                }

                if (GPResult.FAILED(hr))
                    return hr;

                // A zero timeout tests the event without blocking. If it is unsignalled, the event
                // is held, and the changes are dropped with S_FALSE.
                pFlag = m_LocalDataLockevent.WaitOne(0);
                if (!pFlag)
                {
                    hr.ErrorCode = GPResult.S_FALSE;
                    hr.ErrorMessage = "Config Merge is in Progress so ignoring changes.";
                    return hr;
                }

                // Claimed from here until the Set call below, or until the finally runs; in that
                // span another save finds the event busy.
                m_LocalDataLockevent.Reset();
                pFlag = true;

                // CanSetData always returns S_OK, so the write below runs whenever the lock was
                // taken.
                hr = CanSetData();
                if (GPResult.FAILED(hr))
                    return hr;

                if (GPResult.S_OK == hr.ErrorCode)
                {
                    hr = m_ConfigDataRW.Set();
                    if (GPResult.FAILED(hr))
                    {
                        hr.ErrorMessage = "CGPConfigRW::Set() failed. :-";
                        return hr;
                    }

                    // Released before notifying, so the lock is not held while messages are
                    // posted. pFlag is cleared so the finally does not call Set again.
                    m_LocalDataLockevent.Set();
                    pFlag = false;

                    hr = SendDataChangeNotification();
                    if (GPResult.FAILED(hr))
                        hr.ErrorMessage = "SendDataChangeNotification() failed.";
                }
                hr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "SaveUIChanges(): " + e.ToString();
            }
            finally
            {
                try
                {
                    if (pFlag)
                    {
                        m_LocalDataLockevent.Set();
                    }
                }
                catch (Exception e)
                {
                    hr.ErrorCode = GPResult.E_EXCEPTION;
                    hr.ErrorMessage = e.ToString();
                }
            }
            return hr;
        }

        private delegate GPResult DelActivateUI(bool bRefreshFromCore, UInt16 unView);

        /// <summary>
        /// Tracks the row under the pointer and invalidates only that row's rectangle, so the draw
        /// handler repaints one row in the hover colour. When the pointer leaves every row, the old
        /// row is invalidated and the index goes back to -1.
        /// </summary>
        private void listView1_MouseMove(object sender, MouseEventArgs e)
        {

            try
            {
                ListViewItem item = m_lvOptions.GetItemAt(e.Location.X, e.Location.Y);
               
                if (item != null)
                {
                    if (m_nHoverItem != item.Index)
                    {
                        m_nHoverItem = item.Index;
                        m_lvOptions.Invalidate(m_lvOptions.GetItemRect(item.Index, ItemBoundsPortion.Entire));
                    }
                }
                else if (-1 != m_nHoverItem)
                {
                    m_lvOptions.Invalidate(m_lvOptions.GetItemRect(m_nHoverItem, ItemBoundsPortion.Entire));
                    m_nHoverItem = -1;
                }

            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Records the selected index before OnViewChange runs, so the redraws that follow
        /// underline the new row.
        /// </summary>
        private void listView1_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            GPResult hr = new GPResult();
            try
            {
                if (e.IsSelected)
                {
                    m_npreviousIndex = e.ItemIndex;
                }

                GPResult.FAILED(hr = OnViewChange(sender, e));
            }
            catch (Exception ex)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = ex.ToString();
            }
        }

        /// <summary>
        /// Owner-draw handler for every row. While the form is disabled, it first fills the window
        /// colour over a rectangle that starts at the row's corner and is as large as the whole
        /// list. It then draws the row through ListItemBtnEffect.
        /// </summary>
        private void listView1_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            GPResult hr = new GPResult();

            try
            {
                if (!this.Enabled)
                {
                    e.Graphics.FillRectangle(new System.Drawing.SolidBrush(System.Drawing.SystemColors.Window), new System.Drawing.Rectangle(e.Bounds.X, e.Bounds.Y,
                                                                                        m_lvOptions.Width,
                                                                                        m_lvOptions.Height));
                }

                hr = ListItemBtnEffect(sender, e);
                if (GPResult.FAILED(hr))
                    hr.ErrorMessage = "ListItemBtnEffect(...) failed.";

                hr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "listView1_DrawItem() :- " + ex.ToString();
            }
        }

        /// <summary>
        /// Clears the hover state when the pointer leaves the list and repaints the row that was
        /// hovered so it loses the accent colour.
        /// </summary>
        private void OnlvOptions_MouseLeave(object sender, EventArgs e)
        {
            GPResult hr = new GPResult();
            try
            {
                if (-1 < m_nHoverItem)
                {
                    m_lvOptions.Invalidate(m_lvOptions.GetItemRect(m_nHoverItem, ItemBoundsPortion.Entire));
                }

                m_nHoverItem = -1;

                hr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = ex.ToString();
            }
        }

        /// <summary>
        /// Each activation starts a new STA thread, so ConfigDataRW.OnActivate runs off the UI
        /// thread. That thread then marshals MainWndActivate back to the UI thread.
        /// </summary>
        private void CViewController_Activated(object sender, EventArgs e)
        {
            try
            {
                System.Threading.Thread t1 =
                    new System.Threading.Thread(new System.Threading.ThreadStart(this.ActivateUIThread));
                t1.SetApartmentState(System.Threading.ApartmentState.STA);
                t1.Start();
            }
            catch (Exception ex)
            {
                MIREVO.GPResult.LogException("CViewController_Activated(...) :- " + ex.ToString());
            }
        }

        /// <summary>
        /// Returns early until Process has created the config object, and also when OnActivate
        /// fails. Invoke blocks this thread until MainWndActivate finishes on the UI thread. It is
        /// skipped when the form has no handle or when the call is already on the UI thread.
        /// </summary>
        private void ActivateUIThread()
        {
            try
            {
                if (null == m_ConfigDataRW)
                    return;

                if (GPResult.FAILED(m_ConfigDataRW.OnActivate()))
                    return;

                if (this.InvokeRequired && this.IsHandleCreated)
                {
                    this.Invoke(new DelMainWndActivate(this.MainWndActivate));
                }
            }
            catch (Exception e)
            {
                MIREVO.GPResult.LogException("ActivateUIThread() :- " + e.ToString());
            }
        }

        /// <summary>
        /// Signature used to Invoke MainWndActivate from ActivateUIThread.
        /// </summary>
        private delegate GPResult DelMainWndActivate();

        /// <summary>
        /// Closing the form by any route ends up in OnCloseUI, which hides the form, clears eUI and
        /// exits.
        /// </summary>
        void ViewController_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                GPResult.FAILED(OnCloseUI());
            }
            catch (Exception ex)
            {
                MIREVO.GPResult.LogException("ViewController_FormClosed(...) :- " + ex.ToString());
            }
        }
      

        /// <summary>
        /// Draws one list row. The selected row and the hovered row get accent blue and the other
        /// rows window text. The text is drawn vertically centred, and a 3-pixel accent underline
        /// goes under the selected row only.
        /// </summary>
        GPResult ListItemBtnEffect(object sender, DrawListViewItemEventArgs e)
        {
            GPResult hr = new GPResult();
            try
            {
                Rectangle rr = e.Bounds;
                rr.Height -= 3;
                rr.Width -= 4;
                rr.X += 2;

                // The selected row and the hovered row both get the accent text colour. A colour
                // is set only when it changes: each set redraws the item, which calls this again.
                if (m_npreviousIndex == e.Item.Index || m_nHoverItem == e.Item.Index)
                {
                    if (e.Item.ForeColor != Color.FromArgb(0, 157, 219))
                        e.Item.ForeColor = Color.FromArgb(0, 157, 219);
                    if (e.Item.BackColor != System.Drawing.SystemColors.Window)
                        e.Item.BackColor = System.Drawing.SystemColors.Window;
                }
                else if (e.Item.ForeColor != System.Drawing.SystemColors.WindowText)
                {
                    e.Item.ForeColor = System.Drawing.SystemColors.WindowText;
                }

                e.DrawText(TextFormatFlags.VerticalCenter | TextFormatFlags.LeftAndRightPadding);

                //To draw underline for the selected item in list view.
                if (m_npreviousIndex == e.Item.Index)
                {
                    // The underline's y is the bottom of the vertically centred text. Example: a
                    // row at Y 0, 30 pixels high, with text 21 pixels high gives 0 + (30 - 21) / 2
                    // = 4 after truncation, plus 21 = 25. The line runs from 7 scaled pixels in to
                    // the text width plus 2.
                    SizeF size = e.Graphics.MeasureString(e.Item.Text, m_lvOptions.Font);
                    int uHgt = e.Bounds.Y + (int)((e.Bounds.Height - size.Height) / 2) + (int)size.Height;

                    Point p1 = new Point(e.Bounds.X + (int)ScaleX(7), uHgt);
                    Point p2 = new Point(e.Bounds.X + (int)size.Width + (int)ScaleX(2), uHgt);
                    e.Graphics.DrawLine(new Pen(Color.FromArgb(0, 157, 219), 3), p1, p2);
                }

                hr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "BtnEffect(...) :- " + ex.ToString();
            }

            return hr;
        }

        #endregion

        #endregion

        /// <summary>
        /// Sends the custom request messages to their handlers and reports 1 in msg.Result when one
        /// is handled. Only WM_CA_REQUEST_MODE_NOTIFICATION reports 0, when its handler fails. None
        /// of the custom messages reach base.WndProc. Exceptions are caught, so a bad message does
        /// not escape into the message loop.
        /// </summary>
        protected override void WndProc(ref Message msg)
        {           
            GPResult hr = new GPResult();

            try
            {
                switch ((uint)msg.Msg)
                {
                    case ConfigApp.WM_CA_REQUEST_MODE_NOTIFICATION:
                        {
                            hr = OnRequestModeNotification(msg.WParam, msg.LParam);
                            if (GPResult.FAILED(hr))
                            {
                                msg.Result = (IntPtr)0;
                                hr.ErrorMessage = "OnRequestModeNotification(...) failed.";
                                return;
                            }
                        }
                        msg.Result = (IntPtr)1;
                        break;

                    // lParam points to a COPYDATASTRUCT that is valid only while this message is
                    // being handled, so OnCopyData reads it before returning.
                    case (uint)EConfigMessages.WM_COPYDATA:
                        hr = OnCopyData(msg.LParam);
                        if (GPResult.FAILED(hr))
                        {
                            hr.ErrorMessage = "OnCopyData(...) failed.";
                        }
                        msg.Result = (IntPtr)1;
                        break;

                    case ConfigApp.WM_CA_SHOWUI:
                        hr = OnShowUI(msg.WParam, msg.LParam);
                        if (GPResult.FAILED(hr))
                        {
                            hr.ErrorMessage = "OnShowUI(...) failed.";
                        }
                        msg.Result = (IntPtr)1;
                        break;
                    case ConfigApp.WM_CA_DATA_CHANGE_NOTIFICATION:
                        hr = OnDataChangeNotification(msg.WParam);
                        if (GPResult.FAILED(hr))
                        {
                            hr.ErrorMessage = "OnDataChangeNotification(...) failed.";
                        }
                        msg.Result = (IntPtr)1;
                        break;

                    // While the form is visible, WM_CLOSE is treated as closing the UI.
                    // base.WndProc is not called, so the form is not destroyed here; OnCloseUI
                    // hides it and calls Application.Exit.
                    case (uint)WindowsMessage.WM_CLOSE:
                        // Once hidden, the form is shutting down: a WM_CLOSE sent by
                        // Application.Exit itself (Mono's does) closes it.
                        if (!this.Visible)
                        {
                            base.WndProc(ref msg);
                            break;
                        }
                        hr = OnCloseUI();
                        if (GPResult.FAILED(hr))
                        {
                            hr.ErrorMessage = "OnCloseUI() failed.";
                        }
                        break;

                    case ConfigApp.WM_CA_WELCOME_SCREEN_SHOWN_NOTIFICATION:
                        hr = OnWelcomeScreenShownNotification(msg.WParam);
                        if (GPResult.FAILED(hr))
                        {
                            hr.ErrorMessage = "OnWelcomeScreenShownNotification(...) failed.";
                        }
                        msg.Result = (IntPtr)1;
                        break;
                    // A message that already carries Result 1 returns without base handling;
                    // everything else gets the form's normal processing.
                    default:
                        if ((IntPtr)1 == msg.Result)
                        {
                            return;
                        }
                        base.WndProc(ref msg);
                        break;
                }
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_FAIL;
                hr.ErrorMessage = e.ToString();
            }
        }

        /// <summary>
        /// After the signature check, records the welcome-screen option and reloads the config. A
        /// visible window then shows the modified-settings box and refreshes each page from core.
        /// Unlike OnDataChangeNotification, pages get only OnRefresh, without Flush and ReLoad, and
        /// the message box comes after the reload.
        /// </summary>
        private GPResult OnWelcomeScreenShownNotification(IntPtr pSignature)
        {
            GPResult hr = new GPResult();
            try
            {
                if (ConfigApp.Signature_WELCOME_SCREEN_SHOWN_NOTIFICATION != (int)pSignature)
                {
                    hr.ErrorCode = GPResult.E_FAIL;
                    hr.ErrorMessage = "Invalid Signature - WSSN_SIGNATURE.";
                    return hr;
                }

                hr = m_ConfigDataRW.UpdateWelcomeScreenOption();
                if (GPResult.FAILED(hr))
                {
                    return hr;
                }

                hr = m_ConfigDataRW.Refresh();
                if (GPResult.FAILED(hr))
                {
                    hr.ErrorMessage = "ConfigDataRW::Refresh() failed.";
                    return hr;
                }

                if (this.Visible)
                {
                    MessageBox.Show(this,
                                    GPStringResource.IDS_SETTING_MODIFIED_MSG,
                                    GPStringResource.IDS_APPLICATION_TITLE_TEXT,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Asterisk);

                    hr = RefreshView(true);
                    if (GPResult.FAILED(hr))
                    {
                        hr.ErrorMessage = "RefreshView() failed.";
                        return hr;
                    }
                }
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "OnWelcomeScreenShownNotification() " + e.ToString();
            }
            return hr;
        }

        /// <summary>
        /// Requests are refused while the gate is closed. Only APP_NOTIFY_PRINTER is acted on; any
        /// other signature returns the fresh result unchanged.
        /// </summary>
        public GPResult OnCopyData(IntPtr pCPData)
        {
            GPResult hr = new GPResult();
            try
            {
                // The first field of COPYDATASTRUCT is dwData, used here as the request signature.
                // It is pointer-sized on 64-bit builds, and this call reads its low 32 bits.
                UInt32 Signature = (UInt32)Marshal.ReadInt32(pCPData);

                if (!m_bStartRequestListening)
                {
                    hr.ErrorCode = GPResult.E_FAIL;
                    hr.ErrorMessage = "App is not in Request listening mode.";
                    return hr;
                }

                switch (Signature)
                {
                    case ConfigApp.APP_NOTIFY_PRINTER:
                        GPResult.FAILED(hr = OnPrinterNotification(pCPData));
                        break;
                }
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_FAIL;
                hr.ErrorMessage = e.ToString();
            }
            return hr;
        }

        // This funcition will be called when
        // some printers gets added, updated or deleted.
        public GPResult OnPrinterNotification(IntPtr pCopyData)
        {
            GPResult hr = new GPResult();
            try
            {
                // The checks run in order: null pointer, closed gate, then the dwData signature.
                // Each early return still passes through the finally, which re-arms the idle timer
                // when eUI is clear.
                if (IntPtr.Zero == pCopyData)
                {
                    hr.ErrorCode = GPResult.E_INVALIDARG;
                    hr.ErrorMessage = "Invalid Argument - pCopyData";
                    return hr;
                }

                if (!m_bStartRequestListening)
                {
                    hr.ErrorCode = GPResult.E_FAIL;
                    hr.ErrorMessage = "App is not in Request listening mode.";
                    return hr;
                }

                COPYDATASTRUCT copyDataRequest = (COPYDATASTRUCT)
                    Marshal.PtrToStructure(pCopyData, typeof(COPYDATASTRUCT));
                if (ConfigApp.APP_NOTIFY_PRINTER != copyDataRequest.PointerData.ToInt32())
                {
                    hr.ErrorMessage = "Invalid signature - ." + copyDataRequest.PointerData;
                    return hr;
                }

                // The idle timer is paused while the printer change is applied, and the finally
                // turns it back on only when there is no UI. Disabling and re-enabling a
                // System.Timers.Timer restarts its interval, so each notification gives a full 20
                // seconds more: a notification 15 seconds into an idle period moves shutdown to
                // about 35 seconds.
                m_RequestWaitTimer.Enabled = false;

                // copyDataRequest.Data points to an INTEROP_PRINTERINFO laid out by the sender.
                // Its NotificationType selects add, delete, rename or update.
                INTEROP_PRINTERINFO pInteropPrinterInfo = (INTEROP_PRINTERINFO)
                    Marshal.PtrToStructure(copyDataRequest.Data, typeof(INTEROP_PRINTERINFO));

                bool bNotifyUI = false;

                switch (pInteropPrinterInfo.NotificationType)
                {
                    case EPrinterNotifyType.eAdd:
                        hr = m_ConfigDataRW.OnAddPrinter(pInteropPrinterInfo);
                        if (GPResult.FAILED(hr))
                        {
                            hr.ErrorMessage =
                                "ConfigDataRW_OnAddPrinter(...) failed.";
                        }
                        else
                        {
                            bNotifyUI = true;
                        }
                        break;
                    case EPrinterNotifyType.eDelete:
                        hr = m_ConfigDataRW.DeletePrinter(pInteropPrinterInfo);
                        if (!GPResult.FAILED(hr))
                        {
                            // After a delete, OnActivate is called as well. Its result replaces
                            // the delete's result, and the UI is refreshed whatever it returns.
                            GPResult.FAILED(hr = m_ConfigDataRW.OnActivate());
                            bNotifyUI = true;
                        }
                        break;

                    case EPrinterNotifyType.eRename:
                        hr = m_ConfigDataRW.RenamePrinter(pInteropPrinterInfo);
                        if (!GPResult.FAILED(hr))
                        {
                            bNotifyUI = true;
                        }
                        break;
                    case EPrinterNotifyType.eUpdate:
                        hr = m_ConfigDataRW.UpdatePrinter(pInteropPrinterInfo);
                        if (!GPResult.FAILED(hr))
                            bNotifyUI = true;
                        break;
                    default:
                        {
                            // Unknown notification types change nothing and leave bNotifyUI false.
                            hr.ErrorCode = GPResult.S_FALSE;
                        }
                        break;
                }

                // While the window is hidden, RefreshView does nothing and returns S_FALSE, so
                // without UI only the stored config changes.
                if (bNotifyUI)
                {
                    hr = RefreshView(true);
                    if (GPResult.FAILED(hr))
                        hr.ErrorMessage =
                            "RefreshView() failed.";
                }
            }
            catch (Exception ex)
            {
                hr.ErrorCode = GPResult.E_FAIL;
                hr.ErrorMessage = "OnPrinterNotification(...) :- " + ex.ToString();
            }
            finally
            {
                if (0 == (ApplicationMode.eUI & ConfigApp.AppMode))
                    m_RequestWaitTimer.Enabled = true;
            }

            return hr;
        }

        /// <summary>
        /// Hides the window, clears eUI, then calls RequestShutDown. With eUI just cleared,
        /// RequestShutDown takes its exit branch. eConfig is not checked, so a config-listening
        /// session ends along with the window.
        /// </summary>
        private GPResult OnCloseUI()
        {
            GPResult hr = new GPResult();
            try
            {
                this.Hide();
                ConfigApp.AppMode &= ~ApplicationMode.eUI;
                GPResult.FAILED(hr = RequestShutDown());
             }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = e.ToString();
            }            
            return hr;
        }

        /// <summary>
        /// Runs on the UI thread through Invoke from ActivateUIThread and tells every created page
        /// that the main window was activated. Page failures are ignored and S_OK is returned.
        /// </summary>
        private GPResult MainWndActivate()
        {
            GPResult hr = new GPResult();
            try
            {
                Int32 total = System.Enum.GetNames(typeof(EGPViews)).Length;

                for (Int32 i = 0; i < total; i++)
                {
                    if (null == SettingsTabs[i].m_SettingsView)
                        continue;

                    GPResult.FAILED(hr = SettingsTabs[i].m_SettingsView.OnMainWndActivate());
                }
                hr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "MainWndActivate() -" + e.ToString();
            }
            return hr;
        }

        /// <summary>
        /// Returns S_FALSE without touching the pages while the window is hidden. Otherwise it
        /// calls OnRefresh on each created page and stops at the first failure, which is returned;
        /// when every page succeeds the result is S_OK.
        /// </summary>
        private GPResult RefreshView(bool bRefreshFromCore)
        {
            GPResult hr = new GPResult();
            try
            {
                if (!this.Visible)
                {
                    hr.ErrorCode = GPResult.S_FALSE;
                    return hr;
                }

                Int32 total = System.Enum.GetNames(typeof(EGPViews)).Length;
                {
                    for (Int32 i = 0; i < total; i++)
                    {
                        if (null == SettingsTabs[i].m_SettingsView)
                            continue;


                        hr = SettingsTabs[i].m_SettingsView.OnRefresh(bRefreshFromCore);
                        if (GPResult.FAILED(hr))
                        {
                            break;
                        }
                    }
                    if (!GPResult.FAILED(hr))
                    {
                        hr.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "ViewController_RefreshView() -" + e.ToString();
            }
            return hr;
        }

        /// <summary>
        /// wParam must carry the request-mode signature. lParam 0 ends config listening: eConfig is
        /// cleared, the gate is closed and shutdown is requested, which exits unless the UI is up.
        /// Any other lParam opens the gate, which arms the idle timer when there is no UI, and sets
        /// eConfig.
        /// </summary>
        public GPResult OnRequestModeNotification(IntPtr wParam, IntPtr lParam)
        {           
            GPResult hr = new GPResult();
            try
            {
                if (ConfigApp.Signature_REQUEST_MODE_NOTIFICATION != (Int32)wParam)
                {
                    hr.ErrorCode = GPResult.E_FAIL;
                    hr.ErrorMessage = "Invalid Signature.";
                    return hr;
                }

                if (IntPtr.Zero == lParam)
                {
                    ConfigApp.AppMode &= ~ApplicationMode.eConfig;

                    hr = StopListeningRequest();
                    if (GPResult.FAILED(hr))
                        return hr;

                    hr = RequestShutDown();
                    if (GPResult.FAILED(hr))
                        return hr;
                }
                else
                {
                    hr = StartListeningRequest();
                    if (GPResult.FAILED(hr))
                    {
                        hr.ErrorMessage = "StartListningRequest() failed.";
                        return hr;
                    }

                    ConfigApp.AppMode |= ApplicationMode.eConfig;
                }
                hr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_FAIL;
                hr.ErrorMessage = e.ToString();
            }
            return hr;
        }

        /// <summary>
        /// Whether to exit depends on eUI alone. With the window up, the idle timer is disabled and
        /// S_FALSE is returned, so the process stays. Otherwise the listener window is disposed and
        /// set to null before Application.Exit, so Dispose does not dispose it a second time.
        /// </summary>
        private GPResult RequestShutDown()
        {
            GPResult hr = new GPResult();
            try
            {
                // Check for UI is done in this function
                if (0 != (ApplicationMode.eUI & ConfigApp.AppMode))
                {
                    m_RequestWaitTimer.Enabled = false;
                    hr.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    if (m_ReqListenerWND != null)
                    {
                        m_ReqListenerWND.Dispose();
                        m_ReqListenerWND = null;
                    }

                    Application.Exit();
                    hr.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = e.ToString();
            }
            return hr;
        }

        /// <summary>
        /// For a config-mode launch with no window. It opens the request gate and, since eUI is
        /// clear, starts the 20-second timer; unless the timer is restarted or the UI comes up, the
        /// process then ends.
        /// </summary>
        public GPResult OnConfigMode()
        {
            GPResult hr = new GPResult();
            try
            {
                hr = StartListeningRequest();
                if (GPResult.FAILED(hr))
                {
                    hr.ErrorMessage = "StartListeningRequest() failed.";
                    return hr;
                }
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "OnConfigMode() - " + e.ToString();
            }
            return hr;
        }

        /// <summary>
        /// Repair work is done entirely by ConfigDataRW.OnRepair; this method only labels its
        /// failure.
        /// </summary>
        public GPResult OnRepair()
        {
            GPResult hr = new GPResult();
            try
            {
                hr = m_ConfigDataRW.OnRepair();
                if (GPResult.FAILED(hr))
                {
                    hr.ErrorMessage = "ConfigDataRW::OnRepair() failed.";
                    return hr;
                }
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = e.ToString();
            }
            return hr;
        }

        /// <summary>
        /// Uninstall work is done by ConfigDataRW.OnUninstall; its result is returned with a label
        /// on failure.
        /// </summary>
        public GPResult OnUninstall()
        {
            GPResult hr = new GPResult();
            try
            {
                hr = m_ConfigDataRW.OnUninstall();
                if (GPResult.FAILED(hr))
                {
                    hr.ErrorMessage = "ConfigDataRW::OnUninstall() failed.";
                    return hr;
                }
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = e.ToString();
            }
            return hr;
        }

        public GPResult SendDataChangeNotification()
        {
            GPResult hr = new GPResult();
            try
            {
                // The service dialog is told first. If this process has no listener window of its
                // own, the message also goes to a running settings instance, whose WndProc hands
                // it to OnDataChangeNotification.
                GPResult.FAILED(hr = SendNotificationToServiceDLG());
                if (m_ReqListenerWND == null)
                {
                    // look for the listener window by its title (ReqListnerWND has WinForms' class)
                    string szWindowTitle = "GP_CONFIGAPP_TITLE_" + ConfigApp.UserSID;
                    IntPtr pWnd = NativeMethods.FindWindow(null, szWindowTitle);
                    // When no such instance is running, that counts as success and S_OK is
                    // returned.
                    if (IntPtr.Zero == pWnd)
                    {
                        hr.ErrorCode = GPResult.S_OK;
                        return hr;
                    }

                    NativeMethods.PostMessage(pWnd,
                                              ConfigApp.WM_CA_DATA_CHANGE_NOTIFICATION,
                                              (UIntPtr)ConfigApp.Signature_DATA_CHANGE_NOTIFICATION,
                                              UIntPtr.Zero);
                }
                hr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "SendDataChangeNotification(...) :- " + e.ToString();
            }
            return hr;
        }

        /// <summary>
        /// Reacts only to selection. Deselection events return S_FALSE, and clicking the page
        /// already shown returns without doing anything. The item text is mapped to a view id (only
        /// the general and about pages), TabSelection builds that page, and the matching slot
        /// becomes m_ActiveView with its id stored in ConfigApp.ActiveViewID.
        /// </summary>
        private GPResult OnViewChange(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            GPResult hr = new GPResult();
            try
            {
                if (!e.IsSelected)
                {
                    hr.ErrorCode = GPResult.S_FALSE;
                    return hr;
                }

                UInt16 usActiveViewID = ConfigApp.ActiveViewID;

                string strSelected = e.Item.Text;

                if (PreviousViewName == strSelected)
                {
                    // no change
                    return hr;
                }
                // Only the two listed names map to an id; the general page uses 102.
                if (strSelected == GeneralView.GetTabName())
                    usActiveViewID = ESC_SET_GP_DEFAULT;
                else if (strSelected == AboutView.GetTabName())
                    usActiveViewID = AboutView.ViewID;
                else
                {
                    hr.ErrorCode = GPResult.E_FAIL;
                    hr.ErrorMessage = strSelected + " - Invalid Tab.";
                    return hr;
                }

                hr = TabSelection(usActiveViewID);
                if (GPResult.FAILED(hr))
                    return hr;

                Int32 total = System.Enum.GetNames(typeof(EGPViews)).Length;

                for (Int32 i = 0; i < total; i++)
                {
                    if (null == SettingsTabs[i].m_SettingsView)
                        continue;

                    if (SettingsTabs[i].m_SettingsView.ViewName == strSelected)
                    {
                        m_ActiveView = SettingsTabs[i].m_SettingsView;
                        ConfigApp.ActiveViewID = SettingsTabs[i].m_SettingsView.GetID();
                        break;
                    }
                }
                hr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "OnViewChange(...) :- " + ex.ToString();
            }
            return hr;
        }


        /// <summary>
        /// Delegates to GPDefaultPrinter.SetGPAsDefaultPrinter and returns its result; OnEscape
        /// reaches it for escape 102.
        /// </summary>
        public GPResult SetZalviDorAsDefaultPrinter()
        {
            GPResult hr = new GPResult();
            try
            {
                GPResult.FAILED(hr = m_GPAsDefaultPrinter.SetGPAsDefaultPrinter());
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "SendDataChangeNotification(...) :- " + e.ToString();
            }
            return hr;
        }

        /// <summary>
        /// The controller's own escape handling, where only id 102 is known. Any other id returns
        /// with a message and with the fresh result's code.
        /// </summary>
        public GPResult OnEscape(Int32 EscID, Object Data)
        {
            GPResult hr = new GPResult();
            try
            {
                switch (EscID)
                {
                    case ESC_SET_GP_DEFAULT:
                        {
                            hr = SetZalviDorAsDefaultPrinter();
                            if (GPResult.FAILED(hr))
                            {
                                hr.ErrorMessage = "SetZalviDorAsDefaultPrinter() failed.";
                                return hr;
                            }
                        }
                        break;
                    default:
                        hr.ErrorMessage = EscID + " - Invalid Escape ID.";
                        return hr;
                }
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "OnEscape(...) :- " + e.ToString();
            }
            return hr;
        }

        /// <summary>
        /// Routes an escape from a page. The handler id picks either the controller (1001) or a
        /// created page by its GetID, and that handler's OnEscape gets the escape id and the data.
        /// Example: Escape(1001, 102, null) reaches OnEscape on this controller and sets the
        /// default printer.
        /// </summary>
        public GPResult Escape(Int32 nEscHandlerID, Int32 nEscid, Object Data)
        {
            GPResult hr = new GPResult();
            try
            {
                IEscCallback EscapeHandler = null;

                hr = GetEscapeHandler(nEscHandlerID, out EscapeHandler);
                if (GPResult.FAILED(hr))
                {
                    hr.ErrorMessage = "GetEscapeHandler(...) failed.";
                    return hr;
                }

                hr = EscapeHandler.OnEscape(nEscid, Data);
                if (GPResult.FAILED(hr))
                {
                    hr.ErrorMessage = nEscHandlerID + "OnEscape(...) failed.";
                    return hr;
                }
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_FAIL;
                hr.ErrorMessage = "Escape() :- " + e.ToString();
            }
            return hr;
        }

        /// <summary>
        /// Pages not yet created cannot be found, because their slots are null. With no match, the
        /// handler stays null and the fresh result is returned.
        /// </summary>
        private GPResult GetEscapeHandler(Int32 nEscHandlerID, out IEscCallback EscapeHandler)
        {
            GPResult hr = new GPResult();
            EscapeHandler = null;
            try
            {
                if (ViewControllerID == nEscHandlerID)
                {
                    EscapeHandler = this;
                    hr.ErrorCode = GPResult.S_OK;
                    return hr;
                }

                Int32 total = Enum.GetNames(typeof(EGPViews)).Length;
                for (Int32 i = 0; i < total; i++)
                {
                    if (null == SettingsTabs[i].m_SettingsView)
                        continue;

                    if (nEscHandlerID == SettingsTabs[i].m_SettingsView.GetID())
                    {
                        EscapeHandler = SettingsTabs[i].m_SettingsView;
                        hr.ErrorCode = GPResult.S_OK;
                        return hr;
                    }
                }
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "GetEscapeHandler(...) failed. " + e.ToString();
            }
            return hr;
        }

        /// <summary>
        /// The class name and the title must both match. The title includes ConfigApp.UserSID, so
        /// only the window for this user's SID is found.
        /// </summary>
        private GPResult GetServiceDlgWNDHandle(out IntPtr pServiceDlgWND)
        {
            GPResult hr = new GPResult();
            pServiceDlgWND = IntPtr.Zero;
            try
            {
                String szWindowTitle = "GP_CALISTENER_TITLE_" + ConfigApp.UserSID;
                pServiceDlgWND = NativeMethods.FindWindow("GP_CALISTENER_CLASS", szWindowTitle);
                if (IntPtr.Zero == pServiceDlgWND)
                {
                    hr.ErrorCode = GPResult.E_FAIL;
                    hr.ErrorMessage = Marshal.GetLastWin32Error() + " - Error while finding serviceDlg window.";
                    return hr;
                }
                hr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "GetServiceDlgWNDHandle(...) :- " + e.ToString();
            }
            return hr;
        }


        /// <summary>
        /// Returns nX unchanged at the design width of 800; otherwise nX times the recorded width
        /// divided by 800. Example: at width 1000, ScaleX(2) = 2.5, which callers truncate to 2
        /// with (int).
        /// </summary>
        public static float ScaleX(float nX)
        {
            if (WindowWidth != m_nWidth)
            {
                return (float)m_nWidth * nX / WindowWidth;
            }
            return nX;
        }

        /// <summary>
        /// Same as ScaleX for the height, against 598. Example: at height 897, ScaleY(12) = 897 *
        /// 12 / 598 = 18.
        /// </summary>
        public static float ScaleY(float nY)
        {
            if (WindowHeight != m_nHeight)
            {
                return (float)m_nHeight * nY / WindowHeight;
            }
            return nY;
        }

        /// <summary>
        /// Shared by the title panel, the logo and the settings label. e.Location is relative to
        /// whichever of them was pressed, and MouseMove then gets coordinates from that same
        /// control while the button is held.
        /// </summary>
        private void m_TitlePanel_MouseDown(Object sender, MouseEventArgs e)
        {
            try
            {
                if (MouseButtons.Left == e.Button)
                {
                    //mouse location is stored in m_MouseLocation()
                    m_MouseLocation = e.Location;
                    //set the flag for allowing window drag 
                    m_bDragWindow = true;
                }
            }
            catch (Exception ex)
            {
                GPResult.LogException("m_TitlePanel_MouseClick(...) :- " + ex.ToString());
            }
        }

        private void m_lblSettings_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
        }

        /// <summary>
        /// Ends the drag; MouseMove ignores movement until the next left-button press.
        /// </summary>
        private void m_TitlePanel_MouseUp(Object sender, MouseEventArgs e)
        {
            try
            {
                m_bDragWindow = false;
            }
            catch (Exception ex)
            {
                GPResult.LogException("m_TitlePanel_MouseUp(...) :- " + ex.ToString());
            }
        }

        /// <summary>
        /// Converts the pointer with the form's PointToScreen and subtracts the offset taken at the
        /// press. For this borderless form the client origin is the window origin, so the window
        /// moves by exactly the pointer's travel. Example: pressed at (10, 5) with the window at
        /// (100, 100); when the pointer reaches (30, 5), the screen point is (130, 105) and the new
        /// location is (120, 100), 20 pixels to the right.
        /// </summary>
        private void m_TitlePanel_MouseMove(Object sender, MouseEventArgs e)
        {
            try
            {
                if (m_bDragWindow)
                {
                    Point cpsPoint = new Point(e.X, e.Y);
                    // gets the mouse pointer location ie., the new location where the mouse has to be drop.
                    Point scrPt = PointToScreen(cpsPoint);
                    Point winLocation = new Point(scrPt.X - m_MouseLocation.X, scrPt.Y - m_MouseLocation.Y);
                    this.Location = winLocation;   //move window to the new mouse location.       
                }
            }
            catch (Exception ex)
            {
                GPResult.LogException("m_TitlePanel_MouseMove(...) :- " + ex.ToString());
            }
        }

        #region Custom Buttion

        /// <summary>
        /// Form.Close sends WM_CLOSE, which WndProc turns into OnCloseUI while the window is
        /// visible.
        /// </summary>
        void OnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        void OnMinimize_Click(object sender, EventArgs e)
        {
            if (this.WindowState == FormWindowState.Minimized)
                this.WindowState = System.Windows.Forms.FormWindowState.Normal;
            else
                this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
        }


        /// <summary>
        /// Draws a one-pixel black border along the client edge, as the form has no system border;
        /// the title panel starts at (1, 1) and the horizontal separator at x = 1 so that the
        /// border stays visible.
        /// </summary>
        private void CViewController_Paint(object sender, PaintEventArgs e)
        {
            Rectangle BorderRectangle = this.ClientRectangle;
            System.Windows.Forms.ControlPaint.DrawBorder(e.Graphics, BorderRectangle, Color.Black, ButtonBorderStyle.Solid);
        }

        /// <summary>
        /// Shows the full-opacity image and the close tooltip while the pointer is over the button.
        /// m_ToolTip comes from Init.
        /// </summary>
        void OnbtnClose_MouseEnter(object sender, EventArgs e)
        {
            m_btnClose.Image = m_ImageClose;
            m_ToolTip.SetToolTip(m_btnClose, GPStringResource.IDS_LABEL_CLOSE);
        }
        /// <summary>
        /// Puts back the faded image and hides the tooltip.
        /// </summary>
        void OnbtnClose_MouseLeave(object sender, EventArgs e)
        {
            m_btnClose.Image = m_ImageFadedClose;
            m_ToolTip.Hide(m_btnClose);            
        }
        #endregion Custom Buttion

        #region Library

        /// <summary>
        /// DoubleBuffered is protected on Control, so it is set through reflection on an existing
        /// control. A null control is ignored, and failures are only logged.
        /// </summary>
        private void SetDoubleBuffered(System.Windows.Forms.Control control)
        {
            try
            {
                if (control == null)
                    return;

                // set instance non-public property with name "DoubleBuffered" to true
                typeof(System.Windows.Forms.Control).InvokeMember("DoubleBuffered",
                    System.Reflection.BindingFlags.SetProperty | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic,
                    null,
                    control,
                    new object[] { true },
                    System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                MIREVO.GPResult.LogException("SetDoubleBuffered(...) :- " + ex.ToString());
            }
        }       
        
        /// <summary>
        /// Clears the panel, takes the general page and its data, and hosts the page. It then
        /// initialises the data with the shared ConfigDataRW, and after that the page with this
        /// data and this controller; the data must be ready before the page's Init reads it.
        /// </summary>
        private GPResult CreateGeneralView()
        {
            GPResult hr = new GPResult();
            try
            {
                pn_Container.Controls.Clear();
                SettingsTabs[(int)EGPViews.eGeneralView].m_SettingsView = GeneralView.GetInstance;
                // Hosted before Init: Mono creates the handles, and so re-binds the grid and stacks
                // the panels, when a view is added; .NET does not care about the order.
                pn_Container.Controls.Add((Control)SettingsTabs[(int)EGPViews.eGeneralView].m_SettingsView);
                SettingsTabs[(int)EGPViews.eGeneralView].m_ViewData = GeneralViewData.GetInstance;
                SettingsTabs[(int)EGPViews.eGeneralView].m_ViewData.Init(this.m_ConfigDataRW);
                SettingsTabs[(int)EGPViews.eGeneralView].m_SettingsView.Init(GeneralViewData.GetInstance, this);
                hr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                hr.ErrorCode = GPResult.E_FAIL;
                hr.ErrorMessage = "CreateGeneralView() - " + ex.ToString();
            }
            return hr;
        }

        /// <summary>
        /// Same steps as for the general page, for the licence page and its data object.
        /// </summary>
        private GPResult CreateLicenseView()
        {
            GPResult hr = new GPResult();
            try
            {
                pn_Container.Controls.Clear();
                SettingsTabs[(int)EGPViews.eLicenseView].m_SettingsView = LicenseView.GetInstance;
                // Hosted before Init, as the general view (Mono keeps the z-order of creation).
                pn_Container.Controls.Add((Control)SettingsTabs[(int)EGPViews.eLicenseView].m_SettingsView);
                SettingsTabs[(int)EGPViews.eLicenseView].m_ViewData = LicenseViewData.GetInstance;
                SettingsTabs[(int)EGPViews.eLicenseView].m_ViewData.Init(this.m_ConfigDataRW);
                SettingsTabs[(int)EGPViews.eLicenseView].m_SettingsView.Init(SettingsTabs[(int)EGPViews.eLicenseView].m_ViewData, this);
                hr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                hr.ErrorCode = GPResult.E_FAIL;
                hr.ErrorMessage = "CreateLicenseView() - " + ex.ToString();
            }
            return hr;
        }

        /// <summary>
        /// Unlike the general and licence pages, the about page is not hosted here; TabSelection
        /// adds it to the panel after Activate.
        /// </summary>
        private GPResult CreateAboutView()
        {
            GPResult hr = new GPResult();
            try
            {                
                pn_Container.Controls.Clear();
                SettingsTabs[(int)EGPViews.eAboutView].m_SettingsView = AboutView.GetInstance;                
                SettingsTabs[(int)EGPViews.eAboutView].m_ViewData = AboutViewData.GetInstance;
                SettingsTabs[(int)EGPViews.eAboutView].m_ViewData.Init(this.m_ConfigDataRW);
                SettingsTabs[(int)EGPViews.eAboutView].m_SettingsView.Init(SettingsTabs[(int)EGPViews.eAboutView].m_ViewData, this);                
                hr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                hr.ErrorCode = GPResult.E_FAIL;
                hr.ErrorMessage = "CreateAboutView() - " + ex.ToString();
            }
            return hr;
        }

        /// <summary>
        /// Saves like OK but keeps the window open. If SaveUIChanges did not fail, ApplyUIChanges
        /// reloads the pages from this window's own data and lets each page apply its changes.
        /// </summary>
        private void m_btnApply_Click(Object sender, EventArgs e)
        {
            GPResult hr = new GPResult();
            try
            {
                hr = SaveUIChanges();
                if (GPResult.FAILED(hr))
                    return;

                GPResult.FAILED(hr = ApplyUIChanges());
                return;               
            }
            catch (Exception ex)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "m_btnApply_Click(...) : " + ex.ToString();
            }
        }

        /// <summary>
        /// ResetView(false) first flushes, reloads and refreshes the pages without going back to
        /// core; then each created page's ApplyUIChanges runs. Page failures are ignored. The code
        /// is S_OK, or S_FALSE when an exception occurs.
        /// </summary>
        private GPResult ApplyUIChanges()
        {
            GPResult hr = new GPResult();
            try
            {
                GPResult.FAILED(hr = ResetView(false));
                Int32 total = System.Enum.GetNames(typeof(EGPViews)).Length;

                for (Int32 i = 0; i < total; i++)
                {
                    if (null == SettingsTabs[i].m_SettingsView)
                            continue;

                    GPResult.FAILED(hr = SettingsTabs[i].m_SettingsView.ApplyUIChanges());
                }
                hr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                hr.ErrorCode = GPResult.S_FALSE;
                hr.ErrorMessage = "ApplyUIChanges(): " + ex.ToString();
            }
            return hr;
        }
        #endregion        

        #region Dispose
        /// <summary>
        /// Components and the lock event are released only when disposing. The listener window is
        /// disposed in both cases and set to null; the null check skips it when RequestShutDown has
        /// already disposed it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                if (m_LocalDataLockevent != null)
                {
                    m_LocalDataLockevent.Close();                   
                }                             
            }
            if (m_ReqListenerWND != null)
            {
                m_ReqListenerWND.Dispose();
                m_ReqListenerWND = null;
            }
            base.Dispose(disposing);
        }
        #endregion Dispose

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {            
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewController));
            this.m_lvOptions = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.m_TitlePanel = new System.Windows.Forms.Label();
            this.m_btnClose = new System.Windows.Forms.Button();
            this.m_pbZalvidorLogo = new System.Windows.Forms.PictureBox();
            this.m_lblSettings = new System.Windows.Forms.Label();
            this.m_lblSeparator = new System.Windows.Forms.Label();
            this.m_lblHorizontalSeparator = new System.Windows.Forms.Label();
            this.pn_Container = new System.Windows.Forms.Panel();           
            this.m_btnOK = new GartaTec.GPView.MetroButton();
            this.m_btnCancel = new GartaTec.GPView.MetroButton();
            this.m_btnApply = new GartaTec.GPView.MetroButton();
            this.m_TitlePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_pbZalvidorLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // m_lvOptions
            // 
            this.m_lvOptions.Activation = System.Windows.Forms.ItemActivation.OneClick;
            this.m_lvOptions.Alignment = System.Windows.Forms.ListViewAlignment.SnapToGrid;
            this.m_lvOptions.AllowColumnReorder = true;
            this.m_lvOptions.AllowDrop = true;
            this.m_lvOptions.BackColor = System.Drawing.SystemColors.Window;
            this.m_lvOptions.BorderStyle = System.Windows.Forms.BorderStyle.None;            
            this.m_lvOptions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.m_lvOptions.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_lvOptions.ForeColor = System.Drawing.SystemColors.WindowText;
            this.m_lvOptions.Location = new System.Drawing.Point(18, 55);
            this.m_lvOptions.MultiSelect = false;
            this.m_lvOptions.Name = "m_lvOptions";
            this.m_lvOptions.OwnerDraw = true;
            this.m_lvOptions.Size = new System.Drawing.Size(126, 500);
            this.m_lvOptions.TabIndex = 2;
            this.m_lvOptions.UseCompatibleStateImageBehavior = false;
            this.m_lvOptions.View = System.Windows.Forms.View.List;
            this.m_lvOptions.MouseLeave += new System.EventHandler(this.OnlvOptions_MouseLeave);
            // 
            // m_TitlePanel
            // 
            this.m_TitlePanel.BackColor = System.Drawing.Color.FromArgb(0, 157, 219);
            this.m_TitlePanel.Controls.Add(this.m_btnClose);
            this.m_TitlePanel.Controls.Add(this.m_pbZalvidorLogo);
            this.m_TitlePanel.Controls.Add(this.m_lblSettings);
            this.m_TitlePanel.Location = new System.Drawing.Point(1, 1);
            this.m_TitlePanel.Margin = new System.Windows.Forms.Padding(0);
            this.m_TitlePanel.Name = "m_TitlePanel";
            this.m_TitlePanel.Size = new System.Drawing.Size(798, 43);
            this.m_TitlePanel.TabIndex = 2;
            this.m_TitlePanel.MouseDown += new System.Windows.Forms.MouseEventHandler(m_TitlePanel_MouseDown);
            this.m_TitlePanel.MouseMove += new System.Windows.Forms.MouseEventHandler(m_TitlePanel_MouseMove);
            this.m_TitlePanel.MouseUp += new System.Windows.Forms.MouseEventHandler(m_TitlePanel_MouseUp);
            // 
            // m_btnClose
            // 
            this.m_btnClose.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(0, 157, 219);
            this.m_btnClose.FlatAppearance.BorderSize = 0;
            this.m_btnClose.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(0, 157, 219);
            this.m_btnClose.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(0, 157, 219);
            this.m_btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_btnClose.Location = new System.Drawing.Point(777, 0);
            this.m_btnClose.Name = "m_btnClose";
            this.m_btnClose.Size = new System.Drawing.Size(19, 16);
            this.m_btnClose.TabIndex = 2;
            this.m_btnClose.UseVisualStyleBackColor = false;
            m_btnClose.Click += new System.EventHandler(OnClose_Click);
            this.m_btnClose.MouseEnter += new System.EventHandler(OnbtnClose_MouseEnter);
            this.m_btnClose.MouseLeave += new System.EventHandler(OnbtnClose_MouseLeave);
            // 
            // m_pbZalvidorLogo
            // 
            
            this.m_pbZalvidorLogo.Location = new System.Drawing.Point(687, 6);
            this.m_pbZalvidorLogo.Name = "m_pbZalvidorLogo";
            this.m_pbZalvidorLogo.Size = new System.Drawing.Size(95, 43);
            this.m_pbZalvidorLogo.TabIndex = 3;
            this.m_pbZalvidorLogo.TabStop = false;
            this.m_pbZalvidorLogo.MouseDown += new System.Windows.Forms.MouseEventHandler(m_TitlePanel_MouseDown);
            this.m_pbZalvidorLogo.MouseMove += new System.Windows.Forms.MouseEventHandler(m_TitlePanel_MouseMove);
            this.m_pbZalvidorLogo.MouseUp += new System.Windows.Forms.MouseEventHandler(m_TitlePanel_MouseUp);
            // 
            // m_lblSettings
            // 
            this.m_lblSettings.AutoSize = true;
            this.m_lblSettings.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.m_lblSettings.Font = new System.Drawing.Font("Segoe UI Light", 18F, System.Drawing.FontStyle.Bold);
            this.m_lblSettings.ForeColor = System.Drawing.Color.White;
            this.m_lblSettings.Location = new System.Drawing.Point(18, 7);
            this.m_lblSettings.Name = "m_lblSettings";
            this.m_lblSettings.Size = new System.Drawing.Size(0, 32);
            this.m_lblSettings.TabIndex = 4;
            this.m_lblSettings.MouseDown += new System.Windows.Forms.MouseEventHandler(m_TitlePanel_MouseDown);
            this.m_lblSettings.MouseMove += new System.Windows.Forms.MouseEventHandler(m_TitlePanel_MouseMove);
            this.m_lblSettings.MouseUp += new System.Windows.Forms.MouseEventHandler(m_TitlePanel_MouseUp);
            this.m_lblSettings.Paint += new System.Windows.Forms.PaintEventHandler(m_lblSettings_Paint);
            // 
            // m_lblSeparator
            // 
            this.m_lblSeparator.BackColor = System.Drawing.Color.Silver;
            this.m_lblSeparator.Location = new System.Drawing.Point(149, 44);
            this.m_lblSeparator.Name = "m_lblSeparator";
            this.m_lblSeparator.Size = new System.Drawing.Size(1, 506);
            this.m_lblSeparator.TabIndex = 1;
            // 
            // m_lblHorizontalSeparator
            // 
            this.m_lblHorizontalSeparator.BackColor = System.Drawing.Color.Silver;
            this.m_lblHorizontalSeparator.Location = new System.Drawing.Point(1, 550);
            this.m_lblHorizontalSeparator.Name = "m_lblHorizontalSeparator";
            this.m_lblHorizontalSeparator.Size = new System.Drawing.Size(798, 1);
            this.m_lblHorizontalSeparator.TabIndex = 0;
            // 
            // pn_Container
            // 
            this.pn_Container.Location = new System.Drawing.Point(150, 44);
            this.pn_Container.Name = "pn_Container";
            this.pn_Container.Size = new System.Drawing.Size(650, 506);
            this.pn_Container.TabIndex = 3;
            // 
            // m_btnOK
            // 
            this.m_btnOK.BackColor = System.Drawing.Color.FromArgb(0, 156, 219);
            this.m_btnOK.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(1, 105, 146);
            this.m_btnOK.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(0, 118, 164);
            this.m_btnOK.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(0, 183, 255);
            this.m_btnOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_btnOK.ForeColor = System.Drawing.Color.White;
            this.m_btnOK.Location = new System.Drawing.Point(479, 563);
            this.m_btnOK.Name = "m_btnOK";
            this.m_btnOK.Size = new System.Drawing.Size(99, 23);
            this.m_btnOK.TabIndex = 0;
            this.m_btnOK.UseCompatibleTextRendering = true;
            this.m_btnOK.UseVisualStyleBackColor = false;
            this.m_btnOK.Click += new System.EventHandler(btnOK_Click);
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.BackColor = System.Drawing.Color.FromArgb(0, 156, 219);
            this.m_btnCancel.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(1, 105, 146);
            this.m_btnCancel.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(0, 118, 164);
            this.m_btnCancel.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(0, 183, 255);
            this.m_btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_btnCancel.ForeColor = System.Drawing.Color.White;
            this.m_btnCancel.Location = new System.Drawing.Point(584, 563);
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.Size = new System.Drawing.Size(99, 23);
            this.m_btnCancel.TabIndex = 1;
            this.m_btnCancel.UseCompatibleTextRendering = true;
            this.m_btnCancel.UseVisualStyleBackColor = false;
            this.m_btnCancel.Click += new System.EventHandler(btnCancel_Click);
            // 
            // m_btnApply
            // 
            this.m_btnApply.BackColor = System.Drawing.Color.FromArgb(0, 156, 219);
            this.m_btnApply.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(1, 105, 146);
            this.m_btnApply.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(0, 118, 164);
            this.m_btnApply.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(0, 183, 255);
            this.m_btnApply.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_btnApply.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.m_btnApply.ForeColor = System.Drawing.Color.White;
            this.m_btnApply.Location = new System.Drawing.Point(689, 563);
            this.m_btnApply.Name = "m_btnApply";
            this.m_btnApply.Size = new System.Drawing.Size(99, 23);
            this.m_btnApply.TabIndex = 4;
            this.m_btnApply.UseCompatibleTextRendering = true;
            this.m_btnApply.UseVisualStyleBackColor = false;
            this.m_btnApply.Click += m_btnApply_Click;
            // 
            // ViewController
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(ViewController.WindowWidth, ViewController.WindowHeight);
            this.Controls.Add(this.m_btnApply);
            this.Controls.Add(this.pn_Container);            
            this.Controls.Add(this.m_lblHorizontalSeparator);
            this.Controls.Add(this.m_lblSeparator);
            this.Controls.Add(this.m_TitlePanel);
            this.Controls.Add(this.m_btnOK);
            this.Controls.Add(this.m_btnCancel);            
            this.Controls.Add(this.m_lvOptions);
            this.DoubleBuffered = true;
            this.ForeColor = System.Drawing.SystemColors.WindowText;            
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "ViewController";            
            this.Activated += new System.EventHandler(this.CViewController_Activated);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ViewController_FormClosed);
            this.Paint += new System.Windows.Forms.PaintEventHandler(CViewController_Paint);
            this.m_TitlePanel.ResumeLayout(false);
            this.m_TitlePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_pbZalvidorLogo)).EndInit();
            this.ResumeLayout(false);
        }    

        #endregion Component Designer generated code

        /// <summary>
        /// For an init-mode launch: runs GPDefaultPrinter.ExecuteDefaultPrinter and returns its
        /// result, and no window is shown.
        /// </summary>
        public GPResult OnInitMode()
        {
            GPResult hr = new GPResult();
            try
            {
                GPResult.FAILED(hr = m_GPAsDefaultPrinter.ExecuteDefaultPrinter());           
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "OnInit(...) :- " + e.ToString();
            }
            return hr;
        }

        /// <summary>
        /// Install work is done by ConfigDataRW.OnInstall; its result is returned with a label on
        /// failure.
        /// </summary>
        public GPResult OnInstall()
        {
            GPResult hr = new GPResult();
            try
            {
                hr = m_ConfigDataRW.OnInstall();
                if (GPResult.FAILED(hr))
                {
                    hr.ErrorMessage = "ConfigDataRW::OnInstall() failed.";
                    return hr;
                }
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = e.ToString();
            }
            return hr;
        }

        /// <summary>
        /// Upgrade work is done by ConfigDataRW.OnUpgrade; its result is returned with a label on
        /// failure.
        /// </summary>
        public GPResult OnUpgrade()
        {
            GPResult hr = new GPResult();
            try
            {
                hr = m_ConfigDataRW.OnUpgrade();
                if (GPResult.FAILED(hr))
                {
                    hr.ErrorMessage = "ConfigDataRW::OnUpgrade() failed.";
                    return hr;
                }
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = e.ToString();
            }
            return hr;
        }

        /// <summary>
        /// For a set-mode launch: writes the loaded config with ConfigDataRW.Set and then notifies.
        /// When this process has no listener window, SendDataChangeNotification also posts to a
        /// running settings instance found by its title. A failed write is returned as it is; a
        /// failed notification gives S_FALSE.
        /// </summary>
        public GPResult OnSettingMode()
        {
            GPResult hr = new GPResult();
            try
            {
                hr = m_ConfigDataRW.Set();
                if (GPResult.FAILED(hr))
                {
                    hr.ErrorMessage = "ConfigDataRW::Set() failed.";
                }
                else if (GPResult.FAILED(SendDataChangeNotification()))
                {
                    hr.ErrorCode = GPResult.S_FALSE;
                    hr.ErrorMessage = "SendDataChangeNotification() failed.";
                    return hr;
                }
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = e.ToString();
            }
            return hr;
        }

        /// <summary>
        /// Only the general and about pages are listed. The licence page has no entry and is
        /// reached only by view id, through TabSelection.
        /// </summary>
        private GPResult AddViewNames()
        {
            GPResult hr = new GPResult();
            try
            {
                m_lvOptions.Items.Add( GeneralView.GetTabName());
                m_lvOptions.Items.Add( AboutView.GetTabName());

                hr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "ViewControllerHP_AddViewNames() -" + e.ToString();
            }
            return hr;
        }

        /// <summary>
        /// Always returns S_OK. SaveUIChanges calls it between taking the lock and writing the
        /// data.
        /// </summary>
        private GPResult CanSetData()
        {
            GPResult hr = new GPResult();
            try
            {
                hr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                hr.ErrorCode = GPResult.E_EXCEPTION;
                hr.ErrorMessage = "CanSetData() -" + e.ToString();
            }
            return hr;
        }
    }
}
