/*
 * Shows an About window with the version numbers of two printer driver DLLs and of the running
 * assembly, plus text labels and a clickable site link. The constructor asks a native call for the
 * printer driver directory, reads the DLLs' product versions there, and caches them in static
 * fields so later dialogs skip the disk lookups. Its finally block publishes the outcome to
 * App.GPReportError. The mouse handlers and the Loaded handler are attached only when the lookups
 * finish without error. Loaded then turns each label string into a geometry and assigns it to a
 * path shape, in a fixed order.
 */
using System;
using System.Text;
using System.IO;
using console = System.Console;
using Guid = System.Guid;
using TChar = System.Char;
using TString = System.String;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Input;

using System.Diagnostics;
using System.Reflection;

using IOPath = System.IO.Path;

namespace GPPreviewCode
{
    public partial class AboutDialog : System.Windows.Window
    {
        /// <summary>
        /// Static, so shared by every AboutDialog in the process. An empty value means "not yet
        /// found" and makes the next construction search again.
        /// </summary>
        static TString m_strXpsDriverVersion = TString.Empty;
        static TString m_strGpDriverVersion = TString.Empty;
        static TString m_strGpPreviewVersion = TString.Empty;

        public AboutDialog(System.Windows.Window ParentWindow)
        {
            InitializeComponent();
            // Stored in App.GPReportError by the finally block, whether the try block completes,
            // sets a failure or throws.
            MIREVO.GPResult gpReport = new MIREVO.GPResult();

            try
            {
                // Set before any lookup can fail, so the dialog is owned by the parent even on the
                // error paths.
                Owner = ParentWindow;

                #region Get Version Information
                // Receives the driver directory. Its capacity of 200 is passed as the buffer size
                // argument, and unNeeded is the by-ref size output.
                StringBuilder strBuffer = new StringBuilder(200);

                int unNeeded = 0;
                // On failure no version is read, the text boxes are not assigned and no event
                // handlers are attached.
                bool bSuccess = MIREVO.NativeMethods.GetPrinterDriverDirectory(String.Empty, String.Empty, 1, strBuffer, strBuffer.Capacity, ref unNeeded);
                if (!bSuccess)
                {
                    gpReport.ErrorCode = MIREVO.GPResult.E_FAIL;
                    gpReport.ErrorMessage = "AboutDialog: Constructor -- Could Not get the printer driver path";
                }
                else
                {
                    // Both DLL searches look only in this subfolder: a directory of C:\drivers
                    // becomes C:\drivers\3\.
                    strBuffer.Append("\\3\\");
                    if (String.IsNullOrEmpty(m_strXpsDriverVersion))
                    {
                        // Searches for an exact file name and takes files[0]. If the folder is
                        // missing, GetFiles throws, and the catch turns that into E_FAIL.
                        TString[] files = Directory.GetFiles(strBuffer.ToString(), "mxdwdrv.dll");

                        // If the DLL is absent, the version stays empty, so the next dialog
                        // repeats the search.
                        if (0 < files.Length)
                        {
                            TString strXpsDriverPath = files[0];
                            FileVersionInfo fvInfoXps = FileVersionInfo.GetVersionInfo(strXpsDriverPath);
                            m_strXpsDriverVersion = fvInfoXps.ProductVersion;
                        }
                    }

                    if (String.IsNullOrEmpty(m_strGpDriverVersion))
                    {
                        TString[] files = Directory.GetFiles(strBuffer.ToString(), "GPDRUI01.dll");
                        if (0 < files.Length)
                        {
                            TString strGpDriverPath = files[0];
                            FileVersionInfo fvInfoGp = FileVersionInfo.GetVersionInfo(strGpDriverPath);
                            m_strGpDriverVersion = fvInfoGp.ProductVersion;
                        }
                    }

                    // Read from this assembly's version as four dot-separated parts, for example
                    // 1.0.0.0.
                    if (String.IsNullOrEmpty(m_strGpPreviewVersion))
                    {
                        // Get the GPPreview version from the executing assembly.
                        m_strGpPreviewVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    }
                    #endregion

                    // Reached only on the success path, after all three cached versions have been
                    // attempted.
                    txtDriverVersion.Text = m_strGpDriverVersion;
                    txtXPSDRVVersion.Text = m_strXpsDriverVersion;
                    txtPreviewVersion.Text = m_strGpPreviewVersion;

                    // Hovering swaps the cursor to a hand and back, and a left click opens the
                    // site. These handlers exist only when the code above did not throw.
                    txtGpSite.MouseEnter += new System.Windows.Input.MouseEventHandler(txtGpSite_MouseEnter);
                    txtGpSite.MouseLeftButtonDown += new MouseButtonEventHandler(txtGpSite_MouseLeftButtonDown);
                    txtGpSite.MouseLeave += new System.Windows.Input.MouseEventHandler(txtGpSite_MouseLeave);
                    // Hooked only on this path, so a failed lookup also leaves the labels drawn by
                    // AboutDialog_Loaded unrendered.
                    this.Loaded += new RoutedEventHandler(AboutDialog_Loaded);

                    gpReport.ErrorCode = MIREVO.GPResult.S_OK;
                }
            }
            catch (System.Exception e)
            {
                gpReport.ErrorCode = MIREVO.GPResult.E_FAIL;
                gpReport.ErrorMessage = "AboutDialog : Constructor -- " + e.Message;
            }
            finally
            {
                App.GPReportError = gpReport;
            }
        }

        /// <summary>
        /// Renders six resource strings as geometries in nested steps, each run only if the
        /// previous GetGeometryForText did not fail. The first failure leaves that path and all
        /// later ones without new data. The edition label is the format resource with "2.1.1"
        /// substituted.
        /// </summary>
        void AboutDialog_Loaded(object sender, RoutedEventArgs e)
        {
            MIREVO.GPResult gpReport = new MIREVO.GPResult();
            try
            {
                Geometry pathGeometry = null;

                if (!MIREVO.GPResult.FAILED(MIREVO.GPUtilityHelper.GetGeometryForText(String.Format(Properties.GPStringResource.IDS_ABOUTDIALOG_LABEL_EDITION, "2.1.1"),
                                                                                   new System.Windows.Media.FontFamily("Segoe UI"), System.Windows.FontWeights.DemiBold, 12,
                                                                                   200, out pathGeometry)))
                {
                    // pathGeometry is reused as the out target for every call, so each result is
                    // copied into its Path before the next call overwrites the variable.
                    pathVersion.Data = pathGeometry;

                    if (!MIREVO.GPResult.FAILED(MIREVO.GPUtilityHelper.GetGeometryForText(Properties.GPStringResource.IDS_ABOUTDIALOG_LABEL_VISITUS,
                                                                                       new System.Windows.Media.FontFamily("Segoe UI"), System.Windows.FontWeights.Medium, 14,
                                                                                       450, out pathGeometry)))
                    {
                        pathVisitUs.Data = pathGeometry;

                        if (!MIREVO.GPResult.FAILED(MIREVO.GPUtilityHelper.GetGeometryForText(Properties.GPStringResource.IDS_ABOUTDIALOG_LABEL_DRIVERVERSION,
                                                                                           new System.Windows.Media.FontFamily("Segoe UI"), System.Windows.FontWeights.Regular, 12,
                                                                                           200, out pathGeometry)))
                        {
                            pathDriverVersion.Data = pathGeometry;

                            if (!MIREVO.GPResult.FAILED(MIREVO.GPUtilityHelper.GetGeometryForText(Properties.GPStringResource.IDS_ABOUTDIALOG_LABEL_PREVIEWVERSION,
                                                                                               new System.Windows.Media.FontFamily("Segoe UI"), System.Windows.FontWeights.Regular, 12,
                                                                                               200, out pathGeometry)))
                            {
                                pathPreviewVersion.Data = pathGeometry;

                                if (!MIREVO.GPResult.FAILED(MIREVO.GPUtilityHelper.GetGeometryForText(Properties.GPStringResource.IDS_ABOUTDIALOG_LABEL_XPXDRVVERSION,
                                                                                                   new System.Windows.Media.FontFamily("Segoe UI"), System.Windows.FontWeights.Regular, 12,
                                                                                                   200, out pathGeometry)))
                                {
                                    pathXPSDRVVersion.Data = pathGeometry;

                                    if (!MIREVO.GPResult.FAILED(MIREVO.GPUtilityHelper.GetGeometryForText(Properties.GPStringResource.IDS_ABOUTDIALOG_LABEL_COPYRIGHT,
                                                                                                       new System.Windows.Media.FontFamily("Segoe UI"), System.Windows.FontWeights.Regular, 12,
                                                                                                       450, out pathGeometry)))
                                    {
                                        pathCopyright.Data = pathGeometry;

                                        // Reached only when all six labels were rendered. An
                                        // exception at any step sets E_FAIL instead.
                                        gpReport.ErrorCode = MIREVO.GPResult.S_OK;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                gpReport.ErrorCode = MIREVO.GPResult.E_FAIL;
            }
        }

        void txtGpSite_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            txtGpSite.Cursor = Cursors.Arrow;
        }

        void txtGpSite_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Process.Start with an http address hands it to the shell, which on .NET Framework
            // opens it in the default browser.
            TString strProcess = "http://www.vendor.example/";
            Process.Start(strProcess);
        }

        void txtGpSite_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            txtGpSite.Cursor = Cursors.Hand;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
