using System.Windows.Controls;

namespace ChangeEnvironment
{
    /// <summary>
    /// Interaction logic for DeleteDialog.xaml. It asks to confirm deleting the environment named in
    /// lblName; its buttons use the commands of the window's view model.
    /// </summary>
    public partial class DeleteDialog : UserControl
    {
        public DeleteDialog()
        {
            this.InitializeComponent();
        }
    }
}
