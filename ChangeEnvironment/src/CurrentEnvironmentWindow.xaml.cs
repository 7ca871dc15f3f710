/*
 * Lets the user save the current setup as a new named environment through a VMCurrentEnvironment
 * that is loaded while the window is built and then bound as its DataContext. Save asks the view
 * model to store it and closes the window; Cancel only closes it.
 */
using EnvironmentSelectionUtility.ViewModel;
using System;
using System.Windows;

namespace ChangeEnvironment
{
    /// <summary>
    /// Interaction logic for CurrentEnvironmentWindow.xaml: saves the current setup as a new named
    /// environment.
    /// </summary>
    public partial class CurrentEnvironmentWindow : Window
    {
        public VMCurrentEnvironment ViewModel = new VMCurrentEnvironment();

        public CurrentEnvironmentWindow()
        {
            this.InitializeComponent();

            this.ViewModel.Load();
            this.DataContext = this.ViewModel;
            // The view model raises these events for its Save and Cancel buttons, and the window
            // only answers them.
            this.ViewModel.SaveClicked += this.SaveClicked;
            this.ViewModel.CancelClicked += this.CancelClicked;
        }

        private void SaveClicked(object sender, EventArgs e)
        {
            this.ViewModel.SaveCurrentEnvironment();
            this.Close();
        }

        private void CancelClicked(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
