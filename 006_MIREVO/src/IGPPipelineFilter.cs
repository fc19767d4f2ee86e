using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Threading;

namespace MIREVO
{
    #region ENUMS                                                     ---ENUM
    /// <summary>
    /// Kind of XPS part carried by IGPXPSData.
    /// </summary>
    public enum GPXPSPartType
    {
        eFDS,
        eFD,
        eFP
    }

    /// <summary>
    /// Where the presentation places a filter's UI element.
    /// </summary>
    public enum EUIElementsLocation
    {
        eToolBar,
        eHomeViewContextMenu,
        eSelectionContextMenu,
        eHomeViewAction,
        ePageViewContextMenu
    }

    /// <summary>
    /// Why the filters' page UI is updated: the user's page selection, or pages changed in the
    /// preview document.
    /// </summary>
    public enum EGPUpdateLocation
    {
        EGP_UPDATE_SELECTED_PAGES,
        EGP_UPDATE_PRINT_PREVIEW
    }

    /// <summary>
    /// Colour mode of a printer and of the preview's colour control.
    /// </summary>
    public enum EColorModeState
    {
        eColorModeState_None,
        eColorModeState_ReadOnly,
        eColorModeState_GPBlackAndWhite,
        eColorModeState_GPColor,
        eColorModeState_BlackAndWhite
    }

    /// <summary>
    /// Escape ids that the page filters send each other through IGPEscape.
    /// </summary>
    public enum EGPEscape
    {
        EGPEscape_GPFilteredList = 1,
        EGPEscape_SetSelection = 2,
        EGPEscape_RestorePageThumbnailImage = 3,
        EGPEscape_ResetTextActionableControl = 4,
        EGPEscape_RemoveFilterIncludeRequest = 5
    }
    #endregion

    #region INTERFACES                                                ---INTERFACE
    /// <summary>
    /// A filter of the preview pipeline: source -> filters -> sink, joined by queues.
    /// </summary>
    public interface IGPPipelineFilter
    {
        GPResult InititalizeFilter(IGPPipelineCommunicator igpPipelineCommunicator);
        GPResult PopulateUIElements(out List<GPUIElement> uiElementsList);
        GPResult ShutdownFilter();
        GPResult StartOperation();
        GPResult UpdatePagesUI(List<uint> selectedPagesList, EGPUpdateLocation eLocation);
        GPResult UpdateElementsUI(GPPageSelectedElements gpSelectedElements);
    }

    public interface IGPEscape
    {
        GPResult Escape(int nEscapeID, object[] objParameters);
    }

    public interface IGPPipelineCommunicator
    {
        Dictionary<string, object> PropertyBag { get; }
        IGPXPSDocument XPSDocument { get; }
        Dispatcher UIDispatcher { get; }
        bool EnablePagesUINotifyEvents { get; set; }
        bool EnableElementsUINotifyEvents { get; set; }
        GPResult RequestReader(out IGPQueueReader igpQueueReader);
        GPResult RequestWriter(out IGPQueueWriter igpQueueWriter);
        GPResult GetEscape(string strFilterFullName, out IGPEscape igpEscape);
        GPResult GetSelectedPages(out List<uint> selectedPagesList);
        IGPFixedDocumentSequence GetNewIGPFixedDocumentSequence();
        IGPFixedDocument GetNewIGPFixedDocument();
        IGPFixedPage GetNewIGPFixedPage();
    }

    public interface IGPQueueReader
    {
        GPResult GetParts(out IGPXPSData igpXPSData);
    }

    public interface IGPQueueWriter
    {
        GPResult SendFDS(IGPFixedDocumentSequence igpFDS);
        GPResult SendFD(IGPFixedDocument igpFD);
        GPResult SendFP(IGPFixedPage igpFP);
    }

    public interface IGPFixedDocumentSequence : IGPXPSCommon
    {
    }

    public interface IGPFixedDocument : IGPXPSCommon
    {
    }

    public interface IGPFixedPage : IGPXPSCommon, System.IDisposable
    {
        string PageRemovedDescription { get; set; }
        bool IsPageRemoved { get; }
        bool IsPageGrayScale { get; }
        bool IsPhysicalPage { get; set; }
        bool IsTextRemoved { get; }
        bool IsImagesRemoved { get; }
        bool IsGraphicsRemoved { get; }
        double Width { get; }
        double Height { get; }
        GPResult Refresh();
        GPResult CopyFrom(IGPFixedPage igpFixedPage);
        GPResult Freeze();
        GPResult GetFixedPage(out FixedPage fixedPage);
        GPResult GetFixedPageXAML(out string strFixedPageXAML);
        GPResult SetFixedPageXAML(string strFixedPageXAML);
    }

    /// <summary>
    /// Gives the element tree of a page, for the selection tracker of the presentation.
    /// </summary>
    public interface IGPGetElementTree
    {
        GPResult GetElementsTree(uint unPageIndex, int nCntBlock, int nCntSegment,
                                 out GPFPElementNodes gpElementTreeForTracker,
                                 out GPFPElementNodes gpElementTreeForClickedPath,
                                 out Point ptFPWidthHeight);
    }
    #endregion

    #region CLASSES                                                   ---CLASS
    /// <summary>
    /// A UI element that a filter hands to the presentation, and where it goes.
    /// </summary>
    public class GPUIElement
    {
        public EUIElementsLocation eUILocation;
        public int nPositionIndex;
        public string strDropDownWindowName;
        public int nSignature;
        public UIElement uiElement;
    }

    /// <summary>
    /// Node of the tree of selected element indexes of a page.
    /// </summary>
    public class GPElementIndex
    {
        public int Value { get; set; }
        public GPElementIndex Parent { get; set; }
        public List<GPElementIndex> Children { get; } = new List<GPElementIndex>();
    }

    /// <summary>
    /// The elements selected on one page (1-based page number).
    /// </summary>
    public class GPPageSelectedElements
    {
        public GPPageSelectedElements(uint unPageIndex, GPElementIndex gpElementIndex)
        {
            PageIndex = unPageIndex;
            GPElementIndex = gpElementIndex;
        }
        public uint PageIndex { get; private set; }
        public GPElementIndex GPElementIndex { get; private set; }
    }

    public class ElementNodeClass
    {
        public string strAddress;
        public StructPathFigureRect structPathFigureRect;
    }

    /// <summary>
    /// Node of a page's element tree; its children are added by value.
    /// </summary>
    public class GPFPElementNodes
    {
        public ElementNodeClass Value { get; set; }
        public GPFPElementNodeList Children { get; } = new GPFPElementNodeList();
    }

    public class GPFPElementNodeList : List<GPFPElementNodes>
    {
        public void Add(ElementNodeClass value)
        {
            Add(new GPFPElementNodes { Value = value });
        }
    }
    #endregion

    #region Printing
    /// <summary>
    /// The filter that sends the finished pages to the target printer (GPDefaultPrintFilter,
    /// or the one TalriVo.cfg names).
    /// </summary>
    public interface IGPPrintFilter
    {
        GPResult StartPrinting(IGPPrintCommunicator igpPrintCommunicator);
        int TotalColorPageCount { get; }
        int TotalBWPageCount { get; }
    }

    /// <summary>
    /// What the print filter asks of the preview: its queues, new parts, the property bag and
    /// the target printer's queue.
    /// </summary>
    public interface IGPPrintCommunicator
    {
        IGPFixedDocumentSequence GetNewIGPFixedDocumentSequence();
        IGPFixedDocument GetNewIGPFixedDocument();
        IGPFixedPage GetNewIGPFixedPage();
        IGPFixedPage GetNewIGPFixedPage(double dWidth, double dHeight);
        Dictionary<string, object> PropertyBag { get; }
        GPResult RequestReader(out IGPQueueReader iPrintReader);
        GPResult RequestWriter(out IGPQueueWriter iPrintWriter);
        System.Printing.PrintQueue TargetPrintQueue { get; }
    }
    #endregion
}
