using System.Windows.Controls;

namespace TalriVo
{
    /// <summary>
    /// The toolbar's zoom slider (GPSlider drives it by its name, sliderZoom).
    /// </summary>
    public partial class ZoomControl : UserControl
    {
        public ZoomControl()
        {
            InitializeComponent();
        }
    }
}
