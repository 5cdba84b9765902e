using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Shell;

namespace programKin
{
    public partial class App : Application
    {
        /// <summary>
        /// Whether the app runs as a trial, read from the store's licence at launch. The page shows the
        /// purchase prompt while it is true.
        /// </summary>
        public static bool IsTrial { get; private set; }

        /// <summary>
        /// The frame the phone navigates to the start page.
        /// </summary>
        public PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            InitializeComponent();

            RootFrame = new PhoneApplicationFrame();
            RootVisual = RootFrame;
        }

        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            IsTrial = new LicenseInformation().IsTrial();
        }
    }
}
