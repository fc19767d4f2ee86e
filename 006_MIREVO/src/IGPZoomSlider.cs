/*
 * Describes a zoom slider that serves a home view and a page view, each set with its own range and
 * value and raising its own started, changing and changed events.
 */
using System.Windows;

namespace MIREVO
{
    /// <summary>
    /// Uses the WPF routed old/new value pair, so handlers see both the previous and the new zoom
    /// value.
    /// </summary>
    public delegate void ZoomValueChangedDel(object sender,
                                            RoutedPropertyChangedEventArgs<double> e);
    public interface IGPZoomSlider
    {
        double ZoomValue {get;}
        double MaxZoom {get;}
        double MinZoom {get;}
        double GetTick {get;}

        GPResult                        SetHomeView(double dMin, double dMax, double dValue);
        GPResult                        SetPageView(double dMin, double dMax, double dValue, 
                                            double dSetToWidth);

        event System.EventHandler       HomeViewZoomValueChangingStarted;
        event ZoomValueChangedDel       HomeViewZoomValueChanging;
        event System.EventHandler       HomeViewZoomValueChanged;
        event System.EventHandler       PageViewZoomValueChangingStarted;
        event ZoomValueChangedDel       PageViewZoomValueChanging;
        event System.EventHandler       PageViewZoomValueChanged;
    }

}
