using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using GPPreviewCode;
using SolviTec;

namespace GartaTec.GPData
{
    /// <summary>
    /// When the welcome screen is shown; stored as a DWORD.
    /// </summary>
    public enum EDisplayWelcomeScreenOption
    {
        Never,
        OnFirstLogIn,
        Always
    }

    /// <summary>
    /// When the product printer is made the default printer.
    /// </summary>
    public enum EGPDefaultOption
    {
        NotDefaultForFirstTime,
        OnStartUp,
        Always
    }

    public enum ConfigDialog
    {
        GeneralSettings,
        PrinterManagement
    }

    /// <summary>
    /// The General view's settings, each with the flag that says it was changed.
    /// </summary>
    public class GPSETTINGSDATA : ICloneable
    {
        public EGPDefaultOption SetZalviDorDefaultOption;
        public bool GPasDefaultDirtyFlag;
        public EDisplayWelcomeScreenOption DisplayWCScreenOption;
        public bool DisplayWelcomeScreenDirtyFlag;
        public EPreviewColorState DefaultBlackWhiteJob;
        public bool DefaultBWPrintingDirtyFlag;
        public bool HardwareAcceleration;
        public bool HardwareAccelerationDirtyFlag;
        public bool WaitOnPrintJob;
        public bool WaitOnPrintJobDirtyFlag;
        public bool OptionalSaving;
        public bool OptionalSavingDirtyFlag;

        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>
    /// Versions shown in the About view.
    /// </summary>
    public class ABOUTDATA
    {
        public string DriverVersion;
        public string PreviewVersion;
        public string XPSDRVVersion;
    }

    /// <summary>
    /// The printer list and the default target printer.
    /// </summary>
    public class PRINTERDATA : ICloneable
    {
        public List<PrinterInfoExt> PrinterInfoList = new List<PrinterInfoExt>();
        public string strDefaultPUN = string.Empty;
        public bool DefaultPrnDirtyFlag;
        /// <summary>
        /// Costs given to a newly added printer (the old printers tab edits them).
        /// </summary>
        public DEFAULTFORNEWPRINTER DefaultForNewPrinter = new DEFAULTFORNEWPRINTER();

        public object Clone()
        {
            PRINTERDATA printerData = (PRINTERDATA)MemberwiseClone();
            printerData.PrinterInfoList = PrinterInfoList.ConvertAll(printerInfo => (PrinterInfoExt)printerInfo.Clone());
            return printerData;
        }
    }

    public class DEFAULTFORNEWPRINTER
    {
        public double SheetCost { get; set; }
        public double ColorInkCost { get; set; }
        public double BWInkCost { get; set; }
        public bool SheetCostDirtyFlag;
        public bool ColorInkCostDirtyFlag;
        public bool BWInkCostDirtyFlag;
    }

    /// <summary>
    /// A printer row of the General view's grid. The grid makes its columns from the public
    /// properties in this order: name, colour, duplex, unique printer name.
    /// </summary>
    public class PrinterInfoExt : PrinterInfo, ICloneable
    {
        public const byte USE_COLORINFO = 0x01;
        public const byte USE_DUPLEXINFO = 0x02;

        public bool bDirtyFlag;
        public string strPrinterName = string.Empty;

        public string FormattedPrinterName
        {
            get
            {
                string strName = strPrinterName;
                ConfigApp.FormatPrinterName(ref strName);
                return strName;
            }
        }

        public bool ColorCapable
        {
            get { return bColorCapability; }
            set { bColorCapability = value; }
        }

        public bool DuplexCapable
        {
            get { return bDuplexCapability; }
            set { bDuplexCapability = value; }
        }

        public string PrinterName
        {
            get { return strPrinterName; }
        }

        /// <summary>
        /// Not a grid column (the old printers tab reads it).
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool FilePrinter
        {
            get { return bFilePrinter; }
        }

        /// <summary>
        /// Marks the colour capability as the user's override.
        /// </summary>
        public void SetColorMaskBit(bool bSet)
        {
            byMask = bSet ? (byte)(byMask | USE_COLORINFO) : (byte)(byMask & ~USE_COLORINFO);
        }

        public void SetDuplexMaskBit(bool bSet)
        {
            byMask = bSet ? (byte)(byMask | USE_DUPLEXINFO) : (byte)(byMask & ~USE_DUPLEXINFO);
        }

        /// <summary>
        /// Every field is a value or a string, so a member-wise copy is a separate entry.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    public enum EPrinterNotifyType
    {
        eAdd,
        eDelete,
        eRename,
        eUpdate
    }

    /// <summary>
    /// A printer change sent by the printer service in WM_COPYDATA.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct INTEROP_PRINTERINFO
    {
        public EPrinterNotifyType NotificationType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 5)]
        public string strPUN;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 221)]
        public string strPrinterName;
    }

    public interface IConfigDataRW
    {
    }
}
