using System;
using System.Windows.Forms;
using MIREVO;
using GartaTec.GPViewController;
using GartaTec.GPViewData;
using GartaTec.Properties;

namespace GartaTec.GPView
{
    /// <summary>
    /// Advanced tab with two checkboxes bound to AdvancedViewData. Unlike the About tab it is not a
    /// singleton, so each instance is initialized and bound on its own.
    /// </summary>
    public class CAdvancedView : SettingsView
    {
        AdvancedViewData m_AdvancedViewData = null;
        /// <summary>
        /// True only while BindData adds the bindings, so CheckedChanged raised when the stored
        /// values are pushed into the checkboxes does not mark the settings dirty.
        /// </summary>
        Boolean m_bActivating = false;

        #region generated code
        private System.Windows.Forms.Label m_lblSeparator;
        private System.Windows.Forms.Label m_lblAdvancedSetting;
        private System.Windows.Forms.CheckBox m_chkbHardwareAcc;
        private System.Windows.Forms.CheckBox m_chkbWaitOnPrintJob;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public CAdvancedView()
        {
            GPResult gpResult = new GPResult();
            try
            {
                InitializeComponent();
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "AdvancedView() :- " + ex.ToString();
            }
        }

        #region CustomMethods

        /// <summary>
        /// initializes the contents of the Advanced tab.
        /// </summary>
        /// <param name="ViewData"></param>
        /// <returns></returns>
        public override MIREVO.GPResult Init(ViewData ViewData, IEscape Escape)
        {
            MIREVO.GPResult gpResult = new GPResult();
            try
            {
                // 1.) Call base.init() first
                if (MIREVO.GPResult.FAILED(gpResult = base.Init(ViewData, Escape))) return gpResult;

                // A ViewData of the wrong type throws here and Init returns E_EXCEPTION.
                m_AdvancedViewData = (AdvancedViewData)ViewData;

                // BindData adds the bindings on every call. Calling Init twice on one instance
                // binds Checked a second time, which Windows Forms rejects with an exception, so
                // Init then returns E_EXCEPTION.
                if (MIREVO.GPResult.FAILED(gpResult = BindData())) return gpResult;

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
        /// gets id of the advanced view
        /// </summary>
        /// <returns></returns>
        public override ushort GetID() { return 101; }

        /// <summary>
        /// gets the name of the advanced view tab name
        /// </summary>
        /// <returns></returns>

        public override String GetViewName() { return GetTabName(); }

        /// <summary>
        /// gets the name of the advanced view tab name
        /// </summary>
        /// <returns></returns>
        public static String GetTabName() { return GPStringResource.IDS_ADVANCED_TAB_TEXT; }

		/// <summary>
		/// returns the vale to indicate whether the Advanced tab can be displayed
		/// </summary>
		/// <returns></returns>
		public override bool GetDisplayTab() { return true; }

        /// <summary>
        ///     This function is called when the OK button is being clicked
        /// </summary>
        /// <returns></returns>
        public override MIREVO.GPResult OnOk()
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Any failure from the data object is reported as E_FAIL, while the error message
                // that came back with it is kept.
                if (MIREVO.GPResult.FAILED(gpResult = m_AdvancedViewData.OnOk()))
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                }
                else
                {
                    gpResult.ErrorCode = GPResult.S_OK;
                }

            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = " OnOk():- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        ///     This function is called when the OK button is being clicked.
        /// </summary>
        /// <returns></returns>
        public override MIREVO.GPResult OnValidate()
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Nothing to check here: both settings are plain on/off values.
                gpResult.ErrorCode = GPResult.S_OK;

            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = " OnValidate():- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        ///     This function is called when the Refresh button is being clicked.
        /// </summary>
        /// <returns></returns>
        public override MIREVO.GPResult OnRefresh(Boolean bRefreshFromCore)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // On success the data object's own result is returned unchanged, so it may be
                // S_FALSE rather than S_OK. Only failures are rewritten to E_FAIL.
                if (MIREVO.GPResult.FAILED(gpResult = m_AdvancedViewData.Refresh(bRefreshFromCore)))
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Refresh() :- " + ex.ToString();
            }

            return gpResult;
        }


        /// <summary>
        ///    This function is used to set the default Value
        /// </summary>
        /// <returns></returns>
        public GPResult BindData()
        {
            GPResult gpResult = new GPResult();
            try
            {
                m_bActivating = true;

                // OnPropertyChanged writes Checked back to the data object as soon as it changes,
                // not when the control is validated. The property names must match public
                // properties of AdvancedViewData, or Add throws and BindData returns E_EXCEPTION.
                m_chkbHardwareAcc.DataBindings.Add("Checked", m_AdvancedViewData, "HardwareAcceleration", false, DataSourceUpdateMode.OnPropertyChanged);
                m_chkbWaitOnPrintJob.DataBindings.Add("Checked", m_AdvancedViewData, "WaitOnPrintJob", false, DataSourceUpdateMode.OnPropertyChanged);

                m_bActivating = false;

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
        ///     This function activates corresponding tab to make UI and all settings visible to the user.
        /// </summary>
        /// <returns></returns>
        public override GPResult Activate()
        {
            GPResult gpResult = new GPResult();
            try
            {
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
        ///     Generally all the data is flushed in the ViewData
        /// </summary>
        /// <returns></returns>
        public override GPResult DeActivate()
        {
            GPResult gpResult = new GPResult();
            try
            {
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

        #region window messages

        /// <summary>
        /// this function is called when the checked status of the Hardware Acceleration checkbox changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnHardwareAcc_CheckedChanged(object sender, EventArgs e)
        {
            // Marks the setting dirty only for changes made after the bindings are in place. This
            // class never clears the flag.
            if (!m_bActivating)
                m_AdvancedViewData.m_GPSettingsData.HardwareAccelerationDirtyFlag = true;
        }

        /// <summary>
        /// this function is called when the checked status of the WaitOnPrintJob checkbox changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWaitOnPrintJob_CheckedChanged(object sender, EventArgs e)
        {
            // Same rule as for hardware acceleration, applied to the wait-on-print-job setting.
            if (!m_bActivating)
                m_AdvancedViewData.m_GPSettingsData.WaitOnPrintJobDirtyFlag = true;
        }

        #endregion
        #endregion

        #region Clean up code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_lblSeparator = new System.Windows.Forms.Label();
            this.m_lblAdvancedSetting = new System.Windows.Forms.Label();
            this.m_chkbHardwareAcc = new System.Windows.Forms.CheckBox();
            this.m_chkbWaitOnPrintJob = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();

            this.m_lblSeparator.BackColor = System.Drawing.Color.Black;
            this.m_lblSeparator.Location = new System.Drawing.Point(13, 35);
            this.m_lblSeparator.Name = "m_lblSeparator";
            this.m_lblSeparator.Size = new System.Drawing.Size(790, 1);
            this.m_lblSeparator.TabIndex = 0;

            this.m_lblAdvancedSetting.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_lblAdvancedSetting.ForeColor = System.Drawing.SystemColors.MenuHighlight;
            this.m_lblAdvancedSetting.Location = new System.Drawing.Point(10, 12);
            this.m_lblAdvancedSetting.Name = "m_lblAdvancedSetting";
            this.m_lblAdvancedSetting.Size = new System.Drawing.Size(153, 20);
            this.m_lblAdvancedSetting.TabIndex = 1;
            this.m_lblAdvancedSetting.Text = GPStringResource.IDS_LABEL_ADVANCESETTINGS_TEXT;

            this.m_chkbHardwareAcc.AutoSize = true;
            this.m_chkbHardwareAcc.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_chkbHardwareAcc.Location = new System.Drawing.Point(14, 51);
            this.m_chkbHardwareAcc.Name = "m_chkbHardwareAcc";
            this.m_chkbHardwareAcc.Size = new System.Drawing.Size(150, 19);
            this.m_chkbHardwareAcc.TabIndex = 2;
            this.m_chkbHardwareAcc.Text = GPStringResource.IDS_LABEL_HARDWAREACCELARATION_TEXT;
            this.m_chkbHardwareAcc.UseVisualStyleBackColor = true;
            this.m_chkbHardwareAcc.CheckedChanged += new EventHandler(OnHardwareAcc_CheckedChanged);

            this.m_chkbWaitOnPrintJob.AutoSize = true;
            this.m_chkbWaitOnPrintJob.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_chkbWaitOnPrintJob.Location = new System.Drawing.Point(14, 83);
            this.m_chkbWaitOnPrintJob.Name = "m_chkbWaitOnPrintJob";
            this.m_chkbWaitOnPrintJob.Size = new System.Drawing.Size(118, 19);
            this.m_chkbWaitOnPrintJob.TabIndex = 3;
            this.m_chkbWaitOnPrintJob.Text = GPStringResource.IDS_LABEL_WAITONPRINTJOB_TEXT;
            this.m_chkbWaitOnPrintJob.UseVisualStyleBackColor = true;
            this.m_chkbWaitOnPrintJob.CheckedChanged += new EventHandler(OnWaitOnPrintJob_CheckedChanged);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BorderStyle = BorderStyle.None;
            this.Controls.Add(this.m_chkbWaitOnPrintJob);
            this.Controls.Add(this.m_chkbHardwareAcc);
            this.Controls.Add(this.m_lblAdvancedSetting);
            this.Controls.Add(this.m_lblSeparator);
            this.Location = new System.Drawing.Point(105, 8);
            this.Name = "CAdvancedView";
            this.Size = new System.Drawing.Size(830, 496);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #endregion
    }
}
