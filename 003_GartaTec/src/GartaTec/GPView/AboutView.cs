using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using MIREVO;
using GartaTec.GPViewData;
using GartaTec.GPViewController;
using GartaTec.Properties;
using System.Globalization;

namespace GartaTec.GPView
{
    public class AboutView : SettingsView
	{
		/// <summary>
		/// Appended after the lead-in resource text in BindData; its length also sets where the
		/// clickable part of the link label ends.
		/// </summary>
		private const string GP_HOME_URL_TEXT = "http://www.vendor-home.example/partner";
		private static AboutView aboutView;
        /// <summary>
        /// Same value that GetID returns for this view.
        /// </summary>
        public const ushort ViewID = 101;

        /// <summary>
        ///  For Singleton implementation we need to have Access to Singleton class.
        ///  This Function provide this access to Singleton
        /// </summary>
        /// <returns>GPSettings</returns>
        public static AboutView GetInstance
        {
            get
            {
                // Builds the control lazily on first access, so InitializeComponent runs then and
                // not at type load.
                if (null == aboutView)
                {
                    aboutView = new AboutView();
                }
                return aboutView;
            }
        }

		/// <summary>
		/// Release resources held by singleton instance.
		/// </summary>
		public static void ReleaseInstance()
		{
			// Only drops the static reference; the next GetInstance builds a fresh view that has
			// not been initialized.
			aboutView = null;
		}

        private GPViewData.AboutViewData m_AboutViewData = null;
        /// <summary>
        /// Becomes true only after base.Init and BindData both succeed, so a failed Init can be
        /// retried.
        /// </summary>
        private bool m_bIsInitialized = false;
        #region Designer declaration
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label m_lblVersion;
        private System.Windows.Forms.Label m_lblDriverVersion;
        private System.Windows.Forms.Label m_txtDriverVersion;
        private System.Windows.Forms.Label m_lblPreviewVersion;
        private System.Windows.Forms.Label m_txtPreviewVersion;
        private System.Windows.Forms.Label m_lblXPSDRV;
        private System.Windows.Forms.Label m_txtXPSDRVVersion;
        private System.Windows.Forms.LinkLabel m_lblLink;
        private System.Windows.Forms.Label m_lblCopyRight;
        #endregion


        /// <summary>
        /// Private so that instances come only through GetInstance; an exception from
        /// InitializeComponent is recorded in a local result and not raised.
        /// </summary>
        private AboutView()
		{
			MIREVO.GPResult gpResult = new GPResult();
			try
			{
				InitializeComponent();
				gpResult.ErrorCode = GPResult.S_OK;
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "AboutView() :- "+ ex.ToString();
			}
		}

        #region OverRides

        /// <summary>
        /// initializes the contents of the About tab.
        /// </summary>
        /// <param name="ViewData"></param>
        /// <returns></returns>
        public override MIREVO.GPResult Init(ViewData ViewData,IEscape Escape)
        {
            MIREVO.GPResult gpResult = new GPResult();            
            try
            {
                // Repeated Init calls return S_OK at once, so a later ViewData or Escape passed in
                // is ignored and the labels keep their first values.
                if (m_bIsInitialized == true)
                {
                    gpResult.ErrorCode = GPResult.S_OK;
                    return gpResult;
                }

                // 1.) Call base.init() first
                if (MIREVO.GPResult.FAILED(gpResult = base.Init(ViewData, Escape))) return gpResult;

                // A ViewData that is not an AboutViewData throws InvalidCastException here, which
                // the catch turns into E_EXCEPTION while the view stays uninitialized.
                m_AboutViewData = (AboutViewData)ViewData;

                // BindData reads m_AboutViewData, so it must follow the assignment above.
                if (MIREVO.GPResult.FAILED(gpResult = BindData())) return gpResult;

                m_bIsInitialized = true;
                gpResult.ErrorCode = GPResult.S_OK;                
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Init() :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// gets id of the about view
        /// </summary>
        /// <returns></returns>
        public override ushort GetID() { return 101; }

        /// <summary>
        /// gets the name of the about view tab
        /// </summary>
        /// <returns></returns>
        public override String GetViewName() { return GetTabName(); }

		/// <summary>
		/// gets the name of the about view tab
		/// </summary>
		/// <returns></returns>
		public static String GetTabName() { return GPStringResource.IDS_ABOUT_TAB_TEXT; }

		/// <summary>
        /// returns the vale to indicate whether the about tab can be displayed
        /// </summary>
        /// <returns></returns>
        public override bool GetDisplayTab() { return true; }

        #endregion

        #region Custom Methods

        /// <summary>
		///   This function is used to set the default Value
		/// </summary>
		/// <returns></returns>
		public GPResult BindData()
		{
			GPResult gpResult = new GPResult();
			try
			{
                // StaticTextControl
                m_lblCopyRight.Text = GPStringResource.IDS_LABEL_ABOUTDIALOG_COPYRIGHT_TEXT;

                // 2.) Link
                // First part is the lead-in text, followed by the home URL
                string uiText = GPStringResource.IDS_LABEL_FORMOREINFO_TEXT;

                // Starts the link at the end of the lead-in text and spans the URL, e.g. a
                // 20-character lead-in and a 40-character URL make characters 20 to 59 clickable.
                m_lblLink.LinkArea = new LinkArea(uiText.Length, GP_HOME_URL_TEXT.Length);
                // Text is the lead-in followed by the URL, matching the LinkArea offsets set just
                // before.
                m_lblLink.Text = uiText + GP_HOME_URL_TEXT;

                // 3.) Version
                m_lblVersion.Text = String.Format(System.Globalization.CultureInfo.CurrentCulture, GPStringResource.IDS_LABEL_ABOUTDIALOG_EDITION_TEXT, "2.6.1");

                // 4.) Drive Version
                m_txtDriverVersion.Text = m_AboutViewData.DriverVersion;

                // 5.) Preview Version
                m_txtPreviewVersion.Text = m_AboutViewData.PreviewVersion;

                // 6.) XPSDrv Version
                m_txtXPSDRVVersion.Text = m_AboutViewData.XPSDRVVersion;

                // Reached only if every label was set; an exception partway through leaves the
                // earlier labels filled and the rest unchanged.
                gpResult.ErrorCode = GPResult.S_OK;                
			}
			catch (Exception ex)
			{
				gpResult.ErrorCode = GPResult.E_EXCEPTION;
				gpResult.ErrorMessage = "BindData() :- " + ex.ToString();
			}

			return gpResult;
		}

        /// <summary>
        ///		This function activates corresponding tab to make UI and all settings visible to the user.
        ///	This is where the version information is displayed
        /// </summary>
        /// <returns></returns>
        public override GPResult Activate()
        {
            GPResult gpResult = new GPResult();
            try
            {
                // The base shows the control and starts its location nudge; this method reports
                // S_OK unless that call throws.
                base.Activate();
				gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Activate() failed " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        ///     This function de-activates corresponding tab to make UI and all settings visible to the user.
        ///   Generally all the data is flushed in the ViewData
        /// </summary>
        /// <returns></returns>
        public override GPResult DeActivate()
        {
            GPResult gpResult = new GPResult();
            try
            {
                // The base hides the control; nothing is flushed for this view since its data is
                // read-only.
                base.DeActivate();
				gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "DeActivate() failed " + ex.ToString();
            }

            return gpResult;
        }
		#endregion

        #region WindowMessages

        /// <summary>
        /// Called when the user clicked on the hyperlink text above the ok button.
        /// This function will launch the default browser and go to the formatted home url
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void OnLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
            GPResult gpResult = new GPResult();
            try
            {
				string formattedUri;
				// The browser is started only when formatting the URL did not fail, using the
				// formatted string and not the text shown on the label.
				if(!GPResult.FAILED(gpResult = SolviTec.GPInfo.GetFormattedGPURL(GPStringResource.IDS_LABELLINK_ABOUTDIALOG_TEXT, out formattedUri)))
					System.Diagnostics.Process.Start(formattedUri);
            }
            catch (Exception ex)
            {
                // Any error from formatting or Process.Start is caught here, so a failed click
                // never reaches the window's message loop.
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ex.ToString();
            }
        }
        #endregion

        #region generate code

        #region code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes designer components only on an explicit Dispose, not from the finalizer
            // path.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Lets the UserControl base release the window handle and child controls.
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			Font font = new Font("Segoe UI", 9F, FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));

            m_lblVersion = new System.Windows.Forms.Label();
            m_lblDriverVersion = new System.Windows.Forms.Label();
            m_txtDriverVersion = new System.Windows.Forms.Label();
            m_lblPreviewVersion = new System.Windows.Forms.Label();
            m_txtPreviewVersion = new System.Windows.Forms.Label();
            m_lblXPSDRV = new System.Windows.Forms.Label();
            m_txtXPSDRVVersion = new System.Windows.Forms.Label();
            m_lblLink = new System.Windows.Forms.LinkLabel();
            m_lblCopyRight = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_lblVersion
            // 
            this.m_lblVersion.Font = new System.Drawing.Font("Segoe UI", 14F, FontStyle.Regular);
			this.m_lblVersion.ForeColor = System.Drawing.SystemColors.Highlight;
            this.m_lblVersion.Location = new System.Drawing.Point(29, 15);
            this.m_lblVersion.Name = "m_lblVersion";
			this.m_lblVersion.TabIndex = 2;
			this.m_lblVersion.AutoSize = true;
			// 
			// m_lblDriverVersion
			// 
			this.m_lblDriverVersion.Font = font;
			this.m_lblDriverVersion.Location = new System.Drawing.Point(29, 71);
            this.m_lblDriverVersion.Name = "m_lblDriverVersion";
            this.m_lblDriverVersion.Size = new System.Drawing.Size(111, 23);
			this.m_lblDriverVersion.TabIndex = 3;
			this.m_lblDriverVersion.Text = GPStringResource.IDS_LABEL_ABOUT_DRIVERVERSION_TEXT;
            // 
            // m_txtDriverVersion
            // 
            this.m_txtDriverVersion.AutoSize = true;
            this.m_txtDriverVersion.Font = font;
            this.m_txtDriverVersion.Location = new System.Drawing.Point(150, 71);
            this.m_txtDriverVersion.Name = "m_txtDriverVersion";
            this.m_txtDriverVersion.Size = new System.Drawing.Size(0, 13);
            this.m_txtDriverVersion.TabIndex = 4;
            // 
            // m_lblPreviewVersion
            // 
            this.m_lblPreviewVersion.Font = font;
			this.m_lblPreviewVersion.Location = new System.Drawing.Point(29, 107);
            this.m_lblPreviewVersion.Name = "m_lblPreviewVersion";
			this.m_lblPreviewVersion.Size = new System.Drawing.Size(113, 23);
			this.m_lblPreviewVersion.TabIndex = 5;
			this.m_lblPreviewVersion.Text = GPStringResource.IDS_LABEL_ABOUT_PREVIEWVERSION_TEXT;
            // 
            // m_txtPreviewVersion
            // 
            this.m_txtPreviewVersion.AutoSize = true;
            this.m_txtPreviewVersion.Font = font;
            this.m_txtPreviewVersion.Location = new System.Drawing.Point(150, 107);
            this.m_txtPreviewVersion.Name = "m_txtPreviewVersion";
            this.m_txtPreviewVersion.Size = new System.Drawing.Size(0, 13);
            this.m_txtPreviewVersion.TabIndex = 6;
            // 
            // m_lblXPSDRV
            // 
            this.m_lblXPSDRV.Font = font;
			this.m_lblXPSDRV.Location = new System.Drawing.Point(29, 141);
            this.m_lblXPSDRV.Name = "m_lblXPSDRV";
            this.m_lblXPSDRV.Size = new System.Drawing.Size(131, 23);
			this.m_lblXPSDRV.TabIndex = 7;
			this.m_lblXPSDRV.Text = GPStringResource.IDS_LABEL_ABOUT_XPSDRVVERSION_TEXT;
            // 
            // m_txtXPSDRVVersion
            // 
            this.m_txtXPSDRVVersion.AutoSize = true;
            this.m_txtXPSDRVVersion.Font = font;
            this.m_txtXPSDRVVersion.Location = new System.Drawing.Point(150, 139);
            this.m_txtXPSDRVVersion.Name = "m_txtXPSDRVVersion";
            this.m_txtXPSDRVVersion.Size = new System.Drawing.Size(0, 13);
            this.m_txtXPSDRVVersion.TabIndex = 8;
            // 
            // m_lblLink
            // 
            this.m_lblLink.AutoSize = true;
			this.m_lblLink.LinkColor = Color.FromArgb(0, 157, 219);
			this.m_lblLink.Font = new Font("Segoe UI", 9F, FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.m_lblLink.Location = new System.Drawing.Point(29, 218);
            this.m_lblLink.Name = "m_lblLink";
            this.m_lblLink.Size = new System.Drawing.Size(0, 13);
            this.m_lblLink.TabIndex = 10;
            this.m_lblLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OnLink_LinkClicked);
            // 
            // m_lblCopyRight
            // 
            this.m_lblCopyRight.AutoSize = true;
            this.m_lblCopyRight.Font = font;
            this.m_lblCopyRight.Location = new System.Drawing.Point(29, 478);
            this.m_lblCopyRight.Name = "m_lblCopyRight";
            this.m_lblCopyRight.Size = new System.Drawing.Size(0, 13);
            this.m_lblCopyRight.TabIndex = 11;
            // 
            // AboutView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.m_lblCopyRight);
            this.Controls.Add(this.m_lblLink);
            this.Controls.Add(this.m_txtXPSDRVVersion);
            this.Controls.Add(this.m_lblXPSDRV);
            this.Controls.Add(this.m_txtPreviewVersion);
            this.Controls.Add(this.m_lblPreviewVersion);
            this.Controls.Add(this.m_txtDriverVersion);
            this.Controls.Add(this.m_lblDriverVersion);
            this.Controls.Add(this.m_lblVersion);
            this.ForeColor = System.Drawing.SystemColors.WindowText;
            this.Location = new System.Drawing.Point(-10, 0);
            this.Visible = true;
            this.Name = "CAboutView";
            this.Size = new System.Drawing.Size(650, 506);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        #endregion
        #endregion
    }
}
