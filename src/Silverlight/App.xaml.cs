/*
 * Starts the Silverlight client. It switches web requests to the client HTTP stack and shows a
 * navigation frame that opens on the login page.
 */
using System;
using System.Net;
using System.Net.Browser;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Silverlight
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The service's basic authentication takes the credentials that the client HTTP stack sends.
            WebRequest.RegisterPrefix("http://", WebRequestCreator.ClientHttp);
            // Both schemes are registered, so the service address works over either one.
            WebRequest.RegisterPrefix("https://", WebRequestCreator.ClientHttp);

            // The frame resolves its relative addresses through the UriMapper resource.
            this.RootVisual = new Frame()
            {
                UriMapper = (UriMapper)Resources["UriMapper"],
                Source = new Uri("/Login", UriKind.Relative)
            };
        }
    }
}
