/*
 * Shows and edits the product license in one settings tab. A single shared control lets the user
 * type a 30-character key across six five-character boxes, together with a name and a company, and
 * checks the key through the LicenseViewData object. It reports the result with tick and cross
 * images and a status label. Typed text flows from the key boxes' TextChanged handlers through
 * ApplyLicense(), which joins all six boxes and splits the result again, into strLicence; only box
 * six starts validation, and OnOk copies an accepted new key back to the data object and sets its
 * dirty flag. Host lifecycle calls (Init, OnRefresh, Flush, ReLoad, Activate, ApplyUIChanges)
 * rebind the name fields, refill the key boxes and choose between the entry panel and the
 * read-only detail panel from LicenseExist and LicenseState. m_bUpdatingUIData is raised while
 * code rewrites the UI so box six skips validation, and Flush must clear the data bindings before
 * ReLoad adds them again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;
using System.Reflection;
using System.Diagnostics;
using System.Text;
using System.Globalization;
using System.Runtime.InteropServices;

using GPViewData = GartaTec.GPViewData;
using GPViewController = GartaTec.GPViewController;

namespace GartaTec.GPView
{
    /// <summary>
    /// Settings page for the license. Instances come only from GetInstance, and the designer layout
    /// is built in the private constructor.
    /// </summary>
    public class LicenseView : SettingsView
    {
        /// <summary>
        /// Shared instance, created lazily by GetInstance. ReleaseInstance only drops this
        /// reference, so the next GetInstance builds a new control whose m_bIsInitialized is false
        /// again.
        /// </summary>
        static private LicenseView licenseView = null;
        /// <summary>
        /// True while the boxes show a key already stored in the data object; PopulateLicenseInUI
        /// sets it when LicenseExist holds. While it is true, box six trusts the key without
        /// validating it, and OnOk does not copy typed text back as a new key.
        /// </summary>
        bool m_bExistingKey;
        /// <summary>
        /// Raised while code (refresh, bind, reload, activate) rewrites controls. Only the box six
        /// TextChanged handler reads it, and it returns at once so that programmatic text changes
        /// start no validation. OnRefresh, Flush, ReLoad and BindData clear it in finally blocks.
        /// </summary>
        bool m_bUpdatingUIData;
        /// <summary>
        /// Set after the first Init, so later Init calls skip image loading and data binding.
        /// </summary>
        bool m_bIsInitialized;
        /// <summary>
        /// Set by box one's TextChanged handler when a full 35-character dashed key was pasted into
        /// it. Focus then jumps to the end of box six instead of advancing to box two.
        /// </summary>
        bool m_bFullKey;
        /// <summary>
        /// Whether the key in the boxes counts as accepted. It is true for an existing license,
        /// takes the acceptance flag from validation for a typed key, and is false when box six
        /// sees fewer than 30 joined characters. OnOk, OnValidate, ApplyUIChanges and
        /// UpdateLicenseKeyUIChanges all branch on it.
        /// </summary>
        bool m_bKeyValid;
        /// <summary>
        /// Data object for this view, assigned in Init. Handlers read and write the key, the name
        /// and the company through it, and the text boxes and detail labels are bound to its
        /// UserName and CompanyName.
        /// </summary>
        GPViewData.LicenseViewData m_LicenseViewData = null;
        private IContainer components;
        private Label m_LicenseSubHeading;
        private Label m_lblNoLicenseKey;
        private Label m_lblRemainingDays;
        /// <summary>
        /// Tick and cross images loaded from the executable's manifest resources in Init and shared
        /// by several picture boxes.
        /// </summary>
        Image m_tickImage = null;
        Image m_crossImage = null;
        Label m_lblHeaderLicense = null;
        Image exclamation = null;
        Image m_remove = null;
        Image m_License_info_bg = null;

        /// <summary>
        /// Identifier of this view. GetID returns the same value, 103, written as a literal.
        /// </summary>
        public const ushort ViewID = 103;

        /// <summary>
        /// Builds the control on the first read and returns the same instance afterwards. There is
        /// no locking, so whichever read creates it first decides the shared instance.
        /// </summary>
        public static LicenseView GetInstance
        {
            get
            {
                if (licenseView == null)
                {
                    licenseView = new LicenseView();
                }
                return licenseView;
            }
        }

        /// <summary>
        /// Forgets the shared instance without disposing it. A later GetInstance starts from a new,
        /// uninitialised control.
        /// </summary>
        static public void ReleaseInstance()
        {
            licenseView = null;
        }

        /// <summary>
        /// Latest joined text of the six key boxes, without dashes. Every key box TextChanged
        /// handler refreshes it; OnOk stores it as the new key, and OnValidate treats it as user
        /// input.
        /// </summary>
        string strLicence = string.Empty;

        /// <summary>
        /// Private so that instances come only through GetInstance. Creates the controls, but binds
        /// no data until Init runs.
        /// </summary>
        private LicenseView()
        {
            InitializeComponent();
        }

        private Panel m_pnlLicenseDetail;
        private TextBox m_txtLicenseID6;
        private TextBox m_txtLicenseID5;
        private TextBox m_txtLicenseID4;
        private TextBox m_txtLicenseID3;
        private TextBox m_txtLicenseID2;
        private TextBox m_txtLicenseID1;
        private Label lblCompany;
        private Label lblName;
        private Label m_txtType;
        private Label lbLicensedTo;
        private Panel m_pnlDetail;
        private Panel m_pnlEnterLicense;
        private PictureBox m_PicBoxTick;
        private MyMaskedTextBox m_maskedtxtLicenseKeyBox4;
        private Label m_lblLicenseKey;
        private Label lbValid;
        private Label m_lblCompany;
        private MyMaskedTextBox m_maskedtxtLicenseKeyBox1;
        private TextBox m_tbName;
        private PictureBox m_PicBoxCross;
        private MyMaskedTextBox m_maskedtxtLicenseKeyBox5;
        private Label lbInvalid;
        private TextBox m_tbCompany;
        private PictureBox m_pbCompanyNameCross;
        private Label m_lblName;
        private MyMaskedTextBox m_maskedtxtLicenseKeyBox2;
        private MyMaskedTextBox m_maskedtxtLicenseKeyBox3;
        private MyMaskedTextBox m_maskedtxtLicenseKeyBox6;
        private PictureBox m_pbNameCross;



        /// <summary>
        /// Box one has no input mask, unlike boxes two to six, so this handler filters its
        /// keystrokes. Character codes 33 to 41 (the ASCII punctuation from '!' to ')') are
        /// swallowed, and Backspace (8) is always let through.
        /// </summary>
        private void m_maskedtxtLicenseKeyBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar >= 33 && e.KeyChar <= 41)
            {
                e.Handled = true;
            }

            if (e.KeyChar == 8)
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Enables or disables the name box, the company box and all six key boxes together.
        /// PopulateLicenseInUI locks them (false) for a stored license, and the remove button
        /// handler unlocks them again (true).
        /// </summary>
        private MIREVO.GPResult SetTextBoxeState(bool bState)
        {
            // Each method here follows the same pattern: a GPResult is filled with S_OK on
            // success, or with E_EXCEPTION and the exception text when something throws, so no
            // exception escapes to the caller.
            MIREVO.GPResult GPResult = new MIREVO.GPResult();
            try
            {
                m_tbCompany.Enabled = bState;
                m_tbName.Enabled = bState;
                m_maskedtxtLicenseKeyBox1.Enabled = bState;
                m_maskedtxtLicenseKeyBox2.Enabled = bState;
                m_maskedtxtLicenseKeyBox3.Enabled = bState;
                m_maskedtxtLicenseKeyBox4.Enabled = bState;
                m_maskedtxtLicenseKeyBox5.Enabled = bState;
                m_maskedtxtLicenseKeyBox6.Enabled = bState;

                GPResult.ErrorCode = MIREVO.GPResult.S_OK;

            }
            catch (Exception ex)
            {
                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = "SetStateOfTextBoxes():- " + ex.ToString();
            }

            return GPResult;

        }


        /// <summary>
        /// Joins the six boxes via GetLicense and writes the joined text back through
        /// ApplyLicense(string), so characters shift into five-character groups. Example: box one
        /// 'ABC' and box two 'DEFGH' join to 'ABCDEFGH', which is rewritten as 'ABCDE' and 'FGH'.
        /// Writing the boxes can raise their TextChanged handlers, which call this method again.
        /// Only the joined string is returned; the codes from the two calls stay local.
        /// </summary>
        private string ApplyLicense()
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();
            string strLicense = string.Empty;

            try
            {
                if (!MIREVO.GPResult.FAILED(GPResult = GetLicense(out strLicense)))
                {
                    if (!MIREVO.GPResult.FAILED(GPResult = ApplyLicense(strLicense)))
                    {
                        GPResult.ErrorCode = MIREVO.GPResult.S_OK;
                    }
                }
            }
            catch (Exception ex)
            {

                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = " ApplyLicense():- " + ex.ToString();
            }

            return strLicense;
        }



        /// <summary>
        /// Splits a key without dashes across the six boxes: five characters each into boxes one to
        /// five, the rest into box six, and empty text into every box past the end. Example: 23
        /// characters take the 'longer than 20' branch, so boxes one to four get five each, box
        /// five gets the last three and box six is cleared. An empty string clears all six boxes.
        /// </summary>
        private MIREVO.GPResult ApplyLicense(string temp)
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            try
            {
                // The branches test length from the longest case down, and only the last box of
                // each branch takes an open-ended Substring. A string longer than 30 characters
                // therefore puts everything from index 25 into box six.
                if (temp.Length > 25)
                {
                    m_maskedtxtLicenseKeyBox1.Text = temp.Substring(0, 5);
                    m_maskedtxtLicenseKeyBox2.Text = temp.Substring(5, 5);
                    m_maskedtxtLicenseKeyBox3.Text = temp.Substring(10, 5);
                    m_maskedtxtLicenseKeyBox4.Text = temp.Substring(15, 5);
                    m_maskedtxtLicenseKeyBox5.Text = temp.Substring(20, 5);
                    m_maskedtxtLicenseKeyBox6.Text = temp.Substring(25);
                }
                else if (temp.Length > 20)
                {
                    m_maskedtxtLicenseKeyBox1.Text = temp.Substring(0, 5);
                    m_maskedtxtLicenseKeyBox2.Text = temp.Substring(5, 5);
                    m_maskedtxtLicenseKeyBox3.Text = temp.Substring(10, 5);
                    m_maskedtxtLicenseKeyBox4.Text = temp.Substring(15, 5);
                    m_maskedtxtLicenseKeyBox5.Text = temp.Substring(20);
                    m_maskedtxtLicenseKeyBox6.Text = "";
                }
                else if (temp.Length > 15)
                {
                    m_maskedtxtLicenseKeyBox1.Text = temp.Substring(0, 5);
                    m_maskedtxtLicenseKeyBox2.Text = temp.Substring(5, 5);
                    m_maskedtxtLicenseKeyBox3.Text = temp.Substring(10, 5);
                    m_maskedtxtLicenseKeyBox4.Text = temp.Substring(15);
                    m_maskedtxtLicenseKeyBox5.Text = "";
                    m_maskedtxtLicenseKeyBox6.Text = "";
                }
                else if (temp.Length > 10)
                {
                    m_maskedtxtLicenseKeyBox1.Text = temp.Substring(0, 5);
                    m_maskedtxtLicenseKeyBox2.Text = temp.Substring(5, 5);
                    m_maskedtxtLicenseKeyBox3.Text = temp.Substring(10);
                    m_maskedtxtLicenseKeyBox4.Text = "";
                    m_maskedtxtLicenseKeyBox5.Text = "";
                    m_maskedtxtLicenseKeyBox6.Text = "";
                }
                else if (temp.Length > 5)
                {
                    m_maskedtxtLicenseKeyBox1.Text = temp.Substring(0, 5);
                    m_maskedtxtLicenseKeyBox2.Text = temp.Substring(5);
                    m_maskedtxtLicenseKeyBox3.Text = "";
                    m_maskedtxtLicenseKeyBox4.Text = "";
                    m_maskedtxtLicenseKeyBox5.Text = "";
                    m_maskedtxtLicenseKeyBox6.Text = "";
                }
                else if (temp.Length > 0)
                {
                    m_maskedtxtLicenseKeyBox1.Text = temp.Substring(0);
                    m_maskedtxtLicenseKeyBox2.Text = "";
                    m_maskedtxtLicenseKeyBox3.Text = "";
                    m_maskedtxtLicenseKeyBox4.Text = "";
                    m_maskedtxtLicenseKeyBox5.Text = "";
                    m_maskedtxtLicenseKeyBox6.Text = "";
                }
                else
                {
                    // Empty input clears all six boxes, which is how removing a license or
                    // emptying every box resets the entry area.
                    m_maskedtxtLicenseKeyBox6.Text = string.Empty;
                    m_maskedtxtLicenseKeyBox5.Text = string.Empty;
                    m_maskedtxtLicenseKeyBox4.Text = string.Empty;
                    m_maskedtxtLicenseKeyBox3.Text = string.Empty;
                    m_maskedtxtLicenseKeyBox2.Text = string.Empty;
                    m_maskedtxtLicenseKeyBox1.Text = string.Empty;
                }

                GPResult.ErrorCode = MIREVO.GPResult.S_OK;

            }
            catch (Exception ex)
            {

                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = " ApplyLicense():- " + ex.ToString();
            }

            return GPResult;

        }


        /// <summary>
        /// Concatenates the six box texts in order into strLicense. If reading a box throws, the
        /// out value stays empty and the error is reported in the result.
        /// </summary>
        private MIREVO.GPResult GetLicense(out string strLicense)
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();
            strLicense = string.Empty;

            try
            {

                StringBuilder builder = new StringBuilder();
                builder.Append(m_maskedtxtLicenseKeyBox1.Text);
                builder.Append(m_maskedtxtLicenseKeyBox2.Text);
                builder.Append(m_maskedtxtLicenseKeyBox3.Text);
                builder.Append(m_maskedtxtLicenseKeyBox4.Text);
                builder.Append(m_maskedtxtLicenseKeyBox5.Text);
                builder.Append(m_maskedtxtLicenseKeyBox6.Text);
                strLicense = builder.ToString();

                GPResult.ErrorCode = MIREVO.GPResult.S_OK;

            }
            catch (Exception ex)
            {

                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = " GetLicense():- " + ex.ToString();
            }

            return GPResult;

        }



        /// <summary>
        /// Called by the settings host with this view's data object and its escape handler. Only on
        /// the first call does it run base initialisation, load the tick and cross images, bind
        /// data and focus the name box. The data reference is replaced on every call, even when the
        /// rest is skipped. Because the code is set to S_OK after the branch, only an exception
        /// produces an error result.
        /// </summary>
        public override MIREVO.GPResult Init(GPViewData.ViewData ViewData, GPViewController.IEscape Escape)
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            m_LicenseViewData = (GPViewData.LicenseViewData)ViewData;

            try
            {

                // Don't call Init() on View twice for now
                if (m_bIsInitialized == true)
                {
                    GPResult.ErrorCode = MIREVO.GPResult.S_OK;
                }
                else if (!MIREVO.GPResult.FAILED(GPResult = base.Init(ViewData, Escape)))
                {

                    // Loads the running executable's assembly to read its embedded images. A
                    // missing resource leaves the image null instead of throwing.
                    Assembly GPConfigAssembly = System.Reflection.Assembly.LoadFrom(Application.ExecutablePath);

                    Stream resGP1 = GPConfigAssembly.GetManifestResourceStream("GartaTec.Resource.Images.license-tick.png");
                    if (resGP1 != null)
                        m_tickImage = Image.FromStream(resGP1);

                    resGP1 = GPConfigAssembly.GetManifestResourceStream("GartaTec.Resource.Images.license-cross.png");
                    if (resGP1 != null)
                        m_crossImage = Image.FromStream(resGP1);

                    #region Resources

                    // The same cross image serves as the marker for the name, the company and the
                    // key.
                    m_pbNameCross.Image = m_crossImage;
                    m_pbCompanyNameCross.Image = m_crossImage;

                    m_PicBoxTick.Image = m_tickImage;
                    m_PicBoxCross.Image = m_crossImage;


                    #endregion

                    // BindData also fills the key boxes and arranges the panels, so focus moves to
                    // the name box only after that has succeeded.
                    if (!MIREVO.GPResult.FAILED(GPResult = BindData(m_LicenseViewData)))
                    {
                        m_tbName.Focus();
                    }


                }

                // Set even when base.Init failed, so a second Init does not try again.
                m_bIsInitialized = true;

                GPResult.ErrorCode = MIREVO.GPResult.S_OK;

            }
            catch (Exception ex)
            {
                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = " Init():- " + ex.ToString();
            }

            return GPResult;

        }

        public override ushort GetID()
        {

            // Same value as the ViewID constant.
            return 103;
        }

        public override string GetViewName()
        {

            return GetTabName();

        }

        /// <summary>
        /// Tab caption from the string resources. The method is static so it can be read without
        /// creating the view.
        /// </summary>
        public static string GetTabName()
        {

            return Properties.GPStringResource.IDS_LICENSE_TAB_TEXT;

        }

        /// <summary>
        /// This view always shows as a tab.
        /// </summary>
        public override bool GetDisplayTab()
        {

            return true;
        }

        /// <summary>
        /// Commits the page. The dirty flag is cleared first; then, if the user typed a new key
        /// (not a stored one) that validation accepted, strLicence becomes the key and the flag is
        /// set so the data object's OnOk knows to apply it. Any failure reported by the data object
        /// becomes E_FAIL.
        /// </summary>
        public override MIREVO.GPResult OnOk()
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            try
            {
                // Cleared first so that an unchanged or rejected key never keeps a flag left over
                // from an earlier OK.
                m_LicenseViewData.LicenseData.bLicenseDirtyFlag = false;
                // apply license and set license dirty bit to true if
                // user typed a new valid key

                if (!m_bExistingKey && m_bKeyValid)
                {
                    m_LicenseViewData.LicenseKey = strLicence;
                    m_LicenseViewData.LicenseData.bLicenseDirtyFlag = true;
                }

                if (!MIREVO.GPResult.FAILED(GPResult = m_LicenseViewData.OnOk()))
                {

                    GPResult.ErrorCode = MIREVO.GPResult.S_OK;
                }
                else
                {

                    GPResult.ErrorCode = MIREVO.GPResult.E_FAIL;

                }

            }
            catch (Exception ex)
            {

                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = " OnOk():- " + ex.ToString();
            }

            return GPResult;
        }

        /// <summary>
        /// Checks only while no license is stored and the user has entered something (key, name or
        /// company), so an untouched page passes with S_OK. The result of the mandatory-field check
        /// stands unless the key is not accepted, in which case the result is forced to E_FAIL and
        /// the key cross is shown.
        /// </summary>
        public override MIREVO.GPResult OnValidate()
        {
            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            try
            {
                GPResult.ErrorCode = MIREVO.GPResult.S_OK;
                if (!m_LicenseViewData.LicenseExist)
                {
                    // The name fields must be non-null here, because Trim is called on them
                    // directly.
                    if (!string.IsNullOrEmpty(strLicence) || !string.IsNullOrEmpty(m_LicenseViewData.UserName.Trim()) || !string.IsNullOrEmpty(m_LicenseViewData.CompanyName.Trim()))
                    {

                        // Shows the name and key markers for empty fields. Its code stays as the
                        // result whenever the key is accepted.
                        if (MIREVO.GPResult.FAILED(GPResult = ValidateLicenseMandatoryFields()))
                        {
                        }

                        if (!m_bKeyValid)
                        {
                            GPResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                            m_PicBoxCross.Visible = true;
                        }
                        else
                        {
                            m_PicBoxCross.Visible = false;
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = " OnValidate():- " + ex.ToString();
            }

            return GPResult;
        }

        /// <summary>
        /// Reloads from core only when bRefreshFromCore is true and unView contains every bit of
        /// the mask 22; RemoveLicense passes exactly 22. Any other call changes nothing and returns
        /// S_OK. A failed data refresh returns E_FAIL before any control is touched.
        /// </summary>
        public override MIREVO.GPResult OnRefresh(bool bRefreshFromCore, ushort unView)
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();
            try
            {
                // Stops box six from validating while the refresh rewrites the key boxes.
                m_bUpdatingUIData = true;

                if ((22 & unView) == 22)
                {
                    if (bRefreshFromCore)
                    {
                        if (MIREVO.GPResult.FAILED(GPResult = m_LicenseViewData.Refresh(bRefreshFromCore)))
                        {
                            GPResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                            return GPResult;
                        }

                        // Must be reset before PopulateLicenseInUI, which sets it again only if
                        // the refreshed data still holds a license.
                        m_bExistingKey = false;

                        // Blanks the detail labels for an expired license before the key area is
                        // refilled.
                        if (MIREVO.GPResult.FAILED(GPResult = ResetTextBoxes()))
                        {
                            GPResult.ErrorMessage = "ResetTextBoxes() failed.";
                            return GPResult;
                        }

                        if (MIREVO.GPResult.FAILED(GPResult = PopulateLicenseInUI()))
                        {
                            GPResult.ErrorMessage = "PopulateLicenseInUI() failed.";
                            return GPResult;
                        }
                    }
                }

                GPResult.ErrorCode = MIREVO.GPResult.S_OK;

            }
            catch (Exception ex)
            {

                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = "Refresh() :- " + ex.ToString();
            }
            finally
            {
                m_bUpdatingUIData = false;
            }

            return GPResult;

        }

        /// <summary>
        /// Drops the license data and asks the data object to flush. On success it removes the four
        /// data bindings added by BindData and BindDataExt, so a later ReLoad can add them again
        /// without a duplicate-binding error. On failure the bindings stay in place.
        /// </summary>
        public override MIREVO.GPResult Flush()
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            try
            {

                // Cleared before the data object's own Flush runs.
                m_LicenseViewData.LicenseData = null;

                if (MIREVO.GPResult.FAILED(GPResult = m_LicenseViewData.Flush()))
                {

                    GPResult.ErrorMessage = "LicenseView_Flush(...):- failed.";

                }
                else
                {


                    // Removes the label bindings added by BindDataExt and the text box bindings
                    // added by BindData; this must happen before BindData runs again.
                    lblName.DataBindings.Clear();
                    lblCompany.DataBindings.Clear();
                    m_tbName.DataBindings.Clear();
                    m_tbCompany.DataBindings.Clear();

                    m_bExistingKey = false;
                    GPResult.ErrorCode = MIREVO.GPResult.S_OK;
                }

            }
            catch (Exception ex)
            {

                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = "LicenseView_Flush(...):- " + ex.ToString();
            }
            finally
            {
                m_bUpdatingUIData = false;
            }

            return GPResult;

        }


        /// <summary>
        /// Reloads the data object and binds again. Flush has to come first, because BindData adds
        /// bindings to the same control properties each time it runs.
        /// </summary>
        public override MIREVO.GPResult ReLoad()
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            try
            {
                m_bUpdatingUIData = true;

                // When the data reload fails, the controls keep their old bindings and text.
                if (MIREVO.GPResult.FAILED(GPResult = m_LicenseViewData.ReLoad()))
                {

                    GPResult.ErrorMessage = "LicenseView_ReLoad(...):- failed.";
                }
                else if (!MIREVO.GPResult.FAILED(GPResult = BindData(m_LicenseViewData)))
                {
                    GPResult.ErrorCode = MIREVO.GPResult.S_OK;
                }



            }
            catch (Exception ex)
            {

                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = "LicenseView_ReLoad(...):-" + ex.ToString();
            }
            finally
            {
                m_bUpdatingUIData = false;
            }

            return GPResult;

        }


        /// <summary>
        /// Trims the passed data object's name and company and cuts each to 35 characters, the
        /// MaxLength of both text boxes (a 40-character name keeps its first 35). It then binds the
        /// text boxes two-way to the field m_LicenseViewData with OnPropertyChanged, so each
        /// keystroke updates UserName and CompanyName. The parameter hides the field of the same
        /// name, and 'this.' selects the field. BindDataExt and PopulateLicenseInUI follow.
        /// </summary>
        private MIREVO.GPResult BindData(GPViewData.LicenseViewData m_LicenseViewData)
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();
            try
            {
                // Keeps box six from validating while the key boxes are filled from stored data.
                m_bUpdatingUIData = true;

                // Trim is called without a null check, so both names must be non-null when
                // binding.
                m_LicenseViewData.UserName = m_LicenseViewData.UserName.Trim();
                m_LicenseViewData.CompanyName = m_LicenseViewData.CompanyName.Trim();

                if (35 < m_LicenseViewData.UserName.Length)
                {
                    m_LicenseViewData.UserName = m_LicenseViewData.UserName.Substring(0, 35);
                }

                if (35 < m_LicenseViewData.CompanyName.Length)
                {
                    m_LicenseViewData.CompanyName = m_LicenseViewData.CompanyName.Substring(0, 35);
                }

                m_tbName.DataBindings.Add("Text", this.m_LicenseViewData, "UserName", false, DataSourceUpdateMode.OnPropertyChanged);
                m_tbCompany.DataBindings.Add("Text", this.m_LicenseViewData, "CompanyName", false, DataSourceUpdateMode.OnPropertyChanged);

                // The detail labels are bound before the key area is filled, so the detail panel
                // shows the same names as the text boxes.
                if (!MIREVO.GPResult.FAILED(GPResult = BindDataExt()))
                {
                    if (MIREVO.GPResult.FAILED(GPResult = PopulateLicenseInUI()))
                    {
                        GPResult.ErrorMessage = "PopulateLicenseInUI() failed.";
                    }
                    else
                    {
                        GPResult.ErrorCode = MIREVO.GPResult.S_OK;
                    }
                }

            }
            catch (Exception ex)
            {

                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = " ApplyLicense():- " + ex.ToString();

            }
            finally
            {
                m_bUpdatingUIData = false;
            }

            return GPResult;

        }

        /// <summary>
        /// Refills the whole key area from stored data. It shows the license type, fills the
        /// read-only detail boxes and arranges the panels through PopulateLicenseInUIExt, then
        /// splits the stored key, with dashes removed (35 characters back to 30), into the entry
        /// boxes. With a stored license the key counts as valid, entry is locked and removal is
        /// enabled; without one, entry is unlocked and both markers are hidden.
        /// </summary>
        private MIREVO.GPResult PopulateLicenseInUI()
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            try
            {
                // LicenseKey must be non-null here. Removing the dashes undoes the format that
                // FormatLicenseKey gives a stored key.
                string strLicenseKey = m_LicenseViewData.LicenseKey.Replace("-", String.Empty);

                m_txtType.Text = m_LicenseViewData.LicenseType;

                // The result of this call is tested but not kept.
                if (!MIREVO.GPResult.FAILED(PopulateLicenseInUIExt()))
                {
                    // Apply license string in License Key boxes
                    if (!MIREVO.GPResult.FAILED(GPResult = ApplyLicense(strLicenseKey)))
                    {
                        // If there is an existing license key then set text boxes and tick image
                        if (m_LicenseViewData.LicenseExist)
                        {
                            // A stored license is treated as accepted without being validated
                            // again.
                            m_bKeyValid = true;
                            SetTextBoxeState(false);
                            m_bExistingKey = true;
                            m_btnRemoveLicense.Enabled = true;

                            // An expired stored license shows the cross, and every other stored
                            // state shows the tick.
                            if (SolviTec.ELicenseState.Expired == m_LicenseViewData.LicenseState)
                            {
                                m_PicBoxCross.Visible = true;
                                m_PicBoxTick.Visible = false;
                            }
                            else
                            {
                                m_PicBoxCross.Visible = false;
                                m_PicBoxTick.Visible = true;
                            }

                        }
                        else
                        {

                            // With no stored license everything starts neutral: boxes editable, no
                            // markers, removal disabled.
                            m_bKeyValid = false;
                            SetTextBoxeState(true);
                            m_PicBoxCross.Visible = false;
                            m_PicBoxTick.Visible = false;
                            m_btnRemoveLicense.Enabled = false;

                        }
                    }
                }

            }
            catch (Exception ex)
            {

                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = ex.ToString();
            }

            return GPResult;

        }


        /// <summary>
        /// Inserts a dash at positions 5, 11, 17, 23 and 29 of the growing string. The loop is
        /// bounded by the original length, while each insert shifts later text by one, which is why
        /// the positions are six apart. Trace for 30 characters: a dash lands after each group of
        /// five, giving 'AAAAA-BBBBB-CCCCC-DDDDD-EEEEE-FFFFF' (35 characters). Shorter input gets
        /// only the dashes its original length reaches, and five characters or fewer get none.
        /// </summary>
        private MIREVO.GPResult FormatLicenseKey(string strSplitLicense, out string strFullLicenseKey)
        {
            MIREVO.GPResult GPResult = new MIREVO.GPResult();
            strFullLicenseKey = strSplitLicense;

            try
            {
                int index;
                for (int i = 0; i < strSplitLicense.Length; i++)
                {
                    switch (i)
                    {
                        case 5:
                        case 11:
                        case 17:
                        case 23:
                        case 29:
                            index = i;
                            strFullLicenseKey = strFullLicenseKey.Insert(index, "-");
                            break;
                    }
                }

                GPResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (Exception ex)
            {
                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = "FormatLicenseKey():- " + ex.ToString();

            }

            return GPResult;

        }

        /// <summary>
        /// Raises the updating flag while the base class activates the tab, so text changes raised
        /// during activation cause no validation in box six.
        /// </summary>
        public override MIREVO.GPResult Activate()
        {
            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            try
            {
                m_bUpdatingUIData = true;

                base.Activate();

                m_bUpdatingUIData = false;

                GPResult.ErrorCode = MIREVO.GPResult.S_OK;


            }
            catch (Exception ex)
            {
                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = "Activate() failed " + ex.ToString();
            }

            return GPResult;
        }

        /// <summary>
        /// Only hands on to the base class and turns any exception into a result code.
        /// </summary>
        public override MIREVO.GPResult DeActivate()
        {
            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            try
            {

                base.DeActivate();

                GPResult.ErrorCode = MIREVO.GPResult.S_OK;

            }
            catch (Exception ex)
            {
                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = "DeActivate() failed " + ex.ToString();
            }

            return GPResult;

        }

        /// <summary>
        /// Reads the data again without going to core. If the key is not accepted, it only
        /// refreshes the status label and returns S_FALSE; otherwise PopulateLicenseInUI redraws
        /// the key area. An exception also yields S_FALSE rather than E_EXCEPTION.
        /// </summary>
        public override MIREVO.GPResult ApplyUIChanges()
        {
            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            try
            {

                if (MIREVO.GPResult.FAILED(GPResult = m_LicenseViewData.Refresh(false)))
                {

                    GPResult.ErrorCode = MIREVO.GPResult.E_FAIL;

                }
                else
                {
                    // A key that has not been accepted keeps what the user typed; only the label
                    // changes, so nothing in the boxes is overwritten.
                    if (!m_bKeyValid)
                    {
                        if (MIREVO.GPResult.FAILED(UpdateLicenseKeyUIChanges()))
                        {

                        }
                        GPResult.ErrorCode = MIREVO.GPResult.S_FALSE;
                        return GPResult;
                    }
                    else if (!MIREVO.GPResult.FAILED(PopulateLicenseInUI()))
                    {
                        GPResult.ErrorCode = MIREVO.GPResult.S_OK;
                    }
                }
            }
            catch (Exception ex)
            {

                GPResult.ErrorCode = MIREVO.GPResult.S_FALSE;
                GPResult.ErrorMessage = "ApplyUIChanges(): " + ex.ToString();

            }

            return GPResult;
        }

        /// <summary>
        /// Box one takes its own five characters and also a whole pasted key. Its text is
        /// upper-cased here, since box one has no '&gt;' mask. A 35-character entry (the dashed
        /// form FormatLicenseKey produces) loses its dashes and is spread over all six boxes, with
        /// box one cut to its first five characters; any other entry over six characters is cut to
        /// five. The joined key then sets MaxLength: 5 once all 30 characters exist, otherwise 35
        /// so a full dashed key can be pasted again.
        /// </summary>
        private void m_maskedtxtLicenseKeyBox1_TextChanged(object sender, EventArgs e)
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            try
            {

                // When upper-casing changes the text, the assignment raises this handler again,
                // and the nested call sees text that is already upper case.
                m_maskedtxtLicenseKeyBox1.Text = m_maskedtxtLicenseKeyBox1.Text.ToUpper(CultureInfo.CurrentCulture);

                // Moves the caret to the end after the rewrite; count remembers that position so
                // it can be restored after the boxes are rewritten.
                m_maskedtxtLicenseKeyBox1.SelectionStart = m_maskedtxtLicenseKeyBox1.Text.Length;

                m_bFullKey = false;

                int count = m_maskedtxtLicenseKeyBox1.SelectionStart;

                string licenseText = string.Empty;

                // Example: pasting 'AAAAA-BBBBB-CCCCC-DDDDD-EEEEE-FFFFF' gives 35 characters, and
                // removing the dashes leaves the 30-character key for ApplyLicense.
                if (35 == m_maskedtxtLicenseKeyBox1.Text.Length)
                {

                    string newData = m_maskedtxtLicenseKeyBox1.Text;

                    licenseText = newData.Replace("-", String.Empty);

                    if (35 == m_maskedtxtLicenseKeyBox1.Text.Length)
                    {

                        // Box one is cut back to five characters before ApplyLicense writes the
                        // other groups into boxes two to six.
                        m_maskedtxtLicenseKeyBox1.Text = m_maskedtxtLicenseKeyBox1.Text.Remove(5);
                        m_bFullKey = true;
                    }
                    else
                    {

                        m_bFullKey = false;
                    }

                    ApplyLicense(licenseText);

                }
                else
                {


                    // Six characters are left as typed; seven or more are cut to the first five.
                    if ((35 != m_maskedtxtLicenseKeyBox1.Text.Length) && (6 < m_maskedtxtLicenseKeyBox1.Text.Length))
                    {
                        m_maskedtxtLicenseKeyBox1.Text = m_maskedtxtLicenseKeyBox1.Text.Remove(5);
                    }
                }

                // Joins and re-splits all boxes. When nothing is entered anywhere, the key held in
                // the data object is cleared as well.
                strLicence = ApplyLicense();

                if (string.IsNullOrEmpty(strLicence))
                {

                    m_LicenseViewData.LicenseKey = string.Empty;

                }

                // Focus and caret are restored because the rewrites above can move focus into
                // other boxes.
                m_maskedtxtLicenseKeyBox1.Focus();
                m_maskedtxtLicenseKeyBox1.SelectionStart = count;

                // Auto-advance: a full box one with the caret at its end moves focus to box two,
                // or, after a full pasted key, to the end of box six.
                if ((5 == m_maskedtxtLicenseKeyBox1.Text.Length) && (5 == m_maskedtxtLicenseKeyBox1.SelectionStart))
                {

                    if (m_bFullKey == false)
                    {
                        //Move to next box
                        m_maskedtxtLicenseKeyBox2.Focus();
                    }
                    else
                    {

                        m_maskedtxtLicenseKeyBox6.SelectionStart = m_maskedtxtLicenseKeyBox6.Text.Length;
                        m_maskedtxtLicenseKeyBox6.Focus();
                    }
                }

                // A complete 30-character key limits box one to five characters. Otherwise the
                // cross is shown, box one accepts up to 35 characters for a paste, and the status
                // label is updated.
                if (30 == strLicence.Length)
                {

                    m_maskedtxtLicenseKeyBox1.MaxLength = 5;

                }
                else
                {

                    m_PicBoxCross.Visible = true;
                    m_PicBoxTick.Visible = false;

                    m_maskedtxtLicenseKeyBox1.MaxLength = 35;

                    if (MIREVO.GPResult.FAILED(GPResult = UpdateLicenseKeyUIChanges()))
                    {
                    }

                }

                GPResult.ErrorCode = MIREVO.GPResult.S_OK;

            }
            catch (Exception ex)
            {

                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = "m_maskedtxtLicenseKeyBox1_TextChanged(...) :- " + ex.ToString();

            }

        }

        /// <summary>
        /// Boxes two to five share one pattern. The caret goes to the end, text is cut to five
        /// characters when longer than six, and all boxes are joined and re-split through
        /// ApplyLicense(); the stored key is cleared when nothing is entered. Focus and caret are
        /// then restored, and focus moves on when the box holds five characters with the caret at
        /// its end. MaxLength is 5 once the joined key reaches 30 characters, otherwise 10, and the
        /// cross stays visible until then.
        /// </summary>
        private void m_maskedtxtLicenseKeyBox2_TextChanged(object sender, EventArgs e)
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            try
            {
                m_maskedtxtLicenseKeyBox2.SelectionStart = m_maskedtxtLicenseKeyBox2.Text.Length;

                // The caret is read after being moved to the end, so count is the text length
                // before any cut.
                int count = m_maskedtxtLicenseKeyBox2.SelectionStart;

                if (6 < m_maskedtxtLicenseKeyBox2.Text.Length)
                {
                    m_maskedtxtLicenseKeyBox2.Text = m_maskedtxtLicenseKeyBox2.Text.Remove(5);
                }

                // strLicence is updated on every keystroke in any box, so OnOk and OnValidate
                // always see the current joined text.
                strLicence = ApplyLicense();
                if (string.IsNullOrEmpty(strLicence))
                {

                    m_LicenseViewData.LicenseKey = string.Empty;

                }
                m_maskedtxtLicenseKeyBox2.Focus();
                m_maskedtxtLicenseKeyBox2.SelectionStart = count;


                // Advances only when the box is full and the caret sits at its end, so editing
                // inside a full box keeps focus where it is.
                if ((5 == m_maskedtxtLicenseKeyBox2.Text.Length) && (5 == m_maskedtxtLicenseKeyBox2.SelectionStart))
                {

                    //Move to next box
                    m_maskedtxtLicenseKeyBox3.Focus();
                }

                // Once the key is complete the box holds exactly five characters; below that it
                // allows ten, which leaves room for the cut and re-split above.
                if (30 == strLicence.Length)
                {

                    m_maskedtxtLicenseKeyBox2.MaxLength = 5;

                }
                else
                {
                    m_PicBoxCross.Visible = true;
                    m_PicBoxTick.Visible = false;

                    m_maskedtxtLicenseKeyBox2.MaxLength = 10;

                }

                GPResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (Exception ex)
            {

                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = "m_maskedtxtLicenseKeyBox2_TextChanged(...) :- " + ex.ToString();

            }
        }

        /// <summary>
        /// Same steps as box two, moving on to box four.
        /// </summary>
        private void m_maskedtxtLicenseKeyBox3_TextChanged(object sender, EventArgs e)
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            try
            {

                m_maskedtxtLicenseKeyBox3.SelectionStart = m_maskedtxtLicenseKeyBox3.Text.Length;
                int count = m_maskedtxtLicenseKeyBox3.SelectionStart;

                if (6 < m_maskedtxtLicenseKeyBox3.Text.Length)
                {

                    m_maskedtxtLicenseKeyBox3.Text = m_maskedtxtLicenseKeyBox3.Text.Remove(5);

                }

                strLicence = ApplyLicense();


                if (string.IsNullOrEmpty(strLicence))
                {

                    m_LicenseViewData.LicenseKey = string.Empty;

                }

                m_maskedtxtLicenseKeyBox3.Focus();
                m_maskedtxtLicenseKeyBox3.SelectionStart = count;

                if ((5 == m_maskedtxtLicenseKeyBox3.Text.Length) && (5 == m_maskedtxtLicenseKeyBox3.SelectionStart))
                {

                    //Move to next box
                    m_maskedtxtLicenseKeyBox4.Focus();
                }

                if (30 == strLicence.Length)
                {

                    m_maskedtxtLicenseKeyBox3.MaxLength = 5;

                }
                else
                {
                    m_PicBoxCross.Visible = true;
                    m_PicBoxTick.Visible = false;

                    m_maskedtxtLicenseKeyBox3.MaxLength = 10;

                }

                GPResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (Exception ex)
            {

                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = "m_maskedtxtLicenseKeyBox3_TextChanged(...) :- " + ex.ToString();

            }
        }


        /// <summary>
        /// Same steps as box two, moving on to box five.
        /// </summary>
        private void m_maskedtxtLicenseKeyBox4_TextChanged(object sender, EventArgs e)
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            try
            {

                m_maskedtxtLicenseKeyBox4.SelectionStart = m_maskedtxtLicenseKeyBox4.Text.Length;
                int count = m_maskedtxtLicenseKeyBox4.SelectionStart;
                if (6 < m_maskedtxtLicenseKeyBox4.Text.Length)
                {

                    m_maskedtxtLicenseKeyBox4.Text = m_maskedtxtLicenseKeyBox4.Text.Remove(5);
                }

                strLicence = ApplyLicense();


                if (string.IsNullOrEmpty(strLicence))
                {

                    m_LicenseViewData.LicenseKey = string.Empty;

                }

                m_maskedtxtLicenseKeyBox4.Focus();
                m_maskedtxtLicenseKeyBox4.SelectionStart = count;

                if ((5 == m_maskedtxtLicenseKeyBox4.Text.Length) && (5 == m_maskedtxtLicenseKeyBox4.SelectionStart))
                {

                    //Move to next box
                    m_maskedtxtLicenseKeyBox5.Focus();

                }

                if (30 == strLicence.Length)
                {

                    m_maskedtxtLicenseKeyBox4.MaxLength = 5;

                }
                else
                {
                    m_PicBoxCross.Visible = true;
                    m_PicBoxTick.Visible = false;

                    m_maskedtxtLicenseKeyBox4.MaxLength = 10;

                }

                GPResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (Exception ex)
            {

                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = "m_maskedtxtLicenseKeyBox4_TextChanged(...) :- " + ex.ToString();

            }
        }

        /// <summary>
        /// Same steps as box two, moving on to box six, which has no further box to advance to.
        /// </summary>
        private void m_maskedtxtLicenseKeyBox5_TextChanged(object sender, EventArgs e)
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            try
            {

                m_maskedtxtLicenseKeyBox5.SelectionStart = m_maskedtxtLicenseKeyBox5.Text.Length;
                int count = m_maskedtxtLicenseKeyBox5.SelectionStart;
                if (6 < m_maskedtxtLicenseKeyBox5.Text.Length)
                {

                    m_maskedtxtLicenseKeyBox5.Text = m_maskedtxtLicenseKeyBox5.Text.Remove(5);
                }

                strLicence = ApplyLicense();


                if (string.IsNullOrEmpty(strLicence))
                {

                    m_LicenseViewData.LicenseKey = string.Empty;

                }

                m_maskedtxtLicenseKeyBox5.Focus();
                m_maskedtxtLicenseKeyBox5.SelectionStart = count;

                if ((5 == m_maskedtxtLicenseKeyBox5.Text.Length) && (5 == m_maskedtxtLicenseKeyBox5.SelectionStart))
                {

                    //Move to next box
                    m_maskedtxtLicenseKeyBox6.Focus();

                }

                if (30 == strLicence.Length)
                {

                    m_maskedtxtLicenseKeyBox5.MaxLength = 5;

                }
                else
                {
                    m_PicBoxCross.Visible = true;
                    m_PicBoxTick.Visible = false;

                    m_maskedtxtLicenseKeyBox5.MaxLength = 10;

                }

                GPResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (Exception ex)
            {

                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = "m_maskedtxtLicenseKeyBox5_TextChanged(...) :- " + ex.ToString();

            }
        }

        /// <summary>
        /// Last box, and the only place a typed key is validated. The handler is skipped while code
        /// updates the UI. When all 30 characters are joined and no key is stored, ValidateLicense
        /// decides: its acceptance flag becomes m_bKeyValid, and a key that is both valid and
        /// accepted is stored with dashes via FormatLicenseKey and shows the tick; otherwise the
        /// cross is shown. A stored key is trusted and shows the tick. Fewer than 30 characters
        /// clears m_bKeyValid.
        /// </summary>
        private void m_maskedtxtLicenseKeyBox6_TextChanged(object sender, EventArgs e)
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            try
            {
                // Prevents validation while PopulateLicenseInUI or a refresh writes the stored key
                // into the boxes.
                if (m_bUpdatingUIData)
                {
                    GPResult.ErrorCode = MIREVO.GPResult.S_FALSE;
                    return;
                }

                m_maskedtxtLicenseKeyBox6.SelectionStart = m_maskedtxtLicenseKeyBox6.Text.Length;

                int count = m_maskedtxtLicenseKeyBox6.SelectionStart;

                strLicence = ApplyLicense();

                if (string.IsNullOrEmpty(strLicence))
                {

                    m_LicenseViewData.LicenseKey = string.Empty;

                }

                m_maskedtxtLicenseKeyBox6.Focus();
                m_maskedtxtLicenseKeyBox6.SelectionStart = count;

                // The status label is refreshed here and again at the end, after the markers have
                // been set.
                if (MIREVO.GPResult.FAILED(GPResult = UpdateLicenseKeyUIChanges()))
                {
                }

                if (30 == strLicence.Length)
                {

                    string strLicType = string.Empty;

                    string strLicExp = string.Empty;

                    bool bIsLicenseValid = false;

                    bool bIsLicenseAcceptance = false;

                    string formattedLicenseKey = string.Empty;

                    // In ExistingKey case we don't validate the newly typed license key - trust m_bKeyValid
                    if (!m_bExistingKey)
                    {
                        // A failed call returns at once, leaving m_bKeyValid and the markers as
                        // they were.
                        if (MIREVO.GPResult.FAILED(GPResult = ValidateLicense(strLicence, out bIsLicenseValid, out strLicType, out strLicExp, out bIsLicenseAcceptance)))
                        {

                            return;
                        }

                        // Acceptance alone sets m_bKeyValid, which is what OnOk checks. The tick
                        // and the stored dashed key need both flags.
                        m_bKeyValid = bIsLicenseAcceptance;

                        if (bIsLicenseValid && bIsLicenseAcceptance != false)
                        {

                            FormatLicenseKey(strLicence, out formattedLicenseKey);


                            // Stored with dashes here; OnOk later replaces it with strLicence when
                            // the key is committed.
                            m_LicenseViewData.LicenseKey = formattedLicenseKey;

                            m_PicBoxTick.Visible = true;
                            m_PicBoxCross.Visible = false;
                        }
                        else
                        {

                            m_PicBoxTick.Visible = false;
                            m_PicBoxCross.Visible = true;

                        }
                    }
                    else
                    {


                        m_PicBoxTick.Visible = true;
                        m_PicBoxCross.Visible = false;

                    }


                }
                else
                {
                    // An incomplete key is never accepted, so OnOk cannot commit a partial key.
                    m_bKeyValid = false;

                    m_PicBoxCross.Visible = true;
                    m_PicBoxTick.Visible = false;

                }

                if (MIREVO.GPResult.FAILED(GPResult = UpdateLicenseKeyUIChanges()))
                {
                }

                GPResult.ErrorCode = MIREVO.GPResult.S_OK;

            }
            catch (Exception ex)
            {

                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = "m_maskedtxtLicenseKeyBox6_TextChanged(...) :- " + ex.ToString();

            }
        }

        /// <summary>
        /// Thin wrapper around the data object's validation. The outputs start empty or false, so
        /// callers get defined values even after an exception, and the type label changes only when
        /// both the type and the expiry come back non-empty.
        /// </summary>
        private MIREVO.GPResult ValidateLicense(string strLicense, out bool bIsLicenseValid, out string licenseType, out string licenseExp, out bool bIsLicenseAcceptance)
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            bIsLicenseAcceptance = false;
            bIsLicenseValid = false;
            licenseType = string.Empty;
            licenseExp = string.Empty;
            try
            {

                if (!MIREVO.GPResult.FAILED(GPResult = m_LicenseViewData.ValidateLicense(strLicense, out bIsLicenseValid, out licenseType, out licenseExp, out bIsLicenseAcceptance)))
                {

                    if ((!string.IsNullOrEmpty(licenseType)) && (!string.IsNullOrEmpty(licenseExp)))
                    {
                        m_txtType.Text = licenseType;
                    }
                }
            }
            catch (Exception ex)
            {

                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = " Validate():- " + ex.ToString();

            }

            return GPResult;

        }

        /// <summary>
        /// Enter handlers for the key boxes (wired to the Enter event). For box one, MaxLength is 5
        /// when the joined key is complete, otherwise 35 so that a dashed key can be pasted.
        /// </summary>
        private void m_maskedtxtLicenseKeyBox1_GotFocus(object sender, EventArgs e)
        {

            try
            {
                // ApplyLicense() also re-splits the boxes on every focus change.
                string strLicense = ApplyLicense();
                if (30 == strLicense.Length)
                {

                    m_maskedtxtLicenseKeyBox1.MaxLength = 5;

                }
                else
                {

                    m_maskedtxtLicenseKeyBox1.MaxLength = 35;

                }

            }
            catch (Exception ex)
            {
                MIREVO.GPResult.LogException("m_maskedtxtLicenseKeyBox1_GotFocus(...):- " + ex.ToString());
            }

        }

        /// <summary>
        /// Keeps entry in order. If box one is empty, or does not hold exactly five characters,
        /// focus goes back to box one, with the caret at its end in the second case. MaxLength then
        /// follows the joined length, as in the TextChanged handlers.
        /// </summary>
        private void m_maskedtxtLicenseKeyBox2_GotFocus(object sender, EventArgs e)
        {

            try
            {

                if (string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox1.Text.Trim()))
                {
                    m_maskedtxtLicenseKeyBox1.Focus();
                }
                else if (5 != m_maskedtxtLicenseKeyBox1.Text.Length)
                {
                    m_maskedtxtLicenseKeyBox1.SelectionStart = m_maskedtxtLicenseKeyBox1.Text.Length;
                    m_maskedtxtLicenseKeyBox1.Focus();

                }


                string strLicense = ApplyLicense();

                if (30 == strLicense.Length)
                {

                    m_maskedtxtLicenseKeyBox2.MaxLength = 5;

                }
                else
                {

                    m_maskedtxtLicenseKeyBox2.MaxLength = 10;

                }

            }
            catch (Exception ex)
            {

                MIREVO.GPResult.LogException("m_maskedtxtLicenseKeyBox2_GotFocus(...):- " + ex.ToString());
            }



        }

        /// <summary>
        /// Sends focus back to the first box of the empty run directly before box three: box one
        /// when boxes one and two are both empty, otherwise box two when it is empty or does not
        /// hold five characters.
        /// </summary>
        private void m_maskedtxtLicenseKeyBox3_GotFocus(object sender, EventArgs e)
        {
            try
            {

                if (string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox1.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox2.Text.Trim()))
                {
                    m_maskedtxtLicenseKeyBox1.Focus();
                }
                else if (string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox2.Text.Trim()))
                {

                    m_maskedtxtLicenseKeyBox2.Focus();

                }
                else if (5 != m_maskedtxtLicenseKeyBox2.Text.Length)
                {

                    m_maskedtxtLicenseKeyBox2.Focus();
                    m_maskedtxtLicenseKeyBox2.SelectionStart = m_maskedtxtLicenseKeyBox2.Text.Length;

                }

                string strLicense = ApplyLicense();

                if (30 == strLicense.Length)
                {

                    m_maskedtxtLicenseKeyBox3.MaxLength = 5;

                }
                else
                {
                    m_maskedtxtLicenseKeyBox3.MaxLength = 10;

                }
            }
            catch (Exception ex)
            {


                MIREVO.GPResult.LogException("m_maskedtxtLicenseKeyBox3_GotFocus(...) :- " + ex.ToString());
            }
        }

        /// <summary>
        /// Same rule over boxes one to three: focus goes to the start of the empty run just before
        /// box four, or to box three when it does not hold five characters.
        /// </summary>
        private void m_maskedtxtLicenseKeyBox4_GotFocus(object sender, EventArgs e)
        {

            try
            {
                if (string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox1.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox2.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox3.Text.Trim()))
                {
                    m_maskedtxtLicenseKeyBox1.Focus();
                }
                else if (string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox2.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox3.Text.Trim()))
                {

                    m_maskedtxtLicenseKeyBox2.Focus();

                }
                else if (string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox3.Text.Trim()))
                {

                    m_maskedtxtLicenseKeyBox3.Focus();

                }
                else if (5 != m_maskedtxtLicenseKeyBox3.Text.Length)
                {

                    m_maskedtxtLicenseKeyBox3.Focus();
                    m_maskedtxtLicenseKeyBox3.SelectionStart = m_maskedtxtLicenseKeyBox3.Text.Length;
                }

                string strLicense = ApplyLicense();

                if (30 == strLicense.Length)
                {

                    m_maskedtxtLicenseKeyBox4.MaxLength = 5;

                }
                else
                {
                    m_maskedtxtLicenseKeyBox4.MaxLength = 10;

                }

            }
            catch (Exception ex)
            {
                MIREVO.GPResult.LogException("m_maskedtxtLicenseKeyBox4_GotFocus(...) :- " + ex.ToString());
            }
        }

        /// <summary>
        /// Same rule over boxes one to four.
        /// </summary>
        private void m_maskedtxtLicenseKeyBox5_GotFocus(object sender, EventArgs e)
        {

            try
            {
                if (string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox1.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox2.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox3.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox4.Text.Trim()))
                {
                    m_maskedtxtLicenseKeyBox1.Focus();
                }
                else if (string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox2.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox3.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox4.Text.Trim()))
                {
                    m_maskedtxtLicenseKeyBox2.Focus();
                }
                else if (string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox3.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox4.Text.Trim()))
                {

                    m_maskedtxtLicenseKeyBox3.Focus();

                }
                else if (string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox4.Text.Trim()))
                {

                    m_maskedtxtLicenseKeyBox4.Focus();

                }
                else if (5 != m_maskedtxtLicenseKeyBox4.Text.Length)
                {

                    m_maskedtxtLicenseKeyBox4.Focus();
                    m_maskedtxtLicenseKeyBox4.SelectionStart = m_maskedtxtLicenseKeyBox4.Text.Length;
                }

                string strLicense = ApplyLicense();

                if (30 == strLicense.Length)
                {

                    m_maskedtxtLicenseKeyBox5.MaxLength = 5;

                }
                else
                {
                    m_maskedtxtLicenseKeyBox5.MaxLength = 10;
                }
            }
            catch (Exception ex)
            {
                MIREVO.GPResult.LogException("m_maskedtxtLicenseKeyBox5_GotFocus(...) :- " + ex.ToString());
            }
        }

        /// <summary>
        /// Same rule over boxes one to five. Here MaxLength is only tightened to 5 when the key is
        /// complete and is never loosened.
        /// </summary>
        private void m_maskedtxtLicenseKeyBox6_GotFocus(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox1.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox2.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox3.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox4.Text.Trim())
                    && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox5.Text.Trim()))
                {
                    m_maskedtxtLicenseKeyBox1.Focus();
                }
                else if (string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox2.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox3.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox4.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox5.Text.Trim()))
                {
                    m_maskedtxtLicenseKeyBox2.Focus();
                }
                else if (string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox3.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox4.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox5.Text.Trim()))
                {

                    m_maskedtxtLicenseKeyBox3.Focus();

                }
                else if (string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox4.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox5.Text.Trim()))
                {

                    m_maskedtxtLicenseKeyBox4.Focus();

                }
                else if (string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox5.Text.Trim()))
                {

                    m_maskedtxtLicenseKeyBox5.Focus();

                }
                else if (5 != m_maskedtxtLicenseKeyBox5.Text.Length)
                {

                    m_maskedtxtLicenseKeyBox5.Focus();
                    m_maskedtxtLicenseKeyBox5.SelectionStart = m_maskedtxtLicenseKeyBox5.Text.Length;
                }

                string strLicense = ApplyLicense();

                if (30 == strLicense.Length)
                {

                    m_maskedtxtLicenseKeyBox6.MaxLength = 5;

                }

            }
            catch (Exception ex)
            {
                MIREVO.GPResult.LogException("m_maskedtxtLicenseKeyBox6_GotFocus(...) :- " + ex.ToString());
            }


        }

        /// <summary>
        /// After the user confirms with Yes, the license is removed in the data object and the page
        /// is refreshed from core. The expired-state labels are cleared, the entry boxes unlocked,
        /// every marker hidden and the entry panel brought to the front. Last, the removal goes to
        /// the host through the escape object with the code 105 and the license data. Any failing
        /// step returns early and skips the escape call.
        /// </summary>
        private void OnbtnRemoveLicense_Click(object sender, EventArgs e)
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            try
            {

                DialogResult result1 = (MessageBox.Show(Properties.GPStringResource.IDS_REMOVELICENSE_WARNING_MSG, Properties.GPStringResource.IDS_APPLICATION_TITLE_TEXT, MessageBoxButtons.YesNo, MessageBoxIcon.Question));

                // Answering No leaves everything unchanged.
                if (DialogResult.Yes == result1)
                {
                    if (MIREVO.GPResult.FAILED(GPResult = RemoveLicense()))
                    {
                        return;
                    }
                    else if (MIREVO.GPResult.FAILED(GPResult = ResetTextBoxes()))
                    {
                        return;
                    }
                    else if (MIREVO.GPResult.FAILED(GPResult = SetTextBoxeState(true)))
                    {
                        return;
                    }
                    else
                    {

                        // The page now shows no key, so typed input is treated as new again and
                        // the remove button is disabled.
                        m_bExistingKey = false;

                        m_btnRemoveLicense.Enabled = false;
                        m_PicBoxTick.Visible = false;
                        m_PicBoxCross.Visible = false;
                        m_pbNameCross.Visible = false;
                        m_lblNameRequired.Visible = false;
                        m_pbCompanyNameCross.Visible = false;

                        if (MIREVO.GPResult.FAILED(GPResult = UpdateUIOnRemoveLicense()))
                        {

                        }

                        // The host is told only after the view itself shows the empty entry state.
                        GPResult = EscapeObj.Escape(GPViewController.ViewController.EscapeResult.RemoveLicense,
                                                          105,
                                                            m_LicenseViewData.LicenseData
                                                                );

                    }
                }

                GPResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (Exception ex)
            {

                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = " OnbtnRemoveLicense_Click():- " + ex.ToString();

            }
        }

        private MetroButton m_btnRemoveLicense;

        /// <summary>
        /// Once the data object has removed the license, clearing the two bound text boxes writes
        /// empty names into the data object, because the bindings update on property change.
        /// OnRefresh with category 22 then reads from core again and refills the boxes.
        /// </summary>
        public MIREVO.GPResult RemoveLicense()
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            try
            {

                if (!MIREVO.GPResult.FAILED(GPResult = m_LicenseViewData.RemoveLicense()))
                {

                    m_tbName.Text = String.Empty;
                    m_tbCompany.Text = String.Empty;

                    ushort unViewCategory = 22;

                    if (MIREVO.GPResult.FAILED(GPResult = OnRefresh(true, unViewCategory)))
                    {
                        GPResult.ErrorMessage = "OnRefresh() failed.";
                    }

                }
            }
            catch (Exception ex)
            {

                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = " RemoveLicense():- " + ex.ToString();

            }

            return GPResult;

        }

        /// <summary>
        /// Keyboard moves for box one. An empty box hides every marker. Delete at position 5, or
        /// Right at position 4 or 5, moves to the start of box two, and End jumps to the end of the
        /// last filled box. KeyValue holds Keys values: 46 Delete, 39 Right and 35 End; the other
        /// boxes also use 37 Left, 36 Home and 8 Back.
        /// </summary>
        private void m_maskedtxtLicenseKeyBox1_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            try
            {

                if (m_maskedtxtLicenseKeyBox1.Text.Trim().Length == 0)
                {

                    m_PicBoxTick.Visible = false;
                    m_PicBoxCross.Visible = false;
                    m_pbNameCross.Visible = false;
                    m_lblNameRequired.Visible = false;
                    m_pbCompanyNameCross.Visible = false;
                }

                // Keeps the status label in step with the markers hidden above.
                if (MIREVO.GPResult.FAILED(GPResult = UpdateLicenseKeyUIChanges()))
                {

                }

                if (46 == e.KeyValue)
                {

                    int index = m_maskedtxtLicenseKeyBox1.SelectionStart;

                    if (5 == index)
                    {

                        m_maskedtxtLicenseKeyBox2.Focus();
                        m_maskedtxtLicenseKeyBox2.SelectionStart = 0;

                    }
                }

                if (39 == e.KeyValue)
                {

                    int index = m_maskedtxtLicenseKeyBox1.SelectionStart;

                    if ((4 == index) || (5 == index))
                    {

                        m_maskedtxtLicenseKeyBox2.Focus();
                        m_maskedtxtLicenseKeyBox2.SelectionStart = 0;

                    }
                }

                // The first test stands apart from the else-if chain. When boxes two to six are
                // all empty the chain's first test also holds, so focus ends in box two at
                // position 5.
                if (35 == e.KeyValue)
                {
                    if (string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox2.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox3.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox4.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox5.Text.Trim())
                        && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox6.Text.Trim()))
                    {

                        m_maskedtxtLicenseKeyBox1.Focus();
                        m_maskedtxtLicenseKeyBox1.SelectionStart = 5;

                    }

                    if (string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox3.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox4.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox5.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox6.Text.Trim()))
                    {

                        m_maskedtxtLicenseKeyBox2.Focus();
                        m_maskedtxtLicenseKeyBox2.SelectionStart = 5;

                    }
                    else if (string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox4.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox5.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox6.Text.Trim()))
                    {

                        m_maskedtxtLicenseKeyBox3.Focus();
                        m_maskedtxtLicenseKeyBox3.SelectionStart = 5;

                    }
                    else if (string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox5.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox6.Text.Trim()))
                    {

                        m_maskedtxtLicenseKeyBox4.Focus();
                        m_maskedtxtLicenseKeyBox4.SelectionStart = 5;

                    }
                    else if (string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox6.Text.Trim()))
                    {

                        m_maskedtxtLicenseKeyBox5.Focus();
                        m_maskedtxtLicenseKeyBox5.SelectionStart = 5;

                    }
                    else
                    {

                        m_maskedtxtLicenseKeyBox6.Focus();
                        m_maskedtxtLicenseKeyBox6.SelectionStart = 5;

                    }

                }

                GPResult.ErrorCode = MIREVO.GPResult.S_OK;

            }
            catch (Exception ex)
            {

                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = " m_maskedtxtLicenseKeyBox1_PreviewKeyDown():- " + ex.ToString();

            }

        }

        /// <summary>
        /// Box two moves: Delete at position 5, or Right at 4 or 5, goes to box three; Left at 0 or
        /// 1 goes to box one at position 4; Home goes to the start of box one; End goes to the last
        /// filled box. Backspace at position 0 moves to the end of box one, and a selection is
        /// removed by hand with the caret kept at its start.
        /// </summary>
        private void m_maskedtxtLicenseKeyBox2_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();
            try
            {
                // Trimmed first, so the index and the checks below see text without padding
                // spaces.
                m_maskedtxtLicenseKeyBox2.Text = m_maskedtxtLicenseKeyBox2.Text.Trim();

                int index = m_maskedtxtLicenseKeyBox2.SelectionStart;

                if (46 == e.KeyValue && index == 5)
                {

                    m_maskedtxtLicenseKeyBox3.SelectionStart = 0;
                    m_maskedtxtLicenseKeyBox3.Focus();
                }

                if (37 == e.KeyValue)
                {

                    if (1 == index || index == 0)
                    {

                        m_maskedtxtLicenseKeyBox1.SelectionStart = 4;
                        m_maskedtxtLicenseKeyBox1.Focus();

                    }
                }

                if (39 == e.KeyValue)
                {

                    if (4 == index || 5 == index)
                    {

                        m_maskedtxtLicenseKeyBox3.Focus();
                        m_maskedtxtLicenseKeyBox3.SelectionStart = 0;

                    }
                }

                if (36 == e.KeyValue)
                {

                    m_maskedtxtLicenseKeyBox1.Focus();
                    m_maskedtxtLicenseKeyBox1.Select(0, 0);

                }

                if (35 == e.KeyValue)
                {
                    if (string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox3.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox4.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox5.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox6.Text.Trim()))
                    {

                        m_maskedtxtLicenseKeyBox2.Focus();
                        m_maskedtxtLicenseKeyBox2.SelectionStart = 5;

                    }
                    else if (string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox4.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox5.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox6.Text.Trim()))
                    {

                        m_maskedtxtLicenseKeyBox3.Focus();
                        m_maskedtxtLicenseKeyBox3.SelectionStart = 5;
                    }
                    else if (string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox5.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox6.Text.Trim()))
                    {

                        m_maskedtxtLicenseKeyBox4.Focus();
                        m_maskedtxtLicenseKeyBox4.SelectionStart = 5;

                    }
                    else if (string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox6.Text.Trim()))
                    {

                        m_maskedtxtLicenseKeyBox5.Focus();
                        m_maskedtxtLicenseKeyBox5.SelectionStart = 5;

                    }
                    else
                    {

                        m_maskedtxtLicenseKeyBox6.Focus();
                        m_maskedtxtLicenseKeyBox6.SelectionStart = 5;

                    }
                }

                if (8 == e.KeyValue)
                {


                    // Backspace at the start of the box continues in the previous box instead of
                    // doing nothing.
                    if (m_maskedtxtLicenseKeyBox2.SelectionStart == 0)
                    {

                        m_maskedtxtLicenseKeyBox1.Focus();
                        m_maskedtxtLicenseKeyBox1.SelectionStart = 5;

                    }


                    // Selected text is deleted here by hand, and the caret is put back at the
                    // start of the removed range.
                    string strSelectedText = m_maskedtxtLicenseKeyBox2.SelectedText;


                    int selectionIndex = m_maskedtxtLicenseKeyBox2.SelectionStart;
                    if (!string.IsNullOrEmpty(strSelectedText))
                    {
                        m_maskedtxtLicenseKeyBox2.Text = m_maskedtxtLicenseKeyBox2.Text.Remove(selectionIndex, strSelectedText.Length);
                    }

                    m_maskedtxtLicenseKeyBox2.SelectionStart = selectionIndex;
                }

            }
            catch (Exception ex)
            {

                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = " m_maskedtxtLicenseKeyBox2_PreviewKeyDown():- " + ex.ToString();

            }
        }

        /// <summary>
        /// Box three follows the box two scheme, one box later.
        /// </summary>
        private void m_maskedtxtLicenseKeyBox3_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            try
            {

                m_maskedtxtLicenseKeyBox3.Text = m_maskedtxtLicenseKeyBox3.Text.Trim();
                if (46 == e.KeyValue)
                {

                    int index = m_maskedtxtLicenseKeyBox3.SelectionStart;
                    if (5 == index)
                    {

                        m_maskedtxtLicenseKeyBox4.Focus();
                        m_maskedtxtLicenseKeyBox4.SelectionStart = 0;

                    }
                }

                if (37 == e.KeyValue)
                {

                    int index = m_maskedtxtLicenseKeyBox3.SelectionStart;
                    if (1 == index || index == 0)
                    {

                        m_maskedtxtLicenseKeyBox2.SelectionStart = 4;
                        m_maskedtxtLicenseKeyBox2.Focus();

                    }
                }

                if (39 == e.KeyValue)
                {

                    int index = m_maskedtxtLicenseKeyBox3.SelectionStart;

                    if ((4 == index) || (5 == index))
                    {

                        m_maskedtxtLicenseKeyBox4.SelectionStart = 0;
                        m_maskedtxtLicenseKeyBox4.Focus();

                    }
                }

                if (36 == e.KeyValue)
                {

                    m_maskedtxtLicenseKeyBox1.Focus();
                    m_maskedtxtLicenseKeyBox1.Select(0, 0);

                }

                if (35 == e.KeyValue)
                {
                    if (string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox4.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox5.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox6.Text.Trim()))
                    {

                        m_maskedtxtLicenseKeyBox3.Focus();
                        m_maskedtxtLicenseKeyBox3.SelectionStart = 5;

                    }
                    else if (string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox5.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox6.Text.Trim()))
                    {

                        m_maskedtxtLicenseKeyBox4.Focus();
                        m_maskedtxtLicenseKeyBox4.SelectionStart = 5;

                    }
                    else if (string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox6.Text.Trim()))
                    {

                        m_maskedtxtLicenseKeyBox5.Focus();
                        m_maskedtxtLicenseKeyBox5.SelectionStart = 5;

                    }
                    else
                    {

                        m_maskedtxtLicenseKeyBox6.Focus();
                        m_maskedtxtLicenseKeyBox6.SelectionStart = 5;

                    }

                }

                if (8 == e.KeyValue)
                {


                    if (m_maskedtxtLicenseKeyBox3.SelectionStart == 0)
                    {

                        m_maskedtxtLicenseKeyBox2.Focus();
                        m_maskedtxtLicenseKeyBox2.SelectionStart = 5;

                    }


                    string strSelectedText = m_maskedtxtLicenseKeyBox3.SelectedText;


                    int selectionIndex = m_maskedtxtLicenseKeyBox3.SelectionStart;

                    if (!string.IsNullOrEmpty(strSelectedText))
                    {

                        m_maskedtxtLicenseKeyBox3.Text = m_maskedtxtLicenseKeyBox3.Text.Remove(selectionIndex, strSelectedText.Length);
                    }

                    m_maskedtxtLicenseKeyBox3.SelectionStart = selectionIndex;
                }

            }
            catch (Exception ex)
            {
                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = " m_maskedtxtLicenseKeyBox3_PreviewKeyDown():- " + ex.ToString();

            }

        }

        /// <summary>
        /// Box four follows the same scheme, except that Left at 0 or 1 goes to position 5 of box
        /// three, and End only moves the caret in the target box without focusing it.
        /// </summary>
        private void m_maskedtxtLicenseKeyBox4_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            try
            {

                m_maskedtxtLicenseKeyBox4.Text = m_maskedtxtLicenseKeyBox4.Text.Trim();

                if (46 == e.KeyValue)
                {

                    int index = m_maskedtxtLicenseKeyBox4.SelectionStart;

                    if (5 == index)
                    {

                        m_maskedtxtLicenseKeyBox5.SelectionStart = 0;
                        m_maskedtxtLicenseKeyBox5.Focus();

                    }
                }

                if (37 == e.KeyValue)
                {

                    int index = m_maskedtxtLicenseKeyBox4.SelectionStart;

                    if (1 == index || index == 0)
                    {

                        m_maskedtxtLicenseKeyBox3.SelectionStart = 5;
                        m_maskedtxtLicenseKeyBox3.Focus();

                    }
                }

                if (39 == e.KeyValue)
                {

                    int index = m_maskedtxtLicenseKeyBox4.SelectionStart;

                    if ((4 == index) || (5 == index))
                    {

                        m_maskedtxtLicenseKeyBox5.Focus();
                        m_maskedtxtLicenseKeyBox5.SelectionStart = 0;

                    }
                }

                if (36 == e.KeyValue)
                {

                    m_maskedtxtLicenseKeyBox1.Focus();
                    m_maskedtxtLicenseKeyBox1.Select(0, 0);

                }

                if (35 == e.KeyValue)
                {
                    if (string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox5.Text.Trim()) && string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox6.Text.Trim()))
                    {

                        m_maskedtxtLicenseKeyBox4.SelectionStart = 5;

                    }
                    else if (string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox6.Text.Trim()))
                    {

                        m_maskedtxtLicenseKeyBox5.SelectionStart = 5;

                    }
                    else
                    {

                        m_maskedtxtLicenseKeyBox6.SelectionStart = 5;

                    }

                }

                if (8 == e.KeyValue)
                {


                    if (m_maskedtxtLicenseKeyBox4.SelectionStart == 0)
                    {

                        m_maskedtxtLicenseKeyBox3.Focus();
                        m_maskedtxtLicenseKeyBox3.SelectionStart = 5;

                    }


                    string strSelectedText = m_maskedtxtLicenseKeyBox4.SelectedText;


                    int selectionIndex = m_maskedtxtLicenseKeyBox4.SelectionStart;

                    if (!string.IsNullOrEmpty(strSelectedText))
                    {

                        m_maskedtxtLicenseKeyBox4.Text = m_maskedtxtLicenseKeyBox4.Text.Remove(selectionIndex, strSelectedText.Length);
                    }

                    m_maskedtxtLicenseKeyBox4.SelectionStart = selectionIndex;
                }

            }
            catch (Exception ex)
            {

                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = " m_maskedtxtLicenseKeyBox4_PreviewKeyDown():- " + ex.ToString();

            }
        }

        /// <summary>
        /// Box five follows the same scheme; End picks box five or box six depending on whether box
        /// six has text.
        /// </summary>
        private void m_maskedtxtLicenseKeyBox5_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            MIREVO.GPResult GPResult = new MIREVO.GPResult();
            try
            {
                m_maskedtxtLicenseKeyBox5.Text = m_maskedtxtLicenseKeyBox5.Text.Trim();

                if (46 == e.KeyValue)
                {

                    int index = m_maskedtxtLicenseKeyBox5.SelectionStart;

                    if (5 == index)
                    {

                        m_maskedtxtLicenseKeyBox6.SelectionStart = 0;
                        m_maskedtxtLicenseKeyBox6.Focus();

                    }
                }

                if (37 == e.KeyValue)
                {

                    int index = m_maskedtxtLicenseKeyBox5.SelectionStart;

                    if (1 == index || index == 0)
                    {

                        m_maskedtxtLicenseKeyBox4.Focus();
                        m_maskedtxtLicenseKeyBox4.SelectionStart = 4;

                    }
                }

                if (39 == e.KeyValue)
                {

                    int index = m_maskedtxtLicenseKeyBox5.SelectionStart;

                    if ((4 == index) || (5 == index))
                    {

                        m_maskedtxtLicenseKeyBox6.Focus();
                        m_maskedtxtLicenseKeyBox6.SelectionStart = 0;

                    }
                }

                if (36 == e.KeyValue)
                {

                    m_maskedtxtLicenseKeyBox1.Focus();
                    m_maskedtxtLicenseKeyBox1.Select(0, 0);

                }

                if (35 == e.KeyValue)
                {
                    if (string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox6.Text.Trim()))
                    {

                        m_maskedtxtLicenseKeyBox5.Focus();
                        m_maskedtxtLicenseKeyBox5.SelectionStart = 5;

                    }
                    else
                    {

                        m_maskedtxtLicenseKeyBox6.Focus();
                        m_maskedtxtLicenseKeyBox6.SelectionStart = 5;

                    }

                }

                if (8 == e.KeyValue)
                {

                    if (m_maskedtxtLicenseKeyBox5.SelectionStart == 0)
                    {

                        m_maskedtxtLicenseKeyBox4.Focus();
                        m_maskedtxtLicenseKeyBox4.SelectionStart = 5;

                    }


                    string strSelectedText = m_maskedtxtLicenseKeyBox5.SelectedText;


                    int selectionIndex = m_maskedtxtLicenseKeyBox5.SelectionStart;

                    if (!string.IsNullOrEmpty(strSelectedText))
                    {
                        m_maskedtxtLicenseKeyBox5.Text = m_maskedtxtLicenseKeyBox5.Text.Remove(selectionIndex, strSelectedText.Length);
                    }

                    m_maskedtxtLicenseKeyBox5.SelectionStart = selectionIndex;
                }

            }
            catch (Exception ex)
            {
                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = " m_maskedtxtLicenseKeyBox5_PreviewKeyDown():- " + ex.ToString();

            }
        }

        /// <summary>
        /// Box six has no next box, so only Left, Backspace and Home move focus.
        /// </summary>
        private void m_maskedtxtLicenseKeyBox6_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            try
            {
                m_maskedtxtLicenseKeyBox6.Text = m_maskedtxtLicenseKeyBox6.Text.Trim();

                if (37 == e.KeyValue)
                {

                    int index = m_maskedtxtLicenseKeyBox6.SelectionStart;

                    if (1 == index || index == 0)
                    {

                        m_maskedtxtLicenseKeyBox5.Focus();
                        m_maskedtxtLicenseKeyBox5.SelectionStart = 4;

                    }
                }

                if (8 == e.KeyValue)
                {

                    if (m_maskedtxtLicenseKeyBox6.SelectionStart == 0)
                    {

                        m_maskedtxtLicenseKeyBox5.Focus();
                        m_maskedtxtLicenseKeyBox5.SelectionStart = 5;

                    }




                    string strSelectedText = m_maskedtxtLicenseKeyBox6.SelectedText;


                    int selectionIndex = m_maskedtxtLicenseKeyBox6.SelectionStart;

                    if (!string.IsNullOrEmpty(strSelectedText))
                    {
                        m_maskedtxtLicenseKeyBox6.Text = m_maskedtxtLicenseKeyBox6.Text.Remove(selectionIndex, strSelectedText.Length);
                    }

                    m_maskedtxtLicenseKeyBox6.SelectionStart = selectionIndex;

                }

                if (36 == e.KeyValue)
                {

                    m_maskedtxtLicenseKeyBox1.Focus();
                    m_maskedtxtLicenseKeyBox1.Select(0, 0);

                }

            }
            catch (Exception ex)
            {
                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = " m_maskedtxtLicenseKeyBox6_PreviewKeyDown():- " + ex.ToString();

            }
        }

        /// <summary>
        /// Hides the name-required marker and label once the name has non-space text. An empty name
        /// leaves them for OnValidate to set.
        /// </summary>
        private void tbName_TextChanged(object sender, EventArgs e)
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            try
            {
                if (!string.IsNullOrEmpty(m_tbName.Text.Trim()))
                {
                    m_pbNameCross.Visible = false;
                    m_lblNameRequired.Visible = false;
                }
                GPResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (Exception ex)
            {

                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = " m_txtName_TextChanged():- " + ex.ToString();

            }
        }

        /// <summary>
        /// Hides the company cross once the company has non-space text.
        /// </summary>
        private void tbCompany_TextChanged(object sender, EventArgs e)
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            try
            {
                if (!string.IsNullOrEmpty(m_tbCompany.Text.Trim()))
                {
                    m_pbCompanyNameCross.Visible = false;
                }
                GPResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (Exception ex)
            {

                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = " m_txtCompany_TextChanged():- " + ex.ToString();

            }
        }




        /// <summary>
        /// Standard disposal: the component container is disposed with the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Buy-now banner controls. ShowLicenseState shows or hides this panel and places the two
        /// main panels below it.
        /// </summary>
        Panel m_pnlBuyNow;
        Button m_btnBuyNow;
        Label m_lblValidity;
        Label lb_Dollar;
        /// <summary>
        /// Its image is loaded on first need by ShowLicenseState.
        /// </summary>
        PictureBox pb_Exclamation = null;
        /// <summary>
        /// Red label under the name box; ValidateLicenseMandatoryFields shows it with the
        /// name-required text.
        /// </summary>
        Label m_lblNameRequired;

        /// <summary>
        /// Same five-character split as ApplyLicense(string), but into the read-only key boxes of
        /// the detail panel, so the stored key shows in groups there too.
        /// </summary>
        private MIREVO.GPResult PopulateLicenseKeyInTextBoxes(string temp)
        {
            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            try
            {
                if (temp.Length > 25)
                {
                    m_txtLicenseID1.Text = temp.Substring(0, 5);
                    m_txtLicenseID2.Text = temp.Substring(5, 5);
                    m_txtLicenseID3.Text = temp.Substring(10, 5);
                    m_txtLicenseID4.Text = temp.Substring(15, 5);
                    m_txtLicenseID5.Text = temp.Substring(20, 5);
                    m_txtLicenseID6.Text = temp.Substring(25);

                }
                else if (temp.Length > 20)
                {
                    m_txtLicenseID1.Text = temp.Substring(0, 5);
                    m_txtLicenseID2.Text = temp.Substring(5, 5);
                    m_txtLicenseID3.Text = temp.Substring(10, 5);
                    m_txtLicenseID4.Text = temp.Substring(15, 5);
                    m_txtLicenseID5.Text = temp.Substring(20);
                    m_txtLicenseID6.Text = "";

                }
                else if (temp.Length > 15)
                {
                    m_txtLicenseID1.Text = temp.Substring(0, 5);
                    m_txtLicenseID2.Text = temp.Substring(5, 5);
                    m_txtLicenseID3.Text = temp.Substring(10, 5);
                    m_txtLicenseID4.Text = temp.Substring(15);
                    m_txtLicenseID5.Text = "";
                    m_txtLicenseID6.Text = "";
                }
                else if (temp.Length > 10)
                {
                    m_txtLicenseID1.Text = temp.Substring(0, 5);
                    m_txtLicenseID2.Text = temp.Substring(5, 5);
                    m_txtLicenseID3.Text = temp.Substring(10);
                    m_txtLicenseID4.Text = "";
                    m_txtLicenseID5.Text = "";
                    m_txtLicenseID6.Text = "";
                }
                else if (temp.Length > 5)
                {
                    m_txtLicenseID1.Text = temp.Substring(0, 5);
                    m_txtLicenseID2.Text = temp.Substring(5);
                    m_txtLicenseID3.Text = "";
                    m_txtLicenseID4.Text = "";
                    m_txtLicenseID5.Text = "";
                    m_txtLicenseID6.Text = "";
                }
                else if (temp.Length > 0)
                {
                    m_txtLicenseID1.Text = temp.Substring(0);
                    m_txtLicenseID2.Text = "";
                    m_txtLicenseID3.Text = "";
                    m_txtLicenseID4.Text = "";
                    m_txtLicenseID5.Text = "";
                    m_txtLicenseID6.Text = "";
                }
                else
                {
                    m_txtLicenseID1.Text = string.Empty;
                    m_txtLicenseID2.Text = string.Empty;
                    m_txtLicenseID3.Text = string.Empty;
                    m_txtLicenseID4.Text = string.Empty;
                    m_txtLicenseID5.Text = string.Empty;
                    m_txtLicenseID6.Text = string.Empty;
                }

                GPResult.ErrorCode = MIREVO.GPResult.S_OK;

            }
            catch (Exception ex)
            {

                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = " ApplyLicense():- " + ex.ToString();
            }

            return GPResult;

        }

        /// <summary>
        /// Brings the entry panel in front of the detail panel (they share location and size), then
        /// refreshes the status label and the banner. Failures of these steps are ignored, and an
        /// exception is only logged.
        /// </summary>
        private MIREVO.GPResult UpdateUIOnRemoveLicense()
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();
            try
            {

                m_pnlDetail.SendToBack();
                m_pnlEnterLicense.BringToFront();

                if (MIREVO.GPResult.FAILED(GPResult = UpdateLicenseKeyUIChanges()))
                {

                }

                if (MIREVO.GPResult.FAILED(GPResult = ShowLicenseState()))
                {

                }

                GPResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (Exception ex)
            {
                MIREVO.GPResult.LogException("SetLabel: " + ex.ToString());

            }
            return GPResult;
        }

        /// <summary>
        /// Lays out the page by license state. Unlimited: banner hidden, both panels moved to (17,
        /// 80) with the details in front, and removal enabled. Any other state shows the banner and
        /// places both panels at its Bottom; with the designer values that is 80 + 44 = 124. The
        /// details come to the front when a license exists, the entry panel otherwise. The banner
        /// icon loads once, and its text is set for Expired and Trial.
        /// </summary>
        private MIREVO.GPResult ShowLicenseState()
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();
            try
            {

                if (SolviTec.ELicenseState.Unlimited == m_LicenseViewData.LicenseState)
                {

                    m_pnlBuyNow.Visible = false;
                    m_pnlBuyNow.SendToBack();
                    m_pnlDetail.Location = new Point(17, 80);
                    m_pnlEnterLicense.Location = new Point(17, 80);
                    m_pnlEnterLicense.SendToBack();
                    m_pnlDetail.BringToFront();
                    m_btnRemoveLicense.Enabled = true;
                    GPResult.ErrorCode = MIREVO.GPResult.S_OK;
                    return GPResult;

                }
                else
                {
                    m_pnlBuyNow.Visible = true;
                    // Tied to the banner's Bottom, so the panels stay directly below it even if
                    // the banner moves or changes height.
                    m_pnlDetail.Location = new Point(17, m_pnlBuyNow.Bottom);
                    m_pnlEnterLicense.Location = new Point(17, m_pnlBuyNow.Bottom);
                    m_pnlBuyNow.BringToFront();

                    if (m_LicenseViewData.LicenseExist)
                    {

                        m_btnRemoveLicense.Enabled = true;
                        m_pnlDetail.BringToFront();

                    }
                    else
                    {
                        m_pnlEnterLicense.BringToFront();
                    }

                    // Loaded only once; later calls keep the image already set.
                    if (null == pb_Exclamation.Image)
                    {
                        Assembly GPConfigAssembly = System.Reflection.Assembly.LoadFrom(Application.ExecutablePath);

                        Stream resGP1 = GPConfigAssembly.GetManifestResourceStream("GartaTec.Resource.Images.exclamation.png");

                        if (resGP1 != null)
                            pb_Exclamation.Image = Image.FromStream(resGP1);
                    }


                    // Only Expired and Trial set the validity text. Other states leave the
                    // label as it was.
                    if (SolviTec.ELicenseState.Expired == m_LicenseViewData.LicenseState)
                    {
                        m_lblValidity.Text = Properties.GPStringResource.IDS_LICENSEDIALOG_TEXT_EXPIRY_MSG;

                    }
                    else if (SolviTec.ELicenseState.Trial == m_LicenseViewData.LicenseState)
                    {
                        // Example: 12 remaining days gives '12 ' followed by the buy-now text.
                        m_lblValidity.Text = string.Format("{0} {1}", m_LicenseViewData.RemainingDays, Properties.GPStringResource.IDS_BUYNOW_TEXT);
                    }

                    GPResult.ErrorCode = MIREVO.GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                GPResult.ErrorCode = MIREVO.GPResult.S_FALSE;
                MIREVO.GPResult.LogException("ShowLicenseState(): " + ex.ToString());
            }
            return GPResult;

        }

        /// <summary>
        /// Binds the detail panel's name and company labels to the same data properties as the text
        /// boxes, so the labels follow typing. Flush clears these bindings.
        /// </summary>
        private MIREVO.GPResult BindDataExt()
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            try
            {

                lblName.DataBindings.Add("Text", this.m_LicenseViewData, "UserName", false, DataSourceUpdateMode.OnPropertyChanged);
                lblCompany.DataBindings.Add("Text", this.m_LicenseViewData, "CompanyName", false, DataSourceUpdateMode.OnPropertyChanged);

                GPResult.ErrorCode = MIREVO.GPResult.S_OK;

            }
            catch (Exception ex)
            {
                MIREVO.GPResult.LogException("BindDataExt: " + ex.ToString());
            }

            return GPResult;

        }

        /// <summary>
        /// Without a license, makes the detail panel visible but keeps the entry panel in front. It
        /// then fills the read-only key boxes with the key without dashes and lays out the page.
        /// Failures of these steps are ignored; only exceptions are logged.
        /// </summary>
        private MIREVO.GPResult PopulateLicenseInUIExt()
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            try
            {
                if (!m_LicenseViewData.LicenseExist)
                {

                    m_pnlDetail.Visible = true;
                    m_pnlEnterLicense.BringToFront();

                }

                // LicenseKey must be non-null here, as in PopulateLicenseInUI.
                string strLicenseKey = m_LicenseViewData.LicenseKey.Replace("-", String.Empty);

                if (MIREVO.GPResult.FAILED(GPResult = PopulateLicenseKeyInTextBoxes(strLicenseKey)))
                {
                }

                if (MIREVO.GPResult.FAILED(GPResult = ShowLicenseState()))
                {
                }

                GPResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (Exception ex)
            {
                MIREVO.GPResult.LogException("ValidateLicenseState: " + ex.ToString());
            }

            return GPResult;

        }

        /// <summary>
        /// Blanks the detail labels only for an expired license; every other state keeps the bound
        /// names.
        /// </summary>
        private MIREVO.GPResult ResetTextBoxes()
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            try
            {
                if (SolviTec.ELicenseState.Expired == m_LicenseViewData.LicenseState)
                {

                    lblName.Text = String.Empty;
                    lblCompany.Text = String.Empty;

                }
                GPResult.ErrorCode = MIREVO.GPResult.S_OK;

            }
            catch (Exception ex)
            {
                GPResult.ErrorMessage = " ResetTextBoxes():- " + ex.ToString();
                GPResult.ErrorCode = MIREVO.GPResult.S_FALSE;
            }


            return GPResult;

        }

        /// <summary>
        /// Drives the status label under the key. It is visible while a tick or cross shows and box
        /// one has text. Text and colour follow m_bKeyValid: the valid text in a green (120, 175,
        /// 0), or the invalid text in red with the cross shown. An empty box one hides the cross
        /// and label again, and also the name markers when the name is empty, so a cleared page
        /// shows no errors.
        /// </summary>
        private MIREVO.GPResult UpdateLicenseKeyUIChanges()
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            try
            {

                ////////This will work when user is typing/////////
                if ((m_PicBoxCross.Visible || m_PicBoxTick.Visible) && !string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox1.Text))
                {
                    lbInvalid.Visible = true;

                }
                else
                {
                    lbInvalid.Visible = false;
                }

                if (m_bKeyValid)
                {
                    lbInvalid.Text = Properties.GPStringResource.IDS_LABEL_VALID_LICENSE_TEXT;
                    lbInvalid.ForeColor = Color.FromArgb(120, 175, 0);
                }
                else
                {
                    lbInvalid.Text = Properties.GPStringResource.IDS_LABEL_INVALID_LICENSE_TEXT;
                    lbInvalid.ForeColor = Color.Red;
                    lbInvalid.Text = Properties.GPStringResource.IDS_LABEL_INVALID_LICENSE_TEXT;
                    lbInvalid.ForeColor = Color.Red;
                    lbInvalid.Visible = true;
                    m_PicBoxCross.Visible = true;

                    // An empty first box means nothing has been typed, so the invalid state is not
                    // shown.
                    if (string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox1.Text))
                    {
                        m_PicBoxCross.Visible = false;
                        lbInvalid.Visible = false;

                        if (string.IsNullOrEmpty(m_tbName.Text))
                        {
                            m_pbNameCross.Visible = false;
                            m_lblNameRequired.Visible = false;
                        }
                    }
                }

                GPResult.ErrorCode = MIREVO.GPResult.S_OK;

            }

            catch (Exception ex)
            {

                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                MIREVO.GPResult.LogException("UpdateLicenseKeyUIChanges(): " + ex.ToString());
            }

            return GPResult;

        }

        /// <summary>
        /// Applies one border colour to all six key boxes.
        /// </summary>
        private MIREVO.GPResult SetBorderColor(Color color)
        {
            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            try
            {

                m_maskedtxtLicenseKeyBox1.BorderColor = color;
                m_maskedtxtLicenseKeyBox2.BorderColor = color;
                m_maskedtxtLicenseKeyBox3.BorderColor = color;
                m_maskedtxtLicenseKeyBox4.BorderColor = color;
                m_maskedtxtLicenseKeyBox5.BorderColor = color;
                m_maskedtxtLicenseKeyBox6.BorderColor = color;

                GPResult.ErrorCode = MIREVO.GPResult.S_OK;

            }
            catch (Exception ex)
            {
                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                MIREVO.GPResult.LogException("SetBorderColor():" + ex.ToString());
            }

            return GPResult;

        }

        /// <summary>
        /// Both checks always run, so an empty name and an empty box one can be flagged together,
        /// and either one makes the result E_FAIL. The name check reads the data object, which the
        /// binding keeps in step with the text box.
        /// </summary>
        private MIREVO.GPResult ValidateLicenseMandatoryFields()
        {
            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            try
            {
                GPResult.ErrorCode = MIREVO.GPResult.S_OK;

                if (string.IsNullOrEmpty(m_LicenseViewData.UserName.Trim()))
                {
                    m_pbNameCross.Visible = true;
                    m_lblNameRequired.Visible = true;
                    m_lblNameRequired.Text = Properties.GPStringResource.IDS_NAME_REQUIRED_TEXT;
                    GPResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                }

                if (string.IsNullOrEmpty(m_maskedtxtLicenseKeyBox1.Text.Trim()))
                {
                    lbInvalid.Visible = true;
                    lbInvalid.Text = Properties.GPStringResource.IDS_NAME_REQUIRED_TEXT;
                    GPResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                }
            }
            catch (Exception ex)
            {
                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                MIREVO.GPResult.LogException("ValidateLicenseMandatoryFields():" + ex.ToString());
            }

            return GPResult;

        }

        /// <summary>
        /// Builds the buy-now address from a resource string through GPInfo and opens it with
        /// Process.Start. Nothing opens if formatting the address fails.
        /// </summary>
        private void BuyNow_Click(object sender, EventArgs e)
        {

            MIREVO.GPResult GPResult = new MIREVO.GPResult();

            try
            {
                string strFormattedUrl;

                if (!MIREVO.GPResult.FAILED(GPResult = SolviTec.GPInfo.GetFormattedGPURL(Properties.GPStringResource.IDS_URL_BUYNOW, out strFormattedUrl)))
                {

                    Process.Start(strFormattedUrl);

                }
            }
            catch (Exception ex)
            {

                GPResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                GPResult.ErrorMessage = " BuyNow_Click(...): " + ex.ToString();
            }

        }

        /// <summary>
        /// Designer layout. The detail panel and the entry panel share location (17, 148) and size,
        /// so z-order (BringToFront and SendToBack) decides which one is seen. Boxes two to six use
        /// the mask '&gt;AAAAA' (upper case, five alphanumerics). Box one has no mask, which is why
        /// its handlers upper-case, filter keys and accept a 35-character paste. Both name fields
        /// allow 35 characters, and the last line places the company label just left of its text
        /// box with a scaled one-unit gap.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_lblNoLicenseKey = new System.Windows.Forms.Label();
            this.m_LicenseSubHeading = new System.Windows.Forms.Label();
            this.m_lblRemainingDays = new System.Windows.Forms.Label();
            this.m_lblHeaderLicense = new System.Windows.Forms.Label();
            this.m_btnRemoveLicense = new MetroButton();
            this.m_pnlLicenseDetail = new System.Windows.Forms.Panel();
            this.m_txtLicenseID6 = new System.Windows.Forms.TextBox();
            this.m_txtLicenseID5 = new System.Windows.Forms.TextBox();
            this.m_txtLicenseID4 = new System.Windows.Forms.TextBox();
            this.m_txtLicenseID3 = new System.Windows.Forms.TextBox();
            this.m_txtLicenseID2 = new System.Windows.Forms.TextBox();
            this.m_txtLicenseID1 = new System.Windows.Forms.TextBox();
            this.lblCompany = new System.Windows.Forms.Label();
            this.lblName = new System.Windows.Forms.Label();
            this.m_txtType = new System.Windows.Forms.Label();
            this.m_pnlDetail = new System.Windows.Forms.Panel();
            this.lbLicensedTo = new System.Windows.Forms.Label();
            this.m_pnlEnterLicense = new System.Windows.Forms.Panel();
            this.m_lblNameRequired = new System.Windows.Forms.Label();
            this.m_PicBoxTick = new System.Windows.Forms.PictureBox();
            this.m_maskedtxtLicenseKeyBox4 = new MyMaskedTextBox();
            this.m_lblLicenseKey = new System.Windows.Forms.Label();
            this.lbValid = new System.Windows.Forms.Label();
            this.m_lblCompany = new System.Windows.Forms.Label();
            this.m_maskedtxtLicenseKeyBox1 = new MyMaskedTextBox();
            this.m_tbName = new System.Windows.Forms.TextBox();
            this.m_PicBoxCross = new System.Windows.Forms.PictureBox();
            this.m_maskedtxtLicenseKeyBox5 = new MyMaskedTextBox();
            this.lbInvalid = new System.Windows.Forms.Label();
            this.m_tbCompany = new System.Windows.Forms.TextBox();
            this.m_pbCompanyNameCross = new System.Windows.Forms.PictureBox();
            this.m_lblName = new System.Windows.Forms.Label();
            this.m_maskedtxtLicenseKeyBox2 = new MyMaskedTextBox();
            this.m_maskedtxtLicenseKeyBox3 = new MyMaskedTextBox();
            this.m_maskedtxtLicenseKeyBox6 = new MyMaskedTextBox();
            this.m_pbNameCross = new System.Windows.Forms.PictureBox();
            this.m_pnlBuyNow = new System.Windows.Forms.Panel();
            this.m_lblValidity = new System.Windows.Forms.Label();
            this.lb_Dollar = new System.Windows.Forms.Label();
            this.pb_Exclamation = new System.Windows.Forms.PictureBox();
            this.m_btnBuyNow = new System.Windows.Forms.Button();
            this.m_pnlLicenseDetail.SuspendLayout();
            this.m_pnlDetail.SuspendLayout();
            this.m_pnlEnterLicense.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_PicBoxTick)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PicBoxCross)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_pbCompanyNameCross)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_pbNameCross)).BeginInit();
            this.m_pnlBuyNow.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_Exclamation)).BeginInit();
            this.SuspendLayout();
            // 
            // m_lblNoLicenseKey
            // 
            this.m_lblNoLicenseKey.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.m_lblNoLicenseKey.Location = new System.Drawing.Point(3, 13);
            this.m_lblNoLicenseKey.Name = "m_lblNoLicenseKey";
            this.m_lblNoLicenseKey.Size = new System.Drawing.Size(182, 48);
            this.m_lblNoLicenseKey.Text = GartaTec.Properties.GPStringResource.IDS_LABEL_NOLICENSEKEY_TEXT;
            // 
            // m_LicenseSubHeading
            // 
            this.m_LicenseSubHeading.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_LicenseSubHeading.Location = new System.Drawing.Point(32, 30);
            this.m_LicenseSubHeading.Name = "m_LicenseSubHeading";
            this.m_LicenseSubHeading.Size = new System.Drawing.Size(615, 33);
            this.m_LicenseSubHeading.Text = GartaTec.Properties.GPStringResource.IDS_LABEL_LICENSE_SUBHEADING;
            // 
            // m_lblRemainingDays
            // 
            this.m_lblRemainingDays.AutoSize = true;
            this.m_lblRemainingDays.Location = new System.Drawing.Point(363, 24);
            this.m_lblRemainingDays.Name = "m_lblRemainingDays";
            this.m_lblRemainingDays.Size = new System.Drawing.Size(0, 13);
            // 
            // m_lblHeaderLicense
            // 
            this.m_lblHeaderLicense.AutoSize = true;
            this.m_lblHeaderLicense.Font = new System.Drawing.Font("Segoe UI Semibold", 12.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_lblHeaderLicense.ForeColor = System.Drawing.Color.Black;
            this.m_lblHeaderLicense.Location = new System.Drawing.Point(32, 0);
            this.m_lblHeaderLicense.Name = "m_lblHeaderLicense";
            this.m_lblHeaderLicense.Size = new System.Drawing.Size(64, 23);
            this.m_lblHeaderLicense.Text = GartaTec.Properties.GPStringResource.IDS_LABEL_LICENSE_HEADING;
            // 
            // m_btnRemoveLicense
            // 
            this.m_btnRemoveLicense.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(156)))), ((int)(((byte)(219)))));
            this.m_btnRemoveLicense.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(105)))), ((int)(((byte)(146)))));
            this.m_btnRemoveLicense.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(118)))), ((int)(((byte)(164)))));
            this.m_btnRemoveLicense.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(183)))), ((int)(((byte)(255)))));
            this.m_btnRemoveLicense.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_btnRemoveLicense.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.m_btnRemoveLicense.ForeColor = System.Drawing.Color.White;
            this.m_btnRemoveLicense.Location = new System.Drawing.Point(523, 225);
            this.m_btnRemoveLicense.Name = "m_btnRemoveLicense";
            this.m_btnRemoveLicense.Size = new System.Drawing.Size(99, 23);
            this.m_btnRemoveLicense.TabIndex = 19;
            this.m_btnRemoveLicense.Text = GartaTec.Properties.GPStringResource.IDS_BUTTON_REMOVELICENSE_TEXT;
            this.m_btnRemoveLicense.UseCompatibleTextRendering = true;
            this.m_btnRemoveLicense.UseVisualStyleBackColor = false;
            this.m_btnRemoveLicense.Click += new System.EventHandler(this.OnbtnRemoveLicense_Click);
            // 
            // m_pnlLicenseDetail
            // 
            this.m_pnlLicenseDetail.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.m_pnlLicenseDetail.Controls.Add(this.m_txtLicenseID6);
            this.m_pnlLicenseDetail.Controls.Add(this.m_txtLicenseID5);
            this.m_pnlLicenseDetail.Controls.Add(this.m_txtLicenseID4);
            this.m_pnlLicenseDetail.Controls.Add(this.m_txtLicenseID3);
            this.m_pnlLicenseDetail.Controls.Add(this.m_txtLicenseID2);
            this.m_pnlLicenseDetail.Controls.Add(this.m_txtLicenseID1);
            this.m_pnlLicenseDetail.Controls.Add(this.lblCompany);
            this.m_pnlLicenseDetail.Controls.Add(this.lblName);
            this.m_pnlLicenseDetail.Controls.Add(this.m_txtType);
            this.m_pnlLicenseDetail.Location = new System.Drawing.Point(12, 37);
            this.m_pnlLicenseDetail.Name = "m_pnlLicenseDetail";
            this.m_pnlLicenseDetail.Size = new System.Drawing.Size(610, 179);
            this.m_pnlLicenseDetail.TabIndex = 20;
            // 
            // m_txtLicenseID6
            // 
            this.m_txtLicenseID6.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.m_txtLicenseID6.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_txtLicenseID6.Enabled = false;
            this.m_txtLicenseID6.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_txtLicenseID6.Location = new System.Drawing.Point(264, 138);
            this.m_txtLicenseID6.Name = "m_txtLicenseID6";
            this.m_txtLicenseID6.Size = new System.Drawing.Size(50, 15);
            this.m_txtLicenseID6.TabIndex = 1;
            // 
            // m_txtLicenseID5
            // 
            this.m_txtLicenseID5.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.m_txtLicenseID5.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_txtLicenseID5.Enabled = false;
            this.m_txtLicenseID5.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_txtLicenseID5.Location = new System.Drawing.Point(217, 138);
            this.m_txtLicenseID5.Name = "m_txtLicenseID5";
            this.m_txtLicenseID5.Size = new System.Drawing.Size(40, 15);
            // 
            // m_txtLicenseID4
            // 
            this.m_txtLicenseID4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.m_txtLicenseID4.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_txtLicenseID4.Enabled = false;
            this.m_txtLicenseID4.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_txtLicenseID4.Location = new System.Drawing.Point(167, 138);
            this.m_txtLicenseID4.Name = "m_txtLicenseID4";
            this.m_txtLicenseID4.Size = new System.Drawing.Size(43, 15);
            // 
            // m_txtLicenseID3
            // 
            this.m_txtLicenseID3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.m_txtLicenseID3.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_txtLicenseID3.Enabled = false;
            this.m_txtLicenseID3.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_txtLicenseID3.Location = new System.Drawing.Point(120, 138);
            this.m_txtLicenseID3.Name = "m_txtLicenseID3";
            this.m_txtLicenseID3.Size = new System.Drawing.Size(40, 15);
            // 
            // m_txtLicenseID2
            // 
            this.m_txtLicenseID2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.m_txtLicenseID2.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_txtLicenseID2.Enabled = false;
            this.m_txtLicenseID2.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_txtLicenseID2.Location = new System.Drawing.Point(72, 138);
            this.m_txtLicenseID2.Name = "m_txtLicenseID2";
            this.m_txtLicenseID2.Size = new System.Drawing.Size(41, 15);
            // 
            // m_txtLicenseID1
            // 
            this.m_txtLicenseID1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.m_txtLicenseID1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_txtLicenseID1.Enabled = false;
            this.m_txtLicenseID1.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_txtLicenseID1.Location = new System.Drawing.Point(25, 138);
            this.m_txtLicenseID1.Name = "m_txtLicenseID1";
            this.m_txtLicenseID1.Size = new System.Drawing.Size(40, 15);
            // 
            // lblCompany
            // 
            this.lblCompany.AutoSize = true;
            this.lblCompany.BackColor = System.Drawing.Color.Transparent;
            this.lblCompany.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCompany.Location = new System.Drawing.Point(21, 51);
            this.lblCompany.Name = "lblCompany";
            this.lblCompany.Size = new System.Drawing.Size(50, 20);
            this.lblCompany.Text = "label1";
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.BackColor = System.Drawing.Color.Transparent;
            this.lblName.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblName.Location = new System.Drawing.Point(20, 19);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(54, 21);
            this.lblName.Text = "label1";
            // 
            // m_txtType
            // 
            this.m_txtType.BackColor = System.Drawing.Color.Transparent;
            this.m_txtType.Font = new System.Drawing.Font("Segoe UI Semibold", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_txtType.Location = new System.Drawing.Point(23, 100);
            this.m_txtType.Name = "m_txtType";
            this.m_txtType.Size = new System.Drawing.Size(240, 21);
            // 
            // m_pnlDetail
            // 
            this.m_pnlDetail.Controls.Add(this.m_btnRemoveLicense);
            this.m_pnlDetail.Controls.Add(this.m_pnlLicenseDetail);
            this.m_pnlDetail.Controls.Add(this.lbLicensedTo);
            this.m_pnlDetail.Location = new System.Drawing.Point(17, 148);
            this.m_pnlDetail.Name = "m_pnlDetail";
            this.m_pnlDetail.Size = new System.Drawing.Size(625, 251);
            // 
            // lbLicensedTo
            // 
            this.lbLicensedTo.AutoSize = true;
            this.lbLicensedTo.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbLicensedTo.Location = new System.Drawing.Point(12, 7);
            this.lbLicensedTo.Name = "lbLicensedTo";
            this.lbLicensedTo.Size = new System.Drawing.Size(108, 17);
            this.lbLicensedTo.Text = GartaTec.Properties.GPStringResource.IDS_LABEL_LICENSEDTO;
            // 
            // m_pnlEnterLicense
            // 
            this.m_pnlEnterLicense.Controls.Add(this.m_lblNameRequired);
            this.m_pnlEnterLicense.Controls.Add(this.m_PicBoxTick);
            this.m_pnlEnterLicense.Controls.Add(this.m_maskedtxtLicenseKeyBox4);
            this.m_pnlEnterLicense.Controls.Add(this.m_lblLicenseKey);
            this.m_pnlEnterLicense.Controls.Add(this.lbValid);
            this.m_pnlEnterLicense.Controls.Add(this.m_lblCompany);
            this.m_pnlEnterLicense.Controls.Add(this.m_maskedtxtLicenseKeyBox1);
            this.m_pnlEnterLicense.Controls.Add(this.m_tbName);
            this.m_pnlEnterLicense.Controls.Add(this.m_PicBoxCross);
            this.m_pnlEnterLicense.Controls.Add(this.m_maskedtxtLicenseKeyBox5);
            this.m_pnlEnterLicense.Controls.Add(this.lbInvalid);
            this.m_pnlEnterLicense.Controls.Add(this.m_tbCompany);
            this.m_pnlEnterLicense.Controls.Add(this.m_pbCompanyNameCross);
            this.m_pnlEnterLicense.Controls.Add(this.m_lblName);
            this.m_pnlEnterLicense.Controls.Add(this.m_maskedtxtLicenseKeyBox2);
            this.m_pnlEnterLicense.Controls.Add(this.m_maskedtxtLicenseKeyBox3);
            this.m_pnlEnterLicense.Controls.Add(this.m_maskedtxtLicenseKeyBox6);
            this.m_pnlEnterLicense.Controls.Add(this.m_pbNameCross);
            this.m_pnlEnterLicense.Location = new System.Drawing.Point(17, 148);
            this.m_pnlEnterLicense.Name = "m_pnlEnterLicense";
            this.m_pnlEnterLicense.Size = new System.Drawing.Size(625, 251);
            // 
            // m_lblNameRequired
            // 
            this.m_lblNameRequired.AutoSize = true;
            this.m_lblNameRequired.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_lblNameRequired.ForeColor = System.Drawing.Color.Red;
            this.m_lblNameRequired.Location = new System.Drawing.Point(102, 34);
            this.m_lblNameRequired.Name = "m_lblNameRequired";
            this.m_lblNameRequired.Size = new System.Drawing.Size(41, 13);
            this.m_lblNameRequired.TabIndex = 16;
            this.m_lblNameRequired.Text = "invalid";
            this.m_lblNameRequired.Visible = false;
            // 
            // m_PicBoxTick
            // 
            this.m_PicBoxTick.Location = new System.Drawing.Point(84, 84);
            this.m_PicBoxTick.Name = "m_PicBoxTick";
            this.m_PicBoxTick.Size = new System.Drawing.Size(15, 15);
            this.m_PicBoxTick.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.m_PicBoxTick.TabStop = false;
            this.m_PicBoxTick.Visible = false;
            // 
            // m_maskedtxtLicenseKeyBox4
            // 
            this.m_maskedtxtLicenseKeyBox4.BorderColor = System.Drawing.Color.DimGray;
            this.m_maskedtxtLicenseKeyBox4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_maskedtxtLicenseKeyBox4.Location = new System.Drawing.Point(328, 56);
            this.m_maskedtxtLicenseKeyBox4.Mask = ">AAAAA";
            this.m_maskedtxtLicenseKeyBox4.Name = "m_maskedtxtLicenseKeyBox4";
            this.m_maskedtxtLicenseKeyBox4.PromptChar = ' ';
            this.m_maskedtxtLicenseKeyBox4.Size = new System.Drawing.Size(70, 20);
            this.m_maskedtxtLicenseKeyBox4.TabIndex = 7;
            this.m_maskedtxtLicenseKeyBox4.TextChanged += new System.EventHandler(this.m_maskedtxtLicenseKeyBox4_TextChanged);
            this.m_maskedtxtLicenseKeyBox4.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.m_maskedtxtLicenseKeyBox4_PreviewKeyDown);
            this.m_maskedtxtLicenseKeyBox4.Enter += new System.EventHandler(this.m_maskedtxtLicenseKeyBox4_GotFocus);
            // 
            // m_lblLicenseKey
            // 
            this.m_lblLicenseKey.AutoSize = true;
            this.m_lblLicenseKey.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_lblLicenseKey.Location = new System.Drawing.Point(16, 59);
            this.m_lblLicenseKey.Name = "m_lblLicenseKey";
            this.m_lblLicenseKey.Size = new System.Drawing.Size(50, 17);
            this.m_lblLicenseKey.Text = GartaTec.Properties.GPStringResource.IDS_LABEL_LICENSEKEY_TEXT;
            // 
            // lbValid
            // 
            this.lbValid.AutoSize = true;
            this.lbValid.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbValid.ForeColor = System.Drawing.Color.Green;
            this.lbValid.Location = new System.Drawing.Point(505, 110);
            this.lbValid.Name = "lbValid";
            this.lbValid.Size = new System.Drawing.Size(0, 13);
            this.lbValid.Text = GartaTec.Properties.GPStringResource.IDS_LABEL_VALID_LICENSE_TEXT;
            this.lbValid.Visible = false;
            // 
            // m_lblCompany
            // 
            this.m_lblCompany.AutoSize = true;
            this.m_lblCompany.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_lblCompany.Location = new System.Drawing.Point(298, 8);
            this.m_lblCompany.Name = "m_lblCompany";
            this.m_lblCompany.Size = new System.Drawing.Size(97, 17);
            this.m_lblCompany.Text = GartaTec.Properties.GPStringResource.IDS_LABEL_COMPANY_NAME_TEXT;
            // 
            // m_maskedtxtLicenseKeyBox1
            // 
            this.m_maskedtxtLicenseKeyBox1.BorderColor = System.Drawing.Color.DimGray;
            this.m_maskedtxtLicenseKeyBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_maskedtxtLicenseKeyBox1.Location = new System.Drawing.Point(84, 56);
            this.m_maskedtxtLicenseKeyBox1.Name = "m_maskedtxtLicenseKeyBox1";
            this.m_maskedtxtLicenseKeyBox1.PromptChar = ' ';
            this.m_maskedtxtLicenseKeyBox1.Size = new System.Drawing.Size(70, 20);
            this.m_maskedtxtLicenseKeyBox1.TabIndex = 4;
            this.m_maskedtxtLicenseKeyBox1.TextChanged += new System.EventHandler(this.m_maskedtxtLicenseKeyBox1_TextChanged);
            this.m_maskedtxtLicenseKeyBox1.Enter += new System.EventHandler(this.m_maskedtxtLicenseKeyBox1_GotFocus);
            this.m_maskedtxtLicenseKeyBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.m_maskedtxtLicenseKeyBox1_KeyPress);
            this.m_maskedtxtLicenseKeyBox1.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.m_maskedtxtLicenseKeyBox1_PreviewKeyDown);
            // 
            // m_tbName
            // 
            this.m_tbName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_tbName.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.m_tbName.Location = new System.Drawing.Point(84, 7);
            this.m_tbName.MaxLength = 35;
            this.m_tbName.Name = "m_tbName";
            this.m_tbName.Size = new System.Drawing.Size(160, 23);
            this.m_tbName.TabIndex = 2;
            this.m_tbName.TextChanged += new System.EventHandler(this.tbName_TextChanged);
            // 
            // m_PicBoxCross
            // 
            this.m_PicBoxCross.Location = new System.Drawing.Point(84, 84);
            this.m_PicBoxCross.Name = "m_PicBoxCross";
            this.m_PicBoxCross.Size = new System.Drawing.Size(15, 15);
            this.m_PicBoxCross.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.m_PicBoxCross.TabStop = false;
            this.m_PicBoxCross.Visible = false;
            // 
            // m_maskedtxtLicenseKeyBox5
            // 
            this.m_maskedtxtLicenseKeyBox5.BorderColor = System.Drawing.Color.DimGray;
            this.m_maskedtxtLicenseKeyBox5.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_maskedtxtLicenseKeyBox5.Location = new System.Drawing.Point(409, 56);
            this.m_maskedtxtLicenseKeyBox5.Mask = ">AAAAA";
            this.m_maskedtxtLicenseKeyBox5.Name = "m_maskedtxtLicenseKeyBox5";
            this.m_maskedtxtLicenseKeyBox5.PromptChar = ' ';
            this.m_maskedtxtLicenseKeyBox5.Size = new System.Drawing.Size(70, 20);
            this.m_maskedtxtLicenseKeyBox5.TabIndex = 8;
            this.m_maskedtxtLicenseKeyBox5.TextChanged += new System.EventHandler(this.m_maskedtxtLicenseKeyBox5_TextChanged);
            this.m_maskedtxtLicenseKeyBox5.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.m_maskedtxtLicenseKeyBox5_PreviewKeyDown);
            this.m_maskedtxtLicenseKeyBox5.Enter += new System.EventHandler(this.m_maskedtxtLicenseKeyBox5_GotFocus);
            // 
            // lbInvalid
            // 
            this.lbInvalid.AutoSize = true;
            this.lbInvalid.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbInvalid.ForeColor = System.Drawing.Color.Red;
            this.lbInvalid.Location = new System.Drawing.Point(102, 84);
            this.lbInvalid.Name = "lbInvalid";
            this.lbInvalid.Size = new System.Drawing.Size(41, 13);
            this.lbInvalid.Text = GartaTec.Properties.GPStringResource.IDS_LABEL_INVALID_LICENSE_TEXT;
            this.lbInvalid.Visible = false;
            // 
            // m_tbCompany
            // 
            this.m_tbCompany.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_tbCompany.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.m_tbCompany.Location = new System.Drawing.Point(401, 8);
            this.m_tbCompany.MaxLength = 35;
            this.m_tbCompany.Name = "m_tbCompany";
            this.m_tbCompany.Size = new System.Drawing.Size(160, 23);
            this.m_tbCompany.TabIndex = 3;
            this.m_tbCompany.TextChanged += new System.EventHandler(this.tbCompany_TextChanged);
            // 
            // m_pbCompanyNameCross
            // 
            this.m_pbCompanyNameCross.Location = new System.Drawing.Point(401, 39);
            this.m_pbCompanyNameCross.Name = "m_pbCompanyNameCross";
            this.m_pbCompanyNameCross.Size = new System.Drawing.Size(38, 29);
            this.m_pbCompanyNameCross.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.m_pbCompanyNameCross.TabStop = false;
            this.m_pbCompanyNameCross.Visible = false;
            // 
            // m_lblName
            // 
            this.m_lblName.AutoSize = true;
            this.m_lblName.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_lblName.Location = new System.Drawing.Point(16, 8);
            this.m_lblName.Name = "m_lblName";
            this.m_lblName.Size = new System.Drawing.Size(43, 17);
            this.m_lblName.Text = GartaTec.Properties.GPStringResource.IDS_LABEL_NAME_TEXT;
            // 
            // m_maskedtxtLicenseKeyBox2
            // 
            this.m_maskedtxtLicenseKeyBox2.BorderColor = System.Drawing.Color.DimGray;
            this.m_maskedtxtLicenseKeyBox2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_maskedtxtLicenseKeyBox2.Location = new System.Drawing.Point(165, 56);
            this.m_maskedtxtLicenseKeyBox2.Mask = ">AAAAA";
            this.m_maskedtxtLicenseKeyBox2.Name = "m_maskedtxtLicenseKeyBox2";
            this.m_maskedtxtLicenseKeyBox2.PromptChar = ' ';
            this.m_maskedtxtLicenseKeyBox2.Size = new System.Drawing.Size(70, 20);
            this.m_maskedtxtLicenseKeyBox2.TabIndex = 5;
            this.m_maskedtxtLicenseKeyBox2.TextChanged += new System.EventHandler(this.m_maskedtxtLicenseKeyBox2_TextChanged);
            this.m_maskedtxtLicenseKeyBox2.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.m_maskedtxtLicenseKeyBox2_PreviewKeyDown);
            this.m_maskedtxtLicenseKeyBox2.Enter += new System.EventHandler(this.m_maskedtxtLicenseKeyBox2_GotFocus);
            // 
            // m_maskedtxtLicenseKeyBox3
            // 
            this.m_maskedtxtLicenseKeyBox3.BorderColor = System.Drawing.Color.DimGray;
            this.m_maskedtxtLicenseKeyBox3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_maskedtxtLicenseKeyBox3.Location = new System.Drawing.Point(247, 56);
            this.m_maskedtxtLicenseKeyBox3.Mask = ">AAAAA";
            this.m_maskedtxtLicenseKeyBox3.Name = "m_maskedtxtLicenseKeyBox3";
            this.m_maskedtxtLicenseKeyBox3.PromptChar = ' ';
            this.m_maskedtxtLicenseKeyBox3.Size = new System.Drawing.Size(70, 20);
            this.m_maskedtxtLicenseKeyBox3.TabIndex = 6;
            this.m_maskedtxtLicenseKeyBox3.TextChanged += new System.EventHandler(this.m_maskedtxtLicenseKeyBox3_TextChanged);
            this.m_maskedtxtLicenseKeyBox3.Enter += new System.EventHandler(this.m_maskedtxtLicenseKeyBox3_GotFocus);
            this.m_maskedtxtLicenseKeyBox3.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.m_maskedtxtLicenseKeyBox3_PreviewKeyDown);
            // 
            // m_maskedtxtLicenseKeyBox6
            // 
            this.m_maskedtxtLicenseKeyBox6.BorderColor = System.Drawing.Color.DimGray;
            this.m_maskedtxtLicenseKeyBox6.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_maskedtxtLicenseKeyBox6.Location = new System.Drawing.Point(491, 55);
            this.m_maskedtxtLicenseKeyBox6.Mask = ">AAAAA";
            this.m_maskedtxtLicenseKeyBox6.Name = "m_maskedtxtLicenseKeyBox6";
            this.m_maskedtxtLicenseKeyBox6.PromptChar = ' ';
            this.m_maskedtxtLicenseKeyBox6.Size = new System.Drawing.Size(70, 20);
            this.m_maskedtxtLicenseKeyBox6.TabIndex = 9;
            this.m_maskedtxtLicenseKeyBox6.TextChanged += new System.EventHandler(this.m_maskedtxtLicenseKeyBox6_TextChanged);
            this.m_maskedtxtLicenseKeyBox6.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.m_maskedtxtLicenseKeyBox6_PreviewKeyDown);
            this.m_maskedtxtLicenseKeyBox6.Enter += new System.EventHandler(this.m_maskedtxtLicenseKeyBox6_GotFocus);
            // 
            // m_pbNameCross
            // 
            this.m_pbNameCross.Location = new System.Drawing.Point(84, 34);
            this.m_pbNameCross.Margin = new System.Windows.Forms.Padding(0);
            this.m_pbNameCross.Name = "m_pbNameCross";
            this.m_pbNameCross.Size = new System.Drawing.Size(15, 15);
            this.m_pbNameCross.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.m_pbNameCross.TabStop = false;
            this.m_pbNameCross.Visible = false;
            // 
            // m_pnlBuyNow
            // 
            this.m_pnlBuyNow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(136)))), ((int)(((byte)(136)))), ((int)(((byte)(136)))));
            this.m_pnlBuyNow.Controls.Add(this.m_lblValidity);
            this.m_pnlBuyNow.Controls.Add(this.lb_Dollar);
            this.m_pnlBuyNow.Controls.Add(this.pb_Exclamation);
            this.m_pnlBuyNow.Controls.Add(this.m_btnBuyNow);
            this.m_pnlBuyNow.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(219)))), ((int)(((byte)(11)))), ((int)(((byte)(11)))));
            this.m_pnlBuyNow.Location = new System.Drawing.Point(32, 80);
            this.m_pnlBuyNow.Name = "m_pnlBuyNow";
            this.m_pnlBuyNow.Size = new System.Drawing.Size(610, 44);
            this.m_pnlBuyNow.TabIndex = 0;
            // 
            // m_lblValidity
            // 
            this.m_lblValidity.AutoSize = true;
            this.m_lblValidity.BackColor = System.Drawing.Color.Transparent;
            this.m_lblValidity.Font = new System.Drawing.Font("Segoe UI Semibold", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_lblValidity.ForeColor = System.Drawing.Color.White;
            this.m_lblValidity.Location = new System.Drawing.Point(37, 14);
            this.m_lblValidity.Name = "m_lblValidity";
            this.m_lblValidity.Size = new System.Drawing.Size(43, 17);
            this.m_lblValidity.Text = "label1";
            // 
            // lb_Dollar
            // 
            this.lb_Dollar.AutoSize = true;
            this.lb_Dollar.BackColor = System.Drawing.Color.Transparent;
            this.lb_Dollar.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lb_Dollar.ForeColor = System.Drawing.Color.White;
            this.lb_Dollar.Location = new System.Drawing.Point(421, 10);
            this.lb_Dollar.Name = "lb_Dollar";
            this.lb_Dollar.Size = new System.Drawing.Size(66, 25);
            this.lb_Dollar.Text = "$19.00";
            // 
            // pb_Exclamation
            // 
            this.pb_Exclamation.BackColor = System.Drawing.Color.Transparent;
            this.pb_Exclamation.Location = new System.Drawing.Point(12, 13);
            this.pb_Exclamation.Margin = new System.Windows.Forms.Padding(0);
            this.pb_Exclamation.Name = "pb_Exclamation";
            this.pb_Exclamation.Size = new System.Drawing.Size(20, 19);
            this.pb_Exclamation.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pb_Exclamation.TabStop = false;
            // 
            // m_btnBuyNow
            // 
            this.m_btnBuyNow.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(202)))), ((int)(((byte)(62)))), ((int)(((byte)(62)))));
            this.m_btnBuyNow.FlatAppearance.BorderColor = System.Drawing.Color.White;
            this.m_btnBuyNow.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(181)))), ((int)(((byte)(43)))), ((int)(((byte)(43)))));
            this.m_btnBuyNow.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(63)))), ((int)(((byte)(63)))));
            this.m_btnBuyNow.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.m_btnBuyNow.Font = new System.Drawing.Font("Segoe UI Semibold", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_btnBuyNow.ForeColor = System.Drawing.Color.White;
            this.m_btnBuyNow.Location = new System.Drawing.Point(503, 9);
            this.m_btnBuyNow.Name = "m_btnBuyNow";
            this.m_btnBuyNow.Size = new System.Drawing.Size(99, 27);
            this.m_btnBuyNow.TabIndex = 1;
            this.m_btnBuyNow.Text = GartaTec.Properties.GPStringResource.IDS_BUYNOW_BUTTON_TEXT;
            this.m_btnBuyNow.UseVisualStyleBackColor = false;
            this.m_btnBuyNow.Click += new System.EventHandler(this.BuyNow_Click);
            // 
            // LicenseView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.m_pnlBuyNow);
            this.Controls.Add(this.m_lblHeaderLicense);
            this.Controls.Add(this.m_lblRemainingDays);
            this.Controls.Add(this.m_LicenseSubHeading);
            this.Controls.Add(this.m_pnlDetail);
            this.Controls.Add(this.m_pnlEnterLicense);
            this.ForeColor = System.Drawing.SystemColors.WindowText;
            this.Location = new System.Drawing.Point(125, 101);
            this.Name = "LicenseView";
            this.Size = new System.Drawing.Size(650, 500);
            this.m_pnlLicenseDetail.ResumeLayout(false);
            this.m_pnlLicenseDetail.PerformLayout();
            this.m_pnlDetail.ResumeLayout(false);
            this.m_pnlDetail.PerformLayout();
            this.m_pnlEnterLicense.ResumeLayout(false);
            this.m_pnlEnterLicense.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_PicBoxTick)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PicBoxCross)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_pbCompanyNameCross)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_pbNameCross)).EndInit();
            this.m_pnlBuyNow.ResumeLayout(false);
            this.m_pnlBuyNow.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_Exclamation)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

            this.m_lblCompany.Location = new Point(this.m_tbCompany.Left - (this.m_lblCompany.Width + (int)GPViewController.ViewController.ScaleX(1)), 8); ;
        }
    }
}
