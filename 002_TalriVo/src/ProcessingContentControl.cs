using System.Windows;
using System.Windows.Controls;

namespace TalriVo
{
    /// <summary>
    /// A ContentControl carrying a bool flag, IsContentProcessing (false by default), for its
    /// template to show a busy state.
    /// </summary>
    public class ProcessingContentControl : ContentControl
    {
        //DependencyProperty is the XAML-ready value that has a fallback value when undefined, 
        //can be styled with triggers, supports animation and inheritance through the visual tree (amongst many other so-called freebies).
        public static readonly DependencyProperty IsContentProcessingProperty =
           DependencyProperty.Register("IsContentProcessing", typeof(bool), typeof(ProcessingContentControl), new UIPropertyMetadata(false));


        //We can access the dependency property through a convenient .NET property that wraps the Get/SetValue calls:
        public bool IsContentProcessing
        {
            get { return (bool)this.GetValue(IsContentProcessingProperty); }
            set { this.SetValue(IsContentProcessingProperty, value); }
        }

        static ProcessingContentControl()
        {
            // Points the default style key at this type, so the control looks up its own theme
            // style instead of ContentControl's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ProcessingContentControl), new FrameworkPropertyMetadata(typeof(ProcessingContentControl)));
        }

    }
}
