/*
 * Shows a child window for editing a SqlServer and returns its outcome as a Task. ShowModal opens
 * the window and sets the window's DataContext to the given server. A background task then blocks
 * on an AutoResetEvent, which the Closed event sets, and finally returns whatever result the
 * buttons left behind.
 */
using System.Windows;
using System.Windows.Controls;
using BackupContracts.Sql;
using System.Threading.Tasks;
using System.Threading;

namespace Silverlight
{
    public class EditSqlServerDialogResult
    {
        public SqlServer SqlServer { get; set; }
    }

    public partial class EditSqlServerDialog : ChildWindow
    {
        private readonly AutoResetEvent waitHandle;
        /// <summary>
        /// Stays null unless OK is clicked, so closing by Cancel or any other way completes the
        /// task with null.
        /// </summary>
        private EditSqlServerDialogResult result;

        public EditSqlServerDialog()
        {
            InitializeComponent();
            waitHandle = new AutoResetEvent(false);
        }

        public static Task<EditSqlServerDialogResult> ShowModal(SqlServer sqlServer)
        {
            var dialog = new EditSqlServerDialog();
            dialog.Show();

            dialog.DataContext = sqlServer;

            dialog.Closed += (s, e) => dialog.waitHandle.Set();
            return Task<EditSqlServerDialogResult>.Factory.StartNew(() =>
            {
                dialog.waitHandle.WaitOne();
                return dialog.result;
            });
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Wraps the window's DataContext, which ShowModal set to the SqlServer passed in,
            // rather than a copy of it.
            result = new EditSqlServerDialogResult { SqlServer = this.DataContext as SqlServer };
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }

}
