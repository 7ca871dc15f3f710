/*
 * A user control that shows a title and a message and offers one OK command, which raises
 * OkClicked. Its data context is itself, so XAML bindings read Title, Message and CmdOk directly.
 * MainWindow creates one per message, subscribes to OkClicked and places it in a content
 * presenter.
 */
using SelvaVio;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace ChangeEnvironment
{
    /// <summary>
    /// Interaction logic for MessageDialog.xaml
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "Reviewed. Suppression is OK here.")]
    public partial class MessageDialog : UserControl
    {
        [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Ok", Justification = "Map Dialog Ok")]
        public RelayCommand CmdOk
        {
            get
            {
                // The command is created on first access and the same instance is returned
                // afterwards.
                if (this.cmdOk == null)
                {
                    this.cmdOk = new RelayCommand(OnOk);
                }

                return this.cmdOk;
            }
        }

        public string Title
        {
            get;
            set;
        }

        public string Message
        {
            get;
            set;
        }

        /// <summary>
        /// Raised once for each execution of CmdOk; with no subscribers, clicking OK does nothing.
        /// </summary>
        public event EventHandler OkClicked;

        public MessageDialog(string title, string message)
        {
            this.InitializeComponent();

            // Title and Message are plain auto-properties that send no change notification, so
            // they are set before the data context is assigned and the bindings read them.
            this.Title = title;
            this.Message = message;

            this.DataContext = this;
        }

        [SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Ok", Justification = "Map Dialog Ok")]
        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification = "Load on demand")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Reviewed. Suppression is OK here.")]
        private void OnOk()
        {
            // The null check covers the case where nobody has subscribed.
            if (this.OkClicked != null)
            {
                this.OkClicked(this, EventArgs.Empty);
            }
        }

        private RelayCommand cmdOk;
    }
}
