/*
 * Loads the control's markup-defined layout through InitializeComponent in its constructor; no
 * event handling, state or other behavior is defined in this code.
 */
namespace TalriVo {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using System.Windows.Interop;
    using Microsoft.Win32;
    using TalriVo.Properties;

    /// <summary>
    /// Interaction logic for GPColorModePopup.xaml
    /// </summary>
    public sealed partial class GPColorModePopup : UserControl {

        #region Constructor(s)
        public GPColorModePopup() {
            InitializeComponent();
        }

        #endregion
    }
}
