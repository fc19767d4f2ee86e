using System.Windows;
using System.Windows.Controls;

namespace TalriVo
{
    /// <summary>
    /// Quick access tool bar for PDF control functions.
    /// </summary>
    public partial class ToolbarPDFTools : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML layout and creates buttonSavepdf; handlers are
        /// attached elsewhere.
        /// </summary>
        public ToolbarPDFTools()
        {
            // Create objects
            InitializeComponent();        
        }
     }
}
