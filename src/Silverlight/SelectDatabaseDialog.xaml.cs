/*
 * Opens a child window where databases from all servers can be ticked, and returns the ticked ones
 * through a Task. Once loaded, the window sets a new MainPageViewModel as its DataContext and
 * awaits loading every server. ShowModal's background task blocks on an AutoResetEvent set by
 * Closed, then returns the stored result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using Silverlight.ViewModel;
using System.Threading.Tasks;
using System.Threading;
using System.Linq;
using BackupContracts.Sql;

namespace Silverlight
{
    public class SelectDatabaseDialogResult
    {
        public List<SqlDatabase> Databases { get; set; }
    }

    public partial class SelectDatabaseDialog : ChildWindow
    {
        /// <summary>
        /// Null unless OK is clicked, so cancelling completes the task with null.
        /// </summary>
        private SelectDatabaseDialogResult result;
        private readonly AutoResetEvent waitHandle;

        public SelectDatabaseDialog()
        {
            InitializeComponent();
            waitHandle = new AutoResetEvent(false);

            this.Loaded += new RoutedEventHandler(SelectDatabaseDialog_Loaded);
        }

        async void SelectDatabaseDialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Unlike on the login page, the view model is built here without a page.
            DataContext = new MainPageViewModel(null);
            await ViewModel.LoadAllServersAsync();
        }

        public static Task<SelectDatabaseDialogResult> ShowModal()
        {
            var dialog = new SelectDatabaseDialog();
            dialog.Show();

            dialog.Closed += (s, e) => dialog.waitHandle.Set();
            return Task<SelectDatabaseDialogResult>.Factory.StartNew(() =>
            {
                dialog.waitHandle.WaitOne();
                return dialog.result;
            });
        }

        private MainPageViewModel ViewModel
        {
            get
            {
                return DataContext as MainPageViewModel;
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            result = new SelectDatabaseDialogResult();
            // Keeps only the entries flagged Selected and unwraps each to its SqlDatabase. If none
            // are ticked, the list is empty, not null.
            result.Databases = ViewModel.SelectableDatabases.Where(d => d.Selected).Select(d => d.Database).ToList();

            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }

}
