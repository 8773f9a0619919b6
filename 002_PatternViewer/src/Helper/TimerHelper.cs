using System;
using System.Windows.Threading;
using System.Windows.Controls;
using PatternViewer.View;

namespace PatternViewer.Helper
{
    /// <summary>
    /// Runs a callback once, about 100 ms after construction, on the dispatcher thread.
    /// </summary>
    class TimerHelper
    {
        DispatcherTimer selectionTimer;

        public TimerHelper(TimerDelegate d)
        {
            del = d;
            selectionTimer = new DispatcherTimer();
            selectionTimer.Tick += new EventHandler(timer_Tick);
            selectionTimer.Interval = TimeSpan.FromMilliseconds(100);
            selectionTimer.IsEnabled = true;
        }

        TimerDelegate del;

        void timer_Tick(object sender, EventArgs e)
        {
            // Disabling the timer first makes the callback one-shot.
            selectionTimer.IsEnabled = false;

            del();
        }

        public delegate void TimerDelegate();
    }
}
