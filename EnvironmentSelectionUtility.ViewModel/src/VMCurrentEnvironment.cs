/*
 * Lets the user save the currently active environment under a new name. Load copies
 * Global.Instance.CurrentEnvironment and its mapped drives into checkable VMMappedDrive rows and
 * reflects its separate-connection flags. Editing Name re-evaluates CmdSave, which needs a
 * non-blank name not yet used as a key. Save and Cancel only raise events; SaveCurrentEnvironment
 * then builds a DaldeRioEnvironmentSimplified from the current environment plus the checked
 * drives, adds it to AllEnvironments and rewrites the JSON file.
 */
using EnvironmentSelectionUtility.Data.Environments;
using SelvaVio;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace EnvironmentSelectionUtility.ViewModel
{
    public class VMCurrentEnvironment : INotifyPropertyChanged
    {
        public event EventHandler<EventArgs> SaveClicked;
        public event EventHandler<EventArgs> CancelClicked;

        public event PropertyChangedEventHandler PropertyChanged;
        internal void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Starts empty so CanSave is false until a name is typed.
        /// </summary>
        private string _name = "";
        public string Name { 
            get => _name; 
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                    // The save button's state depends on the name, so the command is re-queried on
                    // each real change.
                    CmdSave.RaiseCanExecuteChanged();
                }
            } 
        }

        private bool _dbwCustIsSeparate;
        public bool DbwCustIsSeparate { 
            get => _dbwCustIsSeparate;
            set
            {
                if (_dbwCustIsSeparate != value)
                {
                    _dbwCustIsSeparate = value;
                    OnPropertyChanged("DbwCustIsSeparate");
                }
            }
        }
        private bool _dbwMatIsSeparate;
        public bool DbwMatIsSeparate { 
            get => _dbwMatIsSeparate;
            set
            {
                if (_dbwMatIsSeparate != value)
                {
                    _dbwMatIsSeparate = value;
                    OnPropertyChanged("DbwMatIsSeparate");
                }
            }
        }

        public IDaldeRioEnvironment DaldeRioEnvironment { get; set; }

        /// <summary>
        /// Load appends to this collection without clearing it, so each Load call adds another full
        /// set of rows.
        /// </summary>
        public ObservableCollection<VMMappedDrive> MappedDrives { get; set; } = new ObservableCollection<VMMappedDrive>();

        private RelayCommand cmdSave;
        public RelayCommand CmdSave
        {
            get
            {
                if (cmdSave == null)
                {
                    cmdSave = new RelayCommand((param) => OnSave(), param => CanSave());
                }
                return cmdSave;
            }
        }
        private RelayCommand cmdCancel;
        public RelayCommand CmdCancel
        {
            get
            {
                if (cmdCancel == null)
                {
                    cmdCancel = new RelayCommand((param) => OnCancel());
                }
                return cmdCancel;
            }
        }

        /// <summary>
        /// Must run before SaveCurrentEnvironment, which reads DaldeRioEnvironment set here; the
        /// separate-connection flags are only ever turned on, never reset to false.
        /// </summary>
        public void Load()
        {
            DaldeRioEnvironment = Global.Instance.CurrentEnvironment;

            foreach (var item in DaldeRioEnvironment.MappedDrives)
            {
                MappedDrives.Add(new VMMappedDrive(item.Key, item.Value));
            }

            if (DaldeRioEnvironment.SetDbwcustConnection)
            {
                DbwCustIsSeparate = true;
            }
            if (DaldeRioEnvironment.SetDbwmatConnection)
            {
                DbwMatIsSeparate = true;
            }
        }

        public void OnSave()
        {
            SaveClicked?.Invoke(this, EventArgs.Empty);
        }

        public void OnCancel()
        {
            CancelClicked?.Invoke(this, EventArgs.Empty);
        }

        private bool CanSave()
        {
            bool retVal = true;
            // Blank or whitespace-only names are rejected; otherwise the name is trimmed and
            // upper-cased to match how keys are stored, so " prod " is refused when "PROD" already
            // exists.
            if (string.IsNullOrEmpty(Name) || string.IsNullOrWhiteSpace(Name))
            {
                retVal = false;
            }
            else if (Global.Instance.AllEnvironments.ContainsKey(Name.Trim().ToUpper()))
            {
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Requires Load to have run and a name that passed CanSave; the stored name keeps its case
        /// but the dictionary key is upper-cased, the same normalization CanSave checks.
        /// </summary>
        public void SaveCurrentEnvironment()
        {
            DaldeRioEnvironmentSimplified newEnv = new DaldeRioEnvironmentSimplified();
            newEnv.Name = Name.Trim();
            newEnv.GlobalParametersPath = DaldeRioEnvironment.GlobalParametersPath;
            newEnv.MainConnection = DaldeRioEnvironment.MainConnection;
            newEnv.DbwcustConnection = DaldeRioEnvironment.DbwcustConnection;
            newEnv.DbwmatConnection = DaldeRioEnvironment.DbwmatConnection;
            foreach (VMMappedDrive mappedDrive in this.MappedDrives)
            {
                if (mappedDrive.IsChecked)
                {
                    // MappedDrives stays null when no drive is checked.
                    if (newEnv.MappedDrives == null)
                    {
                        newEnv.MappedDrives = new System.Collections.Generic.Dictionary<string, string>();
                    }
                    newEnv.MappedDrives.Add(mappedDrive.DriveLetter, mappedDrive.Path);
                }
            }
            newEnv.DetermineWhatToSet();

            // CanSave's key check guards against the duplicate key that Dictionary.Add would
            // reject with an exception.
            Global.Instance.AllEnvironments.Add(newEnv.Name.ToUpper(), newEnv);
            Global.Instance.RewriteJsonFile();
        }
    }
}
