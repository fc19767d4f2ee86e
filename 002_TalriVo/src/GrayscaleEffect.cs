using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace TalriVo
{
    /// <summary>
    /// Shows a page in grey (black-and-white preview). The pixel shader is Shaders/Grayscale.fx
    /// compiled to Shaders/Grayscale.ps; should it not load, Create gives no effect and the page
    /// keeps its colours.
    /// </summary>
    public class GrayscaleEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty =
            ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(GrayscaleEffect), 0);

        public GrayscaleEffect()
        {
            try
            {
                PixelShader = new PixelShader
                {
                    UriSource = new Uri("pack://application:,,,/GPPresentation;component/Shaders/Grayscale.ps")
                };
            }
            catch (IOException)
            {
            }
            UpdateShaderValue(InputProperty);
        }

        /// <summary>
        /// The effect, or null when its shader did not load (WPF cannot render an effect without
        /// one).
        /// </summary>
        public static GrayscaleEffect Create()
        {
            GrayscaleEffect effect = new GrayscaleEffect();
            return (null == effect.PixelShader) ? null : effect;
        }

        public Brush Input
        {
            get { return (Brush)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }
    }
}
