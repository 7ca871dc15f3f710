/*
 * Represents one mapped drive as a checkable row: letter and path are fixed at construction,
 * FullPath joins them with a tab and spaces for display, and IsChecked, raising a change only when
 * its value differs, decides whether SaveCurrentEnvironment includes the drive.
 */
using System.ComponentModel;

namespace EnvironmentSelectionUtility.ViewModel
{
    public class VMMappedDrive :INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        internal void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public string DriveLetter { get; }
        public string Path { get; }

        public string FullPath
        {
            get
            {
                return DriveLetter + "\t       " + Path;
            }
        }

        private bool _isChecked;
        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    OnPropertyChanged("IsChecked");
                }
            }
        }

        public VMMappedDrive(string driveLetter, string path)
        {
            this.DriveLetter = driveLetter;
            this.Path        = path;
        }
    }
}
