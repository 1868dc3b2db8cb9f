/*
 * Login page that, on each navigation to it, replaces its DataContext with a fresh
 * MainPageViewModel built with a reference to the page.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Silverlight.ViewModel;

namespace Silverlight
{
    public partial class LoginPage : Page
    {
        public LoginPage()
        {
            InitializeComponent();
        }

        // Executes when the user navigates to this page.
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            DataContext = new MainPageViewModel(this);
        }
    }
}
