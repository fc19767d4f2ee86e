/*
 * Spins a circular busy indicator by turning the SpinnerRotate transform 30 degrees every 100 ms.
 * The timer starts when the control loads and stops when it unloads. Ticks arrive on a worker
 * thread, so each one hands the angle change to the UI thread. Unloading also resets the angle to
 * 5, and Dispose closes the timer.
 */
using System;
using System.ComponentModel;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace TalriVo
{
    /// <summary>
    /// Interaction logic for GPCircularProgressBar.xaml
    /// </summary>
    public sealed partial class GPCircularProgressBar : UserControl,IDisposable
    {
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread rather than the UI thread,
        /// so handlers must not touch elements directly.
        /// </summary>
        private          System.Timers.Timer timer        = new System.Timers.Timer(100);
        
        public GPCircularProgressBar()
        {
            InitializeComponent();
            this.Loaded   += new System.Windows.RoutedEventHandler(OnLoaded);
            timer.Elapsed += new ElapsedEventHandler(OnTimerElapsed);
            this.Unloaded += new System.Windows.RoutedEventHandler(GPCircularProgressBar_Unloaded);
        }

        private void GPCircularProgressBar_Unloaded(object sender, RoutedEventArgs e)
        {
            // The timer is paused while the control is off-screen, and OnLoaded starts it again if
            // the control is shown again.
            timer.Stop();
            rotationCanvas.Dispatcher.Invoke(new VoidDelegete(
            delegate
            {
                SpinnerRotate.Angle = 5;
            }));
        }

        delegate void VoidDelegete();

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            timer.Start();
        }
        void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Invoke runs the update synchronously on the canvas's UI thread and blocks the timer
            // thread until that update finishes.
            rotationCanvas.Dispatcher.Invoke(new VoidDelegete(
            delegate
            {
                SpinnerRotate.Angle = SpinnerRotate.Angle + 30;
                // The check is an exact match. Starting from 0, the angle goes 30, 60, … 330, then
                // reaches 360 and is set back to 0, so one full turn takes 12 ticks, or 1.2 s.
                if (360 == SpinnerRotate.Angle)
                {
                    SpinnerRotate.Angle = 0;
                }
            }));

        }


        /* ***************************************************************************
        * 
        * Function Name: Dispose(bDisposing);
        * 
        * Description: This method is untilized to dispose unnessary variables and stuffs.
        *
        **************************************************************************** */
        public void Dispose()
        {
            // Suspende la finalización 
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposable)
        {
            if (disposable)
            {
                if (timer != null)
                {
                    // Close releases the timer so that no further Elapsed events are raised.
                    timer.Close();
                }
            }
        }
    }
}
