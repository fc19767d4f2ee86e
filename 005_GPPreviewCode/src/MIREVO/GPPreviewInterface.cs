/*
 * Declares the types shared across the preview code. It holds numeric enums for dialog messages
 * and child controls, and a message struct. Its interfaces expose the XPS document, filter list,
 * UI Dispatcher, property bag and queue reader/writer, and let pages be read, rendered, edited and
 * committed. It also declares a callback delegate and an add-on window placement enum. All of it
 * is declarations, so behavior comes only from the implementing types.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Xps.Packaging;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Xps;

namespace MIREVO
{
    #region [========================== ENUMS ==========================]

    public enum DialogChangeProperties
    {
        None = 0,
        /// <summary>
        /// Each CDM_ member is CDM_FIRST plus a small offset, so the values run consecutively.
        /// CDM_FIRST and CDM_GETSPEC are both 1124, CDM_GETFILEPATH is 1125, and so on up to
        /// CDM_SETDEFEXT at 1130; changing CDM_FIRST shifts every one of them.
        /// </summary>
        CDM_FIRST = 1024 + 100,
        CDM_GETSPEC = CDM_FIRST + 0x0000,
        CDM_GETFILEPATH = CDM_FIRST + 0x0001,
        CDM_GETFOLDERPATH = CDM_FIRST + 0x0002,
        CDM_GETFOLDERIDLIST = CDM_FIRST + 0x0003,
        CDM_SETCONTROLTEXT = CDM_FIRST + 0x0004,
        CDM_HIDECONTROL = CDM_FIRST + 0x0005,
        CDM_SETDEFEXT = CDM_FIRST + 0x0006,
    }

    /// <summary>
    /// Every member has an explicit value, so reordering members leaves their numbers unchanged,
    /// while editing a value changes what number the name stands for.
    /// </summary>
    public enum ControlsId
    {
        None = 0,
        ButtonOk = 0x1,
        ButtonCancel = 0x2,
        ButtonHelp = 0x040e,
        GroupFolder = 0x0440,
        LabelFileType = 0x441,
        LabelFileName = 0x442,
        LabelLookIn = 0x443,
        DefaultView = 0x461,
        LeftToolBar = 0x4a0,
        ComboFileName = 0x47c,
        ComboFileType = 0x470,   //Combo of extensions
        ComboFolder = 0x471,
        CheckBoxReadOnly = 0x0410
    }

	#endregion

    #region [============================ STUCTS ================================]
    /// <summary>
    /// MSG structure
    /// </summary>
    public struct MSG
    {
        /// <summary>
        /// The fields are private and have no accessors, so the struct carries data only through
        /// its memory layout. A C# struct defaults to sequential layout, which keeps this field
        /// order when instances are marshalled.
        /// </summary>
        private IntPtr hwnd;
        private int message;
        private IntPtr wParam;
        private IntPtr lParam;
        private int time;
        private int pt_x;
        private int pt_y;
    }

    #endregion

    #region [========================== INTERFACES ==========================]
    public interface IGPController
    {
        IGPXPSDocumentData XPSDocument { get; }
        List< GPFilterData > FiltersList { get; }
        /// <summary>
        /// WPF objects owned by the UI thread may only be touched on this Dispatcher's thread, so
        /// work on them has to go through it.
        /// </summary>
        Dispatcher UIDispatcher { get; }
        Dictionary<string, Object> PropertyBag { get; }
    }

    public interface IUIControlExtension
    {
        XpsDocument CurrentXpsDocument { get; set; }
    }

    public interface IGPControllerExt
    {
        IGPUICommunicator IGPUICommunicator { get; }
    }

    public interface IGPCustomQ
    {
        IGPQueueReader QueueReader { get; }
        IGPQueueWriter QueueWriter { get; }
    }
 
    internal interface IGPPrintQueueRWExt
    {
        int TotalColorPageCount { get; }
        int TotalBWPageCount { get; }
    }

    /// <summary>
    /// Most page operations come in two overloads. One takes a document number plus a page number
    /// within that document; the other takes a single page index. The index forms of GetPage and
    /// ConvertIGPFP2Bitmap also return the owning document number through unDocNo.
    /// </summary>
    public interface IGPXPSDocumentData
    {
        GPXPSPrintDocument XPSDocument { get; }
        uint TotalNumberOfPages { get; }

        GPResult GetPage(uint unDocNo,
                         uint unPageNo,
                         out IGPFixedPage igpFP);

        GPResult GetPage(uint unPageIndex,
                         out IGPFixedPage igpFP,
                         out uint unDocNo);

        /// <summary>
        /// Renders a page at separate horizontal and vertical DPI values and returns the result as
        /// a string rather than as an image object.
        /// </summary>
        GPResult ConvertIGPFP2Bitmap(uint unDocNo,
                                     uint unPageNo,
                                     int nXDPI,
                                     int nYDPI,
                                     out string strFPImage);

        GPResult ConvertIGPFP2Bitmap(uint unPageIndex,
                                     int nXDPI,
                                     int nYDPI,
                                     out string strFPImage,
                                     out uint unDocNo);

        GPResult UpdatePage(uint unDocNo,
                            uint unPageNo,
                            IGPFixedPage igpFP,
                            IGPPipelineCommunicator igpPipelineCommunicator);

        GPResult UpdatePage(uint unPageIndex,
                            IGPFixedPage igpFP,
                            IGPPipelineCommunicator igpPipelineCommunicator);

        GPResult DeletePage(uint unDocNo,
                            uint unPageNo);

        GPResult DeletePage(uint unPageIndex);

        GPResult InsertPage(uint unDocNo,
                            uint unPageNo,
                            IGPFixedPage igpFP);

        GPResult InsertPage(uint unPageIndex,
                            IGPFixedPage igpFP);

        GPResult CommitChanges(IGPPipelineCommunicator igpPipelineCommunicator);

        GPResult Create();
        GPResult Add(IGPFixedDocumentSequence igpFDS);
        GPResult Add(IGPFixedDocument igpFD);
        GPResult Add(IGPFixedPage igpFP);
        GPResult Commit();
        GPResult RaiseCommitFailure();
        /// <summary>
        /// Whether the commit succeeded comes back through bIsCommitSuccess, separately from the
        /// GPResult of the wait itself.
        /// </summary>
        GPResult WaitForCommit(out bool bIsCommitSuccess);
    }

    internal interface IGPQueueRWExt
    {
        GPResult QueueAbort();
        GPResult QueueCompleted();
    }

    #endregion

    #region [======================== DELEGATES =====================]

    /// <summary>
    /// When an instance is handed to native code, it must stay referenced for as long as native
    /// code may call it, or the garbage collector can reclaim it.
    /// </summary>
    public delegate bool EnumWindowsCallBack(IntPtr hWnd, Int32 lParam);

    #endregion

    #region [================== ADDON DEFINTIONS ====================]
    /// <summary>
    /// BottomRight is 0, so it is also the value of an uninitialized field of this type.
    /// </summary>
    public enum AddonWindowLocation
    {
        BottomRight = 0x00,
        Right = 0x01,
        Bottom = 0x02,
    }

    #endregion

    #region [======================== INTERFACES ========================]
    public interface IGPPipelineCommunicatorExt
    {
        GPResult ProcessStartOperation(IGPPipelineFilter igpFilter);
        IGPXPSDocumentData XPSDocumentData { get; }
    }

    #endregion

}   //namespace MIREVO
