/*
 * Wraps one IDaldeRioEnvironment for display in the environment list. It tracks selection and
 * whether the entry is the current environment, and raises Selected when IsSelected turns true.
 * The constructor derives six visibility flags, an ODBC and a file-DSN flag for each of the main,
 * Dbwcust and Dbwmat connections, using the same rule for each pair so that at most one flag of a
 * pair is true. These flags are computed once and are not refreshed if the wrapped environment or
 * DaldeRioEnvironment changes later.
 */
using EnvironmentSelectionUtility.Data.Environments;
using System;
using System.ComponentModel;

namespace EnvironmentSelectionUtility.ViewModel
{
    public class VMDaldeRioEnvironment : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised only when IsSelected changes from false to true; deselecting is silent and
        /// setting true twice raises once.
        /// </summary>
        public event EventHandler<EventArgs> Selected;

        public event PropertyChangedEventHandler PropertyChanged;
        internal void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public IDaldeRioEnvironment DaldeRioEnvironment { get; set; }

        private bool _isSelected;
        public bool IsSelected { 
            get => _isSelected;
            set
            {
                // The equality guard keeps a repeated assignment from raising Selected again.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                    if (value)
                    {
                        OnSelected();
                    }
                }
            }
        }

        private bool _isCurrentEnvironment;
        public bool IsCurrentEnvironment
        {
            get => _isCurrentEnvironment;
            set
            {
                if (_isCurrentEnvironment != value)
                {
                    _isCurrentEnvironment = value;
                    OnPropertyChanged("IsCurrentEnvironment");
                }
            }
        }

        private void OnSelected()
        {
            if (Selected != null)
            {
                Selected(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// These initial values never survive construction, because SetShowDatabaseProperties
        /// assigns both flags of every pair in each branch.
        /// </summary>
        private bool _showMainOdbc = true;
        public bool ShowMainOdbc
        {
            get => _showMainOdbc; 
            set
            {
                if (_showMainOdbc != value)
                {
                    _showMainOdbc = value;
                    OnPropertyChanged("ShowMainOdbc");
                }
            }
        }

        private bool _showMainFileDsn = false;
        public bool ShowMainFileDsn
        {
            get => _showMainFileDsn;
            set
            {
                if (_showMainFileDsn != value)
                {
                    _showMainFileDsn = value;
                    OnPropertyChanged("ShowMainFileDsn");
                }
            }
        }

        private bool _showDbwCustOdbc = true;
        public bool ShowDbwCustOdbc
        {
            get => _showDbwCustOdbc;
            set
            {
                if (_showDbwCustOdbc != value)
                {
                    _showDbwCustOdbc = value;
                    OnPropertyChanged("ShowDbwCustOdbc");
                }
            }
        }

        private bool _showDbwCustFileDsn = false;
        public bool ShowDbwCustFileDsn
        {
            get => _showDbwCustFileDsn;
            set
            {
                if (_showDbwCustFileDsn != value)
                {
                    _showDbwCustFileDsn = value;
                    OnPropertyChanged("ShowDbwCustFileDsn");
                }
            }
        }

        private bool _showDbwMatOdbc = true;
        public bool ShowDbwMatOdbc
        {
            get => _showDbwMatOdbc;
            set
            {
                if (_showDbwMatOdbc != value)
                {
                    _showDbwMatOdbc = value;
                    OnPropertyChanged("ShowDbwMatOdbc");
                }
            }
        }

        private bool _showDbwMatFileDsn = false;
        public bool ShowDbwMatFileDsn
        {
            get => _showDbwMatFileDsn;
            set
            {
                if (_showDbwMatFileDsn != value)
                {
                    _showDbwMatFileDsn = value;
                    OnPropertyChanged("ShowDbwMatFileDsn");
                }
            }
        }

        public VMDaldeRioEnvironment(IDaldeRioEnvironment daldeRioEnvironment)
        {
            DaldeRioEnvironment = daldeRioEnvironment;
            SetShowDatabaseProperties();
        }

        /// <summary>
        /// For each connection: null hides both, DsnFile shows the file DSN, otherwise the matching
        /// Set flag shows ODBC, else both stay hidden. DsnFile is tested first, so a connection
        /// with DsnFile true and SetMainConnection true shows only ShowMainFileDsn; with DsnFile
        /// false and SetMainConnection true only ShowMainOdbc is true.
        /// </summary>
        private void SetShowDatabaseProperties()
        {
            if (DaldeRioEnvironment.MainConnection == null)
            {
                ShowMainOdbc = false;
                ShowMainFileDsn = false;
            }
            else if (DaldeRioEnvironment.MainConnection.DsnFile == true)
            {
                ShowMainFileDsn = true;
                ShowMainOdbc = false;
            }
            else if (DaldeRioEnvironment.SetMainConnection == true)
            {
                ShowMainFileDsn = false;
                ShowMainOdbc = true;
            }
            else
            {
                ShowMainFileDsn = false;
                ShowMainOdbc = false;
            }

            // Same rule for the Dbwcust connection, using SetDbwcustConnection.
            if (DaldeRioEnvironment.DbwcustConnection == null)
            {
                ShowDbwCustFileDsn = false;
                ShowDbwCustOdbc = false;
            }
            else if (DaldeRioEnvironment.DbwcustConnection.DsnFile == true)
            {
                ShowDbwCustFileDsn = true;
                ShowDbwCustOdbc = false;
            }
            else if (DaldeRioEnvironment.SetDbwcustConnection == true)
            {
                ShowDbwCustFileDsn = false;
                ShowDbwCustOdbc = true;
            }
            else
            {
                ShowDbwCustFileDsn = false;
                ShowDbwCustOdbc = false;
            }

            // Same rule for the Dbwmat connection, using SetDbwmatConnection.
            if (DaldeRioEnvironment.DbwmatConnection == null)
            {
                ShowDbwMatFileDsn = false;
                ShowDbwMatOdbc = false;
            }
            else if  (DaldeRioEnvironment.DbwmatConnection.DsnFile == true)
            {
                ShowDbwMatFileDsn = true;
                ShowDbwMatOdbc = false;
            }
            else if (DaldeRioEnvironment.SetDbwmatConnection == true)
            {
                ShowDbwMatFileDsn = false;
                ShowDbwMatOdbc = true;
            }
            else
            {
                ShowDbwMatFileDsn = false;
                ShowDbwMatOdbc = false;
            }
        }
    }
}
