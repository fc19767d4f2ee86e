namespace TalriVo
{
    public partial class CommonResourceDictionary
    {
        /// <summary>
        /// The converters are registered under their method names before the XAML's templates,
        /// which use them, are read.
        /// </summary>
        public CommonResourceDictionary()
        {
            Add("ConvertToColor", new GPValueConverter(ConvertToColor));
            Add("ConvertToToolTip", new GPValueConverter(ConvertToToolTip));
            Add("ConvertToImage", new GPValueConverter(ConvertToImage));
            Add("ConvertToColumnSpan", new GPValueConverter(ConvertToColumnSpan));
            Add("ConvertToVisibility", new GPValueConverter(ConvertToVisibility));
            Add("ConvertSelectionBoxToImage", new GPValueConverter(ConvertSelectionBoxToImage));
            Add("ConvertToFontColor", new GPValueConverter(ConvertToFontColor));
            InitializeComponent();
        }
    }
}
