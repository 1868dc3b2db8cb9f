/*
 * Page that, on each navigation to it, creates a MainPageViewModel given this page, makes it the
 * DataContext so bindings see it, then awaits its load.
 */
using System.Windows.Controls;
using System.Windows.Navigation;
using Silverlight.ViewModel;

namespace Silverlight
{
    public partial class MainPage : Page
    {
        public MainPage()
        {
            InitializeComponent();
        }

        // Executes when the user navigates to this page.
        protected override async void OnNavigatedTo(NavigationEventArgs e)
        {
            var viewModel = new MainPageViewModel(this);
            DataContext = viewModel;
            await viewModel.LoadAsync();
        }
    }
}
