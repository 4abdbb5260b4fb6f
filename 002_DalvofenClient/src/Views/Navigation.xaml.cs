/*
 * Code-behind for the navigation bar. Each click handler does one of three things: it opens a
 * window, it swaps the main view through MainWindow.ChangeView, or it starts an external process.
 * Logging out returns to the login view and then tears down state held by view models resolved
 * from the container.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Autofac;
using Dalvofen.Client.Controls;
using static Dalvofen.Core.Global;

namespace Dalvofen.Client.Views
{
    /// <summary>
    /// Navigation.xaml 的交互逻辑
    /// </summary>
    public partial class Navigation : UserControl
    {
        public Navigation()
        {
            InitializeComponent();
        }

        private void LogClick(object sender, RoutedEventArgs e)
        {
            // Each click opens a new log window without an owner, and the window is modeless, so
            // it stays usable alongside the main window.
            new LogWindow().Show();
        }

        private void AboutClick(object sender, RoutedEventArgs e)
        {
            // Setting Owner with CenterOwner centers the dialog on the main window, and ShowDialog
            // blocks until it closes.
            var aboutWindow = new AboutUI()
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            aboutWindow.ShowDialog();
        }
        private void SettingClick(object sender, RoutedEventArgs e)
        {
            CustomMessageBox.Show(new SettingView(), "SETTING");
        }
        private void HelpClick(object sender, RoutedEventArgs e)
        {
            MainWindow.ChangeView(new FAQView());
        }

        private void TutorialClick(object sender, RoutedEventArgs e)
        {
            // The language is lowercased before the comparison: a Config.Language of "CN" or "cn"
            // gives lang=cn, and any other value, such as "EN", gives lang=en.
            string url=
                $"https://tutorial.vendor.example?lang={(Config.Language.ToLower()=="cn"?"cn":"en")}&id={CommonSerivces.LoginService.UserData.id}";
            // UseShellExecute hands the address to the shell, so the system's default handler
            // opens it.
            var proc = new ProcessStartInfo
            {
                FileName = url,
                UseShellExecute = true
            };
            Process.Start(proc);
        }
        private void LogOutClick(object sender,RoutedEventArgs e)
        {
            // The login view is shown first. The two container-resolved view models are then told
            // to release their state, and App.LanguageChanged is cleared so handlers from the
            // ended session no longer run on a language change.
            MainWindow.ChangeView(new LoginView());
            App.IOC.Resolve<MainWindowViewModel>().Disposed();
            App.IOC.Resolve<ConnectViewModel>().Disposed();
            App.LanguageChanged = null;
        }

        private void AccountContextClick(object sender, RoutedEventArgs e)
        {
            (sender as Button).ContextMenu.IsOpen = true;
        }

        private void ChangePasswordClick(object sender, RoutedEventArgs e)
        {
            var changePasswordWindow = new ChangePasswordWindow()
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            changePasswordWindow.ShowDialog();
        }
    }
}
