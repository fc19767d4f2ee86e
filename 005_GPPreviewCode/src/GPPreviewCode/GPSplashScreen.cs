using System.Windows;

namespace GPPreviewCode
{
    /// <summary>
    /// The start-up splash: an image resource of this assembly shown until the first window opens.
    /// </summary>
    public class GPSplashScreen
    {
        private readonly SplashScreen _splashScreen;

        public GPSplashScreen(string strResourceName)
        {
            _splashScreen = new SplashScreen(strResourceName);
        }

        public void Show(bool bAutoClose)
        {
            _splashScreen.Show(bAutoClose);
        }
    }
}
