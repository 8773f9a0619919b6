/*
 * Calls a delegate once, on the dispatcher thread, about 100 ms after construction, using a
 * DispatcherTimer that starts immediately.
 */
using System;
using System.Windows.Threading;
using System.Windows.Controls;
using PatternViewer.View;

namespace PatternViewer.Helper
{
    class TimerHelper
    {
        DispatcherTimer timer;

        public TimerHelper(TimerDelegate d)
        {
            del = d;
            timer = new DispatcherTimer();
            timer.Tick += new EventHandler(timer_Tick);
            timer.Interval = TimeSpan.FromMilliseconds(100);
            timer.IsEnabled = true;
        }

        TimerDelegate del;

        void timer_Tick(object sender, EventArgs e)
        {
            // The timer is disabled before the delegate is called, so the delegate fires only once
            // even if it runs longer than the interval.
            timer.IsEnabled = false;

            del();
        }

        public delegate void TimerDelegate();
    }
}
