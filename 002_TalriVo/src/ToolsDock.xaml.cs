/*
 * Holds tool panels in dockWindowPanel as a column of Expanders, each grouping buttons under a
 * header. AddControls adds an Expander as given. A Button goes into the WrapPanel of each Expander
 * whose tagged GPUIElement has the same nSignature and strDropDownWindowName; when none matches, a
 * new Expander headed by that name is created for it. The GPUIElement kept in each Expander's Tag
 * is what later calls match against, and MakeControlsActive enables every Expander.
 */
using System;
using System.Windows.Controls;

namespace TalriVo
{
    /// <summary>
    /// Interaction logic for ToolsDock.xaml
    /// </summary>
    public partial class ToolsDock : UserControl
    {
        public bool IsPinned { get; set; }
        /// <summary>
        /// Width basis for new Expanders, which get LastWidth - 50, so 140 with the default 190.
        /// </summary>
        public double LastWidth { get; set; }

        public ToolsDock()
        {
            InitializeComponent();
            this.IsPinned = false;
            this.LastWidth = 190;
        }

        /// <summary>
        /// Returns S_OK whether or not anything was added, because an element that is neither an
        /// Expander nor a Button is ignored. Any exception, such as a missing SimpleButton
        /// resource, is caught and returned as E_EXCEPTION.
        /// </summary>
        public MIREVO.GPResult AddControls(MIREVO.GPUIElement GPElement)
        {
            MIREVO.GPResult objResult = new MIREVO.GPResult();
            bool bExist = false;
            try
            {
                objResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                System.Windows.Controls.Expander objExpand = null;

                // A whole Expander is added expanded, with its own GPUIElement in Tag so later
                // buttons can match it.
                if (GPElement.uiElement is System.Windows.Controls.Expander)
                {
                    ((System.Windows.Controls.Expander)GPElement.uiElement).IsExpanded = true;

                    ((System.Windows.Controls.Expander)GPElement.uiElement).Tag = GPElement;
                    this.dockWindowPanel.Children.Add(GPElement.uiElement);
                }
                else if (GPElement.uiElement is System.Windows.Controls.Button)
                {
                    // Expects every child of dockWindowPanel to be an Expander with a GPUIElement
                    // Tag and a WrapPanel as Content; any other child makes a cast throw, caught
                    // below.
                    foreach (System.Windows.Controls.Expander expd in this.dockWindowPanel.Children)
                    {
                        MIREVO.GPUIElement objGPElement = (MIREVO.GPUIElement)expd.Tag;
                        if (objGPElement.nSignature == GPElement.nSignature)
                        {
                            if (objGPElement.strDropDownWindowName.Equals(GPElement.strDropDownWindowName))
                            {
                                System.Windows.Controls.WrapPanel objWrapPnl = (System.Windows.Controls.WrapPanel)expd.Content;
                                System.Windows.Controls.Button objButton = (System.Windows.Controls.Button)GPElement.uiElement;
                                // Buttons get the same style, margins and 35 x 40 size whether
                                // they join an existing group or start a new one.
                                objButton.Style = this.FindResource("SimpleButton") as System.Windows.Style;
                                objButton.Margin = new System.Windows.Thickness(10, 2, 10, 2);
                                objButton.Height = 40;
                                objButton.Width = 35;                                
                                objWrapPnl.Children.Add(objButton);
                                bExist = true;
                            }
                        }
                    }//end of foreach

                    // No match: the button starts a new expanded Expander headed by
                    // strDropDownWindowName in white text and tagged with this GPUIElement, so
                    // later buttons with the same signature and name join it.
                    if (!bExist)
                    {
                        System.Windows.Controls.WrapPanel objWrapPnl = new System.Windows.Controls.WrapPanel();
                        System.Windows.Controls.Button objButton = (System.Windows.Controls.Button)GPElement.uiElement;
                        objButton.Style = this.FindResource("SimpleButton") as System.Windows.Style;
                        objButton.Margin = new System.Windows.Thickness(10, 2, 10, 2);
                        objButton.Height = 40;
                        objButton.Width = 35; 
                        objWrapPnl.Children.Add(objButton);

                        objExpand = new System.Windows.Controls.Expander();
                        objExpand.Width = LastWidth -50;
                        objExpand.IsExpanded = true;
                        objExpand.Margin = new System.Windows.Thickness(10, 5, 10, 5);

                        System.Windows.Controls.TextBlock objTextBlock = new System.Windows.Controls.TextBlock();
                        objTextBlock.Text = GPElement.strDropDownWindowName;
                        objTextBlock.Foreground = System.Windows.Media.Brushes.White;
                        objExpand.Header = objTextBlock;
                        objExpand.Tag = GPElement;
                        objExpand.Content = objWrapPnl;
                        this.dockWindowPanel.Children.Add(objExpand);
                    }
                }
                
                
                objResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (Exception ex)
            {
                objResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                objResult.ErrorMessage = "ToolsDock_AddControls(...) :- " + ex.Message;
            }
            return objResult;
        }

        /// <summary>
        /// Enables every Expander in the panel; like AddControls, it requires every child to be an
        /// Expander, and a cast failure is caught.
        /// </summary>
        public void MakeControlsActive()
        {
            MIREVO.GPResult objResult = new MIREVO.GPResult();
            try
            {
                objResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                foreach (System.Windows.Controls.Expander expd in this.dockWindowPanel.Children)
                {
                    expd.IsEnabled = true;
                }

                objResult.ErrorCode = MIREVO.GPResult.S_OK;

            }
            catch (Exception ex)
            {
                objResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                objResult.ErrorMessage = "ToolsDock_MakeControlsActive(...) :- " + ex.Message;
            }
        }
    }
}
