using System;
using System.Windows.Forms;
using MIREVO;
using GartaTec.GPViewData;
using GartaTec.GPViewController;
using System.Threading;
using GartaTec.Properties;

namespace GartaTec.GPView
{
    /// <summary>
    /// Base class for the tabs of the settings window. Each tab supplies its ID, name and display
    /// flag. The virtual hooks here do nothing and return S_FALSE, so a tab overrides only the ones
    /// it handles.
    /// </summary>
    public abstract class SettingsView : UserControl, IView, IEscCallback
	{
        #region Class members

        private delegate void delLocationChanged();
	    private GartaTec.GPViewController.IEscape m_Escape;

        public IEscape EscapeObj
        {
            get { return m_Escape; }
            set { m_Escape = value; }
        }

        /// <summary>
        /// Start point of the slide-in shown on Activate. It is scaled once, when the tab is
        /// constructed.
        /// </summary>
        private System.Drawing.Point m_pOriginalLocation =
           new System.Drawing.Point((int)GPViewController.ViewController.ScaleX(-10),
                                (int)GPViewController.ViewController.ScaleY(0));

        /// <summary>
        /// Used as a busy flag rather than something to wait on. It is set while the slide-in
        /// thread runs and reset when that thread ends. It starts unsignaled so the first Activate
        /// animates.
        /// </summary>
        private ManualResetEvent m_LocalDataLock = new ManualResetEvent(false);
        #endregion

        #region Virtual Methods

        /// <summary>
        /// Initializes the contents of the Setting tab
        /// </summary>
        /// <param name="ViewData"></param>
        /// <returns></returns>
        public virtual GPResult Init(GPViewData.ViewData ViewData, IEscape Escape)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Only Escape is checked here; ViewData is passed on to the derived Init as it is.
                if (Escape == null)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
					gpResult.ErrorMessage = "Invalid argument - Escape.";
					return gpResult;
				}

				m_Escape = Escape; 
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "CView::Init(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Called when the Refresh button is being clicked
        /// </summary>
        /// <returns></returns>
        public virtual GPResult OnRefresh(bool bRefreshFromCore) { return new GPResult("", GPResult.S_FALSE); }

        /// <summary>
        /// Refresh asked for the parts named by the unView bits.
        /// </summary>
        public virtual GPResult OnRefresh(bool bRefreshFromCore, ushort unView) { return new GPResult("", GPResult.S_FALSE); }

        /// <summary>
        /// Called with the GartaTec main window gets focused. so that
        /// the tab can refresh data from the core.
        /// </summary>
        /// <returns></returns>
        public virtual GPResult OnMainWndActivate() { return new GPResult("", GPResult.S_FALSE); }

        /// <summary>
        /// This function is called just before we write all settings (to core) on OK.
        ///  any dirty flag set to instruct the view to copy the UI data to ViewData.
        /// </summary>
        /// <returns></returns>
        public virtual GPResult ApplyUIChanges() { return new GPResult("", GPResult.S_FALSE); }

        /// <summary>
        /// Flushes all local data of the setting tab to the GPViewData object.
        ///  The call order of Flush will be from least referenced setting to more like
        ///  Network is least referenced as compared to driver
        /// </summary>
        /// <returns></returns>
        public virtual GPResult Flush() { return new GPResult("", GPResult.S_FALSE); }

        /// <summary>
        /// Re Reads all data from the underlying ViewData to reflect changes in UI
        /// </summary>
        /// <returns></returns>
        public virtual GPResult ReLoad() { return new GPResult("", GPResult.S_FALSE); }

        /// <summary>
        /// This activates corresponding tab to make UI and all settings visible to the user.
        /// </summary>
        /// <returns></returns>
        public virtual GPResult Activate()
        {
            GPResult gpResult = new GPResult();
            try
            {
                // WaitOne(0) only polls and never blocks. If the event is already set, a slide-in
                // is still running, so this call starts nothing new and still returns S_OK.
                if (!m_LocalDataLock.WaitOne(0))
                {
                    m_LocalDataLock.Set();
                    // Jump back to the start point before showing, so every activation slides the
                    // same distance.
                    Location = m_pOriginalLocation;
                    Visible = true;
                    System.Threading.Thread tUILocationChange =
                            new System.Threading.Thread(new ThreadStart(UILocationChange_DoWork));
                    // A background thread does not keep the process alive if the window closes
                    // mid-animation.
                    tUILocationChange.IsBackground = true;
                    tUILocationChange.Start();
                }

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Activate() failed" + ex.ToString();
            }
            return gpResult;
        }

        private void LocationChangeDelegate()
        {
            try
            {
                Location = new System.Drawing.Point(Location.X + 1, Location.Y);
            }
            catch (Exception ex)
            {
                GPResult.LogException("LocationChangeDelegate(...) :- " + ex.ToString());
            }
        }

        private void UILocationChange_DoWork()
        {
            GPResult gpResult = new GPResult();
            try
            {
                // One 20 ms pause, then ten 10 ms steps of one pixel each: about 120 ms and 10
                // pixels in all. Where ScaleX(-10) is -10, the tab ends at X = 0.
                System.Threading.Thread.Sleep(20);
                for (int i = 0; i < 10; i++)
                {
                    System.Threading.Thread.Sleep(10);
                    // Location may only be set on the thread that owns the control, so each step
                    // goes through Invoke, which waits until the step is done. Invoke throws if
                    // the handle is gone, and that ends the loop.
                    Invoke(new delLocationChanged(LocationChangeDelegate));
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "UILocationChange_DoWork() :- " + ex.ToString();
            }
            finally
            {
                // Reset in finally, even after an exception, so the next Activate can animate
                // again.
                m_LocalDataLock.Reset();
            }
        }

        /// <summary>
        /// De activates corresponding tab to make UI and all settings visible to the user.
        ///  Generally all the data is flushed in the ViewData.
        /// </summary>
        /// <returns></returns>
        public virtual GPResult DeActivate()
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Only hides the tab. A slide-in that is still running keeps moving it while
                // hidden.
                Visible = false;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "DeActivate() failed" + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Called when the view should apply changed made on UI to the underlying View Data.
        /// All changes are expected to made to the underlying View data.
        /// </summary>
        /// <returns></returns>
        public virtual GPResult OnOk() { return new GPResult("", GPResult.S_FALSE); }

        /// <summary>
        /// Called when the view should discard changes made on UI and re load all data from
        /// the underlying View data.
        /// </summary>
        /// <returns></returns>
        public virtual GPResult OnCancel() { return new GPResult("", GPResult.S_FALSE); }

        /// <summary>
        /// Called when the view should validate  changes made on UI and re load all data from
        /// and inform the controller in case of any validation error.
        /// </summary>
        /// <returns></returns>
        public virtual GPResult OnValidate() { return new GPResult("", GPResult.S_FALSE); }

        #endregion

        #region IEscCallback Methods

        /// <summary>
        /// Ignores the escape ID and data for every tab.
        /// </summary>
        public GPResult OnEscape(int EscID, object Data) { return new GPResult("", GPResult.S_FALSE); }

        #endregion

        #region Properties

        public abstract ushort GetID();
        public abstract string GetViewName();
        public abstract bool   GetDisplayTab();

        public bool CanDisplayTab
        {
            get { return GetDisplayTab(); }
        }

        /// <summary>
        /// Widens the ushort returned by GetID to int.
        /// </summary>
        public int ID
        {
            get { return GetID(); }
        }

        public string ViewName
        {
            get { return GetViewName(); }
        }

        #endregion
    }
}
