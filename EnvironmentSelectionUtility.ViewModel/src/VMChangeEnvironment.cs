/*
 * Backs a screen that lists every stored environment and lets the user pick one to load in the
 * background or delete. LoadEnvironments wraps each entry of Global.Instance.AllEnvironments in a
 * VMDaldeRioEnvironment, and each item's Selected event feeds SelectedEnvironment, which decides
 * whether CmdLoad can run. The commands do no work themselves but raise events, leaving
 * LoadCurrentEnvOnBackgroundThread and RemoveSelectedEnvironment as public methods for a listener
 * to call. Deletions only reach the JSON file when OnClose sees EnvironmentDeleted, which
 * RemoveSelectedEnvironment sets.
 */
using EnvironmentSelectionUtility.Data.Environments;
using EnvironmentSelectionUtility.Data.Logging;
using EnvironmentSelectionUtility.Logic.ChangeEnvironment;
using SelvaVio;
using SelvaVio.Background;
using SelvaVio.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace EnvironmentSelectionUtility.ViewModel
{
    public class VMChangeEnvironment : INotifyPropertyChanged
    {
        public event EventHandler<EventArgs> Load;
        public event EventHandler<EventArgs> LoadingCompleted;
        public event EventHandler<EventArgs> Delete;
        public event EventHandler<EventArgs> DeleteConfirmed;
        public event EventHandler<EventArgs> DeleteCanceled;

        public event PropertyChangedEventHandler PropertyChanged;
        internal void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Resolved from the Logger singleton on every access rather than stored.
        /// </summary>
        private ILogger Log { get => Logger.Instance.Log; }

        /// <summary>
        /// Set by RemoveSelectedEnvironment and read by OnClose to decide whether the JSON file
        /// must be rewritten.
        /// </summary>
        private bool environmentDeleted = false;
        public bool EnvironmentDeleted { get => environmentDeleted; set => environmentDeleted = value; }

        /// <summary>
        /// Each LoadEnvironments call replaces this collection rather than clearing it, so bindings
        /// only pick up the new instance through the PropertyChanged raised at the end of that
        /// method.
        /// </summary>
        public ObservableCollection<VMDaldeRioEnvironment> AvailableEnvironments { get; set; }

        private VMDaldeRioEnvironment _selectedEnvironment;
        public VMDaldeRioEnvironment SelectedEnvironment { 
            get => _selectedEnvironment;
            set
            {
                // The setter raises on every assignment, even of the same value, and re-queries
                // CmdLoad because CanLoad depends on the selection.
                _selectedEnvironment = value;
                CmdLoad.RaiseCanExecuteChanged();
                OnPropertyChanged("SelectedEnvironment");
            }
        }

        private RelayCommand _cmdLoad;
        public RelayCommand CmdLoad {
            get
            {
                if (_cmdLoad == null)
                {
                    // Built on first access; CanLoad is passed as the can-execute check so the
                    // load button follows the selection.
                    _cmdLoad = new RelayCommand((param) => OnLoad(), param => CanLoad());
                }
                return _cmdLoad;
            }
        }
        private RelayCommand _cmdDelete;
        public RelayCommand CmdDelete
        {
            get
            {
                if (_cmdDelete == null)
                {
                    // Only raises Delete; confirming and canceling are separate commands, and the
                    // actual removal is done by RemoveSelectedEnvironment.
                    _cmdDelete = new RelayCommand((param) => OnDelete());
                }
                return _cmdDelete;
            }
        }
        private RelayCommand _cmdDeleteConfirmed;
        public RelayCommand CmdDeleteConfirmed
        {
            get
            {
                if (_cmdDeleteConfirmed == null)
                {
                    _cmdDeleteConfirmed = new RelayCommand((param) => OnDeleteConfirmed());
                }
                return _cmdDeleteConfirmed;
            }
        }
        private RelayCommand _cmdDeleteCanceled;
        public RelayCommand CmdDeleteCanceled
        {
            get
            {
                if (_cmdDeleteCanceled == null)
                {
                    _cmdDeleteCanceled = new RelayCommand((param) => OnDeleteCanceled());
                }
                return _cmdDeleteCanceled;
            }
        }

        private EnvironmentLoader envLoader;
        public EnvironmentLoader EnvLoader
        {
            get
            {
                if (envLoader == null)
                {
                    envLoader = new EnvironmentLoader();
                }
                return envLoader;
            }
        }

        /// <summary>
        /// Created on first access together with its link back into EnvLoader.
        /// </summary>
        private BackgroundProcessing _backgroundProcessing;
        public BackgroundProcessing BackgroundProcessing
        {
            get
            {
                if (_backgroundProcessing == null)
                {
                    // EnvLoader gets a reference back to this processor, and the completion
                    // handler is attached here only, so it is subscribed exactly once for the life
                    // of this object.
                    _backgroundProcessing = new BackgroundProcessing(EnvLoader, Log);
                    EnvLoader.BP = _backgroundProcessing;
                    _backgroundProcessing.BackgroundWorker_Completed += OnLoadingCompleted;
                }
                return _backgroundProcessing;
            }
        }

        private void OnLoadingCompleted(object sender, EventArgs e)
        {
            // Relays the worker's completion with this view model as sender, so listeners never
            // see the BackgroundProcessing instance.
            LoadingCompleted?.Invoke(this, EventArgs.Empty);
        }

        public void LoadEnvironments()
        {
            AvailableEnvironments = new ObservableCollection<VMDaldeRioEnvironment>();
            
            foreach (KeyValuePair<string, IDaldeRioEnvironment> item in Global.Instance.AllEnvironments)
            {
                VMDaldeRioEnvironment vmItem = new VMDaldeRioEnvironment(item.Value);
                // The handler is attached before IsSelected is set below, so setting it already
                // routes through VMDaldeRioEnvironment_Selected into SelectedEnvironment.
                vmItem.Selected += VMDaldeRioEnvironment_Selected;

                if (vmItem.DaldeRioEnvironment.IsCurrentEnvironment())
                {
                    vmItem.IsCurrentEnvironment = true;
                    // Only the first environment reporting itself current becomes selected, and
                    // only if nothing was selected before; if two entries report current, both get
                    // IsCurrentEnvironment but just the first in dictionary order is selected.
                    if (SelectedEnvironment == null)
                    {
                        vmItem.IsSelected = true;
                        SelectedEnvironment = vmItem;
                    }
                }

                AvailableEnvironments.Add(vmItem);
            }
            OnPropertyChanged("AvailableEnvironments");
        }

        private void VMDaldeRioEnvironment_Selected(object sender, EventArgs e)
        {
            SelectedEnvironment = sender as VMDaldeRioEnvironment;   
        }

        private void OnLoad()
        {
            Load?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Requires SelectedEnvironment to be non-null; the target is assigned to EnvLoader before
        /// StartProcessing so the background work finds it already set.
        /// </summary>
        public void LoadCurrentEnvOnBackgroundThread()
        {
            EnvLoader.EnvironmentToLoad = SelectedEnvironment.DaldeRioEnvironment;
            BackgroundProcessing.StartProcessing(string.Format("Loading {0}", SelectedEnvironment.DaldeRioEnvironment.Name), "Please Wait", "", 4, "",
                MessageModelButtonDefault.BUTTON_DEFAULT_NONE, "");
                
        }

        /// <summary>
        /// True only for a selection that is not already the current environment; with no
        /// selection, or with the current one selected, loading is disabled.
        /// </summary>
        private bool CanLoad()
        {
            if (SelectedEnvironment != null)
            {
                if (SelectedEnvironment.IsCurrentEnvironment == true)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        private void OnDelete()
        {
            Delete?.Invoke(this, EventArgs.Empty);
        }

        private void OnDeleteConfirmed()
        {
            DeleteConfirmed?.Invoke(this, EventArgs.Empty);
        }

        private void OnDeleteCanceled()
        {
            DeleteCanceled?.Invoke(this, EventArgs.Empty);
        }

        public void OnClose()
        {
            // Changes are written out once on close instead of after every deletion.
            if (EnvironmentDeleted)
            {
                Global.Instance.RewriteJsonFile();
            }
        }

        /// <summary>
        /// Order matters: the name and the list item are taken from SelectedEnvironment before it
        /// is cleared, and clearing it through the setter also disables CmdLoad.
        /// </summary>
        public void RemoveSelectedEnvironment()
        {
            Global.Instance.RemoveEnvironment(SelectedEnvironment.DaldeRioEnvironment.Name);
            AvailableEnvironments.Remove(SelectedEnvironment);
            OnPropertyChanged("AvailableEnvironments");
            SelectedEnvironment = null;
            // Marks the in-memory removal so OnClose persists it.
            EnvironmentDeleted = true;
        }
    }
}
