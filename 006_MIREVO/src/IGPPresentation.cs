using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;

namespace MIREVO
{
    /// <summary>
    /// The preview's user interface (TalriVo.PreviewUI in GPPresentation.dll), as the preview
    /// window drives it.
    /// </summary>
    public interface IGPPresentation
    {
        GPResult GetMainUserControl(IGPUICommunicator igpUICommunicator, out UserControl ucUIControl);
        GPResult WindowContentRenderedCallback(object sender, EventArgs e);
        GPResult AddFilterCustomControls(List<GPUIElement> uiElements);
        GPResult SetTargetPrinter(GPPrinterInfo gpDefPrinterInfo);
        GPPrinterInfo SelectedTargetPrinterInfo { get; }
        GPResult PrintPipelineStarted();
        GPResult PrintPipelineFinished();
        GPResult GetPDFProgressDialog(out IGPPDFProgressDialog igpPDFDialog);
        DocumentPaginator DocumentPagePaginator { get; set; }
        Button PrintButton { get; }
        Button PrintAll { get; }
        Button PrinterProperties { get; }
        Button SaveAsPDF { get; }
        Button ShowReport { get; }
        ComboBox HelpComboBox { get; }
    }

    /// <summary>
    /// What the user interface asks of the preview (GPPreviewCode.GPUICommunicator).
    /// </summary>
    public interface IGPUICommunicator
    {
        Dictionary<string, object> PropertyBag { get; }
        ObservableCollection<IGPCustomListBoxItem> ListOfFixedPageData { get; set; }
        List<UInt32> SelectedPages { get; }
        List<UInt32> PrintSelectedPages { get; set; }
        GPResult NotifyPagesSelectionToFilters(List<UInt32> ltSelectedPages);
        GPResult NotifyElementsSelectionToFilters(GPPageSelectedElements gpSelectedElements);
        GPResult GetGPReportSummary(ref int nPagesPrinted, ref int nPagesSaved, ref double dCostSaved, ref double dCostSpent);
        GPResult GetPrinterCost(string strPrinterUniqueName, ref string strCurrency,
                                out double dSheetCost, out double dColorInkCost, out double dBWInkCost);
        GPResult GetPrinters(out Dictionary<string, GPPrinterInfo> printersList);
    }

    /// <summary>
    /// A page of the preview's list views (GPPreviewCode.GPCustomListBoxItem); it announces its
    /// changes.
    /// </summary>
    public interface IGPCustomListBoxItem : System.ComponentModel.INotifyPropertyChanged
    {
        uint PageIndex { get; }
        PageState PageLoadState { get; set; }
        bool IsPageRemoved { get; }
        bool IsPageGrayScale { get; }
        bool IsAnimationPage { get; }
        string PageRemovedDescription { get; }
        double FixedPageWidth { get; }
        double FixedPageHeight { get; }
        double VisibleWidth { get; set; }
        double VisibleHeight { get; set; }
        double BitmapWidth { get; set; }
        double BitmapHeight { get; set; }
        ContentControl ContentControl { get; set; }
        object BindingObject { get; }
    }

    /// <summary>
    /// The progress and result dialog of Save as PDF (TalriVo.GPPDFDialog).
    /// </summary>
    public interface IGPPDFProgressDialog
    {
        Button MailPDF { get; }
        Button SavePDF { get; }
        Button CancelPDF { get; }
        GPResult ShowProgress(Window Owner);
        GPResult ShowCompleted(Window Owner);
        GPResult CloseDialog();
    }

    /// <summary>
    /// A page's picture for the list views, drawn at the size the view asks for.
    /// </summary>
    public interface IGPFixedPageBitmap
    {
        GPResult GetPageBitmap(IGPVisibleViewRender igpVisibleViewRender, out BitmapImage image);
    }
}
