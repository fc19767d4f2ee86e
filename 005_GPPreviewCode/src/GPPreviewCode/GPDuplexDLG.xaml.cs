/*
 * Asks the user to confirm a duplex job for a named printer and records the chosen binding edge
 * and the state of the "don't show" checkbox. The constructors set the text, the selected edge
 * radio button, the checkbox and the button captions from their arguments or from the field
 * defaults. The OK handler copies the controls back into the fields, sets IsOK and closes the
 * window, and the caller reads IsOK, DuplexEdge and DontShowCheckBoxState afterward.
 */
using System.Windows;

namespace GPPreviewCode
{
    public partial class GPDuplexDLG : Window
    {
        private string _strPrinterName = string.Empty;

        private bool _bDontShowCheckBoxState = false;
        /// <summary>
        /// chkShowBox is set only in the constructors, so changing this property after construction
        /// does not update the checkbox; its value is overwritten by the OK handler.
        /// </summary>
        public bool DontShowCheckBoxState
        {
            get
            {
                return _bDontShowCheckBoxState;
            }

            set
            {
                _bDontShowCheckBoxState = value;
            }
        }

        /// <summary>
        /// Long edge is the default, so the one-argument constructor always preselects btnLongEdge.
        /// </summary>
        private MIREVO.EDuplexMode _eDuplexEdge = MIREVO.EDuplexMode.eDuplexMode_LongEdge;

        /// <summary>
        /// In this code IsOK becomes true only in the OK handler; closing the window any other way
        /// leaves it false.
        /// </summary>
        bool _bIsOK = false;

        /// <summary>
        /// This constructor relies on the field defaults, so long edge is selected and the checkbox
        /// starts unchecked.
        /// </summary>
        public GPDuplexDLG(string strPrinterName)
        {
            InitializeComponent();
            _strPrinterName = strPrinterName;
            btnOK.Click += new RoutedEventHandler(OnbtnOK_Click);
            tbCheckBoxContent.Text = string.Format
                        (System.Globalization.CultureInfo.InvariantCulture,
                        Properties.GPStringResource.IDS_GPMESSAGEBOX_CHECKBOX_INCOMPLETE_TEXT,
                        _strPrinterName);

            if (MIREVO.EDuplexMode.eDuplexMode_ShortEdge == _eDuplexEdge)
                btnShortEdge.IsChecked = true;
            else
                btnLongEdge.IsChecked = true;

            if (_bDontShowCheckBoxState)
                chkShowBox.IsChecked = true;
            else
                chkShowBox.IsChecked = false;

            btnOK.Content = Properties.GPStringResource.IDS_GPMESSAGEBOX_BUTTON_YES_CONTENT;
            btnCancel.Content = Properties.GPStringResource.IDS_GPMESSAGEBOX_BUTTON_NO_CONTENT;

        }

        /// <summary>
        /// The fields are assigned before the controls are set, so the passed edge and checkbox
        /// state decide the initial selection.
        /// </summary>
        public GPDuplexDLG(string strPrinterName, bool bDontShowCheckBoxState, MIREVO.EDuplexMode eDuplexEdge)
        {
            InitializeComponent();
            _strPrinterName = strPrinterName;
            _bDontShowCheckBoxState = bDontShowCheckBoxState;
            _eDuplexEdge = eDuplexEdge;
            btnOK.Click += new RoutedEventHandler(OnbtnOK_Click);
            tbCheckBoxContent.Text = string.Format
                        (System.Globalization.CultureInfo.InvariantCulture,
                        Properties.GPStringResource.IDS_GPMESSAGEBOX_CHECKBOX_INCOMPLETE_TEXT,
                        _strPrinterName);

            if (MIREVO.EDuplexMode.eDuplexMode_ShortEdge == _eDuplexEdge)
                btnShortEdge.IsChecked = true;
            else
                btnLongEdge.IsChecked = true;

            if (_bDontShowCheckBoxState)
                chkShowBox.IsChecked = true;
            else
                chkShowBox.IsChecked = false;

            btnOK.Content = Properties.GPStringResource.IDS_GPMESSAGEBOX_BUTTON_YES_CONTENT;
            btnCancel.Content = Properties.GPStringResource.IDS_GPMESSAGEBOX_BUTTON_NO_CONTENT;

        }
        public bool IsOK
        {
            get { return _bIsOK; }
        }

        public MIREVO.EDuplexMode DuplexEdge
        {
            get { return _eDuplexEdge; }
        }

        private void OnbtnOK_Click(object sender, RoutedEventArgs e)
        {
            _bIsOK = true;
            // A null IsChecked leaves the earlier checkbox state as it was.
            if (chkShowBox.IsChecked.HasValue)
            {
                _bDontShowCheckBoxState = chkShowBox.IsChecked.Value;
            }

            // Only the short-edge button is read: unchecked means long edge. If IsChecked is null
            // (indeterminate), the edge also falls back to long edge.
            if (btnShortEdge.IsChecked.HasValue)
            {
                if (btnShortEdge.IsChecked.Value)
                    _eDuplexEdge = MIREVO.EDuplexMode.eDuplexMode_ShortEdge;
                else
                    _eDuplexEdge = MIREVO.EDuplexMode.eDuplexMode_LongEdge;
            }
            else
            {
                _eDuplexEdge = MIREVO.EDuplexMode.eDuplexMode_LongEdge;

            }
        
            // The fields are updated before Close, so they are ready for the caller as soon as the
            // dialog returns.
            this.Close();
        }
    
    
    }
}
