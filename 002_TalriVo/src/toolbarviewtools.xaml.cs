using System.Windows;
using System.Windows.Controls;

namespace TalriVo
{
    /// <summary>
    /// Quick access tool bar for 2D control functions.
    /// </summary>
    public partial class ToolbarViewTools : UserControl
    {
        /// <summary>
        /// Starts at zero; nothing in this class reads or changes it.
        /// </summary>
        double sliderZoomValue = 0;

        /// <summary>
        /// InitializeComponent creates buttonHomeView and buttonPageView inside the wrap panel.
        /// </summary>
        public ToolbarViewTools( ) 
        {
            // Create objects
            InitializeComponent();
        }  
    }
}
