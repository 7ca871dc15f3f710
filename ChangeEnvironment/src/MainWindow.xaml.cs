/*
 * Shows one of several overlaid grids at a time (main, background loading, delete confirmation,
 * message) as events from VMChangeEnvironment arrive. The constructor subscribes to the view
 * model's events, then either shows a message because DaldeRio PDM is running or lists the
 * environments. A load hides the main grid behind the loading grid and runs the load in the
 * background. LoadingCompleted then reports success or error through ShowMessage. A delete fades
 * the main grid under a confirmation dialog until it is confirmed or canceled. When the message's
 * OK is clicked, the window closes if EnvLoader.AllOk is set, otherwise it returns to the main
 * grid.
 */
using EnvironmentSelectionUtility.Logic.Utility;
using EnvironmentSelectionUtility.ViewModel;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace ChangeEnvironment
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "Reviewed. Suppression is OK here.")]
    public partial class MainWindow : Window 
    {
        public MainWindow()
        {
            this.InitializeComponent();

            // ViewModel is created by its field initializer, which runs before this constructor
            // body, so it is already set here.
            this.DataContext = this.ViewModel;
            this.ViewModel.Load += this.LoadSelectedEnvironment;
            this.ViewModel.LoadingCompleted += this.LoadingCompleted;
            this.ViewModel.Delete += this.DeleteSelectedEnvironment;
            this.ViewModel.DeleteConfirmed += this.DeleteConfirmed;
            this.ViewModel.DeleteCanceled += this.DeleteCanceled;

            // Returning early skips LoadEnvironments, so the only way on is the message's OK,
            // whose outcome depends on EnvLoader.AllOk.
            if (General.IsDaldeRioRunning())
            {
                this.ShowMessage("DaldeRio PDM is currently running", "Please close DaldeRio PDM before changing environments.");

                return;
            }

            this.ViewModel.LoadEnvironments();
        }

        public VMChangeEnvironment ViewModel = new VMChangeEnvironment();

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.ViewModel.OnClose();
        }

        private void LoadingCompleted(object sender, EventArgs e)
        {
            // EnvLoader's result is read only after loading has finished; the name comes from the
            // environment that was selected when the load began.
            if (this.ViewModel.EnvLoader.AllOk == true)
            {
                this.ShowMessage(this.ViewModel.SelectedEnvironment.DaldeRioEnvironment.Name + " Loaded", this.ViewModel.SelectedEnvironment.DaldeRioEnvironment.Name + " loaded successfully.");
            }
            else
            {
                this.ShowMessage("Error Loading " + this.ViewModel.SelectedEnvironment.DaldeRioEnvironment.Name, this.ViewModel.EnvLoader.ErrorMessage);
            }
        }

        private void LoadSelectedEnvironment(object sender, EventArgs e)
        {
            // The main grid is collapsed and disabled so no other action can start while the
            // background load runs; ShowMessage later hides the loading grid again.
            this.HideMainGrid();
            this.ShowLoadingGrid();

            this.ViewModel.LoadCurrentEnvOnBackgroundThread();
        }

        private void DeleteSelectedEnvironment(object sender, EventArgs e)
        {
            // The environment name is put into the dialog before it becomes visible, so the user
            // sees which entry would be removed.
            this.dlgDelete.lblName.Text = this.ViewModel.SelectedEnvironment.DaldeRioEnvironment.Name;

            this.FadeMainGrid();
            this.ShowDeleteDialog();
        }

        /// <summary>
        /// Opens the window that saves the current setup, then lists the environments again.
        /// </summary>
        private void SaveCurrent_Click(object sender, RoutedEventArgs e)
        {
            CurrentEnvironmentWindow window = new CurrentEnvironmentWindow();
            window.Owner = this;
            window.ShowDialog();

            // ShowDialog blocks until the child window closes, so the list is refreshed only after
            // that window is done.
            this.ViewModel.LoadEnvironments();
        }

        private void DeleteConfirmed(object sender, EventArgs e)
        {
            // Removal happens before the dialog is hidden; the main grid is restored afterwards
            // either way, matching the cancel path.
            this.ViewModel.RemoveSelectedEnvironment();

            this.HideDeleteDialog();
            this.ShowMainGrid();
        }

        private void DeleteCanceled(object sender, EventArgs e)
        {
            this.HideDeleteDialog();
            this.ShowMainGrid();
        }

        private void HideMainGrid()
        {
            this.gridMain.IsEnabled = false;
            this.gridMain.Visibility = Visibility.Collapsed;
        }

        private void ShowMainGrid()
        {
            this.gridMain.IsEnabled = true;
            this.gridMain.Visibility = Visibility.Visible;

            // Opacity is reset because FadeMainGrid may have left it at 0.5.
            this.gridMain.Opacity = 1;
        }

        private void FadeMainGrid()
        {
            // The main grid stays visible but disabled at half opacity, so it shows dimmed behind
            // the delete dialog and takes no input.
            this.gridMain.IsEnabled = false;
            this.gridMain.Visibility = Visibility.Visible;

            this.gridMain.Opacity = 0.5;
        }

        private void ShowLoadingGrid()
        {
            this.gridBackgroundLoad.IsEnabled = true;
            this.gridBackgroundLoad.Visibility = Visibility.Visible;
        }

        private void HideLoadingGrid()
        {
            this.gridBackgroundLoad.IsEnabled = false;
            this.gridBackgroundLoad.Visibility = Visibility.Collapsed;
        }

        private void ShowDeleteDialog()
        {
            this.gridDelete.IsEnabled = true;
            this.gridDelete.Visibility = Visibility.Visible;
            // While the dialog is shown, Enter triggers confirm and Escape triggers cancel.
            this.dlgDelete.btnDeleteConfirm.IsDefault = true;
            this.dlgDelete.btnDeleteCancel.IsCancel = true;
        }

        private void HideDeleteDialog()
        {
            // The Enter and Escape bindings are cleared so the collapsed dialog's buttons no
            // longer take those keys.
            this.dlgDelete.btnDeleteConfirm.IsDefault = false;
            this.dlgDelete.btnDeleteCancel.IsCancel = false;
            this.gridDelete.IsEnabled = false;
            this.gridDelete.Visibility = Visibility.Collapsed;
        }

        private void ShowContentPresentor()
        {
            this.gridMessage.IsEnabled = true;
            this.gridMessage.Visibility = Visibility.Visible;
        }

        private void HideContentPresentor()
        {
            this.gridMessage.IsEnabled = false;
            this.gridMessage.Visibility = Visibility.Collapsed;
        }

        private void ShowMessage(string title, string message)
        {
            // A new dialog is built for each message, and the previous one is dropped when the
            // content presenter's content is replaced.
            MessageDialog dlg = new MessageDialog(title, message);
            dlg.OkClicked += this.MessageOkClicked;

            this.cp.Content = dlg;

            // Main and loading grids are both hidden, so the message replaces whatever was on
            // screen, whether it came from the constructor or from a finished load.
            this.HideMainGrid();
            this.HideLoadingGrid();
            this.ShowContentPresentor();
        }

        private void MessageOkClicked(object sender, System.EventArgs e)
        {
            // After a successful load there is nothing more to do, so the window closes; otherwise
            // the user goes back to the environment list.
            if (this.ViewModel.EnvLoader.AllOk)
            {
                this.Close();
            }
            else
            {
                this.HideContentPresentor();
                this.ShowMainGrid();
            }
        }
    }
}
