using System.Windows;
using System.Windows.Controls;

namespace TalriVo
{
    /// <summary>
    /// Interaction logic for GPColorMode.xaml
    /// </summary>
    public sealed partial class GPColorMode : UserControl
    {
        /// <summary>
        /// The two radio buttons share a parent panel, so WPF groups them and only one can be
        /// checked.
        /// </summary>
        public GPColorMode()
        {
            InitializeComponent();
        }
    }
}
