using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MIREVO;

namespace TalriVo
{
    /// <summary>
    /// The preview's toolbar: print, copies, collate, colour mode, target printer and duplex,
    /// PDF, views, zoom, report, settings and help.
    /// </summary>
    public partial class TopToolbar : UserControl
    {
        public TopToolbar()
        {
            InitializeComponent();
            // The colour radios show the chosen printer's colour mode (colour for GPColor, else
            // black and white; enabled only for a colour printer) and write the user's choice back
            // to it, before PreviewUI's handlers and the print job read it.
            ucCombocontrol.combo_Items.SelectionChanged += (sender, e) =>
            {
                GPPrinterInfo gpPrinterInfo = SelectedTargetPrinterInfo;
                if (null != gpPrinterInfo)
                {
                    ucColorMode.rbBW.IsEnabled = ucColorMode.rbColor.IsEnabled = IsColorPrinter(gpPrinterInfo);
                    (EColorModeState.eColorModeState_GPColor == gpPrinterInfo.eColorModeState ? ucColorMode.rbColor : ucColorMode.rbBW).IsChecked = true;
                }
            };
            RoutedEventHandler colorModeChecked = (sender, e) =>
            {
                GPPrinterInfo gpPrinterInfo = SelectedTargetPrinterInfo;
                if (null != gpPrinterInfo && IsColorPrinter(gpPrinterInfo))
                    gpPrinterInfo.eColorModeState = (sender == ucColorMode.rbBW) ? EColorModeState.eColorModeState_GPBlackAndWhite
                                                                                 : EColorModeState.eColorModeState_GPColor;
            };
            ucColorMode.rbBW.Checked += colorModeChecked;
            ucColorMode.rbColor.Checked += colorModeChecked;
        }

        /// <summary>
        /// A colour printer whose colour the user may choose: GPColor or GPBlackAndWhite.
        /// </summary>
        static bool IsColorPrinter(GPPrinterInfo gpPrinterInfo)
        {
            return EColorModeState.eColorModeState_GPColor == gpPrinterInfo.eColorModeState
                || EColorModeState.eColorModeState_GPBlackAndWhite == gpPrinterInfo.eColorModeState;
        }

        /// <summary>
        /// The PDF tools' save button.
        /// </summary>
        public object SavedPDFButton
        {
            get { return ucPdf.buttonSavepdf; }
        }

        /// <summary>
        /// The home view button (the view label's target): the view-all button.
        /// </summary>
        public Button buttonHomeView
        {
            get { return ViewAllButton; }
        }

        /// <summary>
        /// The printer chosen in the list; null while none is.
        /// </summary>
        public GPPrinterInfo SelectedTargetPrinterInfo
        {
            get
            {
                PrinterInfoCol printerInfoCol = ucCombocontrol.combo_Items.SelectedItem as PrinterInfoCol;
                return (null != printerInfoCol) ? printerInfoCol.PrinterInfo : null;
            }
        }

        /// <summary>
        /// The black-and-white filter's escape parameters: the colour mode the user chose.
        /// </summary>
        public object[] ColorControlState
        {
            get
            {
                return new object[] { (true == ucColorMode.rbBW.IsChecked) ? EColorModeState.eColorModeState_GPBlackAndWhite
                                                                           : EColorModeState.eColorModeState_GPColor };
            }
        }

        /// <summary>
        /// Lists the target printers (by printer name) and selects the default one, whose entry
        /// keeps the job's own settings (gpDefTargetPrinter).
        /// </summary>
        public GPResult SetTargetPrinterList(Dictionary<string, GPPrinterInfo> printersList, GPPrinterInfo gpDefTargetPrinter)
        {
            GPResult gpResult = new GPResult(string.Empty, GPResult.S_OK);
            ucCombocontrol.combo_Items.Items.Clear();
            foreach (KeyValuePair<string, GPPrinterInfo> printer in printersList)
            {
                PrinterInfoCol printerInfoCol = new PrinterInfoCol();
                printerInfoCol.PrinterName = printer.Key;
                bool bIsDefault = null != gpDefTargetPrinter && printer.Value.strPrinterUniqueName == gpDefTargetPrinter.strPrinterUniqueName;
                printerInfoCol.PrinterInfo = bIsDefault ? gpDefTargetPrinter : printer.Value;
                ucCombocontrol.combo_Items.Items.Add(printerInfoCol);
                if (bIsDefault)
                {
                    ucCombocontrol.combo_Items.SelectedItem = printerInfoCol;
                }
            }
            return gpResult;
        }
    }
}
