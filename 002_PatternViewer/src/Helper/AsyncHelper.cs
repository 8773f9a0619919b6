/*
 * Runs work either inline or in the background, depending on how many items the work affects. Run
 * captures the view's current item and data source into an AsyncParam and sets the main window
 * busy. It then executes the start callback and always queues the cleanup plus the end callback on
 * the dispatcher. For background runs the data source is kept quiet until that cleanup runs.
 */
using System;
using System.Windows.Threading;
using PatternViewer.Model;
using PatternViewer.View;
using Action = PatternViewer.Model.Action;

namespace PatternViewer.Helper
{
    /// <summary>
    /// Carries the state captured before a run to both the start and the end callbacks, so they see
    /// the same current item and data source.
    /// </summary>
    public class AsyncParam
    {
        public RowModel currentItem;
        public IRowCollection ds;
        public bool isAsync;
    }

    class AsyncHelper : DispatcherObject
    {
        PatternViewer.View.PatternViewBase view;
        /// <summary>
        /// This is the item count above which Run moves the work off the calling thread.
        /// </summary>
        int AsyncLimit = 100;

        public AsyncHelper(PatternViewer.View.PatternViewBase v)
        {
            view = v;
        }

        /// <summary>
        /// Quiet is set only for background runs, because the data source is touched from another
        /// thread while those runs are in progress. Busy is set in both cases.
        /// </summary>
        protected AsyncParam PreAsync(bool isAsync)
        {
            AsyncParam param = new AsyncParam();
            param.currentItem = view.GlobalCurrentItem;
            param.ds = view.DataSource;
            param.isAsync = isAsync;
            if (isAsync)
            {
                param.ds.Quiet = true;
            }

            MainWindow.Default.Busy = true;
            return param;
        }

        /// <summary>
        /// This undoes PreAsync step by step: Quiet is cleared only if it was set, then progress is
        /// cleared and Busy is reset.
        /// </summary>
        protected void PostAsync(AsyncParam param)
        {
            if (param.isAsync)
            {
                param.ds.Quiet = false;
            }
            MainWindow.Default.ClearProgress();
            MainWindow.Default.Busy = false;
        }

        void RunIt(AsyncParam param, System.Action<AsyncParam> start, System.Action<AsyncParam> end)
        {
            // Cleanup runs before end, so by the time the end callback executes, the window is no
            // longer busy and the data source is no longer quiet.
            Action finish = () =>
            {
                PostAsync(param);
                if (end != null)
                {
                    end(param);
                }
            };

            Action work = () =>
            {
                try
                {
                    start(param);
                }
                finally
                {
                    // Because this call sits in finally, cleanup is queued even when start throws.
                    // Even the inline path defers finish until the current dispatcher operation
                    // returns.
                    Dispatcher.BeginInvoke(finish);
                }
            };
            if (param.isAsync)
            {
                // Calling BeginInvoke on the delegate runs the work on a thread-pool thread, and
                // this method returns at once.
                work.BeginInvoke(null, null);
            }
            else
            {
                work();
            }
        }





        /// <summary>
        /// For example, with a count of 100 the work runs inline on the caller, while a count of
        /// 101 runs it in the background with the data source quiet.
        /// </summary>
        public void Run(int count, System.Action<AsyncParam> start, System.Action<AsyncParam> end)
        {
            AsyncParam param = PreAsync(count > AsyncLimit);
            RunIt(param, start, end);
        }

        /// <summary>
        /// This always runs start in the background and then queues end on the dispatcher. It skips
        /// PreAsync and PostAsync entirely, so Busy and Quiet are left unchanged.
        /// </summary>
        public void RunAsync(Action start, Action end)
        {
            Action finish = () =>
            {
                if (end != null)
                {
                    end();
                }
            };

            Action work = () =>
            {
                try
                {
                    start();
                }
                finally
                {
                    Dispatcher.BeginInvoke(finish);
                }
            };
            work.BeginInvoke(null, null);
        }
    }
}
