using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using MIREVO;

namespace GPPreviewCode
{
    /// <summary>
    /// One page of the previewed job as the page lists show it: its state flags and size, the
    /// sizes the views give it, and its picture, drawn from the document when a view asks for it.
    /// The processing placeholder at the end of the list is an animation page with no binding
    /// object.
    /// </summary>
    class GPCustomListBoxItem : IGPCustomListBoxItem, IGPFixedPageBitmap
    {
        private GPXPSDocumentData _gpXPSDocumentData;
        private uint _unPageIndex;
        private bool _bIsPageRemoved;
        private string _strPageRemovedDescription = string.Empty;
        private bool _bIsPageGrayScale;
        private bool _bIsAnimationPage;
        private double _dFixedPageWidth;
        private double _dFixedPageHeight;
        private double _dVisibleWidth;
        private double _dVisibleHeight;
        private double _dBitmapWidth;
        private double _dBitmapHeight;
        private PageState _ePageLoadState = PageState.eNone;

        public event PropertyChangedEventHandler PropertyChanged;

        public GPResult Init(GPXPSDocumentData gpXPSDocumentData, bool bIsPageRemoved, string strPageRemovedDescription,
                             bool bIsPageGrayScale, bool bIsTextRemoved, bool bIsImagesRemoved, bool bIsGraphicsRemoved,
                             double dWidth, double dHeight, uint unPageIndex, bool bIsAnimationPage)
        {
            _gpXPSDocumentData = gpXPSDocumentData;
            _bIsAnimationPage = bIsAnimationPage;
            ContentControl = new ContentControl();
            return UpdateItem(bIsPageRemoved, strPageRemovedDescription, bIsPageGrayScale, bIsTextRemoved,
                              bIsImagesRemoved, bIsGraphicsRemoved, dWidth, dHeight, unPageIndex);
        }

        /// <summary>
        /// Takes the page's new state: a changed removed or grey state is announced by name (the
        /// window's page counts follow it), then the views redraw the picture (PropertyChanged
        /// with no name). A page leaves the removed count of its old colour and joins that of its
        /// new one.
        /// </summary>
        public GPResult UpdateItem(bool bIsPageRemoved, string strPageRemovedDescription, bool bIsPageGrayScale,
                                   bool bIsTextRemoved, bool bIsImagesRemoved, bool bIsGraphicsRemoved,
                                   double dWidth, double dHeight, uint unPageIndex)
        {
            bool bRemovedChanged = _bIsPageRemoved != bIsPageRemoved;
            if (bRemovedChanged && !bIsPageRemoved)
            {
                _bIsPageRemoved = false;
                OnPropertyChanged("IsPageRemoved");
            }
            if (_bIsPageGrayScale != bIsPageGrayScale)
            {
                _bIsPageGrayScale = bIsPageGrayScale;
                OnPropertyChanged("IsPageGrayScale");
            }
            if (bRemovedChanged && bIsPageRemoved)
            {
                _bIsPageRemoved = true;
                OnPropertyChanged("IsPageRemoved");
            }
            _strPageRemovedDescription = strPageRemovedDescription;
            _dFixedPageWidth = dWidth;
            _dFixedPageHeight = dHeight;
            _unPageIndex = unPageIndex;
            OnPropertyChanged(string.Empty);
            return new GPResult(string.Empty, GPResult.S_OK);
        }

        private void OnPropertyChanged(string strPropertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }

        public uint PageIndex { get { return _unPageIndex; } }
        public bool IsPageRemoved { get { return _bIsPageRemoved; } }
        public bool IsPageGrayScale { get { return _bIsPageGrayScale; } }
        public bool IsAnimationPage { get { return _bIsAnimationPage; } }
        public string PageRemovedDescription { get { return _strPageRemovedDescription; } }
        public double FixedPageWidth { get { return _dFixedPageWidth; } }
        public double FixedPageHeight { get { return _dFixedPageHeight; } }
        public ContentControl ContentControl { get; set; }

        public object BindingObject
        {
            get { return _bIsAnimationPage ? null : this; }
        }

        public PageState PageLoadState
        {
            get { return _ePageLoadState; }
            set { _ePageLoadState = value; OnPropertyChanged(string.Empty); }
        }

        public double VisibleWidth
        {
            get { return _dVisibleWidth; }
            set { _dVisibleWidth = value; OnPropertyChanged("VisibleWidth"); }
        }

        public double VisibleHeight
        {
            get { return _dVisibleHeight; }
            set { _dVisibleHeight = value; OnPropertyChanged("VisibleHeight"); }
        }

        public double BitmapWidth
        {
            get { return _dBitmapWidth; }
            set { _dBitmapWidth = value; OnPropertyChanged("BitmapWidth"); }
        }

        public double BitmapHeight
        {
            get { return _dBitmapHeight; }
            set { _dBitmapHeight = value; OnPropertyChanged("BitmapHeight"); }
        }

        /// <summary>
        /// The page drawn at the size the view shows it (BitmapHeight against the page's height,
        /// 96 DPI at the page's own size); null for the placeholder and for pages out of view.
        /// </summary>
        public GPResult GetPageBitmap(IGPVisibleViewRender igpVisibleViewRender, out BitmapImage image)
        {
            GPResult gpResult = new GPResult(string.Empty, GPResult.S_FALSE);
            image = null;
            try
            {
                bool bIsVisible = false;
                if (_bIsAnimationPage || (null == igpVisibleViewRender) ||
                    GPResult.FAILED(gpResult = igpVisibleViewRender.IsPageVisible((int)_unPageIndex, out bIsVisible)) || !bIsVisible)
                {
                    return gpResult;
                }
                int nDPI = Math.Max(1, (int)(96 * _dBitmapHeight / _dFixedPageHeight));
                string strFPImage;
                uint unDocNo;
                if (!GPResult.FAILED(gpResult = _gpXPSDocumentData.ConvertIGPFP2Bitmap(_unPageIndex, nDPI, nDPI, out strFPImage, out unDocNo)))
                {
                    image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    image.UriSource = new Uri(strFPImage);
                    image.EndInit();
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetPageBitmap(...) :- " + ex.ToString();
            }
            return gpResult;
        }
    }
}
