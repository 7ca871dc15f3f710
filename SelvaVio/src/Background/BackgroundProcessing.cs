/*
 * Holds the title, message and progress that a view binds to while a helper's work runs, raising
 * PropertyChanged on every set so the view refreshes. StartProcessing fills these in and hands the
 * helper's main work to a new BackgroundWorker; UpdateMainProgressBar and UpdateMessage change the
 * shown values while it runs. When the worker ends, the completion handler logs any error and
 * raises BackgroundWorker_Completed.
 */
using SelvaVio.Logging;
using System;
using System.ComponentModel;
using System.Reflection;

namespace SelvaVio.Background
{
    /// <summary>
    /// Runs a helper's work on a background worker and holds the title, message and progress that
    /// a view shows while it runs.
    /// </summary>
    public class BackgroundProcessing : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when the helper's work has ended, whether it ended well or not.
        /// </summary>
        public event EventHandler BackgroundWorker_Completed;

        private IBackgroundWorkerHelper _helper;
        private ILogger _log;
        private string _title = "";
        private string _message = "";
        private int _progress;
        private int _progressMaximum;

        private ILogger Log { get { return _log; } }

        public string Title
        {
            get { return _title; }
            // Each setter raises PropertyChanged even when the value is unchanged.
            set { _title = value; OnPropertyChanged("Title"); }
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; OnPropertyChanged("Message"); }
        }

        public int Progress
        {
            get { return _progress; }
            set { _progress = value; OnPropertyChanged("Progress"); }
        }

        public int ProgressMaximum
        {
            get { return _progressMaximum; }
            set { _progressMaximum = value; OnPropertyChanged("ProgressMaximum"); }
        }

        public BackgroundProcessing(IBackgroundWorkerHelper helper, ILogger log)
        {
            _helper = helper;
            _log = log;
        }

        /// <summary>
        /// Shows the title and message, resets the progress and starts the helper's work on a new
        /// background worker.
        /// </summary>
        public void StartProcessing(string title, string message, string subMessage, int progressMaximum,
            string okButtonText, MessageModelButtonDefault buttonDefault, string cancelButtonText)
        {
            Log.TraceStart(GetType().Name, MethodBase.GetCurrentMethod().Name,
                new object[] { title, message, subMessage, progressMaximum, okButtonText, buttonDefault, cancelButtonText });

            Title = title;
            Message = message;
            ProgressMaximum = progressMaximum;
            // Progress goes back to 0 so a new run does not begin at the last run's value.
            Progress = 0;

            BackgroundWorker worker = new BackgroundWorker();
            // DoWork runs on a thread-pool thread, not on the thread that called StartProcessing.
            worker.DoWork += (sender, e) => _helper.BackgroundWorker_MainWork_BackgroundThread();
            // BackgroundWorker raises RunWorkerCompleted through the synchronization context
            // captured at RunWorkerAsync, so a run started on the UI thread finishes there too.
            worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
            worker.RunWorkerAsync();

            Log.TraceEnd(GetType().Name, MethodBase.GetCurrentMethod().Name);
        }

        public void UpdateMainProgressBar(int progress)
        {
            Progress = progress;
        }

        public void UpdateMessage(string message)
        {
            Log.WriteInfo(message, GetType().Name, MethodBase.GetCurrentMethod().Name);
            Message = message;
        }

        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An exception thrown by the helper's work is caught by the worker and arrives here as
            // e.Error instead of ending the program; the completed event is raised either way.
            if (e.Error != null)
            {
                Log.WriteError(e.Error, "Background work failed", GetType().Name, MethodBase.GetCurrentMethod().Name);
            }
            BackgroundWorker_Completed?.Invoke(this, EventArgs.Empty);
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
