using System.Windows;

namespace ChangeEnvironment
{
    /// <summary>
    /// Interaction logic for App.xaml: the program starts by opening MainWindow, and ends when it
    /// closes.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            new MainWindow().Show();
        }
    }
}
